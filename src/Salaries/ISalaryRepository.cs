/*
 * Query contract for salary records on top of the ABP generic repository for Salary keyed by Guid.
 * Three queries share a wide set of optional filters. These are text fields, two date ranges,
 * decimal ranges for pay, tax, deductions, attendance days and planned cost, plus payment method
 * and serial number. The navigation list and the count also take staffId and payStructureId. The
 * paged lists default to int.MaxValue results from offset 0.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

/// <summary>
/// Inserting, updating, deleting and single lookups come from IRepository; this interface adds only
/// the filtered queries below.
/// </summary>
public interface ISalaryRepository : IRepository<Salary, Guid>
{
    /// <summary>
    /// Loads one salary by id together with its related entities.
    /// </summary>
    Task<SalaryWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The attendance filters come in two families, attendance and position attendance, each with a
    /// due-days range and a days range. dateMin/dateMax and salaryDateMin/salaryDateMax are
    /// separate ranges.
    /// </summary>
    Task<List<SalaryWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        string? displayName = null,
        DateTime? dateMin = null,
        DateTime? dateMax = null,
        string? description = null,
        decimal? salaryBeforeTaxMin = null,
        decimal? salaryBeforeTaxMax = null,
        decimal? individualIncomeTaxMin = null,
        decimal? individualIncomeTaxMax = null,
        decimal? otherDeductedMin = null,
        decimal? otherDeductedMax = null,
        decimal? actualPaidMin = null,
        decimal? actualPaidMax = null,
        Guid? paymentMethodId = null,
        decimal? attendanceDueDaysMin = null,
        decimal? attendanceDueDaysMax = null,
        decimal? attendanceDaysMin = null,
        decimal? attendanceDaysMax = null,
        decimal? positionAttendanceDueDaysMin = null,
        decimal? positionAttendanceDueDaysMax = null,
        decimal? positionAttendanceDaysMin = null,
        decimal? positionAttendanceDaysMax = null,
        string? serialNumber = null,
        DateTime? salaryDateMin = null,
        DateTime? salaryDateMax = null,
        string? comment = null,
        decimal? plannedCostMin = null,
        decimal? plannedCostMax = null,
        Guid? staffId = null,
        Guid? payStructureId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Has no staffId or payStructureId filters, so it cannot narrow salaries to one staff member
    /// or one pay structure.
    /// </summary>
    Task<List<Salary>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? displayName = null,
        DateTime? dateMin = null,
        DateTime? dateMax = null,
        string? description = null,
        decimal? salaryBeforeTaxMin = null,
        decimal? salaryBeforeTaxMax = null,
        decimal? individualIncomeTaxMin = null,
        decimal? individualIncomeTaxMax = null,
        decimal? otherDeductedMin = null,
        decimal? otherDeductedMax = null,
        decimal? actualPaidMin = null,
        decimal? actualPaidMax = null,
        Guid? paymentMethodId = null,
        decimal? attendanceDueDaysMin = null,
        decimal? attendanceDueDaysMax = null,
        decimal? attendanceDaysMin = null,
        decimal? attendanceDaysMax = null,
        decimal? positionAttendanceDueDaysMin = null,
        decimal? positionAttendanceDueDaysMax = null,
        decimal? positionAttendanceDaysMin = null,
        decimal? positionAttendanceDaysMax = null,
        string? serialNumber = null,
        DateTime? salaryDateMin = null,
        DateTime? salaryDateMax = null,
        string? comment = null,
        decimal? plannedCostMin = null,
        decimal? plannedCostMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as GetListWithNavigationPropertiesAsync, including staffId and
    /// payStructureId, but no sorting or paging. Its long result can give that list's total.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? displayName = null,
        DateTime? dateMin = null,
        DateTime? dateMax = null,
        string? description = null,
        decimal? salaryBeforeTaxMin = null,
        decimal? salaryBeforeTaxMax = null,
        decimal? individualIncomeTaxMin = null,
        decimal? individualIncomeTaxMax = null,
        decimal? otherDeductedMin = null,
        decimal? otherDeductedMax = null,
        decimal? actualPaidMin = null,
        decimal? actualPaidMax = null,
        Guid? paymentMethodId = null,
        decimal? attendanceDueDaysMin = null,
        decimal? attendanceDueDaysMax = null,
        decimal? attendanceDaysMin = null,
        decimal? attendanceDaysMax = null,
        decimal? positionAttendanceDueDaysMin = null,
        decimal? positionAttendanceDueDaysMax = null,
        decimal? positionAttendanceDaysMin = null,
        decimal? positionAttendanceDaysMax = null,
        string? serialNumber = null,
        DateTime? salaryDateMin = null,
        DateTime? salaryDateMax = null,
        string? comment = null,
        decimal? plannedCostMin = null,
        decimal? plannedCostMax = null,
        Guid? staffId = null,
        Guid? payStructureId = null,
        CancellationToken cancellationToken = default);
}
