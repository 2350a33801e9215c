/*
 * Tests for the salary and pay structure managers. Each test builds pay structures, pay units,
 * salaries and pay items in one unit of work, calls a manager, and reads back the saved rows. The
 * checks cover how pay items are totalled into a salary according to their pay unit's flags,
 * monthly salary serial numbers, and the total pay of a structure.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Timing;
using Xunit;
using Zaltavan.School.Salaries;

namespace Zaltavan.School.Managers;

[Collection(SchoolCollection.Name)]
public class SalaryManagerTests : ManagerTestBase
{
    public SalaryManagerTests(SchoolFixture fixture) : base(fixture) { }

    private static Salary NewSalary(string serialNumber = "") =>
        new(Guid.NewGuid(), "s", "s", DateTime.Now, "", 0, 0, serialNumber, new DateTime(2024, 5, 1), "", 0);

    /// <summary>
    /// Only the deduction and not-in-total flags vary; the other flags stay false or zero.
    /// </summary>
    private static PayStructurePayUnit NewUnit(Guid payStructureId, Guid payUnitId, decimal baseAmount, decimal factor, bool isDeduction, bool notIncludedInTotal) =>
        new(Guid.NewGuid(), payStructureId, payUnitId, baseAmount, factor, false, 0, isDeduction, false, notIncludedInTotal);

    /// <summary>
    /// Inserts one pay structure and one pay unit and returns both ids for linking pay structure
    /// units.
    /// </summary>
    private static async Task<(Guid PayStructureId, Guid PayUnitId)> NewStructure(IServiceProvider sp) =>
        ((await Insert(sp, new PayStructure(Guid.NewGuid(), "p", "p", "", "", 0))).Id, (await Insert(sp, new PayUnit(Guid.NewGuid(), "u", "u", "u", default))).Id);

    /// <summary>
    /// A 300 item on a pay unit counts by magnitude: a deduction is stored negative and taken off ActualPaid only, a unit not in
    /// the total adds nothing; an item of 100 with no unit is added as stored.
    /// </summary>
    [Theory]
    [InlineData(false, false, 400, 400, 300)]
    [InlineData(true, false, 400, 100, -300)]
    [InlineData(false, true, 100, 100, 300)]
    [InlineData(true, true, 100, -200, -300)]
    public async Task UpdateSalaryAmountAsync_totals_the_pay_items_by_their_pay_unit_flags(bool isDeduction, bool notIncluded, decimal beforeTax, decimal actualPaid, decimal itemActualPaid)
    {
        // Worked cases: a plain unit gives 100 + 300 = 400 for both totals. A deduction stores
        // -300 and gives ActualPaid 100 - 300 = 100 while before-tax stays 400. Not-in-total keeps
        // both at 100. Both flags give 100 before tax and 100 - 300 = -200 paid.
        var (salary, item) = await InUow(async sp =>
        {
            var (payStructureId, payUnitId) = await NewStructure(sp);
            var unit = await Insert(sp, NewUnit(payStructureId, payUnitId, 300, 1, isDeduction, notIncluded));
            var s = await Insert(sp, NewSalary());
            // Set on the inserted salary so the same structure id can be passed to the manager
            // below.
            s.PayStructureId = payStructureId;
            await Insert(sp, new PayItem(Guid.NewGuid(), "free", 100, 1, 100, 100, 0) { SalaryId = s.Id });
            // An item on a different salary, which must not leak into this salary's totals.
            await Insert(sp, new PayItem(Guid.NewGuid(), "other salary", 999, 1, 999, 999, 0) { SalaryId = (await Insert(sp, NewSalary())).Id });
            return (s, await Insert(sp, new PayItem(Guid.NewGuid(), "unit", 300, 1, 300, 300, 1) { SalaryId = s.Id, PayStructurePayUnitId = unit.Id }));
        });

        await Call<ISalaryManager>(m => m.UpdateSalaryAmountAsync(TenantId, salary.Id, salary.PayStructureId));

        var saved = await GetAsync<Salary>(salary.Id);
        Assert.Equal((beforeTax, actualPaid), (saved.SalaryBeforeTax, saved.ActualPaid));
        var savedItem = await GetAsync<PayItem>(item.Id);
        // The unit item's ActualPaid and Due are both rewritten to the signed amount.
        Assert.Equal((itemActualPaid, itemActualPaid), (savedItem.ActualPaid, savedItem.Due));
    }

    /// <summary>"M" stands for this month's yyyyMM and "P" for last month's; the newest salary by creation time gives the sequence.</summary>
    [Theory]
    [InlineData(null, null, "M0001")]
    [InlineData("M0007", null, "M0008")]
    [InlineData("P0007", null, "M0001")]
    [InlineData("M0007", "M0008", "M0009")]
    public async Task GetNewSerialNumber_continues_the_month_skips_taken_numbers_and_restarts_in_a_new_month(string newest, string older, string expected)
    {
        // The fixture's clock keeps the expected yyyyMM in line with the manager's.
        var now = Fixture.Get<IClock>().Now;
        string Expand(string sn) => sn?.Replace("M", now.ToString("yyyyMM")).Replace("P", now.AddMonths(-1).ToString("yyyyMM"));
        await InUow(async sp =>
        {
            // Dated over a month back so it is never the newest; in the last case it occupies
            // 0008, forcing 0009.
            if (older != null) await Insert(sp, NewSalary(Expand(older)), now.AddMonths(-1).AddDays(-1));
            // A "P" number dated last month makes the sequence restart at 0001.
            if (newest != null) await Insert(sp, NewSalary(Expand(newest)), newest.StartsWith("P") ? now.AddMonths(-1) : now.AddSeconds(-1));
        });

        Assert.Equal(Expand(expected), await Call<ISalaryManager, string>(m => m.GetNewSerialNumber(TenantId)));
        // The number exists only if a newest salary was inserted, and it is not found under
        // another tenant.
        Assert.Equal(newest != null, await Call<ISalaryManager, bool>(m => m.IsExistingSerialNumber(TenantId, Expand(newest ?? "M0007"))));
        Assert.False(await Call<ISalaryManager, bool>(m => m.IsExistingSerialNumber(Guid.NewGuid(), Expand(newest ?? "M0007"))));
    }

    [Fact]
    public async Task GetTotalPayAmount_sums_base_times_factor_of_the_units_in_the_total()
    {
        var payStructureId = await InUow(async sp =>
        {
            var (id, payUnitId) = await NewStructure(sp);
            var (otherId, _) = await NewStructure(sp);
            await Insert(sp, NewUnit(id, payUnitId, 3000, 1.2m, false, false));
            await Insert(sp, NewUnit(id, payUnitId, 500, 1, true, false));
            await Insert(sp, NewUnit(id, payUnitId, 100, 2, false, true));
            await Insert(sp, NewUnit(otherId, payUnitId, 7000, 1, false, false));
            return id;
        });

        // 3000 × 1.2 + 500 × 1 = 4100. The deduction unit still adds its 500, the not-in-total
        // unit's 200 is left out, and the other structure's 7000 is ignored.
        Assert.Equal(4100m, await Call<IPayStructureManager, decimal>(m => m.GetTotalPayAmount(TenantId, payStructureId)));
        // Under an unknown tenant the structure has no units, giving 0.
        Assert.Equal(0m, await Call<IPayStructureManager, decimal>(m => m.GetTotalPayAmount(Guid.NewGuid(), payStructureId)));
    }
}
