/*
 * Groups a student-class link with its student and class so they travel together.
 */
namespace Zaltavan.School.Students
{
    public class StudentClassWithNavigationProperties
    {
        public StudentClass StudentClass { get; set; }

        public Student Student { get; set; }
        
        public Zaltavan.School.Classes.Class Class { get; set; }
        
    }
}
