/*
 * Tests the bunk manager's numbering and lookups, and the room manager's count of occupied bunks,
 * against rows in the base class's tenant. Bunk numbers are the room name, an underscore and a
 * two-digit bunk name ending in 床. The batch creator builds them in order and saves each one as it
 * goes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zaltavan.School.Bunks;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Managers;

[Collection(SchoolCollection.Name)]
public class BunkManagerTests : ManagerTestBase
{
    public BunkManagerTests(SchoolFixture fixture) : base(fixture) { }

    private Task<Room> MakeRoom(string name) => InUow(sp => Insert(sp, new Room(Guid.NewGuid(), name, "", 1, 4, RoomStatus.Vacant, RoomUsageType.Dormitory)));

    /// <summary>
    /// Sorted by number so the assertions can compare whole arrays in order.
    /// </summary>
    private Task<Bunk[]> BunksOf(Guid roomId) => InUow(async sp =>
        (await sp.GetRequiredService<IRepository<Bunk, Guid>>().GetListAsync()).Where(b => b.RoomId == roomId).OrderBy(b => b.Number).ToArray());

    [Fact]
    public async Task BatchCreateBunksAsync_numbers_the_bunks_of_a_room_from_one()
    {
        var room = await MakeRoom("A101");
        // Asking for three bunks yields names 01床 to 03床, each unassigned and in the tenant.
        await Call<IBunkManager>(m => m.BatchCreateBunksAsync(TenantId, "A101", room.Id, 3));

        var bunks = await BunksOf(room.Id);
        Assert.Equal(new[] { "A101_01床", "A101_02床", "A101_03床" }, bunks.Select(b => b.Number));
        Assert.Equal(new[] { "01床", "02床", "03床" }, bunks.Select(b => b.Name));
        Assert.All(bunks, b => Assert.Equal((TenantId, BunkStatus.NotAssigned), (b.TenantId, b.State)));
        // IsExistingAsync needs the room id to match as well as the number and name.
        Assert.True(await Call<IBunkManager, bool>(m => m.IsExistingAsync(TenantId, "A101_02床", "02床", room.Id)));
        Assert.False(await Call<IBunkManager, bool>(m => m.IsExistingAsync(TenantId, "A101_02床", "02床", Guid.NewGuid())));
    }

    [Fact]
    public async Task A_duplicate_stops_the_batch_and_keeps_the_bunks_made_before_it()
    {
        var room = await MakeRoom("A102");
        // The batch collides with this pre-existing 02 bunk on its second step.
        await InUow(sp => Insert(sp, new Bunk(Guid.NewGuid(), "A102_02床", "02床", null, BunkStatus.Using) { RoomId = room.Id }));

        var error = await Assert.ThrowsAsync<BusinessException>(() => Call<IBunkManager>(m => m.BatchCreateBunksAsync(TenantId, "A102", room.Id, 3)));

        Assert.Equal(SchoolErrorCodes.ExistsInSameTenant, error.Code);
        // The error leaves in place the 01 bunk made before it. The only 02 bunk is the seeded
        // one, and 03 is never made.
        Assert.Equal(new[] { "A102_01床", "A102_02床" }, (await BunksOf(room.Id)).Select(b => b.Number));
    }

    [Fact]
    public void GetNewSerialNumber_joins_the_room_name_and_the_padded_bunk_name()
    {
        var manager = Fixture.Get<IBunkManager>();
        // Bunk 3 is padded to two digits, 03, both on its own and after the room name.
        Assert.Equal("R1_03床", manager.GetNewSerialNumber("R1", 3));
        Assert.Equal("03床", manager.GetBunkSerialName(3));
    }

    [Theory]
    [InlineData("B_2_01床", true)]
    [InlineData("B_3_01床", false)]
    [InlineData("B", false)]
    public async Task IsExistingSerialNumberAsync_looks_for_the_room_part(string number, bool expected)
    {
        // The room part of B_2_01床 is B_2, so an underscore inside a room name is kept. B_3 names
        // no room, and B alone has no bunk part and finds nothing.
        await MakeRoom("B_2");
        Assert.Equal(expected, await Call<IBunkManager, bool>(m => m.IsExistingSerialNumberAsync(TenantId, number)));
    }

    [Fact]
    public async Task IsUserAssignedAsync_finds_a_bunk_held_by_the_user_in_the_tenant()
    {
        var userId = Guid.NewGuid();
        await InUow(sp => Insert(sp, new Bunk(Guid.NewGuid(), "C_01床", "01床", null, BunkStatus.Using, userId: userId)));

        Assert.True(await Call<IBunkManager, bool>(m => m.IsUserAssignedAsync(TenantId, userId)));
        Assert.False(await Call<IBunkManager, bool>(m => m.IsUserAssignedAsync(TenantId, Guid.NewGuid())));
        Assert.False(await Call<IBunkManager, bool>(m => m.IsUserAssignedAsync(Guid.NewGuid(), userId)));
    }

    [Fact]
    public async Task GetRoomBunkInUseCountAsync_counts_occupied_bunks_in_use_of_the_room()
    {
        var room = await MakeRoom("D1");
        await InUow(async sp =>
        {
            // Each bunk gets only the occupant ids given, and its room id defaults to this test's
            // room.
            Bunk Make(BunkStatus state, Guid? user = null, Guid? student = null, Guid? staff = null, Guid? roomId = null) =>
                new(Guid.NewGuid(), "D1_x", "x", null, state, user, student, staff) { RoomId = roomId ?? room.Id };
            // Three of the six count: Using bunks held by a user, a student or a staff. Not
            // counted are a Using bunk with no occupant, an InUse bunk with a user, and a Using
            // bunk in another room.
            foreach (var bunk in new[]
            {
                Make(BunkStatus.Using, user: Guid.NewGuid()), Make(BunkStatus.Using, student: Guid.NewGuid()), Make(BunkStatus.Using, staff: Guid.NewGuid()),
                Make(BunkStatus.Using), Make(BunkStatus.InUse, user: Guid.NewGuid()), Make(BunkStatus.Using, user: Guid.NewGuid(), roomId: Guid.NewGuid())
            })
                await Insert(sp, bunk);
        });

        Assert.Equal(3, await Call<IRoomManager, int>(m => m.GetRoomBunkInUseCountAsync(TenantId, room.Id)));
    }
}
