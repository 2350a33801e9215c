// Stand-in for EasyAbp's Tencent Cloud SMS sender (EasyAbp.Abp.Sms.TencentCloud): the service can't be had, so each
// message is appended to an outbox file (configuration "Sms:OutboxFile") as
// "<phone number>\t<TemplateID>\t<TemplateParamSet joined with |>" and logged.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Volo.Abp.Sms;

namespace EasyAbp.Abp.Sms.TencentCloud;

public class TencentCloudSmsSender : ISmsSender
{
    private static readonly object OutboxLock = new();
    private readonly string _outboxFile;
    private readonly ILogger<TencentCloudSmsSender> _logger;

    public TencentCloudSmsSender(IConfiguration configuration, ILogger<TencentCloudSmsSender> logger)
    {
        _outboxFile = configuration["Sms:OutboxFile"] ?? "sms-outbox.txt";
        _logger = logger;
    }

    public virtual Task SendAsync(SmsMessage smsMessage)
    {
        var templateId = smsMessage.Properties.TryGetValue("TemplateID", out var id) ? id?.ToString() : null;
        var parameters = smsMessage.Properties.TryGetValue("TemplateParamSet", out var set)
            ? set as IEnumerable<string> ?? new[] { set?.ToString() }
            : Enumerable.Empty<string>();
        var joinedParameters = string.Join("|", parameters);
        var line = $"{smsMessage.PhoneNumber}\t{templateId}\t{joinedParameters}";
        lock (OutboxLock)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(_outboxFile));
            Directory.CreateDirectory(folder!);
            File.AppendAllText(_outboxFile, line + "\n");
        }
        _logger.LogInformation("SMS to {PhoneNumber}, template {TemplateId}, parameters {Parameters}", smsMessage.PhoneNumber, templateId, joinedParameters);
        return Task.CompletedTask;
    }
}
