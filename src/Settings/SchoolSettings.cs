namespace Zaltavan.School.Settings;

/// <summary>
/// Setting names for the school module. Each value is a key string that the settings system stores
/// and looks up, so renaming a value orphans any stored setting under the old key.
/// </summary>
public static class SchoolSettings
{
    /// <summary>
    /// Every nested key except the Tencent Cloud ones starts with this root, so changing it renames
    /// nearly all stored settings at once.
    /// </summary>
    private const string Prefix = "School";

    /// <summary>
    /// Keys for leaving certificates and their printed description text, all under
    /// "School.LeaveSchool".
    /// </summary>
    public static class LeaveSchool
    {
        /// <summary>
        /// Public so other code can build further leave-school keys from the same root.
        /// </summary>
        public const string LeaveSchoolPrefix = Prefix + ".LeaveSchool";

        /// <summary>
        /// Certificate keys are grouped by certificate kind: graduation, award and others.
        /// </summary>
        public static class Certificate
        {
            //Template
            public const string GraduationCertificateBackgroundImage = LeaveSchoolPrefix + ".CertificateBackgroundImage.Graduation";
            /// <summary>
            /// This key differs from the graduation key only in its last segment, so the segments
            /// have to stay distinct.
            /// </summary>
            public const string AwardCertificateBackgroundImage = LeaveSchoolPrefix + ".CertificateBackgroundImage.Award";
            public const string OthersCertificateBackgroundImage = LeaveSchoolPrefix + ".CertificateBackgroundImage.Others";
            /// <summary>
            /// The stamp image is a single key shared by every certificate kind.
            /// </summary>
            public const string CertificateStampImage = LeaveSchoolPrefix + ".CertificateStampImage";
            public const string CertificateIssuingAuthority = LeaveSchoolPrefix + ".CertificateIssuingAuthority";
            /// <summary>
            /// The serial number is stored as a setting, so it is shared by all certificates of the
            /// tenant or host that owns the setting.
            /// </summary>
            public const string CertificateSerialNumber = LeaveSchoolPrefix + ".CertificateSerialNumber";
        }

        /// <summary>
        /// Two fixed description sections plus one placeholder text for each certificate kind.
        /// </summary>
        public static class Description {
            public const string Section1 = LeaveSchoolPrefix + ".Description.Section1";
            public const string Section2 = LeaveSchoolPrefix + ".Description.Section2";

            /// <summary>
            /// The key ends in ".Graduation", matching the background image key of the same kind.
            /// </summary>
            public const string GraduationCertificateDescriptionPlaceHolder =
                LeaveSchoolPrefix + ".Description.CertificateDescriptionPlaceHolder.Graduation";

            public const string AwardCertificateDescriptionPlaceHolder =
                LeaveSchoolPrefix + ".Description.CertificateDescriptionPlaceHolder.Award";

            /// <summary>
            /// The member says Other but the key ends in ".Others", the same segment the background
            /// image key uses.
            /// </summary>
            public const string OtherCertificateDescriptionPlaceHolder =
                LeaveSchoolPrefix + ".Description.CertificateDescriptionPlaceHolder.Others";
        }
    }

    /// <summary>
    /// This literal equals Prefix + ".OrganizationOperationType" but is written out in full, so
    /// changing Prefix does not move this key.
    /// </summary>
    public static class OrganizationOperationType
    {
        public const string OperationType = "School.OrganizationOperationType";
    }

    /// <summary>
    /// Keys for earning, spending and expiring reward points. Each key is its own setting and is
    /// read separately.
    /// </summary>
    public static class RewardPoints
    {
        /// <summary>
        /// A value indicating whether to enable reward points functionality.
        /// </summary>
        public const string Enabled = Prefix + ".RewardPoints.Enabled";

        /// <summary>
        /// A value indicating an exchange rate between redeemed reward points and primary store currency.
        /// </summary>
        public const string ExchangeRate = Prefix + ".RewardPoints.ExchangeRate";

