/*
 * Audited, multi-tenant record of one staff member's costs for a fiscal year. It holds the fiscal
 * year's id together with copies of its name and code, three cost amounts, a calendar year, and a
 * start and end date.
 */
using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp;
using Zaltavan.School.Common;

namespace Zaltavan.School.Staffs;

public class StaffAnnualCost : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual Guid FiscalYearId { get; set; }
    public virtual string FiscalYearName { get; set; }

    public virtual string FiscalYearCode { get; set; }

    public virtual decimal EstimatedCost { get; set; }

    public virtual decimal ActualCost { get; set; }

    public virtual decimal CurrentCost { get; set; }

    public virtual int CalendarYear { get; set; }

    public virtual DateTime StartDate { get; set; }

    public virtual DateTime EndDate { get; set; }

    public Guid StaffId { get; set; }

    /// <summary>
    /// Leaves every field at its default, including Guid.Empty ids, without any checks.
    /// </summary>
    public StaffAnnualCost()
    {

    }

    public StaffAnnualCost(
        Guid id,
        Guid staffId,
        Guid fiscalYearId,
        string fiscalYearName,
        string fiscalYearCode,
        decimal estimatedCost,
        decimal actualCost,
        decimal currentCost,
        int calendarYear,
        DateTime startDate,
        DateTime endDate
    ) : base(id)
    {
        // Only the two strings are checked. Null passes, while a name over 128 or a code over 32
        // characters throws ArgumentException. Ids, costs and dates are stored as given.
        Check.Length(fiscalYearName, nameof(fiscalYearName), 128, 0);
        Check.Length(fiscalYearCode, nameof(fiscalYearCode), 32, 0);
        FiscalYearId = fiscalYearId;
        FiscalYearName = fiscalYearName;
        FiscalYearCode = fiscalYearCode;
        EstimatedCost = estimatedCost;
        ActualCost = actualCost;
        CurrentCost = currentCost;
        CalendarYear = calendarYear;
        StartDate = startDate;
        EndDate = endDate;
        StaffId = staffId;
    }

}
