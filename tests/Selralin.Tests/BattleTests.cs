/*
 * Checks the battle lock that a hostile creature starts in a Delicious room. Arena builds room 1
 * with two linked neighbours, and each test makes a kind hostile with Host.Hostile and ticks the
 * game. It then reads the lock back from the room's connections, locked shortcuts, VoidChain
 * objects, HUD prompts and icons, the music, and FoodHook's static InBattleRoom and hellEffect.
 * Killing or removing the hostiles must undo every change, and a failed lock or a new game must
 * leave no battle behind. Host.Play restarts the plug-in, so every test begins with cleared static
 * state.
 */
using MoreSlugcats;
using Selralin.food;
using Xunit;
using Type = CreatureTemplate.Type;

namespace Selralin.Tests;

public class BattleTests
{
    /// <summary>Two room exits (left, top), a normal shortcut and a den; delicious stands at the left.</summary>
    static readonly string[] Layout = ["###E###", "#.....#", "E..S.D#", "#######"];

    /// <summary>
    /// Puts the player at (1,1) ahead of the given creatures, then adds one neighbour room per
    /// distinct non-negative connection, since negative entries lead nowhere. For [2, 3], rooms 2
    /// and 3 each get [1]; for [12, 12], room "SU_B012" gets [1, 1].
    /// </summary>
    static Room Arena(int[] connections, params (Type, int, int)[] creatures)
    {
        var room = Host.Play(SlugName.Food, "SU_B01", connections, Layout, [(Type.Slugcat, 1, 1), .. creatures]);
        // Each neighbour links back once for each exit that leads to it.
        foreach (var index in connections.Where(c => c >= 0).Distinct())
            room.world.abstractRooms.Add(new AbstractRoom("SU_B0" + index, connections.Where(c => c == index).Select(_ => 1).ToArray(), index, room.world, null));
        return room;
    }

    [Fact]
    public void HostileCreaturesLockTheRoomUntilTheyAreKilled()
    {
        Host.Hostile(Type.GreenLizard);
        var room = Arena([2, 3], (Type.GreenLizard, 2, 2), (Type.GreenLizard, 4, 2));
        var hud = room.game.cameras[0].hud;
        var lizards = room.abstractRoom.creatures.Where(c => c.creatureTemplate.type == Type.GreenLizard).Select(c => c.realizedCreature).ToList();

        // The checks after ten ticks expect one chain and one locked shortcut per exit, with the
        // start prompt, the battle song and one HUD icon per lizard.
        Host.Tick(room, 10);
        var chains = room.updateList.OfType<VoidChain>().ToList();
        Assert.Contains(hud.textPrompt.messages, m => m.text == "KILL THEM ALL");
        Assert.Equal(2, chains.Count);
        Assert.Equal(2, room.lockedShortcuts.Count);
        // The lock cuts links both ways: the room's own exits and room 3's link back to room 1 all
        // read -1.
        Assert.Equal([-1, -1], room.abstractRoom.connections);
        Assert.Equal([-1], room.world.GetAbstractRoom(3).connections);
        // InBattleRoom holds room indexes, and Arena's room is always index 1.
        Assert.Equal([1], FoodHook.InBattleRoom);
        Assert.Equal("Threat-Rubicon", room.game.manager.musicPlayer.song);
        Assert.Equal(2, hud.fContainers[1].children.Count);

        var player = room.PlayersInRoom.Single();
        // A blunt hit of 2 from the player kills the first lizard. After the ticks the prompt
        // names the kind and counts the one left, the hell effect is full and every chain is fully
        // shown.
        lizards[0].Violence(player.mainBodyChunk, null, lizards[0].mainBodyChunk, null, Creature.DamageType.Blunt, 2f, 0f);
        Host.Tick(room, 24);
        Assert.Contains(hud.textPrompt.messages, m => m.text == "Kill GreenLizard , 1 creature left...");
        Assert.Equal(1f, FoodHook.hellEffect);
        Assert.All(chains, c => Assert.Equal(1f, c.proximityAlpha));

        // The last death ends the battle: the chains are deleted, the shortcuts and both sides'
        // links are restored, the room leaves InBattleRoom and the song stops.
        lizards[1].Die();
        Host.Tick(room, 10);
        Assert.All(chains, c => Assert.True(c.slatedForDeletetion));
        Assert.Empty(room.lockedShortcuts);
        Assert.Equal([2, 3], room.abstractRoom.connections);
        Assert.Equal([1], room.world.GetAbstractRoom(3).connections);
        Assert.Empty(FoodHook.InBattleRoom);
        Assert.Null(room.game.manager.musicPlayer.song);
        // hellEffect fades rather than drops, so it reaches 0 only after more ticks.
        Host.Tick(room, 30);
        Assert.Equal(0f, FoodHook.hellEffect);
    }