        /// <summary>
        /// A minimum reward points balance required for using in order.
        /// </summary>
        public const string MinimumRewardPointsToUse = Prefix + ".RewardPoints.MinimumRewardPointsToUse";

        /// <summary>
        /// A maximum number of reward points that can be used in order.
        /// </summary>
        public const string MaximumRewardPointsToUsePerOrder = Prefix + ".RewardPoints.MaximumRewardPointsToUsePerOrder";

        /// <summary>
        /// A value indicating whether to award points for new student registration (Registration event).
        /// </summary>
        public const string EnabledForRegistration = Prefix + ".RewardPoints.EnabledForRegistration";

        /// <summary>
        /// A number of points to award for new student registration event.
        /// </summary>
        public const string PointsForRegistration = Prefix + ".RewardPoints.PointsForRegistration";

        /// <summary>
        /// An amount of days for awarded points expiration for Registration event.
        /// </summary>
        public const string RegistrationPointsValidity = Prefix + ".RewardPoints.RegistrationPointsValidity";

        /// <summary>
        /// An amount in primary store currency to be spent in order to get PointsForPurchases_Points awarded.
        /// </summary>
        public const string PointsForPurchases_Amount = Prefix + ".RewardPoints.PointsForPurchases_Amount";

        /// <summary>
        /// A number of points to award.
        /// </summary>
        public const string PointsForPurchases_Points = Prefix + ".RewardPoints.PointsForPurchases_Points";

        /// <summary>
        /// An amount of days for awarded points expiration for OrderPlaced event.
        /// </summary>
        public const string PurchasesPointsValidity = Prefix + ".RewardPoints.PurchasesPointsValidity";

        /// <summary>
        /// A minimum order total to earn points (the order total must be greater or equal to this setting).
        /// </summary>
        public const string MinOrderTotalToAwardPoints = Prefix + ".RewardPoints.MinOrderTotalToAwardPoints";

        /// <summary>
        /// A delay before awarded points are activated.
        /// </summary>
        public const string ActivationDelay = Prefix + ".RewardPoints.ActivationDelay";

        /// <summary>
        /// A period identifier of activation delay.
        /// </summary>
        public const string ActivationDelayPeriodId = Prefix + ".RewardPoints.ActivationDelayPeriodId";

        /// <summary>
        /// A value indicating whether to show how much will be earned.
        /// </summary>
        public const string DisplayHowMuchWillBeEarned = Prefix + ".RewardPoints.DisplayHowMuchWillBeEarned";

        /// <summary>
        /// Keys for deducting reward points when a leave runs past its return date.
        /// </summary>
        public static class Leave
        {
            /// <summary>
            /// A leave past the return date for how many hours is considered overdue, Used with OverdueLeaveDeductPoints_Hours.
            /// </summary>
            public const string OverdueLeaveOneHourDefinition = Prefix + ".RewardPoints.Leave.OverdueLeaveOneHourDefinition";

            /// <summary>
            /// If a leave is overdue, how many hours corresponds to the deduction of points.
            /// </summary>
            public const string OverdueLeaveDeductPoints_Hours = Prefix + ".RewardPoints.Leave.OverdueLeaveDeductPoints_Hours";

            /// <summary>
            /// Points deducted for each block of OverdueLeaveDeductPoints_Hours overdue hours.
            /// </summary>
            public const string OverdueLeaveDeductPoints_Points = Prefix + ".RewardPoints.Leave.OverdueLeaveDeductPoints_Points";

            /// <summary>
            /// Overdue hours beyond which OverdueLeaveDeductPoints_AdditionalPoints are also
            /// deducted.
            /// </summary>
            public const string OverdueLeaveDeductPoints_OverHours = Prefix + ".RewardPoints.Leave.OverdueLeaveDeductPoints_OverHours";

            /// <summary>
            /// Extra points deducted on top of the regular deduction once the overdue time passes
            /// OverdueLeaveDeductPoints_OverHours.
            /// </summary>
            public const string OverdueLeaveDeductPoints_AdditionalPoints = Prefix + ".RewardPoints.Leave.OverdueLeaveDeductPoints_AdditionalPoints";
        }
    }
    
