/*
 * Turns five kinds of distributed leave events into SMS messages sent through the Tencent Cloud
 * provider. Each handler opens a new unit of work, builds per-message credential and SMS options
 * from settings, switches to the event's tenant, finds the applicant student by ApplicantId and
 * gathers recipient numbers. Created, extended and completed events also reach the student's
 * primary contacts, overdue events reach class advisers and the leave's approvers, and
 * upcoming-overdue events reach only the applicant. Nothing is sent unless
 * School.SmsSender.Enabled is true, and each message carries a template id and positional template
 * values as properties.
 */
using EasyAbp.Abp.TencentCloud.Common;
using EasyAbp.Abp.TencentCloud.Sms;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zaltavan.School.Approvals;
using Zaltavan.School.Classes;
using Zaltavan.School.Contacts;
using Zaltavan.School.Localization;
using Zaltavan.School.Staffs;
using Zaltavan.School.Students;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Identity;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Settings;
using Volo.Abp.Sms;
using Volo.Abp.Uow;

namespace Zaltavan.School.Notifications;

/// <summary>
/// Registered as a transient dependency, so the container builds a fresh instance each time it is
/// resolved; no per-event state lives on the instance, because every handler keeps its numbers and
/// lists in locals.
/// </summary>
public class QCloudLeaveSmsSender :
    IDistributedEventHandler<LeaveCreatedEto>,
    IDistributedEventHandler<LeaveExtendedEto>,
    IDistributedEventHandler<LeaveCompletedEto>,
    IDistributedEventHandler<LeaveOverdueEto>,
    IDistributedEventHandler<LeaveUpcomingOverdueEto>,
    ITransientDependency
{
    /// <summary>
    /// Queried by AppUserId, not by Id, so the event's ApplicantId has to be an identity user id
    /// for a student to be found.
    /// </summary>
    private readonly IStudentRepository _studentRepository;
    /// <summary>
    /// Queried for contacts of the applicant's student that have IsPrimary set; only the created,
    /// extended and completed handlers use it.
    /// </summary>
    private readonly IContactPersonRepository _contactPersonRepository;
    /// <summary>
    /// Used only by the overdue handler to list the staff linked to the student's class; of these,
    /// only rows with IsClassAdviser lead to a message.
    /// </summary>
    private readonly IClassStaffRepository _classStaffRepository;
    /// <summary>
    /// Used only by the overdue handler; rows whose ApprovalId equals the event's LeaveId name the
    /// users who approve that leave.
    /// </summary>
    private readonly IApproverRepository _approverRepository;
    /// <summary>
    /// Turns a ClassStaff row's StaffId into the staff record whose PhoneNumber is messaged.
    /// </summary>
    private readonly IStaffRepository _staffRepository;
    /// <summary>
    /// Loads identity users so that an approver's own account phone number can be messaged in the
    /// overdue handler.
    /// </summary>
    private readonly IRepository<IdentityUser, Guid> _appUserRepository;
    /// <summary>
    /// Each handler begins a new unit of work with it and completes it only after every send has
    /// finished.
    /// </summary>
    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IStringLocalizer<SchoolResource> _localizer;
    /// <summary>
    /// Switched to the event's TenantId so that repository queries and setting reads made inside
    /// the switch see that tenant's data and values.
    /// </summary>
    private readonly ICurrentTenant _currentTenant;
    /// <summary>
    /// Runs the repository queryables asynchronously through FirstOrDefaultAsync and ToListAsync
    /// instead of enumerating them synchronously.
    /// </summary>
    private readonly IAsyncQueryableExecuter _asyncExecuter;
    /// <summary>
    /// Supplies the credential overrides, the School.SmsSender.Enabled flag, the per-event template
    /// ids and the overdue point values; what it returns depends on which tenant is current at the
    /// moment of each read.
    /// </summary>
    private readonly ISettingProvider _settingProvider;
    /// <summary>
    /// Receives every outgoing SmsMessage; the Tencent Cloud options travel inside each message's
    /// Properties rather than being configured on the sender.
    /// </summary>
    private readonly ISmsSender _smsSender;
    /// <summary>
    /// Declared as the non-generic ILogger but filled from ILogger&lt;QCloudLeaveSmsSender&gt;, so
    /// entries are logged under this class's category.
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// Every collaborator comes from dependency injection and is stored as given; the constructor
    /// does no other work and checks no arguments.
    /// </summary>
    public QCloudLeaveSmsSender(
        IStudentRepository studentRepository,
        IContactPersonRepository contactPersonRepository,
        IClassStaffRepository classStaffRepository,
        IApproverRepository approverRepository,
        IStaffRepository staffRepository,
        IRepository<IdentityUser, Guid> appUserRepository,
        IStringLocalizer<SchoolResource> localizer,
        ICurrentTenant currentTenant,
        IAsyncQueryableExecuter asyncExecuter,
        IUnitOfWorkManager unitOfWorkManager,
        ISettingProvider settingProvider,
        ISmsSender smsSender,
        ILogger<QCloudLeaveSmsSender> logger)
    {
        _studentRepository = studentRepository;
        _contactPersonRepository = contactPersonRepository;
        _classStaffRepository = classStaffRepository;
        _approverRepository = approverRepository;
        _staffRepository = staffRepository;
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
    /// Handles a newly created leave: the applicant gets one message, and each distinct primary
    /// contact of the applicant's student record gets one message carrying the same six template
    /// values.
    /// </summary>
    public async Task HandleEventAsync(LeaveCreatedEto eventData)
    {
        // Passing true asks for a new unit of work, so these reads do not join an outer one; it is
        // completed at the end even though the handler only reads.
        using (var unitOfWork = _unitOfWorkManager.Begin(true))
        {
            //override our secrets to get from the setting table.
            string? secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
            string? secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
            string? appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
            string? sign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");
            // These four setting reads happen before the tenant switch below, so they resolve in
            // the tenant context the handler was invoked in, which need not be eventData.TenantId.
            var cloudCommonOptions = new AbpTencentCloudCommonOptions();
            // An override is applied only when its setting is non-empty; otherwise the property
            // keeps whatever a freshly constructed options object holds.
            if (!string.IsNullOrEmpty(secretId))
                cloudCommonOptions.SecretId = secretId;
            if (!string.IsNullOrEmpty(secretKey))
                cloudCommonOptions.SecretKey = secretKey;
            // Both options objects are built once per event and attached to every message this
            // handler sends.
            var smsOptions = new AbpTencentCloudSmsOptions();
            if (!string.IsNullOrEmpty(appid))
                smsOptions.DefaultSmsSdkAppid = appid;
            if (!string.IsNullOrEmpty(sign))
                smsOptions.DefaultSign = sign;

            //实际项目中，确认开启租户模式后可使用
            using (_currentTenant.Change(eventData.TenantId))
            {
                // These defaults stay empty when ApplicantId is Guid.Empty, which skips every
                // lookup and, through the empty number and empty contact list, every send.
                string phoneNumber = string.Empty;
                string applicantFullName = string.Empty;
                var contactPeoplePhoneNumbers = new List<string>();
                if (eventData.ApplicantId != Guid.Empty)
                {
                    var apStudentQueryable = await _studentRepository.GetQueryableAsync();
                    // FirstOrDefault takes a single row if several students share the AppUserId;
                    // the query has no ordering, so which one is not fixed.
                    apStudentQueryable = apStudentQueryable.Where(s => s.AppUserId == eventData.ApplicantId);
                    var apStudent = await _asyncExecuter.FirstOrDefaultAsync(apStudentQueryable);
                    // When no student matches, both values become null, and the IsNullOrEmpty
                    // check further down skips the applicant message.
                    phoneNumber = apStudent?.PhoneNumber;
                    applicantFullName = apStudent?.FullName;
                    if (apStudent != null)
                    {
                        //发给主要联系人广播
                        var contactPeopleQueryable = await _contactPersonRepository
                                                                .GetQueryableAsync();
                        // Only contacts flagged as primary for this particular student are
                        // selected.
                        contactPeopleQueryable = contactPeopleQueryable.Where(cp => cp.StudentId == apStudent.Id && cp.IsPrimary == true);
                        var contactPeople = await _asyncExecuter.ToListAsync(contactPeopleQueryable);

                        foreach (var contactPerson in contactPeople)
                        {
                            // Empty numbers are dropped and duplicates are removed by exact string
                            // match before any prefix is added; contacts holding 12345, 12345 and
                            // an empty number leave the single entry 12345.
                            if (!string.IsNullOrEmpty(contactPerson.PhoneNumber))
                                contactPeoplePhoneNumbers.AddIfNotContains(contactPerson.PhoneNumber);
                        }
                    }
                }

                //发给申请人
                bool smsSenderEnabled = await _settingProvider.GetAsync<bool>("School.SmsSender.Enabled", false);
                string? applicantTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.CreatedToApplicantTemplateId");
                // A ClosedTime on the event swaps the applicant's template: with ClosedTime null
                // CreatedToApplicantTemplateId is kept, with it set
                // CreatedToApplicantWithAutoCloseTemplateId replaces it. The contacts' template is
                // not swapped.
                if (eventData.ClosedTime.HasValue)
                    applicantTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.CreatedToApplicantWithAutoCloseTemplateId");
                // Both conditions must hold: sending is enabled for the tenant and a non-empty
                // applicant number was found.
                if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber))
                {
                    // Numbers are sent in international form. A stored number like "12345" becomes
                    // "+8612345", while one that already starts with "+" is left unchanged.
                    if (!phoneNumber.StartsWith("+"))
                    {
                        phoneNumber = "+86" + phoneNumber;
                    }

                    // The body is the fixed text "placeholder"; the event-specific content is
                    // carried only by the Properties entries added next.
                    var message = new SmsMessage(phoneNumber, "placeholder");
                    message.Properties.Add("TemplateID", applicantTemplateId);
                    // The keys come from nameof, so they are the plain type names
                    // AbpTencentCloudCommonOptions and AbpTencentCloudSmsOptions.
                    message.Properties.Add(nameof(AbpTencentCloudCommonOptions), cloudCommonOptions);
                    message.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                    // Values are positional: applicant name, reason, leave type name, begin, end,
                    // duration name. Times use MM/dd HH:mm, month and day with a 24-hour clock and
                    // no year, and the / is replaced by the current culture's date separator.
                    message.Properties.Add("TemplateParamSet", new string[] { applicantFullName!, eventData.Reason, eventData.LeaveTypeLocalizedName!, eventData.BeginTime.ToString("MM/dd HH:mm"), eventData.EndTime.ToString("MM/dd HH:mm"), eventData.DurationLocalizedName! });

                    // Sends are awaited one at a time; an exception from the sender ends the
                    // handler before any later recipient is messaged and before the unit of work
                    // is completed.
                    await _smsSender.SendAsync(message);

                    // The log entry records the number after prefixing and the server's local time
                    // from DateTime.Now.
                    _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveCreatedEto)} sms for {applicantFullName} with applicant phone number {phoneNumber} items on {DateTime.Now}");
                }

                // The contacts' template id is read even when there are no contacts, and unlike
                // the applicant's it does not depend on ClosedTime.
                string? toContactsTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.CreatedToContactsTemplateId");
                if (smsSenderEnabled && contactPeoplePhoneNumbers.Count > 0)
                {
                    // Prefixing happens in place, before the send loop, so every contact number is
                    // in international form when the message is built.
                    for (int i = 0; i < contactPeoplePhoneNumbers.Count; i++)
                    {
                        // An index loop is used because a foreach variable cannot be assigned back
                        // into the list.
                        if (!contactPeoplePhoneNumbers[i].StartsWith("+"))
                            contactPeoplePhoneNumbers[i] = "+86" + contactPeoplePhoneNumbers[i];
                    }

                    // Each contact gets a separate message carrying the same values, in the same
                    // order, as the applicant's message.
                    foreach (var contactPersonPhoneNumber in contactPeoplePhoneNumbers)
                    {
                        //发给主联系人
                        var message = new SmsMessage(contactPersonPhoneNumber, "placeholder");
                        message.Properties.Add("TemplateID", toContactsTemplateId);
                        message.Properties.Add(nameof(AbpTencentCloudCommonOptions), cloudCommonOptions);
                        message.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                        message.Properties.Add("TemplateParamSet", new string[] { applicantFullName!, eventData.Reason, eventData.LeaveTypeLocalizedName!, eventData.BeginTime.ToString("MM/dd HH:mm"), eventData.EndTime.ToString("MM/dd HH:mm"), eventData.DurationLocalizedName! });

                        await _smsSender.SendAsync(message);

                        _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveCreatedEto)} sms for {applicantFullName} with contact person {contactPersonPhoneNumber} items on {DateTime.Now}");

                    }
                }
                 
            }
            // Reached only when every send succeeded; the tenant switch has already been undone by
            // leaving its using block.
            await unitOfWork.CompleteAsync();
        }
    }

    /// <summary>
    /// Handles an extended leave like a created one, messaging the applicant and distinct primary
    /// contacts with six values each, but with no ClosedTime branch and with template ids from the
    /// Extended settings.
    /// </summary>
    public async Task HandleEventAsync(LeaveExtendedEto eventData)
    {
        using (var unitOfWork = _unitOfWorkManager.Begin(true))
        {
            //override our secrets to get from the setting table.
            string? secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
            string? secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
            string? appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
            string? sign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");
            // As in the created handler, the credential settings above are read before the tenant
            // switch.
            var cloudCommonOptions = new AbpTencentCloudCommonOptions();
            if (!string.IsNullOrEmpty(secretId))
                cloudCommonOptions.SecretId = secretId;
            if (!string.IsNullOrEmpty(secretKey))
                cloudCommonOptions.SecretKey = secretKey;
            var smsOptions = new AbpTencentCloudSmsOptions();
            if (!string.IsNullOrEmpty(appid))
                smsOptions.DefaultSmsSdkAppid = appid;
            if (!string.IsNullOrEmpty(sign))
                smsOptions.DefaultSign = sign;

            //实际项目中，确认开启租户模式后可使用
            using (_currentTenant.Change(eventData.TenantId))
            {
                string phoneNumber = string.Empty;
                string applicantFullName = string.Empty;
                var contactPeoplePhoneNumbers = new List<string>();
                if (eventData.ApplicantId != Guid.Empty)
                {
                    var apStudentQueryable = await _studentRepository.GetQueryableAsync();
                    apStudentQueryable = apStudentQueryable.Where(s => s.AppUserId == eventData.ApplicantId);
                    // One student is taken by AppUserId; a missing student leaves the number and
                    // name null and no message follows for the applicant or contacts.
                    var apStudent = await _asyncExecuter.FirstOrDefaultAsync(apStudentQueryable);
                    phoneNumber = apStudent?.PhoneNumber;
                    applicantFullName = apStudent?.FullName;
                    if (apStudent != null)
                    {
                        //发给主要联系人广播
                        var contactPeopleQueryable = await _contactPersonRepository
                                                                .GetQueryableAsync();
                        contactPeopleQueryable = contactPeopleQueryable.Where(cp => cp.StudentId == apStudent.Id && cp.IsPrimary == true);
                        var contactPeople = await _asyncExecuter.ToListAsync(contactPeopleQueryable);

                        foreach (var contactPerson in contactPeople)
                        {
                            if (!string.IsNullOrEmpty(contactPerson.PhoneNumber))
                                contactPeoplePhoneNumbers.AddIfNotContains(contactPerson.PhoneNumber);
                        }
                    }
                }

                //发给申请人
                bool smsSenderEnabled = await _settingProvider.GetAsync<bool>("School.SmsSender.Enabled", false);
                // A single template id is used for the applicant whatever the event's ClosedTime.
                var applicantTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.ExtendedToApplicantTemplateId");
                if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber))
                {
                    if (!phoneNumber.StartsWith("+"))
                    {
                        phoneNumber = "+86" + phoneNumber;
                    }

                    var message = new SmsMessage(phoneNumber, "placeholder");
                    message.Properties.Add("TemplateID", applicantTemplateId);
                    message.Properties.Add(nameof(AbpTencentCloudCommonOptions), cloudCommonOptions);
                    message.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                    // The fourth and fifth values are the leave's previous EndTime and the new
                    // ExtendedTime, where the created message had begin and end.
                    message.Properties.Add("TemplateParamSet", new string[] { applicantFullName!, eventData.Reason, eventData.LeaveTypeLocalizedName!, eventData.EndTime.ToString("MM/dd HH:mm"), eventData.ExtendedTime.ToString("MM/dd HH:mm"), eventData.DurationLocalizedName! });

                    await _smsSender.SendAsync(message);

                    _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveExtendedEto)} sms for {applicantFullName} with applicant phone number {phoneNumber} items on {DateTime.Now}");
                }

                // The contacts receive the same six values as the applicant, under the
                // ExtendedToContactsTemplateId template.
                string? toContactsTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.ExtendedToContactsTemplateId");
                if (smsSenderEnabled && contactPeoplePhoneNumbers.Count > 0)
                {
                    // Numbers are prefixed in the list itself before the send loop, as in the
                    // created handler.
                    for (int i = 0; i < contactPeoplePhoneNumbers.Count; i++)
                    {
                        if (!contactPeoplePhoneNumbers[i].StartsWith("+"))
                            contactPeoplePhoneNumbers[i] = "+86" + contactPeoplePhoneNumbers[i];
                    }

                    foreach (var contactPersonPhoneNumber in contactPeoplePhoneNumbers)
                    {
                        //发给主联系人
                        var message = new SmsMessage(contactPersonPhoneNumber, "placeholder");
                        message.Properties.Add("TemplateID", toContactsTemplateId);
                        message.Properties.Add(nameof(AbpTencentCloudCommonOptions), cloudCommonOptions);
                        message.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                        message.Properties.Add("TemplateParamSet", new string[] { applicantFullName!, eventData.Reason, eventData.LeaveTypeLocalizedName!, eventData.EndTime.ToString("MM/dd HH:mm"), eventData.ExtendedTime.ToString("MM/dd HH:mm"), eventData.DurationLocalizedName! });

                        await _smsSender.SendAsync(message);

                        _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveExtendedEto)} sms for {applicantFullName} with contact person phone number {contactPersonPhoneNumber} items on {DateTime.Now}");

                    }
                }
                
            }
            // Completes the new unit of work after the tenant scope has closed.
            await unitOfWork.CompleteAsync();
        }
    }
    /// <summary>
    /// Handles a completed leave with applicant and primary-contact messages, but the two audiences
    /// receive different value lists.
    /// </summary>
    public async Task HandleEventAsync(LeaveCompletedEto eventData)
    {
        using (var unitOfWork = _unitOfWorkManager.Begin(true))
        {
            //override our secrets to get from the setting table.
            string? secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
            string? secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
            string? appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
            string? sign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");
            // As in the created handler, the credential settings above are read before the tenant
            // switch.
            var cloudCommonOptions = new AbpTencentCloudCommonOptions();
            if (!string.IsNullOrEmpty(secretId))
                cloudCommonOptions.SecretId = secretId;
            if (!string.IsNullOrEmpty(secretKey))
                cloudCommonOptions.SecretKey = secretKey;
            var smsOptions = new AbpTencentCloudSmsOptions();
            if (!string.IsNullOrEmpty(appid))
                smsOptions.DefaultSmsSdkAppid = appid;
            if (!string.IsNullOrEmpty(sign))
                smsOptions.DefaultSign = sign;

            //实际项目中，确认开启租户模式后可使用
            using (_currentTenant.Change(eventData.TenantId))
            {
                string phoneNumber = string.Empty;
                string applicantFullName = string.Empty;
                var contactPeoplePhoneNumbers = new List<string>();
                if (eventData.ApplicantId != Guid.Empty)
                {
                    var apStudentQueryable = await _studentRepository.GetQueryableAsync();
                    apStudentQueryable = apStudentQueryable.Where(s => s.AppUserId == eventData.ApplicantId);
                    var apStudent = await _asyncExecuter.FirstOrDefaultAsync(apStudentQueryable);
                    phoneNumber = apStudent?.PhoneNumber;
                    applicantFullName = apStudent?.FullName;
                    if (apStudent != null)
                    {
                        //发给主要联系人广播
                        var contactPeopleQueryable = await _contactPersonRepository
                                                                .GetQueryableAsync();
                        contactPeopleQueryable = contactPeopleQueryable.Where(cp => cp.StudentId == apStudent.Id && cp.IsPrimary == true);
                        var contactPeople = await _asyncExecuter.ToListAsync(contactPeopleQueryable);

                        foreach (var contactPerson in contactPeople)
                        {
                            if (!string.IsNullOrEmpty(contactPerson.PhoneNumber))
                                contactPeoplePhoneNumbers.AddIfNotContains(contactPerson.PhoneNumber);
                        }
                    }
                }

                //发给申请人
                bool smsSenderEnabled = await _settingProvider.GetAsync<bool>("School.SmsSender.Enabled", false);
                // Read after the contact lookup and inside the tenant switch, so the id resolves
                // for eventData.TenantId.
                var applicantTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.CompletedToApplicantTemplatedId");
                if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber))
                {
                    if (!phoneNumber.StartsWith("+"))
                    {
                        phoneNumber = "+86" + phoneNumber;
                    }

                    var message = new SmsMessage(phoneNumber, "placeholder");
                    message.Properties.Add("TemplateID", applicantTemplateId);
                    message.Properties.Add(nameof(AbpTencentCloudCommonOptions), cloudCommonOptions);
                    message.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                    // Six values for the applicant: name, the leave's Number, reason, leave type
                    // name, CompletedTime and the actual duration name; no begin or end time is
                    // sent.
                    message.Properties.Add("TemplateParamSet", new string[] { applicantFullName!, eventData.Number, eventData.Reason, eventData.LeaveTypeLocalizedName!, eventData.CompletedTime.ToString("MM/dd HH:mm"), eventData.ActualDurationLocalizedName! });

                    await _smsSender.SendAsync(message);

                    _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveCompletedEto)} sms for {applicantFullName} with applicant phone number {phoneNumber} items on {DateTime.Now}");
                }

                // Read whether or not any primary contact has a number.
                string? toContactsTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.CompletedToContactsTemplatedId");
                if (smsSenderEnabled && contactPeoplePhoneNumbers.Count > 0)
                {
                    for (int i = 0; i < contactPeoplePhoneNumbers.Count; i++)
                    {
                        if (!contactPeoplePhoneNumbers[i].StartsWith("+"))
                            contactPeoplePhoneNumbers[i] = "+86" + contactPeoplePhoneNumbers[i];
                    }

                    foreach (var contactPersonPhoneNumber in contactPeoplePhoneNumbers)
                    {
                        //发给主联系人
                        var message = new SmsMessage(contactPersonPhoneNumber, "placeholder");
                        message.Properties.Add("TemplateID", toContactsTemplateId);
                        message.Properties.Add(nameof(AbpTencentCloudCommonOptions), cloudCommonOptions);
                        message.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                        // Contacts get five values in another order: name, CompletedTime, reason,
                        // leave type name, actual duration name, and no Number; the array order
                        // decides which value fills each template position.
                        message.Properties.Add("TemplateParamSet", new string[] { applicantFullName!, eventData.CompletedTime.ToString("MM/dd HH:mm"), eventData.Reason, eventData.LeaveTypeLocalizedName!, eventData.ActualDurationLocalizedName! });

                        await _smsSender.SendAsync(message);

                        _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveCompletedEto)} sms for {applicantFullName} with contact person phone number {contactPersonPhoneNumber} items on {DateTime.Now}");

                    }
                }
                
            }
            // Runs once the tenant scope has ended, whether or not anything was sent.
            await unitOfWork.CompleteAsync();
        }
    }

    /// <summary>
    /// Handles an overdue leave: the applicant, the class advisers and the leave's approvers are
    /// warned only while the leave has no ClosedTime, though recipients are still looked up when it
    /// has one.
    /// </summary>
    public async Task HandleEventAsync(LeaveOverdueEto eventData)
    {
        using (var unitOfWork = _unitOfWorkManager.Begin(true))
        {
            //实际项目中，确认开启租户模式后可使用
            using (_currentTenant.Change(eventData.TenantId))
            {
                //override our secrets to get from the setting table.
                string? secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
                string? secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
                string? appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
                string? sign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");
                // Here the credential settings are read after the tenant switch, so they resolve
                // for eventData.TenantId, unlike the created, extended and completed handlers.
                var cloudCommonOptions = new AbpTencentCloudCommonOptions();
                if (!string.IsNullOrEmpty(secretId))
                    cloudCommonOptions.SecretId = secretId;
                if (!string.IsNullOrEmpty(secretKey))
                    cloudCommonOptions.SecretKey = secretKey;
                var smsOptions = new AbpTencentCloudSmsOptions();
                if (!string.IsNullOrEmpty(appid))
                    smsOptions.DefaultSmsSdkAppid = appid;
                if (!string.IsNullOrEmpty(sign))
                    smsOptions.DefaultSign = sign;

                // These two values are read inside the tenant switch, so they resolve for
                // eventData.TenantId. They are passed to the template as raw strings without any
                // parsing.
                string? deductPointHours = await _settingProvider.GetOrNullAsync("School.RewardPoints.Leave.OverdueLeaveDeductPoints_Hours");
                string? deductPoints = await _settingProvider.GetOrNullAsync("School.RewardPoints.Leave.OverdueLeaveDeductPoints_Points");

                string phoneNumber = string.Empty;
                string applicantFullName = string.Empty;
                // One list gathers class-adviser staff numbers and approver account numbers, so a
                // person found both ways gets one message when the stored strings match; staff
                // number 111 and approver number 111 give one entry.
                var approverPhoneNumbers = new List<string>();
                if (eventData.ApplicantId != Guid.Empty)
                {
                    var apStudentQueryable = await _studentRepository.GetQueryableAsync();
                    apStudentQueryable = apStudentQueryable.Where(s => s.AppUserId == eventData.ApplicantId);
                    var apStudent = await _asyncExecuter.FirstOrDefaultAsync(apStudentQueryable);
                    // Stays null when no student matches, which skips the class-adviser lookup but
                    // not the approver lookup below.
                    Guid? majorClassId = null;
                    if (apStudent != null)
                    {
                        phoneNumber = apStudent?.PhoneNumber;
                        applicantFullName = apStudent?.FullName;
                        majorClassId = apStudent?.ClassId;
                    }
                    
                    // HasValue repeats the null check; both are true together.
                    if (majorClassId != null && majorClassId.HasValue)
                    {
                        //获得班级管理老师
                        var classStaffQueryable = await _classStaffRepository.GetQueryableAsync();
                        // Every staff link of the class is loaded, and advisers are picked out in
                        // the loop rather than in the query.
                        classStaffQueryable = classStaffQueryable.Where(x => x.ClassId == majorClassId);
                        List<ClassStaff> classStaffs = await _asyncExecuter.ToListAsync(classStaffQueryable);
                        foreach (var item in classStaffs)
                        {
                            if (item.IsClassAdviser)
                            {
                                // One GetAsync per adviser row; ABP's GetAsync throws
                                // EntityNotFoundException when no staff has that id, which ends
                                // the handler before any message is sent.
                                var staff = await _staffRepository.GetAsync(item.StaffId);
                                if (staff != null && !string.IsNullOrEmpty(staff.PhoneNumber))
                                    approverPhoneNumbers.AddIfNotContains(staff.PhoneNumber);
                            }
                        }
                    }

                    //获取假单入口审批老师
                    var approverQueryable = await _approverRepository.GetQueryableAsync();
                    // Approvers are tied to the leave by ApprovalId equal to the event's LeaveId;
                    // this runs whenever ApplicantId is set, even when no student matched.
                    approverQueryable = approverQueryable.Where(a => a.ApprovalId == eventData.LeaveId);
                    var approvers = await _asyncExecuter.ToListAsync(approverQueryable);

                    //获得审批老师
                    if (approvers != null && approvers.Count > 0)
                    {
                        foreach (var approver in approvers)
                        {
                            // Each approver's identity user is loaded separately; a missing user
                            // gives null, and the null-conditional check then skips it.
                            var appUser = await _appUserRepository.FirstOrDefaultAsync(e => e.Id == approver.ApproverId);
                            if (!string.IsNullOrEmpty(appUser?.PhoneNumber))
                                approverPhoneNumbers.AddIfNotContains(appUser.PhoneNumber);
                        }
                    }
                }

                //发给申请人
                bool smsSenderEnabled = await _settingProvider.GetAsync<bool>("School.SmsSender.Enabled", false);
                // Read whatever the leave's ClosedTime, before the closed check below.
                var applicantTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.OverdueToApplicantTemplatedId");
                if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber))
                {
                    // A closed leave gets no overdue message; with sending enabled and a number
                    // found, control still reaches this check and stops here.
                    if (!eventData.ClosedTime.HasValue)
                    {
                        if (!phoneNumber.StartsWith("+"))
                        {
                            phoneNumber = "+86" + phoneNumber;
                        }

                        var message = new SmsMessage(phoneNumber, "placeholder");
                        message.Properties.Add("TemplateID", applicantTemplateId);
                        message.Properties.Add(nameof(AbpTencentCloudCommonOptions), cloudCommonOptions);
                        message.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                        // Five values: name, reason, EndTime, then the two raw point settings; a
                        // missing setting puts null into the array.
                        message.Properties.Add("TemplateParamSet", new string[] { applicantFullName!, eventData.Reason, eventData.EndTime.ToString("MM/dd HH:mm"), deductPointHours!, deductPoints! });

                        await _smsSender.SendAsync(message);

                        _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveOverdueEto)} sms for {applicantFullName} with applicant phone number {phoneNumber} items on {DateTime.Now}");
                    }
                }

                string? toApproversTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.OverdueToApproverTemplatedId");
                if (smsSenderEnabled && approverPhoneNumbers.Count > 0)
                {
                    // The same ClosedTime gate as for the applicant, so approvers are not told
                    // about closed leaves.
                    if (!eventData.ClosedTime.HasValue)
                    {
                        // Numbers are prefixed in the list itself before the send loop, as in the
                        // contact handlers.
                        for (int i = 0; i < approverPhoneNumbers.Count; i++)
                        {
                            if (!approverPhoneNumbers[i].StartsWith("+"))
                                approverPhoneNumbers[i] = "+86" + approverPhoneNumbers[i];
                        }

                        foreach (var approverPhoneNumber in approverPhoneNumbers)
                        {
                            //发给审批老师
                            var message = new SmsMessage(approverPhoneNumber, "placeholder");
                            message.Properties.Add("TemplateID", toApproversTemplateId);
                            message.Properties.Add(nameof(AbpTencentCloudCommonOptions), cloudCommonOptions);
                            message.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                            // Approvers receive exactly the applicant's five values, in the same
                            // order, including the point settings.
                            message.Properties.Add("TemplateParamSet", new string[] { applicantFullName!, eventData.Reason, eventData.EndTime.ToString("MM/dd HH:mm"), deductPointHours!, deductPoints! });

                            await _smsSender.SendAsync(message);

                            _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveOverdueEto)} sms for {applicantFullName} with approver phone number {approverPhoneNumber} items on {DateTime.Now}");

                        }
                    }
                }
                
            }

            // Runs after the tenant scope ends, whether or not any message was sent.
            await unitOfWork.CompleteAsync();
        }
    }

    /// <summary>
    /// Handles a leave about to become overdue; only the applicant is messaged, and only while the
    /// leave has no ClosedTime.
    /// </summary>
    public async Task HandleEventAsync(LeaveUpcomingOverdueEto eventData)
    {
        using (var unitOfWork = _unitOfWorkManager.Begin(true))
        {
            //实际项目中，确认开启租户模式后可使用
            using (_currentTenant.Change(eventData.TenantId))
            {
                //override our secrets to get from the setting table.
                string? secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
                string? secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
                string? appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
                string? sign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");
                // Credentials are read inside the tenant switch, as in the overdue handler.
                var cloudCommonOptions = new AbpTencentCloudCommonOptions();
                if (!string.IsNullOrEmpty(secretId))
                    cloudCommonOptions.SecretId = secretId;
                if (!string.IsNullOrEmpty(secretKey))
                    cloudCommonOptions.SecretKey = secretKey;
                var smsOptions = new AbpTencentCloudSmsOptions();
                if (!string.IsNullOrEmpty(appid))
                    smsOptions.DefaultSmsSdkAppid = appid;
                if (!string.IsNullOrEmpty(sign))
                    smsOptions.DefaultSign = sign;

                string phoneNumber = string.Empty;
                string applicantFullName = string.Empty;
                // No contact, adviser or approver lookup happens here; only the applicant's number
                // and name are needed.
                if (eventData.ApplicantId != Guid.Empty)
                {
                    var apStudentQueryable = await _studentRepository.GetQueryableAsync();
                    apStudentQueryable = apStudentQueryable.Where(s => s.AppUserId == eventData.ApplicantId);
                    var apStudent = await _asyncExecuter.FirstOrDefaultAsync(apStudentQueryable);
                    // Null when no student matches, which makes the IsNullOrEmpty check below skip
                    // the send.
                    phoneNumber = apStudent?.PhoneNumber;
                    applicantFullName = apStudent?.FullName;
                }

                //发给申请人
                bool smsSenderEnabled = await _settingProvider.GetAsync<bool>("School.SmsSender.Enabled", false);
                var applicantTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.Leave.OverdueUpcomingToApplicantTemplatedId");
                if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber))
                {
                    // A leave closed before this reminder is handled gets no message.
                    if (!eventData.ClosedTime.HasValue)
                    {
                        if (!phoneNumber.StartsWith("+"))
                        {
                            phoneNumber = "+86" + phoneNumber;
                        }

                        var message = new SmsMessage(phoneNumber, "placeholder");
                        message.Properties.Add("TemplateID", applicantTemplateId);
                        message.Properties.Add(nameof(AbpTencentCloudCommonOptions), cloudCommonOptions);
                        message.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                        // Six values in this order: name, begin, end, reason, leave type name,
                        // duration name; begin and end come before the reason here, unlike the
                        // created message.
                        message.Properties.Add("TemplateParamSet", new string[] { applicantFullName!, eventData.BeginTime.ToString("MM/dd HH:mm"), eventData.EndTime.ToString("MM/dd HH:mm"), eventData.Reason!, eventData.LeaveTypeLocalizedName!, eventData.DurationLocalizedName! });

                        await _smsSender.SendAsync(message);

                        _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(LeaveUpcomingOverdueEto)} sms for {applicantFullName} with applicant phone number {phoneNumber} items on {DateTime.Now}");
                    }
                }
                
            }

            // Completes the unit of work once the tenant scope has been disposed.
            await unitOfWork.CompleteAsync();
        }
    }
}
