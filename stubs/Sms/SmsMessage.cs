// Stand-in for ABP's SMS abstraction (Volo.Abp.Sms): a message and its sender.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Volo.Abp.Sms;

public class SmsMessage
{
    public string PhoneNumber { get; }
    public string Text { get; }
    public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

    public SmsMessage(string phoneNumber, string text)
    {
        PhoneNumber = phoneNumber;
        Text = text;
    }
}

public interface ISmsSender
{
    Task SendAsync(SmsMessage smsMessage);
}
