/*
 * Reads salary records, either bare or joined to their staff member and pay structure, with many
 * optional filters over text, date, money and day-count columns. Every read sends the base Salary
 * query through ApplyFilter first. The navigation reads then pass it to
 * GetQueryForNavigationPropertiesAsync for two left joins before sorting and paging, while
 * GetCountAsync counts the filtered query without joins. staffId and payStructureId are accepted
 * by the navigation list and the count but not by GetListAsync. Each public method builds one
 * query that runs at its final async call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Salaries;

/// <summary>
/// Extends the ABP EF Core repository for Salary keyed by Guid; the base class supplies the
/// GetQueryableAsync and GetDbContextAsync used below.
/// </summary>
public class EfCoreSalaryRepository : EfCoreRepository<SchoolDbContext, Salary, Guid>, ISalaryRepository
{
    public EfCoreSalaryRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<SalaryWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The id filter is applied before the joins. A missing id yields null from
        // FirstOrDefaultAsync.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<SalaryWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? displayName = null, DateTime? dateMin = null, DateTime? dateMax = null, string? description = null, decimal? salaryBeforeTaxMin = null, decimal? salaryBeforeTaxMax = null, decimal? individualIncomeTaxMin = null, decimal? individualIncomeTaxMax = null, decimal? otherDeductedMin = null, decimal? otherDeductedMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, Guid? paymentMethodId = null, decimal? attendanceDueDaysMin = null, decimal? attendanceDueDaysMax = null, decimal? attendanceDaysMin = null, decimal? attendanceDaysMax = null, decimal? positionAttendanceDueDaysMin = null, decimal? positionAttendanceDueDaysMax = null, decimal? positionAttendanceDaysMin = null, decimal? positionAttendanceDaysMax = null, string? serialNumber = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, string? comment = null, decimal? plannedCostMin = null, decimal? plannedCostMax = null, Guid? staffId = null, Guid? payStructureId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Arguments are positional and must follow ApplyFilter's parameter order exactly, since
        // many neighbours share a type. Swapping attendanceDaysMin and attendanceDueDaysMin, for
        // example, would still compile but filter the wrong column.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, displayName, dateMin, dateMax, description, salaryBeforeTaxMin, salaryBeforeTaxMax, individualIncomeTaxMin, individualIncomeTaxMax, otherDeductedMin, otherDeductedMax, actualPaidMin, actualPaidMax, paymentMethodId, attendanceDueDaysMin, attendanceDueDaysMax, attendanceDaysMin, attendanceDaysMax, positionAttendanceDueDaysMin, positionAttendanceDueDaysMax, positionAttendanceDaysMin, positionAttendanceDaysMax, serialNumber, salaryDateMin, salaryDateMax, comment, plannedCostMin, plannedCostMax, staffId, payStructureId);
        // The default order is Salary.CreationTime, newest first, then Salary.Id. A caller's sort
        // string must use the Salary, Staff or PayStructure prefixes, because rows are wrappers
        // after the joins.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Salary.CreationTime desc, Salary.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<Salary>> GetListAsync(string? filterText = null, string? name = null, string? displayName = null, DateTime? dateMin = null, DateTime? dateMax = null, string? description = null, decimal? salaryBeforeTaxMin = null, decimal? salaryBeforeTaxMax = null, decimal? individualIncomeTaxMin = null, decimal? individualIncomeTaxMax = null, decimal? otherDeductedMin = null, decimal? otherDeductedMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, Guid? paymentMethodId = null, decimal? attendanceDueDaysMin = null, decimal? attendanceDueDaysMax = null, decimal? attendanceDaysMin = null, decimal? attendanceDaysMax = null, decimal? positionAttendanceDueDaysMin = null, decimal? positionAttendanceDueDaysMax = null, decimal? positionAttendanceDaysMin = null, decimal? positionAttendanceDaysMax = null, string? serialNumber = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, string? comment = null, decimal? plannedCostMin = null, decimal? plannedCostMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // staffId and payStructureId are absent and default to null in ApplyFilter, so those two
        // filters never apply to the bare list. Sort strings here name Salary columns without a
        // prefix.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, displayName, dateMin, dateMax, description, salaryBeforeTaxMin, salaryBeforeTaxMax, individualIncomeTaxMin, individualIncomeTaxMax, otherDeductedMin, otherDeductedMax, actualPaidMin, actualPaidMax, paymentMethodId, attendanceDueDaysMin, attendanceDueDaysMax, attendanceDaysMin, attendanceDaysMax, positionAttendanceDueDaysMin, positionAttendanceDueDaysMax, positionAttendanceDaysMin, positionAttendanceDaysMax, serialNumber, salaryDateMin, salaryDateMax, comment, plannedCostMin, plannedCostMax)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? displayName = null, DateTime? dateMin = null, DateTime? dateMax = null, string? description = null, decimal? salaryBeforeTaxMin = null, decimal? salaryBeforeTaxMax = null, decimal? individualIncomeTaxMin = null, decimal? individualIncomeTaxMax = null, decimal? otherDeductedMin = null, decimal? otherDeductedMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, Guid? paymentMethodId = null, decimal? attendanceDueDaysMin = null, decimal? attendanceDueDaysMax = null, decimal? attendanceDaysMin = null, decimal? attendanceDaysMax = null, decimal? positionAttendanceDueDaysMin = null, decimal? positionAttendanceDueDaysMax = null, decimal? positionAttendanceDaysMin = null, decimal? positionAttendanceDaysMax = null, string? serialNumber = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, string? comment = null, decimal? plannedCostMin = null, decimal? plannedCostMax = null, Guid? staffId = null, Guid? payStructureId = null, CancellationToken cancellationToken = default)
    {
        // Takes the same filters as the navigation list and counts before any join, which gives
        // the total needed to page that list. The left joins match on Id and keep every salary, so
        // the numbers agree.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, displayName, dateMin, dateMax, description, salaryBeforeTaxMin, salaryBeforeTaxMax, individualIncomeTaxMin, individualIncomeTaxMax, otherDeductedMin, otherDeductedMax, actualPaidMin, actualPaidMax, paymentMethodId, attendanceDueDaysMin, attendanceDueDaysMax, attendanceDaysMin, attendanceDaysMax, positionAttendanceDueDaysMin, positionAttendanceDueDaysMax, positionAttendanceDaysMin, positionAttendanceDaysMax, serialNumber, salaryDateMin, salaryDateMax, comment, plannedCostMin, plannedCostMax, staffId, payStructureId).LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// Awaits the DbContext to reach the Staff and PayStructure sets; this is why it is async while
    /// ApplyFilter is not.
    /// </summary>
    protected virtual async Task<IQueryable<SalaryWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Salary> query)
    {
        var dbContext = await GetDbContextAsync();
        // Two left joins: a salary whose StaffId or PayStructureId is null, or refers to a missing
        // row, still appears with Staff or PayStructure null. The Guid? casts line up the parents'
        // Id with those nullable foreign keys. PaymentMethodId is only filtered, never joined.
        return from x in query
               join staff in dbContext.Set<Staff>() on x.StaffId equals (Guid?)staff.Id into staffs
               from staff in staffs.DefaultIfEmpty()
               join payStructure in dbContext.Set<PayStructure>() on x.PayStructureId equals (Guid?)payStructure.Id into payStructures
               from payStructure in payStructures.DefaultIfEmpty()
               select new SalaryWithNavigationProperties { Salary = x, Staff = staff, PayStructure = payStructure };
    }

    /// <summary>
    /// Parameters come as a min and max pair for each numeric or date column, plus one string for
    /// each text column. staffId and payStructureId are optional, so GetListAsync can call it
    /// without them.
    /// </summary>
    protected virtual IQueryable<Salary> ApplyFilter(IQueryable<Salary> query, string? filterText, string? name, string? displayName, DateTime? dateMin, DateTime? dateMax, string? description, decimal? salaryBeforeTaxMin, decimal? salaryBeforeTaxMax, decimal? individualIncomeTaxMin, decimal? individualIncomeTaxMax, decimal? otherDeductedMin, decimal? otherDeductedMax, decimal? actualPaidMin, decimal? actualPaidMax, Guid? paymentMethodId, decimal? attendanceDueDaysMin, decimal? attendanceDueDaysMax, decimal? attendanceDaysMin, decimal? attendanceDaysMax, decimal? positionAttendanceDueDaysMin, decimal? positionAttendanceDueDaysMax, decimal? positionAttendanceDaysMin, decimal? positionAttendanceDaysMax, string? serialNumber, DateTime? salaryDateMin, DateTime? salaryDateMax, string? comment, decimal? plannedCostMin, decimal? plannedCostMax, Guid? staffId = null, Guid? payStructureId = null)
    {
        // WhereIf applies each predicate only when its argument is present, combining them with
        // AND, and whitespace-only strings count as absent. filterText keeps a row when any of
        // five text columns contains it. Date bounds compare full DateTime values, so a dateMax at
        // midnight keeps a Date at 00:00 that day but drops one at 09:00. The day counts are
        // decimals, so attendanceDaysMin 20.5 keeps 20.5 and 21 but not 20.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.DisplayName.Contains(filterText) || e.Description.Contains(filterText) || e.SerialNumber.Contains(filterText) || e.Comment.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName))
            .WhereIf(dateMin.HasValue, e => e.Date >= dateMin.Value)
            .WhereIf(dateMax.HasValue, e => e.Date <= dateMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(salaryBeforeTaxMin.HasValue, e => e.SalaryBeforeTax >= salaryBeforeTaxMin.Value)
            .WhereIf(salaryBeforeTaxMax.HasValue, e => e.SalaryBeforeTax <= salaryBeforeTaxMax.Value)
            .WhereIf(individualIncomeTaxMin.HasValue, e => e.IndividualIncomeTax >= individualIncomeTaxMin.Value)
            .WhereIf(individualIncomeTaxMax.HasValue, e => e.IndividualIncomeTax <= individualIncomeTaxMax.Value)
            .WhereIf(otherDeductedMin.HasValue, e => e.OtherDeducted >= otherDeductedMin.Value)
            .WhereIf(otherDeductedMax.HasValue, e => e.OtherDeducted <= otherDeductedMax.Value)
            .WhereIf(actualPaidMin.HasValue, e => e.ActualPaid >= actualPaidMin.Value)
            .WhereIf(actualPaidMax.HasValue, e => e.ActualPaid <= actualPaidMax.Value)
            .WhereIf(paymentMethodId.HasValue, e => e.PaymentMethodId == paymentMethodId)
            .WhereIf(attendanceDueDaysMin.HasValue, e => e.AttendanceDueDays >= attendanceDueDaysMin.Value)
            .WhereIf(attendanceDueDaysMax.HasValue, e => e.AttendanceDueDays <= attendanceDueDaysMax.Value)
            .WhereIf(attendanceDaysMin.HasValue, e => e.AttendanceDays >= attendanceDaysMin.Value)
            .WhereIf(attendanceDaysMax.HasValue, e => e.AttendanceDays <= attendanceDaysMax.Value)
            .WhereIf(positionAttendanceDueDaysMin.HasValue, e => e.PositionAttendanceDueDays >= positionAttendanceDueDaysMin.Value)
            .WhereIf(positionAttendanceDueDaysMax.HasValue, e => e.PositionAttendanceDueDays <= positionAttendanceDueDaysMax.Value)
            .WhereIf(positionAttendanceDaysMin.HasValue, e => e.PositionAttendanceDays >= positionAttendanceDaysMin.Value)
            .WhereIf(positionAttendanceDaysMax.HasValue, e => e.PositionAttendanceDays <= positionAttendanceDaysMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(serialNumber), e => e.SerialNumber.Contains(serialNumber))
            .WhereIf(salaryDateMin.HasValue, e => e.SalaryDate >= salaryDateMin.Value)
            .WhereIf(salaryDateMax.HasValue, e => e.SalaryDate <= salaryDateMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(comment), e => e.Comment.Contains(comment))
            .WhereIf(plannedCostMin.HasValue, e => e.PlannedCost >= plannedCostMin.Value)
            .WhereIf(plannedCostMax.HasValue, e => e.PlannedCost <= plannedCostMax.Value)
            .WhereIf(staffId.HasValue, e => e.StaffId == staffId)
            .WhereIf(payStructureId.HasValue, e => e.PayStructureId == payStructureId);
    }
}