    [Fact]
    public void CreaturesThatNeitherHuntNorFightStartNoBattle()
    {
        // Every kind here is made hostile, yet no battle may start: none of these kinds starts
        // one, the pink lizard is set afraid of slugcats, and the only green lizard dies before
        // the first tick.
        foreach (var type in new[] { Type.Leech, Type.Spider, Type.GarbageWorm, Type.PoleMimic, Type.CicadaA, Type.Vulture, Type.GreenLizard }) Host.Hostile(type);
        StaticWorld.GetCreatureTemplate(Type.PinkLizard).relationships[Type.Slugcat.Index] = new(CreatureTemplate.Relationship.Type.Afraid, 1f);
        var room = Arena([2, 3], (Type.Leech, 2, 2), (Type.Spider, 2, 2), (Type.GarbageWorm, 3, 2), (Type.PoleMimic, 3, 2),
            (Type.CicadaA, 4, 2), (Type.Vulture, 4, 2), (Type.PinkLizard, 5, 2), (Type.GreenLizard, 5, 2));
        room.abstractRoom.creatures.Last().realizedCreature.Die();
        Host.Tick(room, 20);
        Assert.Empty(FoodHook.InBattleRoom);
        Assert.Equal([2, 3], room.abstractRoom.connections);

        // Other characters' rooms get no battle manager.
        room = Host.Play(SlugName.Owl, "SU_B01", [], Layout, (Type.Slugcat, 1, 1), (Type.GreenLizard, 2, 2));
        Assert.DoesNotContain(room.updateList, o => o is BattleManager);
    }

    [Theory]
    [InlineData(new[] { 10, -1 }, 1)]
    [InlineData(new[] { 12, 12 }, 2)]
    public void ExitsThatLeadNowhereOrTwiceToOneRoomLockAndUnlock(int[] connections, int chains)
    {
        Host.Hostile(Type.GreenLizard);
        // Passing a copy keeps connections unchanged as the expected value for the final check,
        // whatever the lock does to the room's array; backLinks is copied for the same reason.
        var room = Arena(connections.ToArray(), (Type.GreenLizard, 2, 2));
        var neighbour = room.world.GetAbstractRoom(connections[0]);
        var backLinks = neighbour.connections.ToArray();

        // [10, -1] has one real exit and so one chain. [12, 12] leads twice to room 12, so there
        // are two chains and both of room 12's back-links are cut, then restored.
        Host.Tick(room, 30);
        Assert.Equal([1], FoodHook.InBattleRoom);
        Assert.All(room.abstractRoom.connections.Concat(neighbour.connections), c => Assert.Equal(-1, c));
        Assert.Equal(chains, room.updateList.OfType<VoidChain>().Count());
        // Single means the start prompt appears once, even over 30 ticks.
        Assert.Single(room.game.cameras[0].hud.textPrompt.messages, m => m.text == "KILL THEM ALL");

        room.abstractRoom.creatures.Last().realizedCreature.Die();
        Host.Tick(room, 10);
        Assert.Empty(FoodHook.InBattleRoom);
        Assert.Equal(connections, room.abstractRoom.connections);
        Assert.Equal(backLinks, neighbour.connections);
    }

