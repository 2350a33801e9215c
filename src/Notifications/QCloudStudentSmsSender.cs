/*
 * Sends a student SMS when a student-created or student-updated distributed event arrives. Both
 * handlers follow the same path. They switch to the event's tenant and load the student to read
 * its check-in date. They then choose between two template settings depending on whether that date
 * exists. Finally, if SMS is enabled, the event carries a phone number and IsSendSms is set, they
 * send a message whose parameters are the full name, the check-in date when present, and the
 * tenant name.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using Zaltavan.School.Localization;
using Zaltavan.School.Students;
using EasyAbp.Abp.TencentCloud.Common;
using EasyAbp.Abp.TencentCloud.Sms;
using Microsoft.Extensions.Options;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Settings;
using Volo.Abp.Sms;
using Volo.Abp.Uow;

namespace Zaltavan.School.Notifications
{
    public class QCloudStudentSmsSender :
        IDistributedEventHandler<StudentCreatedEto>,
        IDistributedEventHandler<StudentUpdatedEto>,
        ITransientDependency
    {
        private readonly IStudentRepository _studentRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IStringLocalizer<SchoolResource> _localizer;
        private readonly ICurrentTenant _currentTenant;
        private readonly IAsyncQueryableExecuter _asyncExecuter;
        private readonly ISettingProvider _settingProvider;
        private readonly ISmsSender _smsSender;
        private readonly ILogger _logger;


        public QCloudStudentSmsSender(
            IStudentRepository studentRepository,
            IStringLocalizer<SchoolResource> localizer,
            ICurrentTenant currentTenant,
            IAsyncQueryableExecuter asyncExecuter,
            IUnitOfWorkManager unitOfWorkManager,
            ISettingProvider settingProvider,
            ISmsSender smsSender,
            ILogger<QCloudStudentSmsSender> logger)
        {
            _studentRepository = studentRepository;
            _localizer = localizer;
            _currentTenant = currentTenant;
            _asyncExecuter = asyncExecuter;
            _unitOfWorkManager = unitOfWorkManager;
            _settingProvider = settingProvider;
            _smsSender = smsSender;
            _logger = logger;
        }

        [UnitOfWork]
        public async Task HandleEventAsync(StudentCreatedEto eventData)
        {
            var secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
            var secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
            var appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
            var defaultSign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");
            AbpTencentCloudCommonOptions tencentCloudCommonOptions = new AbpTencentCloudCommonOptions();
            if (!string.IsNullOrEmpty(secretId))
            {
                tencentCloudCommonOptions.SecretId = secretId;
            }
            if (!string.IsNullOrEmpty(secretKey))
            {
                tencentCloudCommonOptions.SecretKey = secretKey;
            }

            var tencentCloudSmsOptions = new AbpTencentCloudSmsOptions();
            if (!string.IsNullOrEmpty(appid))
            {
                tencentCloudSmsOptions.DefaultSmsSdkAppid = appid;
            }
            if (!string.IsNullOrEmpty(defaultSign))
            {
                tencentCloudSmsOptions.DefaultSign = defaultSign;
            }
            // The repository read and the setting lookups below resolve against the event's
            // tenant.
            using (_currentTenant.Change(eventData.TenantId))
            {
                DateTime? checkInDate = null;
                // An empty StudentId skips the lookup and leaves checkInDate null. Otherwise
                // GetAsync throws when the student is not found, which ends the handler before any
                // SMS is sent.
                if (eventData.StudentId != Guid.Empty)
                {
                    var student = await _studentRepository.GetAsync(eventData.StudentId);
                    checkInDate = student.CheckInDate;
                }
                bool smsSenderEnabled = await _settingProvider.GetAsync<bool>("School.SmsSender.Enabled", false);
                var phoneNumber = eventData.PhoneNumber;
                // The plain template id is read first and replaced by the check-in-date variant
                // when a date was found. If that second setting is null, the TemplateID property
                // is null.
                var StudentCreatedToStudentTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.SmsSender.Student.CreatedToStudentTemplateId");
                if (checkInDate != null)
                {
                    StudentCreatedToStudentTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.SmsSender.Student.CreatedWithCheckInDateToStudentTemplateId");
                }
                // All three conditions must hold: sending is enabled (the setting defaults to
                // false), the event has a non-empty phone number, and the event's IsSendSms flag
                // is true.
                if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber) && eventData.IsSendSms)
                {
                    // A bare number gets "+86" in front of it; one with a "+" country code keeps it.
                    if (!phoneNumber.StartsWith("+"))
                    {
                        phoneNumber = "+86" + phoneNumber;
                    }
                    var smsMessage = new SmsMessage(phoneNumber, "placeholder");
                    smsMessage.Properties.Add(
                        "TemplateID", StudentCreatedToStudentTemplateId);
                    // The parameter count follows the template choice. With a check-in date, three
                    // values are sent: name, the date as yyyy-MM-dd, and tenant name. Without one,
                    // two are sent: name and tenant name.
                    if (checkInDate != null)
                    {
                        smsMessage.Properties.Add("TemplateParamSet", new[] { eventData.FullName, checkInDate.Value.ToString("yyyy-MM-dd"), eventData.TenantName });
                    }
                    else
                    {
                        smsMessage.Properties.Add("TemplateParamSet", new[] { eventData.FullName, eventData.TenantName });
                    }

                    await _smsSender.SendAsync(smsMessage);

                    // Logs the number as it arrived on the event, without the +86 prefix, along
                    // with local server time.
                    _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(StudentCreatedEto)} " +
                                           $"sms for {eventData.FullName} with {eventData.PhoneNumber} " +
                                           $"items on {DateTime.Now}");
                }
            }
        }

        /// <summary>
        /// Runs the same steps as the created handler using the update event's fields, and reads
        /// the same two created-template settings.
        /// </summary>
        [UnitOfWork]
        public async Task HandleEventAsync(StudentUpdatedEto eventData)
        {
            var secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
            var secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
            var appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
            var defaultSign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");
            AbpTencentCloudCommonOptions tencentCloudCommonOptions = new AbpTencentCloudCommonOptions();
            if (!string.IsNullOrEmpty(secretId))
            {
                tencentCloudCommonOptions.SecretId = secretId;
            }
            if (!string.IsNullOrEmpty(secretKey))
            {
                tencentCloudCommonOptions.SecretKey = secretKey;
            }

            var tencentCloudSmsOptions = new AbpTencentCloudSmsOptions();
            if (!string.IsNullOrEmpty(appid))
            {
                tencentCloudSmsOptions.DefaultSmsSdkAppid = appid;
            }
            if (!string.IsNullOrEmpty(defaultSign))
            {
                tencentCloudSmsOptions.DefaultSign = defaultSign;
            }
            using (_currentTenant.Change(eventData.TenantId))
            {
                DateTime? checkInDate = null;
                // As in the created handler, an empty StudentId leaves checkInDate null, and a
                // student that is not found makes GetAsync throw before anything is sent.
                if (eventData.StudentId != Guid.Empty)
                {
                    var student = await _studentRepository.GetAsync(eventData.StudentId);
                    checkInDate = student.CheckInDate;
                }
                bool smsSenderEnabled = await _settingProvider.GetAsync<bool>("School.SmsSender.Enabled", false);
                var phoneNumber = eventData.PhoneNumber;
                var StudentCreatedToStudentTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.SmsSender.Student.CreatedToStudentTemplateId");
                // The check-in-date template replaces the plain one only when a date was read from
                // the student.
                if (checkInDate != null)
                {
                    StudentCreatedToStudentTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.SmsSender.Student.CreatedWithCheckInDateToStudentTemplateId");
                }
                // An update sends nothing unless sending is enabled, the number is non-empty and
                // IsSendSms is true.
                if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber) && eventData.IsSendSms)
                {
                    // A bare number gets "+86"; a number starting with "+" is kept unchanged.
                    if (!phoneNumber.StartsWith("+"))
                    {
                        phoneNumber = "+86" + phoneNumber;
                    }
                    var smsMessage = new SmsMessage(phoneNumber, "placeholder");
                    smsMessage.Properties.Add(
                        "TemplateID", StudentCreatedToStudentTemplateId);
                    // Three parameters are sent with a check-in date and two without, matching the
                    // chosen template.
                    if (checkInDate != null)
                    {
                        smsMessage.Properties.Add("TemplateParamSet", new[] { eventData.FullName, checkInDate.Value.ToString("yyyy-MM-dd"), eventData.TenantName });
                    }
                    else
                    {
                        smsMessage.Properties.Add("TemplateParamSet", new[] { eventData.FullName, eventData.TenantName });
                    }

                    await _smsSender.SendAsync(smsMessage);

                    // Logs the event's original number and local time, with the same text as the
                    // created handler.
                    _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(StudentCreatedEto)} " +
                                           $"sms for {eventData.FullName} with {eventData.PhoneNumber} " +
                                           $"items on {DateTime.Now}");
                }
            }
        }
    }
}
