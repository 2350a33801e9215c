// Stand-in for EasyAbp's Tencent Cloud options (EasyAbp.Abp.TencentCloud.Common / .Sms): credentials, SMS app id and signature.
namespace EasyAbp.Abp.TencentCloud.Common
{
    public class AbpTencentCloudCommonOptions
    {
        public string SecretId { get; set; }
        public string SecretKey { get; set; }
    }
}

namespace EasyAbp.Abp.TencentCloud.Sms
{
    public class AbpTencentCloudSmsOptions
    {
        public string DefaultSmsSdkAppid { get; set; }
        public string DefaultSign { get; set; }
    }
}
