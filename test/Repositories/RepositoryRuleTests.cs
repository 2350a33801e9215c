/*
 * Checks rules shared by many repositories rather than the fields of one entity: inclusive and
 * open range bounds, filters on related ids, tenant isolation in joins, reads and bulk deletes,
 * hiding of deleted rows, dynamic sorting and stable paging. Each test seeds a fresh tenant
 * through the shared fixture, so rows left in the database by other tests never reach its counts.
 * Changes made in one unit of work are checked in a later one, so they are read back only after
 * being committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zaltavan.School.Ages;
using Zaltavan.School.Approvals;
using Zaltavan.School.Buildings;
using Zaltavan.School.Classes;
using Zaltavan.School.Contacts;
using Zaltavan.School.Referrals;
using Zaltavan.School.Rooms;
using Zaltavan.School.Salaries;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Staffs;
using Zaltavan.School.Students;
using static Zaltavan.School.Repositories.RepositoryTestData;
using static Zaltavan.School.SchoolFixture;

namespace Zaltavan.School.Repositories;

[Collection(SchoolCollection.Name)]
public class RepositoryRuleTests
{
    private readonly SchoolFixture _fixture;

    public RepositoryRuleTests(SchoolFixture fixture) { _fixture = fixture; }

    /// <summary>
    /// The seeded values are 1, 2 and 3. Min 2 with max 2 keeps only 2 (1 row), min 2 alone keeps 2
    /// and 3, max 2 alone keeps 1 and 2, and no bounds keep all three.
    /// </summary>
    [Theory]
    [InlineData(2, 2, 1)]
    [InlineData(2, null, 2)]
    [InlineData(null, 2, 2)]
    [InlineData(null, null, 3)]
    public async Task Range_bounds_are_inclusive_and_either_may_be_left_open(int? min, int? max, int expected)
    {
        var tenant = Guid.NewGuid();
        var day = new DateTime(2024, 9, 1);
        // Maps a bound to that many days after the base date and keeps null as null, so an open
        // numeric bound is also open for the date filters.
        DateTime? Day(int? n) => n.HasValue ? day.AddDays(n.Value) : null;
        // Each n yields one room, age, salary, leave and referral, with n in the numeric fields
        // the ranges below read and Day(n) in the date fields, so every repository sees the same
        // 1, 2, 3 pattern.
        await _fixture.SeedAsync(tenant, () => new[] { 1, 2, 3 }.SelectMany(n => new object[]
        {
            new Room(Guid.NewGuid(), "R" + n, null, n, n, default, default),
            new Age(Guid.NewGuid(), "A" + n, n),
            new Salary(Guid.NewGuid(), "S", "S", Day(n).Value, null, n, n, "GZ" + n, Day(n).Value, null, n),
            new Leave(Guid.NewGuid(), "QJ" + n, default, Day(n).Value, Day(n).Value.AddHours(1), n, "r", default, default),
            new Referral(Guid.NewGuid(), n, Day(n).Value, n, null, null, null, null, default, "t"),
        }).ToArray());

        await _fixture.WithUnitOfWorkAsync(tenant, async sp =>
        {
            Assert.Equal(expected, await sp.R<IRoomRepository>().GetCountAsync(floorMin: min, floorMax: max));
            Assert.Equal(expected, (await sp.R<IAgeRepository>().GetListAsync(valueMin: min, valueMax: max)).Count);
            // Numeric and date ranges are combined here; they select the same rows, so the count
            // stays equal to expected only if both kinds of bound are inclusive.
            Assert.Equal(expected, await sp.R<ISalaryRepository>().GetCountAsync(actualPaidMin: min, actualPaidMax: max, salaryDateMin: Day(min), salaryDateMax: Day(max)));
            Assert.Equal(expected, await sp.R<ILeaveRepository>().GetCountAsync(beginTimeMin: Day(min), beginTimeMax: Day(max), durationMin: min, durationMax: max));
            // The same n lands in the referral's decimal basic amount and its float point, so both
            // typed ranges are checked with whole-number bounds.
            Assert.Equal(expected, await sp.R<IReferralRepository>().GetCountAsync(pointMin: min, pointMax: max, basicAmountMin: min, basicAmountMax: max));
        });
    }

    /// <summary>
    /// Only the count and the navigation list are given related-id filters here; the plain list is
    /// called unfiltered, and its expected 2 shows it sees both pay units and both class staff
    /// rows.
    /// </summary>
    [Fact]
    public async Task A_filter_the_plain_list_lacks_still_narrows_the_count_and_the_navigation_list()
    {
        var tenant = Guid.NewGuid();
        Guid categoryId = Guid.NewGuid(), classId = Guid.NewGuid(), otherClassId = Guid.NewGuid(), staffId = Guid.NewGuid();
        // Only the Meal pay unit is tied to the category, and the one staff member is linked to
        // both classes, with true in the first flag of the first link only.
        await _fixture.SeedAsync(tenant, () => new object[]
        {
            new PayUnitCategory(categoryId, "Allowance", "Allowance", null, 1),
            new PayUnit(Guid.NewGuid(), "Meal", "meal", "Meal", default) { PayUnitCategoryId = categoryId },
            new PayUnit(Guid.NewGuid(), "Bonus", "bonus", "Bonus", default),
            new Class(classId, "One", "C1", "One", null, true, 1),
            new Class(otherClassId, "Two", "C2", "Two", null, true, 2),
            new Staff(staffId, null, null, "Li Lei", default, false),
            new ClassStaff(Guid.NewGuid(), classId, staffId, true, false, false, 1),
            new ClassStaff(Guid.NewGuid(), otherClassId, staffId, false, true, false, 2),
        });

        await _fixture.WithUnitOfWorkAsync(tenant, async sp =>
        {
            var payUnits = sp.R<IPayUnitRepository>();
            Assert.Equal(2, (await payUnits.GetListAsync()).Count);
            Assert.Equal(1, await payUnits.GetCountAsync(payUnitCategoryId: categoryId));
            Assert.Equal("Allowance", Assert.Single(await payUnits.GetListWithNavigationPropertiesAsync(payUnitCategoryId: categoryId)).PayUnitCategory.Name);

            var classStaffs = sp.R<IClassStaffRepository>();
            Assert.Equal(2, (await classStaffs.GetListAsync()).Count);
            Assert.Equal(1, await classStaffs.GetCountAsync(classId: classId));
            // Filtering by the shared staff id keeps both links, unlike the class id filter above.
            Assert.Equal(2, await classStaffs.GetCountAsync(staffId: staffId));
            Assert.Equal("Two", Assert.Single(await classStaffs.GetListWithNavigationPropertiesAsync(classId: otherClassId)).Class.Name);
            Assert.Single(await classStaffs.GetListAsync(isHeadTeacher: true));
        });
    }

    /// <summary>
    /// Tenant B is seeded first with a building, a room in it, and an age and a grade that mirror
    /// tenant A rows, so the joins and deletes run as tenant A have tenant B rows they could
    /// wrongly reach.
    /// </summary>
    [Fact]
    public async Task The_tenant_filter_holds_in_joins_reads_and_bulk_deletes()
    {
        Guid tenantA = Guid.NewGuid(), tenantB = Guid.NewGuid(), buildingB = Guid.NewGuid(), roomB = Guid.NewGuid(), roomA = Guid.NewGuid();
        await _fixture.SeedAsync(tenantB, () => new object[]
        {
            new Building(buildingB, "Other hall", null, 2, null, default, default),
            new Room(roomB, "B1", null, 1, 2, default, default) { BuildingId = buildingB },
            new Age(Guid.NewGuid(), "Teen", 15),
            new SchoolGrade(Guid.NewGuid(), "Year 1", 1, stage: "Primary"),
        });
        await _fixture.SeedAsync(tenantA, () => new object[]
        {
            new Room(roomA, "A1", null, 1, 2, default, default) { BuildingId = buildingB }, // points at another tenant's building
            new Age(Guid.NewGuid(), "Teen", 15),
            new Age(Guid.NewGuid(), "Child", 8),
            new SchoolGrade(Guid.NewGuid(), "Year 1", 1, stage: "Primary"),
            new SchoolGrade(Guid.NewGuid(), "Year 7", 7, stage: "Middle"),
            new Staff(Guid.NewGuid(), null, null, "Gone", default, true),
            new Staff(Guid.NewGuid(), null, null, "Here", default, false),
        });

        await _fixture.WithUnitOfWorkAsync(tenantA, async sp =>
        {
            var rooms = sp.R<IRoomRepository>();
            // Room A's building id belongs to tenant B, so the join finds no visible building and
            // returns the room with a null building.
            Assert.Null((await rooms.GetWithNavigationPropertiesAsync(roomA)).Building);
            // A row of another tenant is not read at all: the whole result is null, not a room
            // with missing parts.
            Assert.Null(await rooms.GetWithNavigationPropertiesAsync(roomB));
            // The building id filter compares the room's own column, so room A still matches an id
            // whose building it cannot see.
            Assert.Equal(roomA, Assert.Single(await rooms.GetListWithNavigationPropertiesAsync(buildingId: buildingB)).Room.Id);
            // The age and grade deletes match rows in both tenants (value 15, and a stage
            // containing "Prim"), and the quit-staff delete matches only a tenant A row. The reads
            // below show that only tenant A rows were removed.
            await sp.R<IAgeRepository>().DeleteAllAsync(valueMin: 10);
            await sp.R<ISchoolGradeRepository>().DeleteAllAsync(stage: "Prim");
            await sp.R<IStaffRepository>().DeleteAllAsync(isQuit: true);
        });

        await _fixture.WithUnitOfWorkAsync(tenantA, async sp =>
        {
            Assert.Equal("Child", Assert.Single(await sp.R<IAgeRepository>().GetListAsync()).Name);
            Assert.Equal("Middle", Assert.Single(await sp.R<ISchoolGradeRepository>().GetListAsync()).Stage);
            Assert.Equal("Here", Assert.Single(await sp.R<IStaffRepository>().GetListAsync()).Name);
        });
        // Tenant B still has its age, its Primary grade and its room's building, so the deletes
        // stayed inside tenant A.
        await _fixture.WithUnitOfWorkAsync(tenantB, async sp =>
        {
            Assert.Equal(1, await sp.R<IAgeRepository>().GetCountAsync());
            Assert.Equal(1, await sp.R<ISchoolGradeRepository>().GetCountAsync(stage: "Primary"));
            Assert.Equal("Other hall", (await sp.R<IRoomRepository>().GetWithNavigationPropertiesAsync(roomB)).Building.Name);
        });
    }

    /// <summary>
    /// A student and a pay unit are deleted through their repositories, while the rows that refer
    /// to them stay: a leave-school record, a contact person and a pay structure link. Reads must
    /// hide the deleted rows and return null for joins to them.
    /// </summary>
    [Fact]
    public async Task Soft_deleted_rows_are_hidden_from_lists_counts_reads_and_joins()
    {
        var tenant = Guid.NewGuid();
        Guid studentId = Guid.NewGuid(), leaveSchoolId = Guid.NewGuid(), contactId = Guid.NewGuid();
        Guid structureId = Guid.NewGuid(), payUnitId = Guid.NewGuid(), linkId = Guid.NewGuid();
        await _fixture.SeedAsync(tenant, () => new object[]
        {
            NewStudent("Zhang Wei", id: studentId, serialNumber: "S1"),
            NewStudent("Wang Fang", serialNumber: "S2"),
            new LeaveSchool(leaveSchoolId, "LX1", default, new DateTime(2024, 5, 1), default, "r", "r", "c") { StudentId = studentId },
            new ContactPerson(contactId, "Mei", null, null, default, null, null, true, 1) { StudentId = studentId },
            new PayStructure(structureId, "Standard", "Standard", "std", null, 1),
            new PayUnit(payUnitId, "Meal", "meal", "Meal", default),
            new PayStructurePayUnit(linkId, structureId, payUnitId, 100m, 1m, false, 1, false, false, false),
        });
        await _fixture.WithUnitOfWorkAsync(tenant, async sp =>
        {
            await sp.R<IStudentRepository>().DeleteAsync(await sp.R<IStudentRepository>().GetAsync(studentId));
            await sp.R<IPayUnitRepository>().DeleteAsync(await sp.R<IPayUnitRepository>().GetAsync(payUnitId));
        });

        await _fixture.WithUnitOfWorkAsync(tenant, async sp =>
        {
            var students = sp.R<IStudentRepository>();
            // Serial number "S" matches S1 and S2, but the S1 student is deleted, so the count is
            // 1.
            Assert.Equal(1, await students.GetCountAsync(serialNumber: "S"));
            Assert.Equal("Wang Fang", Assert.Single(await students.GetListWithNavigationPropertiesAsync()).Student.Name);
            Assert.Empty(await students.GetListAsync(name: "Zhang"));
            Assert.Null(await students.GetWithNavigationPropertiesAsync(studentId));
            // The dependent rows are still returned; only their joined student is null.
            Assert.Null((await sp.R<ILeaveSchoolRepository>().GetWithNavigationPropertiesAsync(leaveSchoolId)).Student);
            Assert.Null((await sp.R<IContactPersonRepository>().GetWithNavigationPropertiesAsync(contactId)).Student);

            Assert.Equal(0, await sp.R<IPayUnitRepository>().GetCountAsync());
            var link = await sp.R<IPayStructurePayUnitRepository>().GetWithNavigationPropertiesAsync(linkId);
            // The link keeps its pay structure, while its deleted pay unit comes back null.
            Assert.Equal(("Standard", null), (link.PayStructure.Name, link.PayUnit));
        });
    }

    [Fact]
    public async Task Sorting_is_dynamic_and_the_default_order_pages_without_overlap()
    {
        var tenant = Guid.NewGuid();
        // Jobs Job1..Job40 get display order n % 3, so many rows tie on it and the tie-break
        // decides the order.
        await _fixture.SeedAsync(tenant, () => Enumerable.Range(1, 40)
            .Select(n => (object)new Job(Guid.NewGuid(), "Job" + n, "Job " + n, null, n % 3)).ToArray());

        await _fixture.WithUnitOfWorkAsync(tenant, async sp =>
        {
            var jobs = sp.R<IJobRepository>();
            // Display order 2 belongs to n = 2, 5, 8, ..., 38. Sorted descending as text by the
            // character after "Job" (8, then 5, then 3), the names start Job8, Job5, Job38.
            Assert.Equal(new[] { "Job8", "Job5", "Job38" }, (await jobs.GetListAsync(sorting: "DisplayOrder desc, Name desc", maxResultCount: 3)).Select(j => j.Name));
            // Ascending text order begins Job1, Job10, Job11, Job12, so skipping 3 and taking 1
            // gives Job12.
            Assert.Equal("Job12", Assert.Single(await jobs.GetListAsync(sorting: "Name", skipCount: 3, maxResultCount: 1)).Name);
            // Rows saved together share their creation time, so the default order must still be total.
            var seen = new List<Guid>();
            // Pages start at 0, 7, ..., 35, six in all, and the last holds 5 rows; 40 distinct ids
            // means the pages neither overlap nor leave gaps.
            for (var skip = 0; skip < 40; skip += 7) seen.AddRange((await jobs.GetListAsync(skipCount: skip, maxResultCount: 7)).Select(j => j.Id));
            Assert.Equal(40, seen.Distinct().Count());
        });
    }
}