    /// <summary>
    /// Switch, signature and template ids for SMS notices. Each template id names a template
    /// registered with the SMS provider.
    /// </summary>
    public static class SmsSender
    {
        /// <summary>
        /// This value is only a suffix and does not include Prefix. Adding it to Prefix +
        /// ".SmsSender" repeats the segment.
        /// </summary>
        public const string SmsSenderPrefix = ".SmsSender";

        /// <summary>
        /// Master switch for sending SMS from the school module.
        /// </summary>
        public const string Enabled = Prefix + ".SmsSender.Enabled";

        /// <summary>
        /// Signature text placed on outgoing messages. It is kept apart from the Tencent Cloud
        /// default signature key.
        /// </summary>
        public const string SmsSign = Prefix + ".SmsSender.SmsSign";

        /// <summary>
        /// Templates for follow-up events.
        /// </summary>
        public static class FollowUp
        {
            /// <summary>
            /// 发送给联系人。追踪事件：开始。物理模板ID。变量：学生姓名、追踪方式、追踪人姓名、联系人姓名。
            /// </summary>
            public const string CreatedToContactPersonTemplateId = Prefix + ".SmsSender.FollowUp.Created.ToContactPersonTemplateId";
        }
        
        /// <summary>
        /// Templates for leave events, split by recipient: contacts, applicant and approver.
        /// </summary>
        public static class Leave
        {
            /// <summary>
            /// Sent to a student's contacts when a leave is created.
            /// </summary>
            public const string CreatedToContactsTemplateId = Prefix + ".SmsSender.Leave.CreatedToContactsTemplateId";
            public const string ExtendedToContactsTemplateId = Prefix + ".SmsSender.Leave.ExtendedToContactsTemplateId";
            /// <summary>
            /// The member and key spell "Templated", so any caller has to use that spelling.
            /// </summary>
            public const string CompletedToContactsTemplatedId = Prefix + ".SmsSender.Leave.CompletedToContactsTemplatedId";

            public const string CreatedToApplicantTemplateId = Prefix + ".SmsSender.Leave.CreatedToApplicantTemplateId";

            /// <summary>
            /// A separate applicant template for leaves created with the auto-close option.
            /// </summary>
            public const string CreatedToApplicantWithAutoCloseTemplateId =
                Prefix + ".SmsSender.Leave.CreatedToApplicantWithAutoCloseTemplateId";

            public const string ExtendedToApplicantTemplateId = Prefix + ".SmsSender.Leave.ExtendedToApplicantTemplateId";
            public const string CompletedToApplicantTemplatedId = Prefix + ".SmsSender.Leave.CompletedToApplicantTemplatedId";
            /// <summary>
            /// The applicant and approver each have their own overdue template.
            /// </summary>
            public const string OverdueToApplicantTemplatedId = Prefix + ".SmsSender.Leave.OverdueToApplicantTemplatedId";
            public const string OverdueToApproverTemplatedId = Prefix + ".SmsSender.Leave.OverdueToApproverTemplatedId";

            /// <summary>
            /// How many minutes before the deadline for the leave to be considered as imminent overdue.
            /// <remark>
            /// Overdue leaves here do not include those that have been sent late, which is what we say here, before the deadline.
            /// </remark>
            /// </summary>
            public const string OverdueLeaveUpcoming_Minutes = Prefix + ".Leave.OverdueLeaveUpcoming_Minutes";

            /// <summary>
            /// Sent to the applicant when a leave is about to become overdue. The warning window
            /// comes from OverdueLeaveUpcoming_Minutes.
            /// </summary>
            public const string OverdueUpcomingToApplicantTemplatedId = Prefix + ".SmsSender.Leave.OverdueUpcomingToApplicantTemplatedId";

            /// <summary>
            /// Templates for when the leave state does not allow the requested action, with a
            /// general template and one for the applicant.
            /// </summary>
            public static class StateNotAvailable
            {
                public const string TemplateId = Prefix + ".SmsSender.Leave.StateNotAvailable.TemplateId";
                public const string ToApplicantTemplateId = Prefix + ".SmsSender.Leave.StateNotAvailable.ToApplicantTemplateId";
            } 
        }

