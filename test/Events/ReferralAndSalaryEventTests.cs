/*
 * Drives the settlement and salary event handlers end to end. Each test seeds rows into a fresh
 * tenant through the fixture, publishes one event for that tenant, then reads the rows back to
 * check what the handlers wrote. Referral settlement events recompute a referral's settlement
 * state. A created pay item rolls its salary's items up into the salary, the matching monthly
 * staff pay structure and the staff's annual cost. Saving a pay structure on its own also
 * recomputes the annual cost.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Zaltavan.School.Referrals;
using Zaltavan.School.Salaries;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Events;

[Collection(SchoolCollection.Name)]
public class ReferralAndSalaryEventTests
{
    private readonly SchoolFixture _fixture;

    public ReferralAndSalaryEventTests(SchoolFixture fixture) { _fixture = fixture; }

    /// <summary>The referral's maximum is 1000 × 15% = 150, or 100000 × 7.2% = 7200; only completed settlements count.</summary>
    [Theory]
    [InlineData("Created", SettlementStatus.NotSettled, 50, SettlementStatus.SettlementInProgress)]
    [InlineData("Updated", SettlementStatus.SettlementInProgress, 150, SettlementStatus.SettledInFull)]
    [InlineData("Deleted", SettlementStatus.SettledInFull, 100, SettlementStatus.SettlementInProgress)]
    [InlineData("Updated", SettlementStatus.SettlementInProgress, 0, SettlementStatus.NotSettled)]
    [InlineData("Deleted", SettlementStatus.SettledInFull, 0, SettlementStatus.NotSettled)]
    [InlineData("Created", SettlementStatus.Closed, 150, SettlementStatus.Closed)]
    [InlineData("Created", SettlementStatus.SettlementInProgress, 7200, SettlementStatus.SettledInFull, 100000, 7.2)]
    public async Task Referral_settlement_events_set_the_settlement_state_from_the_completed_total(
        string change, SettlementStatus before, int completed, SettlementStatus expected, int basicAmount = 1000, double point = 15)
    {
        // Each case uses its own tenant id, so the rows it reads back are only the ones it seeded.
        var tenantId = Guid.NewGuid();
        var referralId = Guid.NewGuid();
        // The pending 100 settlement is seeded in every case to show that it is left out. In the
        // first row, the completed 50 plus that 100 would reach the 150 maximum and give
        // SettledInFull, yet the expected state is SettlementInProgress.
        await _fixture.SeedAsync(tenantId, () => new object[]
        {
            new Referral(referralId, "推荐", 0, 0, 0, ProgressStatus.NotStarted, 0, point, basicAmount, "王小明", ReferralType.Student, before),
            new ReferralSettlement(Guid.NewGuid(), completed, "JS01", PaymentStatus.Completed, null, referralId),
            new ReferralSettlement(Guid.NewGuid(), 100m, "JS02", PaymentStatus.Pending, null, referralId)
        });

        // Any change other than Created or Updated publishes the deleted event. All three events
        // lead to the same recomputation, so the before state is overwritten: a SettledInFull
        // referral with 100 completed drops back to SettlementInProgress, and one with 0 completed
        // drops to NotSettled. Closed is the exception and stays Closed even at the full 150.
        await _fixture.PublishAsync(tenantId, change switch
        {
            "Created" => new ReferralSettlementCreatedEto { TenantId = tenantId, ReferralId = referralId },
            "Updated" => new ReferralSettlementUpdatedEto { TenantId = tenantId, ReferralId = referralId },
            _ => new ReferralSettlementDeletedEto { TenantId = tenantId, ReferralId = referralId }
        });

        Assert.Equal(expected, (await _fixture.GetAsync<Referral>(tenantId, referralId)).SettlementState);
    }

    [Fact]
    public async Task Pay_item_created_updates_the_salary_the_staff_pay_structure_and_the_annual_cost()
    {
        var tenantId = Guid.NewGuid();
        Guid staffId = Guid.NewGuid(), payStructureId = Guid.NewGuid();
        var salaryDate = new DateTime(2025, 3, 1);
        Salary salary = null;
        PayItem item = null;
        StaffPayStructure march = null;
        StaffAnnualCost annual = null;
        await _fixture.SeedAsync(tenantId, () =>
        {
            // The 5200 passed to the salary is what becomes March's current cost, and the salary's
            // first date argument becomes March's paid time.
            salary = new Salary(Guid.NewGuid(), "三月工资", "三月工资", new DateTime(2025, 3, 10), null, 0, 0, "2025030001", salaryDate, null, 5200m)
                { StaffId = staffId, PayStructureId = payStructureId };
            item = new PayItem(Guid.NewGuid(), "基本工资", 4000, 1, 4000, 4000, 0) { SalaryId = salary.Id };
            // March matches the salary by staff, pay structure and salary date, and starts unpaid
            // with zero actual and current cost. The February structure is already paid at 4500
            // actual and 5100 current and only feeds the annual sums.
            march = new StaffPayStructure(Guid.NewGuid(), staffId, payStructureId, salaryDate, new DateTime(2025, 3, 31), 5000, false, 0, 0, false, salaryDate: salaryDate);
            annual = new StaffAnnualCost(Guid.NewGuid(), staffId, Guid.NewGuid(), "2025", "FY2025", 60000, 0, 0, 2025, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));
            return new object[]
            {
                salary, item, new PayItem(Guid.NewGuid(), "绩效", 800, 1, 800, 800, 1) { SalaryId = salary.Id }, march, annual,
                new StaffPayStructure(Guid.NewGuid(), staffId, payStructureId, new DateTime(2025, 2, 1), new DateTime(2025, 2, 28), 5000, true, 4500, 5100, false)
            };
        });

        // The event names only the 4000 item, yet the salary totals both of its items: 4000 + 800
        // = 4800 for pre-tax and actual pay.
        await _fixture.PublishAsync(tenantId, new PayItemCreatedEto { TenantId = tenantId, PayItemId = item.Id, SalaryId = salary.Id, PayStructureId = payStructureId });

        salary = await _fixture.GetAsync<Salary>(tenantId, salary.Id);
        Assert.Equal((4800m, 4800m), (salary.SalaryBeforeTax, salary.ActualPaid));
        march = await _fixture.GetAsync<StaffPayStructure>(tenantId, march.Id);
        // March is marked paid at the salary's date, takes the 4800 item total as its actual cost
        // and takes the salary's 5200 as its current cost.
        Assert.Equal((true, (DateTime?)new DateTime(2025, 3, 10), 4800m, 5200m), (march.IsPaid, march.PaidTime, march.ActualCost, march.CurrentCost));
        annual = await _fixture.GetAsync<StaffAnnualCost>(tenantId, annual.Id);
        // The annual cost sums the staff's structures and replaces the seeded zeros: actual 4500
        // (February) + 4800 (March) = 9300, current 5100 + 5200 = 10300.
        Assert.Equal((4500m + 4800m, 5100m + 5200m), (annual.ActualCost, annual.CurrentCost));
    }

    [Fact]
    public async Task Saving_a_staff_pay_structure_recomputes_the_staff_annual_cost()
    {
        var tenantId = Guid.NewGuid();
        var staffId = Guid.NewGuid();
        StaffPayStructure structure = null;
        StaffAnnualCost annual = null;
        await _fixture.SeedAsync(tenantId, () => new object[]
        {
            annual = new StaffAnnualCost(Guid.NewGuid(), staffId, Guid.NewGuid(), "2025", "FY2025", 60000, 0, 0, 2025, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31)),
            structure = new StaffPayStructure(Guid.NewGuid(), staffId, Guid.NewGuid(), new DateTime(2025, 4, 1), new DateTime(2025, 4, 30), 5000, false, 1000, 1200, false)
        });
        // The annual cost was seeded at zero, so reading 1000 and 1200 straight after seeding
        // shows that inserting the structure already triggered the recomputation.
        Assert.Equal((1000m, 1200m), await AnnualCostAsync());

        // Only ActualCost changes, so the annual actual follows the new 3000 while the current
        // cost stays 1200. The update goes through the repository inside a unit of work, so saving
        // the structure is what sets off the recomputation.
        await _fixture.WithUnitOfWorkAsync(tenantId, async sp =>
        {
            var repository = sp.GetRequiredService<IStaffPayStructureRepository>();
            var saved = await repository.GetAsync(structure.Id);
            saved.ActualCost = 3000;
            await repository.UpdateAsync(saved);
        });
        Assert.Equal((3000m, 1200m), await AnnualCostAsync());

        async Task<(decimal, decimal)> AnnualCostAsync()
        {
            // Reads the row again on each call, so each assertion sees what is stored after the
            // step before it.
            var cost = await _fixture.GetAsync<StaffAnnualCost>(tenantId, annual.Id);
            return (cost.ActualCost, cost.CurrentCost);
        }
    }
}
