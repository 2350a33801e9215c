/*
 * Aggregate root that records a stored file's id, name and MIME type.
 */
using System;
using Volo.Abp.Domain.Entities;

namespace Zaltavan.School.AppFileDescriptors
{
    public class AppFileDescriptor : AggregateRoot<Guid>
    {
        public string Name { get; set; }

        public string MimeType { get; set; }

        /// <summary>
        /// The private parameterless constructor leaves both strings unset, and the public one
        /// assigns them without checks.
        /// </summary>
        private AppFileDescriptor()
        {
        }

        public AppFileDescriptor(Guid id, string name, string mimeType)
        {
            Id = id;
            Name = name;
            MimeType = mimeType;
        }
    }
}
