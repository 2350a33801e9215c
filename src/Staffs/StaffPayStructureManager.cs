/*
 * Domain service that creates and updates StaffPayStructure entities through
 * IStaffPayStructureRepository. Creation generates the id and inserts. Update looks the entity up
 * by id, overwrites every field and saves it, and ABP reports the save through the automatic
 * distributed event set up in the module. Neither method validates its arguments.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zaltavan.School.Staffs;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using Volo.Abp.EventBus.Distributed;

namespace Zaltavan.School.Staffs;

public class StaffPayStructureManager : DomainService
{
    private readonly IStaffPayStructureRepository _staffPayStructureRepository;

    public StaffPayStructureManager(IStaffPayStructureRepository staffPayStructureRepository
        ) 
    {
        _staffPayStructureRepository = staffPayStructureRepository;
    }

    /// <summary>
    /// Dates and amounts are stored exactly as given, and the id comes from GuidGenerator.
    /// </summary>
    public async Task<StaffPayStructure> CreateAsync(
        Guid staffId, Guid payStructureId, DateTime beginDate, DateTime endDate, decimal estimatedCost, bool isPaid, decimal actualCost, decimal currentCost, bool LockCurrentCost, DateTime? paidTime = default, DateTime? salaryDate = default)
    {
        var staffPayStructure = new StaffPayStructure(
         GuidGenerator.Create(), staffId, payStructureId, beginDate, endDate, estimatedCost, isPaid, actualCost, currentCost, LockCurrentCost, paidTime, salaryDate
        );
        return await _staffPayStructureRepository.InsertAsync(staffPayStructure);
    }

    public async Task<StaffPayStructure> UpdateAsync(
        Guid id, Guid staffId, Guid payStructureId, DateTime beginDate, DateTime endDate, decimal estimatedCost, bool isPaid, decimal actualCost, decimal currentCost, bool lockCurrentCost, DateTime? paidTime = default, DateTime? salaryDate = default)
    {
        // Builds a query filtered by id and runs it through AsyncExecuter. A missing row yields
        // null, which becomes an EntityNotFoundException naming this type and id.
        var query = (await _staffPayStructureRepository.GetQueryableAsync()).Where(x => x.Id == id);

        var staffPayStructure = await AsyncExecuter.FirstOrDefaultAsync(query)
            ?? throw new EntityNotFoundException(typeof(StaffPayStructure), id);
        // Every field is replaced, so omitting paidTime or salaryDate resets it to null instead of
        // keeping the stored value.
        staffPayStructure.StaffId = staffId;
        staffPayStructure.PayStructureId = payStructureId;
        staffPayStructure.BeginDate = beginDate;
        staffPayStructure.EndDate = endDate;
        staffPayStructure.EstimatedCost = estimatedCost;
        staffPayStructure.IsPaid = isPaid;
        staffPayStructure.ActualCost = actualCost;
        staffPayStructure.CurrentCost = currentCost;
        staffPayStructure.LockCurrentCost = lockCurrentCost;
        staffPayStructure.PaidTime = paidTime;
        staffPayStructure.SalaryDate = salaryDate;
        
        return await _staffPayStructureRepository.UpdateAsync(staffPayStructure);
    }
}
