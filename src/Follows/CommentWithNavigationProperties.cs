/*
 * Pairs a Comment with its Follow so both return as one result.
 */
using Volo.Abp.Domain.Entities;

namespace Zaltavan.School.Follows
{
    public class CommentWithNavigationProperties 
    {
        public Comment Comment { get; set; }
        public Follow Follow { get; set; }
        
    }
}
