/*
 * Published on the ABP event bus as School.Follows.Follow.Created; it carries the status name and
 * record text as plain strings, not as ids.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Notifications;

/// <summary>
/// 跟进记录创建事件总线对象
/// </summary>
[EventName("School.Follows.Follow.Created")]
public class FollowCreatedEto
{
    public Guid? TenantId { get; set; }
    public Guid? StudentId { get; set; }
    public bool IsSendSmsToParents { get; set; }
    public string FollowStatusName { get; set; }
    public string Record { get; set; }
}
