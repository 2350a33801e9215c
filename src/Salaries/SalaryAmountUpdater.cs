/*
 * Subscribes to the pay item created, updated and removed events. For each one it calls
 * ISalaryManager.UpdateSalaryAmountAsync with the event's tenant, salary id and pay structure id,
 * passing null ids through unchanged.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;

namespace Zaltavan.School.Salaries
{
    public class SalaryAmountUpdater : IDistributedEventHandler<PayItemCreatedEto>,
        IDistributedEventHandler<PayItemUpdatedEto>,
        IDistributedEventHandler<PayItemRemovedEto>,
        ITransientDependency
    {
        private readonly ISalaryManager _salaryManager;

        public SalaryAmountUpdater(ISalaryManager salaryManager)
        {
            _salaryManager = salaryManager;
        }

        /// <summary>
        /// Each handler runs in its own unit of work, so the manager's changes commit when the
        /// handler returns without error and roll back if it throws.
        /// </summary>
        [UnitOfWork]
        public virtual async Task HandleEventAsync(PayItemCreatedEto eventData)
        {
            await _salaryManager.UpdateSalaryAmountAsync(eventData.TenantId, eventData.SalaryId, eventData.PayStructureId);
        }
        
        [UnitOfWork]
        public virtual async Task HandleEventAsync(PayItemUpdatedEto eventData)
        {
            await _salaryManager.UpdateSalaryAmountAsync(eventData.TenantId, eventData.SalaryId, eventData.PayStructureId);
        }

        [UnitOfWork]
        public virtual async Task HandleEventAsync(PayItemRemovedEto eventData)
        {
            await _salaryManager.UpdateSalaryAmountAsync(eventData.TenantId, eventData.SalaryId, eventData.PayStructureId);
        }
    }
}
