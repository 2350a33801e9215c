/*
 * Holds a class together with a class category, so both can be read as one result.
 */
using System.Text.Json.Nodes;
using Volo.Abp.Domain.Entities;

namespace Zaltavan.School.Classes
{
    public class ClassWithNavigationProperties
    {
        public Class Class { get; set; }

        public ClassCategory ClassCategory { get; set; }
    }
}
