/*
 * Seeds tenant A with a class category, two classes (only one of them categorised), a staff member
 * assigned to that class, and two students with a class link each. It then checks the student,
 * class, class staff and student class repositories in one tenant A unit of work. Tenant B holds a
 * student with the same name and serial number, and the counts must leave it out.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using Zaltavan.School.Classes;
using Zaltavan.School.Staffs;
using Zaltavan.School.Students;
using static Zaltavan.School.Repositories.RepositoryTestData;
using static Zaltavan.School.SchoolFixture;

namespace Zaltavan.School.Repositories;

[Collection(SchoolCollection.Name)]
public class StudentAndClassRepositoryTests
{
    private readonly SchoolFixture _fixture;

    public StudentAndClassRepositoryTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Students_and_classes_are_listed_counted_and_read_with_their_related_rows()
    {
        Guid tenantA = Guid.NewGuid(), tenantB = Guid.NewGuid();
        Guid categoryId = Guid.NewGuid(), classId = Guid.NewGuid(), staffId = Guid.NewGuid(), classStaffId = Guid.NewGuid();
        Guid zhangId = Guid.NewGuid(), wangId = Guid.NewGuid();
        await _fixture.SeedAsync(tenantA, () => new object[]
        {
            new ClassCategory(categoryId, "Arts", "Arts", null, 1),
            new Class(classId, "Sunflower", "C01", "Sunflower class", null, true, 1) { ClassCategoryId = categoryId },
            new Class(Guid.NewGuid(), "Lotus", "C02", "Lotus class", null, true, 2),
            new Staff(staffId, null, null, "Li Lei", default, false),
            new ClassStaff(classStaffId, classId, staffId, true, false, false, 1),
            NewStudent("Zhang Wei", id: zhangId, serialNumber: "S2024001", classId: classId, termId: Guid.NewGuid()),
            NewStudent("Wang Fang", id: wangId, serialNumber: "S2024002"),
            new StudentClass(Guid.NewGuid(), zhangId, classId, true, "new", null, null, true, 1),
            new StudentClass(Guid.NewGuid(), wangId, classId, false, "new", null, null, true, 2),
        });
        await _fixture.SeedAsync(tenantB, () => new object[] { NewStudent("Zhang Wei", serialNumber: "S2024001") });

        await _fixture.WithUnitOfWorkAsync(tenantA, async sp =>
        {
            var students = sp.R<IStudentRepository>();
            // The name filter finds only the tenant A student; the same name in tenant B stays
            // hidden.
            var zhang = Assert.Single(await students.GetListWithNavigationPropertiesAsync(filterText: "Zhang"));
            Assert.Equal(zhangId, zhang.Student.Id);
            Assert.Equal("Sunflower", zhang.Class.Name);
            Assert.Null(zhang.Term); // the term row is missing
            Assert.Equal(1, await students.GetCountAsync(filterText: "Zhang"));
            Assert.Equal(1, await students.GetCountAsync(serialNumber: "S2024001"));
            // Serial number filters match inside the value: "S2024" covers both students, while
            // the full number matches only one.
            Assert.Equal(2, await students.GetCountAsync(serialNumber: "S2024"));
            // Only zhangId has the class set on the student row; wangId reaches the class only
            // through a student class link, which this count does not follow.
            Assert.Equal(1, await students.GetCountAsync(classId: classId));
            Assert.Equal(2, (await students.GetListAsync(serialNumber: "S2024")).Count);
            Assert.Equal("Sunflower", (await students.GetWithNavigationPropertiesAsync(zhangId)).Class.Name);

            var classes = sp.R<IClassRepository>();
            var sunflower = Assert.Single(await classes.GetListWithNavigationPropertiesAsync(classCategoryId: categoryId));
            Assert.Equal("Arts", sunflower.ClassCategory.Name);
            // The uncategorised class is still listed, with a null category.
            Assert.Null((await classes.GetListWithNavigationPropertiesAsync(code: "C02"))[0].ClassCategory);
            // "class" matches inside both "Sunflower class" and "Lotus class".
            Assert.Equal(2, await classes.GetCountAsync(filterText: "class"));

            var classStaff = await sp.R<IClassStaffRepository>().GetWithNavigationPropertiesAsync(classStaffId);
            Assert.Equal(("Sunflower", "Li Lei"), (classStaff.Class.Name, classStaff.Staff.Name));

            var links = sp.R<IStudentClassRepository>();
            Assert.Equal(zhangId, Assert.Single(await links.GetListAsync(studentId: zhangId)).StudentId);
            // The reason filter matches inside "new", so both links count.
            Assert.Equal(2, await links.GetCountAsync(classId: classId, checkInReason: "ne"));
            // Of the two links, only the wangId link was made with false in the field this filter
            // reads.
            Assert.Equal(1, await links.GetCountAsync(classId: classId, isMajor: false));
        });
    }
}
