/*
 * Sends Tencent Cloud SMS notices when a student's leave-school record is created or updated. It
 * has two handlers, one for LeaveSchoolCreatedEto and one for LeaveSchoolUpdatedEto, whose bodies
 * are identical apart from the event type. Each handler opens its own unit of work, builds Tencent
 * credential and SMS options from settings, switches to the event's tenant and looks up the
 * student by ID. From the student it takes the applicant's phone number, name and check-in date,
 * counts the whole days between check-in and checkout, and collects the phone numbers of the
 * student's primary contact people. It then sends at most one message to the applicant and one per
 * distinct contact number. Each send is gated by the global SMS-enabled setting and the event's
 * own flags, and the unit of work is completed last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.CmsKit.Newsletters;
using Volo.CmsKit;
using Microsoft.Extensions.Localization;
using Zaltavan.School.Localization;
using Zaltavan.School.Settings;
using Volo.Abp.PermissionManagement.Identity;
using Volo.Abp.Data;
using EasyAbp.Abp.TencentCloud.Common;
using Volo.Abp.Settings;
using EasyAbp.Abp.TencentCloud.Sms;
using Volo.Abp.Sms;
using Microsoft.Extensions.Logging;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Zaltavan.School.Students;
using Zaltavan.School.Contacts;
using Zaltavan.School.Approvals;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace Zaltavan.School.Notifications
{
    /// <summary>
    /// Implements two event handler interfaces, so the distributed event bus routes both the
    /// created and the updated events to this one transient class.
    /// </summary>
    public class QCloudLeaveSchoolSmsSender :
    IDistributedEventHandler<LeaveSchoolCreatedEto>,
    IDistributedEventHandler<LeaveSchoolUpdatedEto>,
    ITransientDependency
    {

        private readonly IStudentRepository _studentRepository;
        private readonly IContactPersonRepository _contactPersonRepository;
        private readonly IApproverRepository _approverRepository;
        private readonly IRepository<IdentityUser, Guid> _appUserRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IStringLocalizer<SchoolResource> _localizer;
        private readonly ICurrentTenant _currentTenant;
        private readonly IAsyncQueryableExecuter _asyncExecuter;
        private readonly ISettingProvider _settingProvider;
        private readonly ISmsSender _smsSender;
        private readonly ILogger _logger;

        public QCloudLeaveSchoolSmsSender(
            IStudentRepository studentRepository,
            IContactPersonRepository contactPersonRepository,
            IApproverRepository approverRepository,
            IRepository<IdentityUser, Guid> appUserRepository,
            IStringLocalizer<SchoolResource> localizer,
            ICurrentTenant currentTenant,
            IAsyncQueryableExecuter asyncExecuter,
            IUnitOfWorkManager unitOfWorkManager,
            ISettingProvider settingProvider,
            ISmsSender smsSender,
            ILogger<QCloudLeaveSchoolSmsSender> logger)

        {
            _studentRepository = studentRepository;
            _contactPersonRepository = contactPersonRepository;
            _approverRepository = approverRepository;
            _appUserRepository = appUserRepository;
            _localizer = localizer;
            _currentTenant = currentTenant;
            _asyncExecuter = asyncExecuter;
            _unitOfWorkManager = unitOfWorkManager;
            _settingProvider = settingProvider;
            _smsSender = smsSender;
            _logger = logger;
        }


        /// <summary>
        /// Handles the created event. The applicant and the contacts are gated independently, so
        /// one event can send to either group, both or neither. Credential settings are read before
        /// the tenant switch, while the enabled flag and template IDs are read after it and so
        /// resolve for eventData.TenantId.
        /// </summary>
        public async Task HandleEventAsync(LeaveSchoolCreatedEto eventData)
        {
            // Opens a new unit of work separate from any ambient one. It is committed only by
            // CompleteAsync at the end, so an exception while querying or sending leaves it
            // uncompleted.
            using (var uow = _unitOfWorkManager.Begin(requiresNew: true))
            {
                var secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
                var secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
                var appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
                var sign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");

                // A null or empty setting leaves the matching option at the default of the newly
                // constructed object.
                var commonOptions = new AbpTencentCloudCommonOptions();
                if (!string.IsNullOrEmpty(secretId))
                {
                    commonOptions.SecretId = secretId;
                }

                if (!string.IsNullOrEmpty(secretKey))
                {
                    commonOptions.SecretKey = secretKey;
                }

                var smsOptions = new AbpTencentCloudSmsOptions();
                if (!string.IsNullOrEmpty(appid))
                {
                    smsOptions.DefaultSmsSdkAppid = appid;
                }

                if (!string.IsNullOrEmpty(sign))
                {
                    smsOptions.DefaultSign = sign;
                }

                // Queries and setting reads in this block run as the event's tenant. The prior
                // tenant is restored when the scope is disposed.
                using (_currentTenant.Change(eventData.TenantId))
                {

                    // These are the values the messages use when the student ID is empty: an empty
                    // phone number (so no applicant message), an empty name, zero days and no
                    // check-in date.
                    var phoneNumber = string.Empty;
                    var applicantFullName = string.Empty;
                    var studyDays = 0;
                    DateTime? checkinDate = null;
                    var contactPeoplePhoneNumbers = new List<string>();

                    // Guid.Empty is treated as no student, and the lookup is skipped entirely.
                    if (eventData.StudentId != Guid.Empty)
                    {
                        var studentQueryable = (await _studentRepository.GetQueryableAsync())
                                .Where(s => s.Id == eventData.StudentId);
                        // FirstOrDefaultAsync yields null when no student has this ID, which is
                        // why the next reads use the null-conditional operator. Phone and name
                        // then become null, and the IsNullOrEmpty check below treats null like
                        // empty.
                        var student = await _asyncExecuter.FirstOrDefaultAsync(studentQueryable);
                        phoneNumber = student?.PhoneNumber;
                        applicantFullName = student?.FullName;
                        checkinDate = student?.CheckInDate;
                        if (student != null)
                        {
                            if (student.CheckInDate != null)
                            {
                                // Study days are the whole days from check-in to the event's
                                // checkout, truncated toward zero by TimeSpan.Days. For example, a
                                // check-in at 08:00 and a checkout three days and ten hours later
                                // gives 3. A checkout before check-in gives zero or a negative
                                // count. Without a check-in date the count stays 0.
                                var daysSpan = new TimeSpan(eventData.CheckoutTime.Ticks - student.CheckInDate.Value.Ticks);
                                studyDays = daysSpan.Days;
                            }
                            // Only primary contacts of this student with a non-empty phone number
                            // are collected. AddIfNotContains drops exact string duplicates,
                            // compared before any country code is added.
                            var contactPersonQueryable = (await _contactPersonRepository.GetQueryableAsync())
                                .Where(cp => cp.StudentId == student.Id && cp.IsPrimary == true);
                            var contactPeople = await _asyncExecuter.ToListAsync(contactPersonQueryable);
                            foreach (var cp in contactPeople)
                            {
                                if (!string.IsNullOrEmpty(cp.PhoneNumber))
                                {
                                    contactPeoplePhoneNumbers.AddIfNotContains(cp.PhoneNumber);
                                }
                            }

                        }

                    }


                    var smsSenderEnabled = await _settingProvider.GetAsync<bool>(SchoolSettings.SmsSender.Enabled);
                    // Read even when no applicant message follows. If the setting is unset this is
                    // null, and it is passed through unchanged.
                    var templateId = await _settingProvider.GetOrNullAsync(SchoolSettings.SmsSender.LeaveSchool.ToApplicantTemplateId);
                    // The applicant message needs three things: SMS enabled, a non-empty student
                    // phone number, and IsSendSmsToApplicant set on the event.
                    if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber) && eventData.IsSendSmsToApplicant)
                    {
                        // Numbers without a "+" country code get +86 prepended. Numbers that
                        // already have one are left as they are.
                        if (!phoneNumber.StartsWith("+"))
                        {
                            phoneNumber = "+86" + phoneNumber;
                        }

                        // The body is a fixed text. The template ID, the option objects and the
                        // parameters ride in Properties under fixed keys, with the options keyed
                        // by their type names.
                        var smsMessage = new SmsMessage(phoneNumber, "placeholder");
                        smsMessage.Properties.Add("TemplateID", templateId);
                        smsMessage.Properties.Add(nameof(AbpTencentCloudCommonOptions), commonOptions);
                        smsMessage.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                        // There are three positional template parameters: the applicant name, the
                        // check-in date as yyyy/MM/dd (null when the student has none), and the
                        // study-day count as text.
                        smsMessage.Properties.Add("TemplateParamSet", new string[] { applicantFullName, checkinDate?.ToString("yyyy/MM/dd"), studyDays.ToString() });
                        await _smsSender.SendAsync(smsMessage);
                        _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveSchoolCreatedEto)} sms for {applicantFullName} with applicant phone number {phoneNumber} items on {DateTime.Now}");

                    }

                    // A checkout still in the future, compared with the local clock, selects the
                    // leaving contact template. A checkout now or in the past selects the left
                    // template. The choice is made once and shared by every contact message.
                    var toContactsTemplateId = eventData.CheckoutTime > DateTime.Now ?
                        await _settingProvider.GetOrNullAsync(SchoolSettings.SmsSender.LeaveSchool.LeavingToContactPersonTemplateId)
                        : await _settingProvider.GetOrNullAsync(SchoolSettings.SmsSender.LeaveSchool.LeftToContactPersonTemplateId);


                    // Contact messages are gated separately from the applicant message, by
                    // IsSendSmsToApplicantParents and by having at least one collected number.
                    // Contacts can therefore be texted even when the student has no phone number.
                    if (smsSenderEnabled && contactPeoplePhoneNumbers.Count > 0 && eventData.IsSendSmsToApplicantParents)
                    {
                        // The prefix is written back into the list before sending, so the log line
                        // below shows each number as it was sent.
                        for (int i = 0; i < contactPeoplePhoneNumbers.Count; i++)
                        {
                            if (!contactPeoplePhoneNumbers[i].StartsWith("+"))
                            {
                                contactPeoplePhoneNumbers[i] = "+86" + contactPeoplePhoneNumbers[i];
                            }
                        }

                        foreach (var contactPersonPhoneNumber in contactPeoplePhoneNumbers)
                        {

                            var smsMessage = new SmsMessage(contactPersonPhoneNumber, "placeholder");
                            smsMessage.Properties.Add("TemplateID", toContactsTemplateId);
                            smsMessage.Properties.Add(nameof(AbpTencentCloudCommonOptions), commonOptions);
                            smsMessage.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                            // Five positional parameters: the applicant name, the check-in date as
                            // yyyy/MM/dd or null, the study days, the applicant name again, and
                            // the checkout as MM/dd. The template fills placeholders by position,
                            // so this order must be kept.
                            smsMessage.Properties.Add("TemplateParamSet", new string[] { applicantFullName, checkinDate?.ToString("yyyy/MM/dd"), studyDays.ToString(), applicantFullName, eventData.CheckoutTime.ToString("MM/dd") });
                            // Sends are awaited one by one. An exception stops the remaining sends
                            // and skips CompleteAsync.
                            await _smsSender.SendAsync(smsMessage);
                            _logger.LogInformation($"Tenant {eventData.TenantId}, sent a LeaveCreatedEto sms for {applicantFullName} with contact person {contactPersonPhoneNumber} items on {DateTime.Now}");
                        }

                    }
                }
                // Commits the unit of work whether or not any message went out.
                await uow.CompleteAsync();

            }
        }

        /// <summary>
        /// Handles the update event with the same lookup, gating, templates and parameters as the
        /// created handler, so every update can send the applicant and contact messages again. A
        /// change to the message format in one handler needs the same change in the other to keep
        /// both events consistent.
        /// </summary>
        public async Task HandleEventAsync(LeaveSchoolUpdatedEto eventData)
        {
            // Opens its own unit of work, committed only at the end, just as the created handler
            // does.
            using (var uow = _unitOfWorkManager.Begin(requiresNew: true))
            {
                var secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
                var secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
                var appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
                var sign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");

                var commonOptions = new AbpTencentCloudCommonOptions();
                if (!string.IsNullOrEmpty(secretId))
                {
                    commonOptions.SecretId = secretId;
                }

                if (!string.IsNullOrEmpty(secretKey))
                {
                    commonOptions.SecretKey = secretKey;
                }

                var smsOptions = new AbpTencentCloudSmsOptions();
                if (!string.IsNullOrEmpty(appid))
                {
                    smsOptions.DefaultSmsSdkAppid = appid;
                }

                if (!string.IsNullOrEmpty(sign))
                {
                    smsOptions.DefaultSign = sign;
                }

                // Everything from the student lookup to the sends runs as the event's tenant. The
                // credential settings above were read before this switch.
                using (_currentTenant.Change(eventData.TenantId))
                {
                    var phoneNumber = string.Empty;
                    var applicantFullName = string.Empty;
                    var studyDays = 0;
                    DateTime? checkinDate = null;
                    var contactPeoplePhoneNumbers = new List<string>();

                    if (eventData.StudentId != Guid.Empty)
                    {
                        var studentQueryable = (await _studentRepository.GetQueryableAsync())
                                .Where(s => s.Id == eventData.StudentId);
                        // Null when no student matches. The null-conditional reads then leave
                        // phone and name null, so only the contact path could still run, and it
                        // finds no numbers.
                        var student = await _asyncExecuter.FirstOrDefaultAsync(studentQueryable);
                        phoneNumber = student?.PhoneNumber;
                        applicantFullName = student?.FullName;
                        checkinDate = student?.CheckInDate;

                        if (student != null)
                        {
                            if (student.CheckInDate != null)
                            {
                                // Uses the checkout time carried by the update event. A changed
                                // checkout therefore changes both the day count and, below, which
                                // contact template is picked.
                                var daysSpan = new TimeSpan(eventData.CheckoutTime.Ticks - student.CheckInDate.Value.Ticks);
                                studyDays = daysSpan.Days;
                            }
                            var contactPersonQueryable = (await _contactPersonRepository.GetQueryableAsync())
                                .Where(cp => cp.StudentId == student.Id && cp.IsPrimary == true);
                            var contactPeople = await _asyncExecuter.ToListAsync(contactPersonQueryable);
                            foreach (var cp in contactPeople)
                            {
                                if (!string.IsNullOrEmpty(cp.PhoneNumber))
                                {
                                    contactPeoplePhoneNumbers.AddIfNotContains(cp.PhoneNumber);
                                }
                            }

                        }

                    }


                    // The enabled flag is read per event, so turning the setting off stops later
                    // sends without a restart.
                    var smsSenderEnabled = await _settingProvider.GetAsync<bool>(SchoolSettings.SmsSender.Enabled);
                    var templateId = await _settingProvider.GetOrNullAsync(SchoolSettings.SmsSender.LeaveSchool.ToApplicantTemplateId);
                    if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber) && eventData.IsSendSmsToApplicant)
                    {
                        if (!phoneNumber.StartsWith("+"))
                        {
                            phoneNumber = "+86" + phoneNumber;
                        }

                        var smsMessage = new SmsMessage(phoneNumber, "placeholder");
                        smsMessage.Properties.Add("TemplateID", templateId);
                        smsMessage.Properties.Add(nameof(AbpTencentCloudCommonOptions), commonOptions);
                        smsMessage.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                        smsMessage.Properties.Add("TemplateParamSet", new string[] { applicantFullName, checkinDate?.ToString("yyyy/MM/dd"), studyDays.ToString() });
                        await _smsSender.SendAsync(smsMessage);
                        _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveSchoolCreatedEto)} sms for {applicantFullName} with applicant phone number {phoneNumber} items on {DateTime.Now}");

                    }

                    // Evaluated against the local clock at handling time. The same update handled
                    // before or after its checkout moment picks different templates.
                    var toContactsTemplateId = eventData.CheckoutTime > DateTime.Now ?
                        await _settingProvider.GetOrNullAsync(SchoolSettings.SmsSender.LeaveSchool.LeavingToContactPersonTemplateId)
                        : await _settingProvider.GetOrNullAsync(SchoolSettings.SmsSender.LeaveSchool.LeftToContactPersonTemplateId);


                    // Needs IsSendSmsToApplicantParents on the update event and at least one
                    // collected primary-contact number.
                    if (smsSenderEnabled && contactPeoplePhoneNumbers.Count > 0 && eventData.IsSendSmsToApplicantParents)
                    {
                        // Numbers without a leading plus get +86 prepended in place. Numbers that
                        // already have one are left alone.
                        for (int i = 0; i < contactPeoplePhoneNumbers.Count; i++)
                        {
                            if (!contactPeoplePhoneNumbers[i].StartsWith("+"))
                            {
                                contactPeoplePhoneNumbers[i] = "+86" + contactPeoplePhoneNumbers[i];
                            }
                        }

                        foreach (var contactPersonPhoneNumber in contactPeoplePhoneNumbers)
                        {
                            var smsMessage = new SmsMessage(contactPersonPhoneNumber, "placeholder");
                            smsMessage.Properties.Add("TemplateID", toContactsTemplateId);
                            smsMessage.Properties.Add(nameof(AbpTencentCloudCommonOptions), commonOptions);
                            smsMessage.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                            // The same five-value parameter array as for created events, with the
                            // check-in date null when the student has none.
                            smsMessage.Properties.Add("TemplateParamSet", new string[] { applicantFullName, checkinDate?.ToString("yyyy/MM/dd"), studyDays.ToString(), applicantFullName, eventData.CheckoutTime.ToString("MM/dd") });
                            await _smsSender.SendAsync(smsMessage);
                            _logger.LogInformation($"Tenant {eventData.TenantId}, sent a LeaveCreatedEto sms for {applicantFullName} with contact person {contactPersonPhoneNumber} items on {DateTime.Now}");
                        }

                    }
                }
                // Completes the unit of work after any sends, including when none happened.
                await uow.CompleteAsync();

            }
        }
    }
}
