/*
 * Registers the application's named settings with ABP's setting system. These cover reward-point
 * rules, overdue-leave point deductions, SMS provider credentials and message template ids,
 * leaving-school texts, certificate images and wording, and an organization operation type. Define
 * builds every SettingDefinition in a single context.Add call. Each one pairs a key with a string
 * default and with a localized display name, and usually a description, produced by L. Defaults
 * are plain strings, so readers must convert values such as "true", "365" or "30" themselves.
 * Values stored for a tenant or globally take precedence over these defaults when a setting is
 * read.
 */
using Zaltavan.School.Localization;
using Volo.Abp.Localization;
using Volo.Abp.Settings;

namespace Zaltavan.School.Settings;

/// <summary>
/// ABP finds SettingDefinitionProvider subclasses itself and calls Define while it collects setting
/// definitions, so the provider needs no manual registration.
/// </summary>
public class SchoolSettingDefinitionProvider : SettingDefinitionProvider
{
    /// <summary>
    /// Each key is the name that later reads and stored values use, so renaming a key leaves any
    /// value saved under the old name unreachable. The reward-point entries spell out
    /// isVisibleToClients false, isInherited true and isEncrypted false, while entries that omit
    /// these flags take the constructor's defaults. Only the secret-key entry sets isEncrypted
    /// true, so ABP encrypts its stored value and decrypts it on read. The endpoint, extend-code
    /// and sender-id entries default to null, so a read returns null unless a value has been
    /// stored.
    /// </summary>
    public override void Define(ISettingDefinitionContext context)
    {
        // Several defaults are raw string literals whose closing quotes sit at column zero.
        // Because of that, the certificate texts keep their eight leading spaces. In the two
        // description sections, the blank line before the closing quotes leaves exactly one
        // trailing newline. The graduation certificate text contains slots {0} to {5}, so
        // formatting it with string.Format needs six arguments, and fewer would throw a
        // FormatException. The award text, the others text and the serial-number text use only
        // {0}. Entries given only a name, a default and a display name have no description.
        context.Add(
            //奖励积分功能
            new SettingDefinition("School.RewardPoints.Enabled", "true",
                L("DisplayName:RewardPoints.Enabled"),
                L("Description:RewardPoints.Enabled"),
    isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //兑换比
            new SettingDefinition("School.RewardPoints.ExchangeRate", "1",
                L("DisplayName:RewardPoints.ExchangeRate"),
                L("Description:RewardPoints.ExchangeRate"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //积分使用门槛
            new SettingDefinition("School.RewardPoints.MinimumRewardPointsToUse", "0",
                L("DisplayName:RewardPoints.MinimumRewardPointsToUse"),
                L("Description:RewardPoints.MinimumRewardPointsToUse"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //积分使用上限
            new SettingDefinition("School.RewardPoints.MaximumRewardPointsToUsePerOrder", "0",
                L("DisplayName:RewardPoints.MaximumRewardPointsToUsePerOrder"),
                L("Description:RewardPoints.MaximumRewardPointsToUsePerOrder"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //注册赠送积分
            new SettingDefinition("School.RewardPoints.EnabledForRegistration", "true",
                L("DisplayName:RewardPoints.EnabledForRegistration"),
                L("Description:RewardPoints.EnabledForRegistration"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //注册时赠送的积分
            new SettingDefinition("School.RewardPoints.PointsForRegistration", "100",
                L("DisplayName:RewardPoints.PointsForRegistration"),
                L("Description:RewardPoints.PointsForRegistration"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //注册赠送积分的有效期（天）
            new SettingDefinition("School.RewardPoints.RegistrationPointsValidity", "365",
                L("DisplayName:RewardPoints.RegistrationPointsValidity"),
                L("Description:RewardPoints.RegistrationPointsValidity"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //消费赠送积分
            new SettingDefinition("School.RewardPoints.PointsForPurchases_Amount", "10",
                L("DisplayName:RewardPoints.PointsForPurchases_Amount"),
                L("Description:RewardPoints.PointsForPurchases_Amount"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //消费赠送积分
            new SettingDefinition("School.RewardPoints.PointsForPurchases_Points", "1",
                L("DisplayName:RewardPoints.PointsForPurchases_Points"),
                L("Description:RewardPoints.PointsForPurchases_Points"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //消费赠送积分的有效期（天）
            new SettingDefinition("School.RewardPoints.PurchasesPointsValidity", "15",
                L("DisplayName:RewardPoints.PurchasesPointsValidity"),
                L("Description:RewardPoints.PurchasesPointsValidity"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //获取未使用积分的最低订单总额
            new SettingDefinition("School.RewardPoints.MinOrderTotalToAwardPoints", "0",
                L("DisplayName:RewardPoints.MinOrderTotalToAwardPoints"),
                L("Description:RewardPoints.MinOrderTotalToAwardPoints"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //奖励积分激活延迟
            new SettingDefinition("School.RewardPoints.ActivationDelay", "0",
                L("DisplayName:RewardPoints.ActivationDelay"),
                L("Description:RewardPoints.ActivationDelay"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            new SettingDefinition("School.RewardPoints.ActivationDelayPeriodId", "1",
                L("DisplayName:RewardPoints.ActivationDelayPeriodId"),
                L("Description:RewardPoints.ActivationDelayPeriodId"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //显示预计将收到多少奖励积分
            new SettingDefinition("School.RewardPoints.DisplayHowMuchWillBeEarned", "true",
                L("DisplayName:RewardPoints.DisplayHowMuchWillBeEarned"),
                L("Description:RewardPoints.DisplayHowMuchWillBeEarned"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            new SettingDefinition("School.RewardPoints.Leave.OverdueLeaveOneHourDefinition", "0",
                L("DisplayName:RewardPoints.Leave.OverdueLeaveOneHourDefinition"),
                L("Description:RewardPoints.Leave.OverdueLeaveOneHourDefinition"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            //逾期离校扣除积分
            new SettingDefinition("School.RewardPoints.Leave.OverdueLeaveDeductPoints_Hours", "1",
                L("DisplayName:RewardPoints.Leave.OverdueLeaveDeductPoints_Hours"),
                L("Description:RewardPoints.Leave.OverdueLeaveDeductPoints_Hours"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            new SettingDefinition("School.RewardPoints.Leave.OverdueLeaveDeductPoints_Points", "1",
                L("DisplayName:RewardPoints.Leave.OverdueLeaveDeductPoints_Points"),
                L("Description:RewardPoints.Leave.OverdueLeaveDeductPoints_Points"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            new SettingDefinition("School.RewardPoints.Leave.OverdueLeaveDeductPoints_OverHours", "3",
                L("DisplayName:RewardPoints.Leave.OverdueLeaveDeductPoints_OverHours"),
                L("Description:RewardPoints.Leave.OverdueLeaveDeductPoints_OverHours"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
            new SettingDefinition("School.RewardPoints.Leave.OverdueLeaveDeductPoints_AdditionalPoints", "5",
                L("DisplayName:RewardPoints.Leave.OverdueLeaveDeductPoints_AdditionalPoints"),
                L("Description:RewardPoints.Leave.OverdueLeaveDeductPoints_AdditionalPoints"),
                isVisibleToClients: false,
                isInherited: true,
                isEncrypted: false
            ),
                // Tencent Cloud Sms Settings

    new SettingDefinition("Sms.TencentCloud.EndPoint",
        null,
        L("EndPoint")),
            new SettingDefinition("Sms.TencentCloud.DefaultSecretId",
                "YOUR_TENCENT_CLOUD_SECRET_ID",
                L("DefaultSecretId"),
                null,
                isVisibleToClients: false
            ),
            new SettingDefinition("Sms.TencentCloud.DefaultSecretKey",
                "YOUR_TENCENT_CLOUD_SECRET_KEY",
                L("DefaultSecretKey"),
                null,
                isVisibleToClients: false,
                isEncrypted: true
            ),
            new SettingDefinition("Sms.TencentCloud.DefaultSmsSdkAppid",
                "YOUR_SMS_SDK_APP_ID",
                L(""),
                null,
                isVisibleToClients: false
            ),
            new SettingDefinition("Sms.TencentCloud.DefaultSign",
                "星河学苑",
                L("DefaultSign"),
                null,
                isVisibleToClients: false
            ),
              new SettingDefinition("Sms.TencentCloud.DefaultExtendCode",
            null,
            L("DefaultExtendCode")),

        new SettingDefinition("Sms.TencentCloud.DefaultSenderId",
            null,
            L("DefaultSenderId")),

            new SettingDefinition("School.SmsSender.Enabled",
                "true",
                L("SmsSenderEnabled"),
                null),

            //入校短信
            new SettingDefinition("School.SmsSender.SmsSender.Student.CreatedToStudentTemplateId",
                "928799",
                L("CreatedToStudentTemplateId"),
                null),
            new SettingDefinition("School.SmsSender.Student.CreatedToContactPersonTemplateId",
                "928800",
                L("CreatedToContactPersonTemplateId"),
                null),

            new SettingDefinition("School.SmsSender.SmsSender.Student.CreatedWithCheckInDateToStudentTemplateId",
                "929672",
                 L("CreatedWithCheckInDateToStudentTemplateId"),
                 null),

            new SettingDefinition("School.SmsSender.Student.CreatedWithCheckInDateToContactPersonTemplateId",
                "929669",
                L("SmsSender:Student:CreatedWithCheckInDateToContactPersonTemplateId"),
                null),

            new SettingDefinition(
                "School.SmsSender.Leave.CreatedToContactsTemplateId",
                "184954",
                L("SmsSender:Leave:CreatedToContactsTemplateId"),
                null
            ),

            new SettingDefinition(
                "School.SmsSender.Leave.ExtendedToContactsTemplateId",
                "215393",
                L("SmsSender:Leave:ExtendedToContactsTemplateId"),
                null
            ),

            new SettingDefinition(
                "School.SmsSender.Leave.CompletedToContactsTemplatedId",
                "323868",
                L("SmsSender:Leave:CompletedToContactsTemplatedId"),
                null
            ),

            new SettingDefinition(
                "School.SmsSender.Leave.CreatedToApplicantTemplateId",
                "945616",
                L("SmsSender:Leave:CreatedToApplicantTemplateId")
            ),

            new SettingDefinition(
                "School.SmsSender.Leave.CreatedToApplicantWithAutoCloseTemplateId",
                "1647251",
                L("SmsSender:Leave:CreatedToApplicantWithAutoCloseTemplateId"),
                null
            ),

            new SettingDefinition(
                "School.SmsSender.Leave.OverdueToApplicantTemplatedId",
                "701794",
            L("DisplayName:SmsSender:Leave:OverdueToApplicantTemplatedId"),
            L("Description:SmsSender:Leave:OverdueToApplicantTemplatedId")
            ),

            new SettingDefinition(
                  "School.SmsSender.Leave.OverdueToApproverTemplatedId",
                "188575",
            L("DisplayName:SmsSender:Leave:OverdueToApproverTemplatedId"),
            L("Description:SmsSender:Leave:OverdueToApproverTemplatedId")
            ),

            new SettingDefinition(
                "School.Leave.OverdueLeaveUpcoming_Minutes",
                "30",
            L("DisplayName:SmsSender:Leave:OverdueLeaveUpcoming_Minutes"),
            L("Description:SmsSender:Leave:OverdueLeaveUpcoming_Minutes")
            ),

            new SettingDefinition(
                  "School.SmsSender.Leave.OverdueUpcomingToApplicantTemplatedId",
                "945617",
            L("DisplayName:SmsSender:Leave:OverdueUpcomingToApplicantTemplatedId"),
            L("Description:SmsSender:Leave:OverdueUpcomingToApplicantTemplatedId")
            ),
            //离校
            new SettingDefinition(
                "School.SmsSender.LeaveSchool.ToApplicantTemplateId",
                "499929",
            L("DisplayName:SmsSender:LeaveSchool:ToApplicantTemplateId"),
            L("Description:SmsSender:LeaveSchool:ToApplicantTemplateId")
            ),
             new SettingDefinition(
                "School.SmsSender.LeaveSchool.LeavingToContactPersonTemplateId",
                "500163",
            L("DisplayName:SmsSender:LeaveSchool:LeavingToContactPersonTemplateId"),
            L("Description:SmsSender:LeaveSchool:LeavingToContactPersonTemplateId")
            ),
             new SettingDefinition(
                "School.SmsSender.LeaveSchool.LeftToContactPersonTemplateId",
                "1209747",
            L("DisplayName:SmsSender:LeaveSchool:LeftToContactPersonTemplateId"),
            L("Description:SmsSender:LeaveSchool:LeftToContactPersonTemplateId")

            ),

            //离校描述
            new SettingDefinition(
                "School.LeaveSchool.Description.Section1",
                """
白驹过隙，日光荏苒。惊风飘白日，光景西驰流。
人生天地之间，若白驹过隙，忽然而已。
指缝很宽，时间太瘦，悄悄从指缝间溜走。
时光在流逝，从不停歇；万物在更新，而我们在成长。
时间流逝了，匆匆的流逝了。走得那么无影无踪，就像荷叶上的露珠，滑落到水里的瞬间，那么快捷那么干脆。
日月如梭，文籍如海，探讨不及，朱黄敢怠。
但见时光流似箭，岂知天道曲如弓。
风尘天外飞沙，日月窗间过马，风俗扫地伤王化，谁正人伦大雅。
以梦为马，执笔为梦，不负韶华。

""",
                L("DisplayName:LeaveSchool:Description:Section1"),
                L("Description:LeaveSchool:Description:Section1")
            ),

            new SettingDefinition(
                "School.LeaveSchool.Description.Section2", """
星河学苑，祝你在接下的征程里志满意得！
星河学苑，祝你金榜题名！
星河学苑，为你艺路护航。
星河学苑，赋能于人，始终艺术。
星河学苑，用心教育，见证美满。

""",
                L("DisplayName:LeaveSchool:Description:Section2"),
                L("Description:LeaveSchool:Description:Section2")
            ),

    //证书描述

            new SettingDefinition(
                "School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Graduation",
                """
        学生 {0} 于 {1} 年 {2} 月 至 {3} 年 {4} 月， 在 星河学苑 {5} 学习， 修完教学计划规定的全部课程， 成绩合格， 准予结业。
""",
                L("DisplayName:LeaveSchool:Description:GraduationCertificateDescriptionPlaceHolder"),
                L("Description:LeaveSchool:Description:GraduationCertificateDescriptionPlaceHolder")
            ),

            new SettingDefinition("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Award",
"""
        {0} 祝贺你完成学习任务， 由于你在“安全暑假，阳光向上”安全主题活动中积极参与， 主动学习， 成绩优异， 表现突出。
"""
            ,
            L("DisplayName:LeaveSchool:Description:AwardCertificateDescriptionPlaceHolder"),
                L("Description:LeaveSchool:Description:AwardCertificateDescriptionPlaceHolder")),

            new SettingDefinition("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Others",
"""
        {0} 祝贺你完成学习任务， 由于你在“安全暑假，阳光向上”安全主题活动中积极参与， 主动学习， 成绩优异， 表现突出。
"""
            ,
            L("DisplayName:LeaveSchool:Description:OtherCertificateDescriptionPlaceHolder"),
                L("Description:LeaveSchool:Description:OtherCertificateDescriptionPlaceHolder")),

        //证书背景图
        new SettingDefinition(
                "School.LeaveSchool.CertificateBackgroundImage.Graduation",
                "certificate-of-completion-bg.png",
                L("DisplayName:LeaveSchool:Certificate:CertificateBackgroundImage.Graduation"),
                L("Description:LeaveSchool:Certificate:CertificateBackgroundImage.Graduation")
            ),
        new SettingDefinition(
                "School.LeaveSchool.CertificateBackgroundImage.Award",
                "certificate-of-completion-bg.png",
                L("DisplayName:LeaveSchool:Certificate:CertificateBackgroundImage.Award"),
                L("Description:LeaveSchool:Certificate:CertificateBackgroundImage.Award")
            ),
        new SettingDefinition(
                "School.LeaveSchool.CertificateBackgroundImage.Others",
                "certificate-of-completion-bg.png",
                L("DisplayName:LeaveSchool:Certificate:CertificateBackgroundImage.Others"),
                L("Description:LeaveSchool:Certificate:CertificateBackgroundImage.Others")
            ),

        //证书印章图
        new SettingDefinition(
            "School.LeaveSchool.CertificateStampImage",
            "xinghe-stamp1.png",
            L("DisplayName:LeaveSchool:Certificate:CertificateStampImage"),
                L("Description:LeaveSchool:Certificate:CertificateStampImage")),

         //颁发机构
         new SettingDefinition(
            "School.LeaveSchool.CertificateIssuingAuthority",
            "星河学苑东城分部",
            L("DisplayName:LeaveSchool:Certificate:CertificateIssuingAuthority"),
                L("Description:LeaveSchool:Certificate:CertificateIssuingAuthority")),

          new SettingDefinition(
            "School.LeaveSchool.CertificateSerialNumber",
            "证书编号：{0}",
            L("DisplayName:LeaveSchool:Certificate:CertificateSerialNumber"),
                L("Description:LeaveSchool:Certificate:CertificateSerialNumber")),
                //请假短信

                 new SettingDefinition(
                "School.SmsSender.Leave.ExtendedToApplicantTemplateId",
                "947836",
                L("SmsSender:Leave:ExtendedToApplicantTemplateId"),
                null
            ),
            new SettingDefinition(
                "School.SmsSender.Leave.CompletedToApplicantTemplatedId",
                "947840",
                L("SmsSender:Leave:CompletedToApplicantTemplatedId"),
                null
            ),
        new SettingDefinition(
                "School.SmsSender.RewardPoints.ChangedToOwnerTemplateId",
                "685507",
            L("DisplayName:SmsSender:RewardPoints:ChangedToOwnerTemplateId"),
            L("Description:SmsSender:RewardPoints:ChangedToOwnerTemplateId")
            ),
        new SettingDefinition(
               "School.SmsSender.FollowUp.Created.ToContactPersonTemplateId",
               "1098980",
           L("DisplayName:SmsSender:FollowUp:CreatedToContactPersonTemplateId"),
           L("Description:SmsSender:FollowUp:CreatedToContactPersonTemplateId")
           ),
          new SettingDefinition(
                "School.OrganizationOperationType",
                "Shop",
               L("DisplayName:OrganizationOperationType:OperationType"),
           L("Description:OrganizationOperationType:OperationType")
           )
        );
    }

    /// <summary>
    /// Wraps a resource key in a LocalizableString bound to SchoolResource. The text is looked up
    /// only when it is displayed, so a key missing from the resource files is not rejected here,
    /// and a standard string localizer then shows the key itself.
    /// </summary>
    private static LocalizableString L(string name)
    {
        // Create stores only the resource type and the key, and no localizer is called while
        // Define runs.
        return LocalizableString.Create<SchoolResource>(name);
    }
}
