/*
 * Holds a class-staff link together with a class and a staff member, so all three can be read as
 * one result.
 */
using System.Text.Json.Nodes;
using Volo.Abp.Domain.Entities;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Classes
{
    public class ClassStaffWithNavigationProperties
    {
        public ClassStaff ClassStaff { get; set; }
        public Class Class { get; set; }
        public Staff Staff { get; set; }
    }
}
