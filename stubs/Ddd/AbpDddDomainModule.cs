// Stand-in for ABP's DDD domain module (Volo.Abp.Domain): gathers the event handlers and data
// seed contributors of the application, and gives the domain services their
// LazyServiceProvider (ABP sets it by property injection).
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Modularity;

namespace Volo.Abp.Domain
{
    public class AbpDddDomainModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddOptions<AbpDistributedEntityEventOptions>();
        }

        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            var services = context.Services;
            var handlers = new DistributedEventHandlerList();
            handlers.AddRange(services.GetImplementationTypes(t => t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDistributedEventHandler<>))));
            var contributors = new DataSeedContributorList();
            contributors.AddRange(services.GetImplementationTypes(typeof(IDataSeedContributor).IsAssignableFrom));
            services.AddSingleton(handlers);
            services.AddSingleton(contributors);

            for (var i = 0; i < services.Count; i++)
            {
                var descriptor = services[i];
                var type = descriptor.IsKeyedService ? null : descriptor.ImplementationType;
                var property = type?.GetProperty("LazyServiceProvider");
                if (property == null || property.PropertyType != typeof(IAbpLazyServiceProvider) || property.SetMethod == null) continue;
                services[i] = new ServiceDescriptor(descriptor.ServiceType, provider =>
                {
                    var instance = ActivatorUtilities.CreateInstance(provider, type);
                    property.SetValue(instance, provider.GetRequiredService<IAbpLazyServiceProvider>());
                    return instance;
                }, descriptor.Lifetime);
            }
        }
    }
}
