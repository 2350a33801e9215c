/*
 * Seeds tenant A with a job, two staff members, a pay structure, a salary for each staff member, a
 * pay item under the first salary and an annual cost row. One staff member has quit and has a job
 * id that was never stored. It then checks the staff, salary, pay item and annual cost
 * repositories in one tenant A unit of work. Tenant B repeats a staff name and a salary serial
 * number, so each count also checks tenant isolation.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using Zaltavan.School.Salaries;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Repositories;

[Collection(SchoolCollection.Name)]
public class StaffAndSalaryRepositoryTests
{
    private readonly SchoolFixture _fixture;

    public StaffAndSalaryRepositoryTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Staff_and_salaries_are_listed_counted_and_read_with_their_related_rows()
    {
        Guid tenantA = Guid.NewGuid(), tenantB = Guid.NewGuid();
        Guid jobId = Guid.NewGuid(), liId = Guid.NewGuid(), hanId = Guid.NewGuid(), structureId = Guid.NewGuid();
        Guid salaryId = Guid.NewGuid(), itemId = Guid.NewGuid(), costId = Guid.NewGuid();
        var may = new DateTime(2024, 5, 31);
        // Builds salaries that differ only in id, serial number and staff; only the liId staff
        // member's salary gets the pay structure, and the others keep it null.
        Salary NewSalary(Guid id, string serialNumber, Guid? staffId) =>
            new(id, "May", "May 2024", may, null, 5000m, 4800m, serialNumber, may, null, 5000m) { StaffId = staffId, PayStructureId = staffId == liId ? structureId : null };
        await _fixture.SeedAsync(tenantA, () => new object[]
        {
            new Job(jobId, "Teacher", "Teacher", null, 1),
            new Staff(liId, null, jobId, "Li Lei", default, false, serialNumber: "T001"),
            new Staff(hanId, null, Guid.NewGuid(), "Han Meimei", default, true, serialNumber: "T002"),
            new PayStructure(structureId, "Standard", "Standard", "std", null, 1),
            NewSalary(salaryId, "GZ202405001", liId),
            NewSalary(Guid.NewGuid(), "GZ202405002", hanId),
            new PayItem(itemId, "Base pay", 3000m, 1m, 3000m, 3000m, 1) { SalaryId = salaryId },
            new StaffAnnualCost(costId, liId, Guid.NewGuid(), "FY2024", "2024", 60000m, 0m, 0m, 2024, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)),
        });
        await _fixture.SeedAsync(tenantB, () => new object[] { new Staff(Guid.NewGuid(), null, null, "Li Lei", default, false), NewSalary(Guid.NewGuid(), "GZ202405001", null) });

        await _fixture.WithUnitOfWorkAsync(tenantA, async sp =>
        {
            var staffs = sp.R<IStaffRepository>();
            // Only one tenant A name contains "Li"; the equal name in tenant B is excluded.
            var li = Assert.Single(await staffs.GetListWithNavigationPropertiesAsync(filterText: "Li"));
            Assert.Equal(("Li Lei", "Teacher"), (li.Staff.Name, li.Job.Name));
            Assert.Null(li.AppUser);
            Assert.Equal(1, await staffs.GetCountAsync(filterText: "Li"));
            Assert.Equal(1, await staffs.GetCountAsync(jobId: jobId));
            Assert.Equal(hanId, Assert.Single(await staffs.GetListAsync(isQuit: true)).Id);
            Assert.Null((await staffs.GetWithNavigationPropertiesAsync(hanId)).Job); // its job row is missing

            var salaries = sp.R<ISalaryRepository>();
            Assert.Equal(1, await salaries.GetCountAsync(serialNumber: "GZ202405001"));
            // The serial number filter matches inside the value, so the shared prefix covers both
            // tenant A salaries while the full number finds only one.
            Assert.Equal(2, await salaries.GetCountAsync(serialNumber: "GZ202405"));
            var liSalary = Assert.Single(await salaries.GetListWithNavigationPropertiesAsync(staffId: liId));
            Assert.Equal(("Li Lei", "Standard"), (liSalary.Staff.Name, liSalary.PayStructure.Name));
            Assert.Equal(1, await salaries.GetCountAsync(payStructureId: structureId));
            // The hanId salary was built without a structure, so it is listed with a null pay
            // structure.
            Assert.Null((await salaries.GetListWithNavigationPropertiesAsync(staffId: hanId))[0].PayStructure);

            var item = await sp.R<IPayItemRepository>().GetWithNavigationPropertiesAsync(itemId);
            Assert.Equal("GZ202405001", item.Salary.SerialNumber);
            Assert.Null(item.PayUnit);
            // The 3000 lower bound is inclusive, so it matches the item seeded with 3000.
            Assert.Equal(1, await sp.R<IPayItemRepository>().GetCountAsync(salaryId: salaryId, dueMin: 3000m));

            // The cost row's year of 2024 meets the inclusive minimum of 2024.
            var cost = Assert.Single(await sp.R<IStaffAnnualCostRepository>().GetListWithNavigationPropertiesAsync(staffId: liId, calendarYearMin: 2024));
            Assert.Equal("Li Lei", cost.Staff.Name);
        });
    }
}
