/*
 * Recomputes a staff member's annual cost totals from the pay structures that lie entirely inside
 * an annual date range. A StaffPayCostChangedEto names the annual cost and its range directly.
 * Creation or update of a StaffPayStructure first looks up the annual cost whose dates enclose
 * that structure. In each case CurrentCost and ActualCost become the sums over the enclosed pay
 * structures and are saved at once; when none are enclosed, the annual cost keeps its previous
 * totals.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;

using Microsoft.Extensions.Logging;

using Zaltavan.School.Staffs;

namespace Zaltavan.School.Salaries
{
    public class StaffPayCostChangedUpdater : 
        IDistributedEventHandler<StaffPayCostChangedEto>,
        IDistributedEventHandler<EntityCreatedEto<StaffPayStructureEto>>,
        IDistributedEventHandler<EntityUpdatedEto<StaffPayStructureEto>>,
        ITransientDependency
    {
        private readonly IStaffPayStructureRepository _staffPayStructureRepository;
        private readonly IStaffAnnualCostRepository _staffAnnualCostRepository;
        private readonly ICurrentTenant _currentTenant;
        private readonly IAsyncQueryableExecuter _asyncExecuter;
        private readonly ILogger _logger;

        public StaffPayCostChangedUpdater(
            IStaffPayStructureRepository staffPayStructureRepository,
            IStaffAnnualCostRepository staffAnnualCostRepository,
            ICurrentTenant currentTenant,
            IAsyncQueryableExecuter asyncExecuter,
            ILogger<StaffPayCostChangedUpdater> logger)
        {
            _staffPayStructureRepository = staffPayStructureRepository;
            _staffAnnualCostRepository = staffAnnualCostRepository;
            _currentTenant = currentTenant;
            _asyncExecuter = asyncExecuter;
            _logger = logger;
        }

        [UnitOfWork]
        public virtual async Task HandleEventAsync(StaffPayCostChangedEto eventData)
        {
            // The range comes from the event's AnnualStartDate and AnnualEndDate, not from the
            // loaded annual cost's own dates.
            using (_currentTenant.Change(eventData.TenantId))
            {
                var staffAnnualCost = await _staffAnnualCostRepository.GetAsync(eventData.StaffAnnualCostId);

                if (staffAnnualCost is not null)
                {
                    var queryable = await _staffPayStructureRepository.GetQueryableAsync();

                    // A pay structure counts only if it lies wholly inside the range. One starting
                    // before AnnualStartDate or ending after AnnualEndDate is left out of the
                    // sums.
                    var q = queryable
                        .Where(x => x.StaffId == eventData.StaffId &&
                        x.BeginDate >= eventData.AnnualStartDate &&
                        x.EndDate <= eventData.AnnualEndDate);

                    var staffPayStructures = await _asyncExecuter.ToListAsync(q);
                    if (staffPayStructures.Count > 0)
                    {
                        // For example, two enclosed structures with CurrentCost 3000 and 2000 give
                        // 5000, and ActualCost is summed the same way. autoSave saves the change
                        // at this call rather than when the unit of work completes.
                        staffAnnualCost.CurrentCost = staffPayStructures.Sum(x => x.CurrentCost);
                        staffAnnualCost.ActualCost = staffPayStructures.Sum(x => x.ActualCost);

                        await _staffAnnualCostRepository.UpdateAsync(staffAnnualCost, autoSave: true);

                        _logger.LogInformation(
                            $"Tenant {eventData.TenantId}, update the staff annual cost for {eventData.StaffAnnualCostId} for {eventData.StaffId} on {DateTime.Now}");
                    }
                }
            }
        }

        [UnitOfWork]
        public virtual async Task HandleEventAsync(EntityCreatedEto<StaffPayStructureEto> eventData)
        {
            using (_currentTenant.Change(eventData.Entity.TenantId))
            {
                // The structure is reloaded by the event's id, so the dates and costs used are
                // those now stored rather than the event payload's.
                var staffPayStructure = await _staffPayStructureRepository.GetAsync(eventData.Entity.Id);
                if (staffPayStructure is not null)
                {
                    // The annual cost must enclose the whole structure, with StartDate at or
                    // before BeginDate and EndDate at or after EndDate. A structure that crosses a
                    // period boundary finds no annual cost, and nothing is updated. Only the first
                    // match is used, and the query sets no order.
                    var q = (await _staffAnnualCostRepository.GetQueryableAsync())
                        .Where(x => x.StaffId == staffPayStructure.StaffId &&
                                        x.StartDate <= staffPayStructure.BeginDate &&
                                        x.EndDate >= staffPayStructure.EndDate);

                    var staffAnnualCost = await _asyncExecuter.FirstOrDefaultAsync(q);

                    if (staffAnnualCost is not null)
                    {
                        var queryable = await _staffPayStructureRepository.GetQueryableAsync();

                        // The recalculation takes every pay structure of the staff enclosed by
                        // that annual cost, not only the one from the event. The sums therefore
                        // replace the previous totals rather than adding to them.
                        var payStructureQuery = queryable
                            .Where(x => x.StaffId == staffAnnualCost.StaffId &&
                            x.BeginDate >= staffAnnualCost.StartDate &&
                            x.EndDate <= staffAnnualCost.EndDate);

                        var staffPayStructures = await _asyncExecuter.ToListAsync(payStructureQuery);

                        if (staffPayStructures.Count > 0)
                        {
                            staffAnnualCost.CurrentCost = staffPayStructures.Sum(x => x.CurrentCost);
                            staffAnnualCost.ActualCost = staffPayStructures.Sum(x => x.ActualCost);

                            await _staffAnnualCostRepository.UpdateAsync(staffAnnualCost, autoSave: true);

                            _logger.LogInformation(
                                $"Tenant {staffAnnualCost.TenantId}, update the staff annual cost for {staffAnnualCost.Id} {staffAnnualCost.FiscalYearName} for {staffAnnualCost.StaffId} on {DateTime.Now}");
                        }
                    }
                }
            }
        }

        [UnitOfWork]
        public virtual async Task HandleEventAsync(EntityUpdatedEto<StaffPayStructureEto> eventData)
        {
            // This is the same recomputation as the creation handler; edited dates or costs are
            // picked up because the structure is read back from the repository. Only the annual
            // cost enclosing the current dates is recomputed, and one that enclosed earlier dates
            // is not touched here.
            using (_currentTenant.Change(eventData.Entity.TenantId))
            {
                var staffPayStructure = await _staffPayStructureRepository.GetAsync(eventData.Entity.Id);

                if (staffPayStructure is not null)
                {
                    // The lookup repeats the enclosing-range rule, so boundary-crossing structures
                    // match nothing and only the first match is used.
                    var q = (await _staffAnnualCostRepository.GetQueryableAsync())
                        .Where(x => x.StaffId == staffPayStructure.StaffId &&
                                        x.StartDate <= staffPayStructure.BeginDate &&
                                        x.EndDate >= staffPayStructure.EndDate);

                    var staffAnnualCost = await _asyncExecuter.FirstOrDefaultAsync(q);

                    if (staffAnnualCost is not null)
                    {
                        var queryable = await _staffPayStructureRepository.GetQueryableAsync();

                        var payStructureQuery = queryable
                            .Where(x => x.StaffId == staffAnnualCost.StaffId &&
                            x.BeginDate >= staffAnnualCost.StartDate &&
                            x.EndDate <= staffAnnualCost.EndDate);

                        var staffPayStructures = await _asyncExecuter.ToListAsync(payStructureQuery);

                        if (staffPayStructures.Count > 0)
                        {
                            staffAnnualCost.CurrentCost = staffPayStructures.Sum(x => x.CurrentCost);
                            staffAnnualCost.ActualCost = staffPayStructures.Sum(x => x.ActualCost);

                            await _staffAnnualCostRepository.UpdateAsync(staffAnnualCost, autoSave: true);

                            _logger.LogInformation(
                                $"Tenant {staffAnnualCost.TenantId}, update the staff annual cost for {staffAnnualCost.Id} {staffAnnualCost.FiscalYearName} for {staffAnnualCost.StaffId} on {DateTime.Now}");
                        }
                    }
                }
            }
        }
    }
}
