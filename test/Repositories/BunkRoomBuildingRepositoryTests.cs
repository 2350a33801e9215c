/*
 * Checks the building, room and bunk repositories against one seeded data set. Tenant A gets two
 * buildings, a room joined to a stored building, a room pointing at a building id never stored,
 * and a bunk in each room. Tenant B gets a copy of one building. All assertions run in a single
 * tenant A unit of work, so every count below also shows that tenant B's copy is left out.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using Zaltavan.School.Buildings;
using Zaltavan.School.Bunks;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Repositories;

[Collection(SchoolCollection.Name)]
public class BunkRoomBuildingRepositoryTests
{
    private readonly SchoolFixture _fixture;

    public BunkRoomBuildingRepositoryTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Bunks_rooms_and_buildings_are_listed_counted_and_read_with_their_related_rows()
    {
        Guid tenantA = Guid.NewGuid(), tenantB = Guid.NewGuid();
        Guid buildingId = Guid.NewGuid(), roomId = Guid.NewGuid(), looseRoomId = Guid.NewGuid(), bunkId = Guid.NewGuid();
        await _fixture.SeedAsync(tenantA, () => new object[]
        {
            new Building(buildingId, "North Hall", null, 5, "East campus", default, default),
            new Building(Guid.NewGuid(), "South Hall", null, 3, "West campus", default, default),
            new Room(roomId, "N101", "corner", 1, 4, default, default) { BuildingId = buildingId },
            new Room(looseRoomId, "N102", null, 1, 6, default, default) { BuildingId = Guid.NewGuid() },
            new Bunk(bunkId, "B-01", "Upper", null, default) { RoomId = roomId },
            new Bunk(Guid.NewGuid(), "B-02", "Lower", null, default) { RoomId = looseRoomId },
        });
        // Tenant B's building has the same name and campus text that the filters below use, so
        // each expected 1 from those filters would be 2 if the tenant filter leaked.
        await _fixture.SeedAsync(tenantB, () => new object[] { new Building(Guid.NewGuid(), "North Hall", null, 5, "East campus", default, default) });

        await _fixture.WithUnitOfWorkAsync(tenantA, async sp =>
        {
            var buildings = sp.R<IBuildingRepository>();
            Assert.Equal(buildingId, Assert.Single(await buildings.GetListAsync(filterText: "East")).Id);
            Assert.Equal(1, await buildings.GetCountAsync(name: "North"));
            // Both bounds are inclusive: the buildings carry 5 and 3 in the field this range
            // reads, and 3..5 keeps both.
            Assert.Equal(2, await buildings.GetCountAsync(storeyMin: 3, storeyMax: 5));

            var rooms = sp.R<IRoomRepository>();
            var n101 = Assert.Single(await rooms.GetListWithNavigationPropertiesAsync(buildingId: buildingId));
            Assert.Equal(("N101", "North Hall"), (n101.Room.Name, n101.Building.Name));
            Assert.Equal(1, await rooms.GetCountAsync(buildingId: buildingId));
            // Text filters match inside the value, so "N10" finds both N101 and N102.
            Assert.Equal(2, (await rooms.GetListAsync(filterText: "N10")).Count);
            Assert.Null((await rooms.GetWithNavigationPropertiesAsync(looseRoomId)).Building); // its building row is missing

            var bunks = sp.R<IBunkRepository>();
            var upper = Assert.Single(await bunks.GetListWithNavigationPropertiesAsync(roomId: roomId));
            Assert.Equal(("B-01", "N101"), (upper.Bunk.Number, upper.Room.Name));
            Assert.Equal(1, await bunks.GetCountAsync(roomId: roomId));
            // The same inside match lets "B-0" cover both B-01 and B-02.
            Assert.Equal(2, await bunks.GetCountAsync(number: "B-0"));
            Assert.Equal("N101", (await bunks.GetWithNavigationPropertiesAsync(bunkId)).Room.Name);
        });
    }
}
