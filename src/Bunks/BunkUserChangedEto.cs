/*
 * Published on the ABP event bus as School.Bunks.BunkUser.Changed; RoomId is always present, while
 * UserId, PreviousUserId and BunkId may be null.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Bunks;

/// <summary>
/// 床铺使用人变更事件总线对象
/// </summary>
[EventName("School.Bunks.BunkUser.Changed")]
public class BunkUserChangedEto
{
    public Guid? TenantId { get; set; }
    public Guid? UserId { get; set; }
    public Guid? PreviousUserId { get; set; }
    public Guid? BunkId { get; set; }
    public Guid RoomId { get; set; }
}