    [Fact]
    public void AnErrorDuringTheLockUnwindsIt()
    {
        Host.Hostile(Type.GreenLizard);
        var room = Arena([2, 3], (Type.GreenLizard, 2, 2));
        // Room 3 no longer links back to room 1, so locking its back-link fails.
        room.world.GetAbstractRoom(3).connections = [5];

        // After the failure nothing may stay locked: room 2's back-link must read [1] again and
        // room 1 keeps its exits.
        Host.Tick(room, 10);
        Assert.Empty(FoodHook.InBattleRoom);
        Assert.Empty(room.lockedShortcuts);
        Assert.Equal([2, 3], room.abstractRoom.connections);
        Assert.Equal([1], room.world.GetAbstractRoom(2).connections);
    }

    [Fact]
    public void AHostileDeletedMidBattleIsMarkedGoneAndANewGameHasNoBattle()
    {
        Host.Hostile(Type.GreenLizard);
        var room = Arena([2, 3], (Type.GreenLizard, 2, 2), (Type.GreenLizard, 4, 2));
        var icons = room.game.cameras[0].hud.fContainers[1].children;
        // Thirteen ticks start the battle. The second lizard is then slated for deletion and taken
        // out of the room without dying.
        Host.Tick(room, 13);
        var deleted = room.abstractRoom.creatures.Last();
        deleted.slatedForDeletion = true;
        room.abstractRoom.creatures.Remove(deleted);

        Host.Tick(room, 25);
        // The battle goes on for the remaining lizard, and the removed one shows as a faded icon.
        Assert.Equal([1], FoodHook.InBattleRoom);
        // Entries are matched by type, so the first lizard's icon is the one marked.
        Assert.True(((FSprite)icons[0]).alpha < 0.5f);
        Assert.Equal(1f, ((FSprite)icons[1]).alpha);

        // Building a new game clears InBattleRoom, so no battle carries over from an earlier game.
        new RainWorldGame(room.game.manager);
        Assert.Empty(FoodHook.InBattleRoom);
    }

    [Fact]
    public void CreaturesOfALockedRoomFindNoDenAndOthersKeepOut()
    {
        Host.Hostile(Type.GreenLizard);
        var room = Arena([2, 3], (Type.GreenLizard, 2, 2));
        // A scavenger abstract AI made on the lizard's creature is used below to test travel into
        // the locked room.
        var lizard = (Lizard)room.abstractRoom.creatures.Last().realizedCreature;
        var scavenger = new ScavengerAbstractAI(room.world, lizard.abstractCreature);
        WorldCoordinate Tile(int x, int y) => new(1, x, y, -1);
        MovementConnection.MovementType Path(MovementConnection.MovementType type, int x, int y) => new MovementConnection(type, Tile(2, 2), Tile(x, y), 1).type;
        // Before the lock the lizard's den is the D of Layout's third string. The strings run top
        // to bottom, so that is tile (5,1).
        Assert.Equal(Tile(5, 1), lizard.AI.denFinder.GetDenPosition());

        Host.Tick(room, 10);
        // Once the room is locked the lizard finds no den, cannot enter one, and the room is
        // forbidden to green lizards.
        Assert.Null(lizard.AI.denFinder.GetDenPosition());
        lizard.abstractCreature.OpportunityToEnterDen(Tile(5, 1));
        Assert.False(lizard.abstractCreature.InDen);
        Assert.Equal(AbstractRoom.CreatureRoomAttraction.Forbidden, room.abstractRoom.AttractionForCreature(Type.GreenLizard));
        // Sent to room 1, the scavenger keeps its destination at the lizard's tile (2,2).
        scavenger.GoToRoom(1);
        Assert.Equal(Tile(2, 2), scavenger.destination);
        // A shortcut move to the normal shortcut at (3,1) stays a shortcut, while one into the den
        // at (5,1) and an NPC transport both turn Standard.
        Assert.Equal(MovementConnection.MovementType.ShortCut, Path(MovementConnection.MovementType.ShortCut, 3, 1));
        Assert.Equal(MovementConnection.MovementType.Standard, Path(MovementConnection.MovementType.ShortCut, 5, 1));
        Assert.Equal(MovementConnection.MovementType.Standard, Path(MovementConnection.MovementType.NPCTransportation, 2, 1));
    }
}