        /// <summary>
        /// Templates for leaving school. The contact person gets one notice while leaving is in
        /// progress and another once the student has left.
        /// </summary>
        public static class LeaveSchool
        {
            public const string LeavingToContactPersonTemplateId =
                Prefix + ".SmsSender.LeaveSchool.LeavingToContactPersonTemplateId";
            
            public const string LeftToContactPersonTemplateId =
                Prefix + ".SmsSender.LeaveSchool.LeftToContactPersonTemplateId";

            public const string ToApplicantTemplateId =
                Prefix + ".SmsSender.LeaveSchool.ToApplicantTemplateId";
        }
        
        /// <summary>
        /// Templates for reward points notices sent to the student or to the owner of the points.
        /// </summary>
        public static class RewardPoints
        {
            public const string ToStudentTemplateId =
                Prefix + ".SmsSender.RewardPoints.ToStudentTemplateId";
            
            public const string ChangedToOwnerTemplateId =
                Prefix + ".SmsSender.RewardPoints.ChangedToOwnerTemplateId";
        }
        
        /// <summary>
        /// Student creation templates, with separate templates for a student given a check-in date.
        /// </summary>
        public static class Student
        {
            /// <summary>
            /// This key is built as Prefix + ".SmsSender" + SmsSenderPrefix, which gives
            /// "School.SmsSender.SmsSender.Student.CreatedToStudentTemplateId".
            /// </summary>
            public const string CreatedToStudentTemplateId = Prefix + ".SmsSender" + SmsSenderPrefix + "." + nameof(Student) + ".CreatedToStudentTemplateId";
            
            /// <summary>
            /// This key has a single ".SmsSender" segment:
            /// "School.SmsSender.Student.CreatedToContactPersonTemplateId".
            /// </summary>
            public const string CreatedToContactPersonTemplateId = Prefix + ".SmsSender." + nameof(Student) + ".CreatedToContactPersonTemplateId";

            
            /// <summary>
            /// Built the same way as CreatedToStudentTemplateId, so it also has a doubled
            /// ".SmsSender" segment.
            /// </summary>
            public const string CreatedWithCheckInDateToStudentTemplateId = Prefix + ".SmsSender" + SmsSenderPrefix + "." + nameof(Student) + ".CreatedWithCheckInDateToStudentTemplateId";
            
            /// <summary>
            /// Built the same way as CreatedToContactPersonTemplateId, with a single ".SmsSender"
            /// segment.
            /// </summary>
            public const string CreatedWithCheckInDateToContactPersonTemplateId = Prefix + ".SmsSender." + nameof(Student) + ".CreatedWithCheckInDateToContactPersonTemplateId";
        }

    }
    
    /// <summary>
    /// Tencent Cloud SMS connection settings. They sit under their own "Sms.TencentCloud" root, not
    /// under "School".
    /// </summary>
    public static class SmsTencentCloudSettings
    {
        /// <summary>
        /// This nested Prefix hides the outer School Prefix inside this class only.
        /// </summary>
        private const string Prefix = "Sms.TencentCloud";
        public const string EndPoint = Prefix + ".EndPoint";
        /// <summary>
        /// The secret id and key are stored as ordinary settings, so where they are kept depends on
        /// the configured setting store.
        /// </summary>
        public const string DefaultSecretId = Prefix + ".DefaultSecretId";
        public const string DefaultSecretKey = Prefix + ".DefaultSecretKey";
        /// <summary>
        /// App id of the SMS application that the template ids and signatures belong to.
        /// </summary>
        public const string DefaultSmsSdkAppid = Prefix + ".DefaultSmsSdkAppid";
        public const string DefaultSign = Prefix + ".DefaultSign";
        public const string DefaultExtendCode = Prefix + ".DefaultExtendCode";
        public const string DefaultSenderId = Prefix + ".DefaultSenderId";
    }
}
