// Stand-in for ABP's distributed event bus (Volo.Abp.EventBus, Volo.Abp.EventBus.Distributed,
// Volo.Abp.Domain.Entities.Events.Distributed), in process: a publish inside a unit of work is
// delivered when it completes, otherwise at once; each handler runs in its own DI scope and
// unit of work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.Uow;

namespace Volo.Abp.EventBus
{
    [AttributeUsage(AttributeTargets.Class)]
    public class EventNameAttribute : Attribute
    {
        public string Name { get; }
        public EventNameAttribute(string name) { Name = name; }
    }
}

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventHandler<in TEvent> { Task HandleEventAsync(TEvent eventData); }

    public interface IDistributedEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class;
        /// <summary>
        /// ABP's PublishAsync also takes whether to wait for the unit of work and whether to use
        /// the outbox, while this one always waits whenever a unit of work is open and not yet
        /// completed.
        /// </summary>
        Task PublishAsync(Type eventType, object eventData);
    }

    /// <summary>The handler classes found at registration, in registration order.</summary>
    public class DistributedEventHandlerList : List<Type> { }

    public class LocalDistributedEventBus : IDistributedEventBus, ISingletonDependency
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly DistributedEventHandlerList _handlers;
        private readonly ILogger<LocalDistributedEventBus> _logger;

        public LocalDistributedEventBus(IServiceScopeFactory scopeFactory, IUnitOfWorkManager unitOfWorkManager,
            DistributedEventHandlerList handlers, ILogger<LocalDistributedEventBus> logger)
        {
            _scopeFactory = scopeFactory;
            _unitOfWorkManager = unitOfWorkManager;
            _handlers = handlers;
            _logger = logger;
        }

        public Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class => PublishAsync(typeof(TEvent), eventData);

        public Task PublishAsync(Type eventType, object eventData)
        {
            var uow = _unitOfWorkManager.Current;
            if (uow == null || uow.IsCompleted) return TriggerHandlersAsync(eventType, eventData);
            uow.OnCompleted(() => TriggerHandlersAsync(eventType, eventData));
            return Task.CompletedTask;
        }

        private async Task TriggerHandlersAsync(Type eventType, object eventData)
        {
            var handlerInterface = typeof(IDistributedEventHandler<>).MakeGenericType(eventType);
            var exceptions = new List<Exception>();
            foreach (var handlerType in _handlers.Where(handlerInterface.IsAssignableFrom))
            {
                try
                {
                    using var scope = _scopeFactory.CreateScope();
                    var handler = scope.ServiceProvider.GetRequiredService(handlerType);
                    using var uow = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>().Begin(requiresNew: true);
                    // The handler receives the very object that was published, unlike an ABP bus
                    // backed by a message broker, which delivers a copy read back from the
                    // serialized message.
                    await (Task)handlerInterface.GetMethod("HandleEventAsync")!.Invoke(handler, new[] { eventData })!;
                    await uow.CompleteAsync();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "{Handler} failed to handle {Event}", handlerType.Name, eventType.Name);
                    exceptions.Add(ex);
                }
            }
            if (exceptions.Count == 1) throw exceptions[0];
            if (exceptions.Count > 1) throw new AggregateException(exceptions);
        }
    }
}

namespace Volo.Abp.Domain.Entities.Events.Distributed
{
    [Serializable]
    public class EntityEto
    {
        public string EntityType { get; set; }
        public string KeysAsString { get; set; }
    }

    [Serializable]
    public class EntityCreatedEto<TEntityEto>
    {
        public TEntityEto Entity { get; set; }
        public EntityCreatedEto(TEntityEto entity) { Entity = entity; }
    }

    [Serializable]
    public class EntityUpdatedEto<TEntityEto>
    {
        public TEntityEto Entity { get; set; }
        public EntityUpdatedEto(TEntityEto entity) { Entity = entity; }
    }

    [Serializable]
    public class EntityDeletedEto<TEntityEto>
    {
        public TEntityEto Entity { get; set; }
        public EntityDeletedEto(TEntityEto entity) { Entity = entity; }
    }

    public class AutoEntityDistributedEventSelectorList : List<Type>
    {
        public void Add<TEntity>() => Add(typeof(TEntity));
    }

    public class EtoMappingDictionary : Dictionary<Type, Type>
    {
        public void Add<TEntity, TEntityEto>() => this[typeof(TEntity)] = typeof(TEntityEto);
    }

    public class AbpDistributedEntityEventOptions
    {
        public AutoEntityDistributedEventSelectorList AutoEventSelectors { get; } = new();
        public EtoMappingDictionary EtoMappings { get; } = new();
    }

    /// <summary>Fills an Eto from the entity's same-named properties.</summary>
    public static class EtoMapper
    {
        /// <summary>
        /// ABP maps an entity to its Eto with the configured object mapper, while this stub copies
        /// only the readable properties of the same name whose types fit, so renamed or differently
        /// typed members stay at their defaults.
        /// </summary>
        public static object Map(object entity, Type etoType)
        {
            var eto = Activator.CreateInstance(etoType)!;
            foreach (var target in etoType.GetProperties().Where(p => p.CanWrite))
            {
                var source = entity.GetType().GetProperty(target.Name);
                if (source != null && source.CanRead && target.PropertyType.IsAssignableFrom(source.PropertyType))
                    target.SetValue(eto, source.GetValue(entity));
            }
            if (eto is EntityEto entityEto)
            {
                entityEto.EntityType = entity.GetType().FullName;
                entityEto.KeysAsString = entity.GetType().GetProperty("Id")?.GetValue(entity)?.ToString();
            }
            return eto;
        }
    }
}
