/*
 * Handles distributed reward-points update events by texting the affected student. Inside its own
 * unit of work, it switches to the event's tenant and picks a culture from the default-language
 * setting. It then formats the signed points change and looks up the student by the event's user
 * id. When SMS sending is enabled and a phone number was found, it sends a templated message with
 * five positional parameters: name, serial number, update time, message plus change, and balance.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using Zaltavan.School.Localization;
using Zaltavan.School.RewardPoints;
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
using Volo.Abp.Data;
using Volo.Abp.Localization;

namespace Zaltavan.School.Notifications
{
    public class QCloudRewardPointsSmsSender :
        IDistributedEventHandler<RewardPointsUpdatedEto>,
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


        public QCloudRewardPointsSmsSender(
            IStudentRepository studentRepository,
            IStringLocalizer<SchoolResource> localizer,
            ICurrentTenant currentTenant,
            IAsyncQueryableExecuter asyncExecuter,
            IUnitOfWorkManager unitOfWorkManager,
            ISettingProvider settingProvider,
            ISmsSender smsSender,
            ILogger<QCloudRewardPointsSmsSender> logger)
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

        public async Task HandleEventAsync(RewardPointsUpdatedEto eventData)
        {
            // requiresNew opens a separate unit of work even if one is already active. It is
            // completed at the end, so an exception before that point leaves it uncompleted when
            // disposed.
            using (var uow = _unitOfWorkManager.Begin(requiresNew: true))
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
                // Everything below, including the repository query and the tenant-level settings,
                // runs under the event's tenant.
                using (_currentTenant.Change(eventData.TenantId))
                {
                    var phoneNumber = string.Empty;
                    string studentFullName = string.Empty;
                    string studentNumber = string.Empty;
                    // The setting is read as "language;culture", falling back to the zh-Hans pair
                    // when null. For example, "en;en-US" gives lang "en" and cult "en-US", while a
                    // value with no semicolon leaves both at zh-Hans.
                    var defaultLanguage = await _settingProvider.GetOrNullAsync(LocalizationSettingNames.DefaultLanguage) ?? "zh-Hans;zh-Hans";
                    string lang = "zh-Hans";
                    string cult = "zh-Hans";
                    if (defaultLanguage.Split(";").Length > 1)
                    {
                        lang = defaultLanguage.Split(";")[0];
                        cult = defaultLanguage.Split(";")[1];
                    }
                    // The culture is set before the localizer lookup so XPoints resolves in that
                    // language.
                    CultureHelper.Use(lang, cult);
                    var pointsInformation = _localizer["XPoints"];
                    string pointsChangeDetail = string.Empty;
                    // The format argument carries a sign: 5 points becomes "+5", -3 stays "-3",
                    // and 0 leaves pointsChangeDetail empty so nothing is appended to the message.
                    if (eventData.Points > 0)
                    {
                        pointsChangeDetail = string.Format(pointsInformation, "+" + eventData.Points.ToString());
                    }
                    else if (eventData.Points < 0)
                    {
                        pointsChangeDetail = string.Format(pointsInformation, eventData.Points.ToString());
                    }
                    // With no user id, the phone number stays empty and no SMS is sent. If no
                    // student matches, the null-conditional reads set the phone number to null
                    // with the same outcome.
                    if (eventData.UserId != null)
                    {
                        var queryable = (await _studentRepository.GetQueryableAsync()).Where(s => s.AppUserId == eventData.UserId);
                        var student = await _asyncExecuter.FirstOrDefaultAsync(queryable);
                        phoneNumber = student?.PhoneNumber;
                        studentFullName = student?.FullName;
                        studentNumber = student?.SerialNumber;
                        // An empty or missing serial number is replaced by a fixed digit string,
                        // so the second template parameter is never empty.
                        if (string.IsNullOrEmpty(studentNumber))
                        {
                            studentNumber = "000000000";
                        }
                    }
                    // Sending stays off unless the setting is true. The template id may be null
                    // and is passed through unchanged.
                    bool smsSenderEnabled = await _settingProvider.GetAsync<bool>("School.SmsSender.Enabled", false);
                    var RewardPointsChangedToOwnerTemplateId = await _settingProvider.GetOrNullAsync("School.SmsSender.RewardPoints.ChangedToOwnerTemplateId");
                    if (smsSenderEnabled && !string.IsNullOrEmpty(phoneNumber))
                    {
                        // Numbers without a country code are assumed to be mainland China; a
                        // number already starting with "+" and its country code is left as it is.
                        if (!phoneNumber.StartsWith("+"))
                        {
                            phoneNumber = "+86" + phoneNumber;
                        }
                        var smsMessage = new SmsMessage(phoneNumber, "placeholder");
                        smsMessage.Properties.Add(
                            "TemplateID", RewardPointsChangedToOwnerTemplateId);
                        // Order matters because the parameters are positional. For example,
                        // message "Quiz" with 5 points yields "Quiz" followed by XPoints formatted
                        // with "+5", and a null balance is sent as "0".
                        smsMessage.Properties.Add("TemplateParamSet",
                            new[] {
                                studentFullName,
                                studentNumber,
                                eventData.UpdatedTime.ToString("yyyy-MM-dd HH:mm:ss"),
                                eventData.Message+pointsChangeDetail,
                                eventData.PointsBalance!=null?eventData.PointsBalance.Value.ToString():"0"});

                        await _smsSender.SendAsync(smsMessage);

                        // Logs the phone number after any +86 prefix was added, using local server
                        // time.
                        _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(RewardPointsUpdatedEto)} " +
                                               $"sms for {studentFullName} with {phoneNumber} " +
                                               $"items on {DateTime.Now}");
                    }
                }
                // Commits the unit of work; this is reached whether or not an SMS was sent.
                await uow.CompleteAsync();
            }
        }
    }
}
