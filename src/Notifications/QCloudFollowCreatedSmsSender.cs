/*
 * Sends follow-up texts through Tencent Cloud SMS to a student's primary contact people when a
 * FollowCreatedEto distributed event arrives. The single handler opens its own unit of work and
 * builds Tencent credential and SMS option objects from settings. It then switches to the event's
 * tenant, loads the student and collects the distinct phone numbers of that student's primary
 * contacts. It sends one templated message per number. Sending needs three things: the school SMS
 * setting is enabled, the event asks for parents to be notified, and at least one number was
 * found. The unit of work is completed after the sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EasyAbp.Abp.TencentCloud.Common;
using EasyAbp.Abp.TencentCloud.Sms;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Settings;
using Volo.Abp.Sms;
using Zaltavan.School.Contacts;
using Zaltavan.School.Localization;
using Zaltavan.School.Settings;
using Zaltavan.School.Students;
using Volo.Abp.Uow;

namespace Zaltavan.School.Notifications
{
    /// <summary>
    /// Registered as transient, so each resolution gets a fresh instance. It holds no state between
    /// events beyond the injected services.
    /// </summary>
    public class QCloudFollowCreatedSmsSender :
    IDistributedEventHandler<FollowCreatedEto>,ITransientDependency
    {

        private readonly IStudentRepository _studentRepository;
        private readonly IContactPersonRepository _contactPersonRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IStringLocalizer<SchoolResource> _localizer;
        private readonly ICurrentTenant _currentTenant;
        private readonly IAsyncQueryableExecuter _asyncExecuter;
        private readonly ISettingProvider _settingProvider;
        private readonly ISmsSender _smsSender;
        private readonly ILogger _logger;

        public QCloudFollowCreatedSmsSender(
            IStudentRepository studentRepository,
            IContactPersonRepository contactPersonRepository,
            IStringLocalizer<SchoolResource> localizer,
            ICurrentTenant currentTenant,
            IAsyncQueryableExecuter asyncExecuter,
            IUnitOfWorkManager unitOfWorkManager,
            ISettingProvider settingProvider,
            ISmsSender smsSender,
            ILogger<QCloudFollowCreatedSmsSender> logger
            )
        {
            _studentRepository = studentRepository;
            _contactPersonRepository = contactPersonRepository;
            _localizer = localizer;
            _currentTenant = currentTenant;
            _asyncExecuter = asyncExecuter;
            _unitOfWorkManager = unitOfWorkManager;
            _settingProvider = settingProvider;
            _smsSender = smsSender;
            _logger = logger;
        }


        /// <summary>
        /// Setting reads happen in two phases. The Tencent credential and app settings are read
        /// under whatever tenant is current when the event is handled. The enabled flag and
        /// template ID are read after the switch to eventData.TenantId, so those two resolve for
        /// the event's tenant.
        /// </summary>
        public async Task HandleEventAsync(FollowCreatedEto eventData)
        {
            // requiresNew gives the handler its own unit of work, apart from any ambient one. If
            // anything throws before CompleteAsync, the unit of work is disposed without being
            // completed.
            using (var uow = _unitOfWorkManager.Begin( requiresNew: true))
            {
                var secretId = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretId");
                var secretKey = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSecretKey");
                var appid = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSmsSdkAppid");
                var sign = await _settingProvider.GetOrNullAsync("Sms.TencentCloud.DefaultSign");

                // Each option is set only when its setting has a non-empty value. Otherwise the
                // newly constructed options object keeps its own default for that property.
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

                // Repository queries and the later setting reads in this block run as the event's
                // tenant. Disposing the returned scope restores the previous tenant.
                using (_currentTenant.Change(eventData.TenantId))
                {

                    // When the event carries no student ID, the name stays empty and the list gets
                    // no numbers, so nothing is sent.
                    var studentName = string.Empty;
                    var contactPeoplePhoneNumbers = new List<string>();

                    if (eventData.StudentId.HasValue)
                    {
                        var student = await _studentRepository.GetAsync(eventData.StudentId.Value);

                        studentName = student.FullName;
                        if (student != null)
                        {
                            // Only contact people flagged as primary for this student are fetched,
                            // and only their non-empty numbers are kept. AddIfNotContains drops
                            // exact string duplicates, so two primary contacts sharing one number
                            // get one message. The comparison happens before the +86 prefix is
                            // added.
                            var contactPersonQueryable = (await _contactPersonRepository.GetQueryableAsync())
                                .Where(cp => cp.StudentId == student.Id && cp.IsPrimary==true);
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
                    var templateId = await _settingProvider.GetOrNullAsync("School.SmsSender.FollowUp.Created.ToContactPersonTemplateId");
                    // All three conditions must hold. If SMS is disabled, no numbers were found,
                    // or IsSendSmsToParents is false, the handler only completes the unit of work.
                    if (smsSenderEnabled && contactPeoplePhoneNumbers.Count > 0 && eventData.IsSendSmsToParents)
                    {
                        for (int i = 0; i < contactPeoplePhoneNumbers.Count; i++)
                        {
                            // A number without a "+" country code gets +86 prepended. One that
                            // already has one is left unchanged, so "138..." becomes "+86138...".
                            if (!contactPeoplePhoneNumbers[i].StartsWith("+"))
                            {
                                contactPeoplePhoneNumbers[i] = "+86" + contactPeoplePhoneNumbers[i];
                            }
                        }
                        foreach (var contactPersonPhoneNumber in contactPeoplePhoneNumbers)
                        {
                            // The message body is a fixed text. The template ID, the two option
                            // objects and the parameters travel in Properties under fixed keys,
                            // with the options keyed by their type names.
                            var smsMessage = new SmsMessage(contactPersonPhoneNumber, "placeholder");
                            smsMessage.Properties.Add("TemplateID", templateId);
                            smsMessage.Properties.Add(nameof(AbpTencentCloudCommonOptions), commonOptions);
                            smsMessage.Properties.Add(nameof(AbpTencentCloudSmsOptions), smsOptions);
                            // Tencent templates fill placeholders by position. The order here is
                            // student name, follow status name, record text, then the local send
                            // time formatted as month/day hour:minute.
                            smsMessage.Properties.Add("TemplateParamSet", new string[] { studentName, eventData.FollowStatusName, eventData.Record, DateTime.Now.ToString("MM/dd HH:mm") });
                            // Messages are awaited one at a time. An exception from SendAsync ends
                            // the loop, so the remaining numbers get nothing and CompleteAsync is
                            // skipped.
                            await _smsSender.SendAsync(smsMessage);
                            _logger.LogInformation($"Tenant {eventData.TenantId}, sent a {nameof(FollowCreatedEto)} sms for {studentName} with contact person {contactPersonPhoneNumber} items on {DateTime.Now}");
                        }


                    }
                }
                // Commits the unit of work opened above, whether or not any message went out.
                await uow.CompleteAsync();

            }
        }

    }
}
