// Stand-in for EasyAbp's Tencent Cloud SMS module (EasyAbp.Abp.Sms.TencentCloud): registers the outbox ISmsSender.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.Modularity;
using Volo.Abp.Sms;

namespace EasyAbp.Abp.Sms.TencentCloud;

public class AbpSmsTencentCloudModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.Replace(ServiceDescriptor.Singleton<ISmsSender, TencentCloudSmsSender>());
    }
}
