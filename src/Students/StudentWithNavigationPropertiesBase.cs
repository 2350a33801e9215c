/*
 * Groups a Student with the related entities loaded beside it: its identity user, term, grade,
 * class, contact way, school unit, age and school grade. Each property is a settable reference
 * with no default, so any related entity that is not loaded stays null.
 */
using Volo.Abp.Identity;
using Zaltavan.School.Ages;
using Zaltavan.School.Classes;
using Zaltavan.School.Contacts;
using Zaltavan.School.Grades;
using Zaltavan.School.Schools;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Terms;

namespace Zaltavan.School.Students
{
    public abstract class StudentWithNavigationPropertiesBase
    {
        public Student Student { get; set; }
        public IdentityUser AppUser { get; set; }
        public Term Term { get; set; }
        public Grade Grade { get; set; }
        public Class Class { get; set; }
        public ContactWay ContactWay { get; set; }
        public SchoolUnit SchoolUnit { get; set; }
        public Age Age { get; set; }
        public SchoolGrade SchoolGrade { get; set; }
    }
}
