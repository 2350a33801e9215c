// Stand-in for EasyAbp's Tencent Cloud SMS sender (EasyAbp.Abp.Sms.TencentCloud): the service can't be had, so each
// message is appended to an outbox file (configuration "Sms:OutboxFile") as
// "<phone number>\t<TemplateID>\t<TemplateParamSet joined with |>\t<SMS app id>\t<signature>" and logged.
// Options given in the message's properties (AbpTencentCloudCommonOptions, AbpTencentCloudSmsOptions) override
// the configured ones where they are set.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EasyAbp.Abp.TencentCloud.Common;
using EasyAbp.Abp.TencentCloud.Sms;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.Sms;

namespace EasyAbp.Abp.Sms.TencentCloud;

public class TencentCloudSmsSender : ISmsSender
{
    private static readonly object OutboxLock = new();
    private readonly string _outboxFile;
    private readonly AbpTencentCloudCommonOptions _commonOptions;
    private readonly AbpTencentCloudSmsOptions _smsOptions;
    private readonly ILogger<TencentCloudSmsSender> _logger;

    public TencentCloudSmsSender(IConfiguration configuration, IOptions<AbpTencentCloudCommonOptions> commonOptions,
        IOptions<AbpTencentCloudSmsOptions> smsOptions, ILogger<TencentCloudSmsSender> logger)
    {
        _outboxFile = configuration["Sms:OutboxFile"] ?? "sms-outbox.txt";
        _commonOptions = commonOptions.Value;
        _smsOptions = smsOptions.Value;
        _logger = logger;
    }

    public virtual Task SendAsync(SmsMessage smsMessage)
    {
        var templateId = smsMessage.Properties.TryGetValue("TemplateID", out var id) ? id?.ToString() : null;
        var parameters = smsMessage.Properties.TryGetValue("TemplateParamSet", out var set)
            ? set as IEnumerable<string> ?? new[] { set?.ToString() }
            : Enumerable.Empty<string>();
        var commonOptions = smsMessage.Properties.TryGetValue(nameof(AbpTencentCloudCommonOptions), out var common) ? common as AbpTencentCloudCommonOptions : null;
        var smsOptions = smsMessage.Properties.TryGetValue(nameof(AbpTencentCloudSmsOptions), out var sms) ? sms as AbpTencentCloudSmsOptions : null;
        // Only the secret id is read; the secret key is never used, as nothing is signed or sent.
        var secretId = OrDefault(commonOptions?.SecretId, _commonOptions.SecretId);
        var smsSdkAppid = OrDefault(smsOptions?.DefaultSmsSdkAppid, _smsOptions.DefaultSmsSdkAppid);
        var sign = OrDefault(smsOptions?.DefaultSign, _smsOptions.DefaultSign);
        var joinedParameters = string.Join("|", parameters);
        var line = $"{smsMessage.PhoneNumber}\t{templateId}\t{joinedParameters}\t{smsSdkAppid}\t{sign}";
        lock (OutboxLock)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(_outboxFile));
            Directory.CreateDirectory(folder!);
            File.AppendAllText(_outboxFile, line + "\n");
        }
        _logger.LogInformation("SMS to {PhoneNumber}, template {TemplateId}, parameters {Parameters}, app {SmsSdkAppid}, sign {Sign}, secret id {SecretId}",
            smsMessage.PhoneNumber, templateId, joinedParameters, smsSdkAppid, sign, secretId);
        return Task.CompletedTask;
    }

    private static string OrDefault(string value, string defaultValue) => string.IsNullOrEmpty(value) ? defaultValue : value;
}
