/*
 * Tests the owl's time stop. Holding jump and pick-up together creates a TimeStopEffect; later the
 * game pauses while the owl eats the overseers in reach, then resumes, and the effect deletes
 * itself. Owl builds the shared room with the player and one overseer, and Press overwrites the
 * player's first input frame. The tests count ticks exactly: the pause begins on the 21st tick
 * after a press, lasts 139 ticks, the effect ends about 30 ticks later, and a further stop needs
 * both a cooldown and a fresh press.
 */
using Selralin.owl;
using UnityEngine;
using Xunit;
using Type = CreatureTemplate.Type;

namespace Selralin.Tests;

public class TimeStopTests
{
    static Room Owl() => Host.Play(SlugName.Owl, "SU_T01", [], Host.Box, (Type.Slugcat, 2, 1), (Type.Overseer, 4, 1));

    /// <summary>
    /// Passing held as false writes a released frame, which the cooldown test needs between two
    /// presses.
    /// </summary>
    static void Press(Player player, bool held = true) => player.input[0] = new Player.InputPackage { jmp = held, pckp = held };

    [Fact]
    public void PickUpAndJumpStopTimeAndTheOwlEatsEachOverseerInReach()
    {
        // Two overseers in reach, one zipping in reach and one out of reach.
        var room = Host.Play(SlugName.Owl, "SU_T01", [], Host.Box, (Type.Slugcat, 2, 1), (Type.Overseer, 4, 1), (Type.Overseer, 3, 1), (Type.Overseer, 3, 2), (Type.Overseer, 5, 2));
        var player = room.PlayersInRoom.Single();
        // Skip(1) drops the player, the first creature placed, leaving the overseers in placement
        // order: three near the player at 4,1, 3,1 and 3,2, and one farther at 5,2.
        var overseers = room.abstractRoom.creatures.Skip(1).Select(c => (Overseer)c.realizedCreature).ToList();
        var overseer = overseers[0];
        // This overseer is in reach, but a zipping one is spared, as the later assert shows.
        overseers[2].mode = Overseer.Mode.Zipping;
        Press(player);

        Host.Tick(room, 1);
        var effect = Assert.Single(room.updateList.OfType<TimeStopEffect>());
        Host.Tick(room, 19);
        Assert.False(room.game.paused || overseer.dead);

        // The 21st tick since the press starts the pause and eats one overseer, and the next tick
        // eats the second. That makes one overseer per tick, each worth one quarter food point.
        Host.Tick(room, 1);
        Assert.True(room.game.paused);
        Assert.True(overseer.dead);
        Assert.Equal(1, player.quarterFoodPoints);
        Assert.InRange(room.updateList.OfType<LightningBolt>().Count(), 3, 5);
        Assert.Single(room.updateList.OfType<ShockWave>());
        Host.Tick(room, 1);
        Assert.True(overseers[1].dead);
        Assert.Equal(2, player.quarterFoodPoints);
        Assert.False(overseers[2].dead || overseers[3].dead);

        // 1 + 19 + 1 + 1 + 137 = 159 ticks keep the pause, and the 160th ends it. The 31 ticks
        // after that let the effect delete itself.
        Host.Tick(room, 137);
        Assert.True(room.game.paused);
        Host.Tick(room, 1);
        Assert.False(room.game.paused);
        Host.Tick(room, 31);
        Assert.True(effect.slatedForDeletetion);
    }

    [Fact]
    public void AnotherStopNeedsANewPressAndTheCooldown()
    {
        var room = Owl();
        var player = room.PlayersInRoom.Single();
        Press(player);
        // After 200 held ticks the first stop has begun and ended.
        Host.Tick(room, 200);
        Assert.False(room.game.paused);
        // A release and an immediate re-press do not pause within 30 ticks, so a cooldown follows
        // each stop.
        Press(player, false);
        Host.Tick(room, 1);
        Press(player);
        Host.Tick(room, 30);
        Assert.False(room.game.paused);

        // Held past the cooldown, the buttons start nothing; a new press does.
        Host.Tick(room, 400);
        Assert.False(room.game.paused);
        Press(player, false);
        Host.Tick(room, 1);
        // A fresh press after the cooldown pauses on the 21st tick, like the first stop.
        Press(player);
        Host.Tick(room, 21);
        Assert.True(room.game.paused);
    }

    [Fact]
    public void OnlyTheOwlThatStoppedTimeEndsTheStop()
    {
        // The second player never presses. The stop still ends on the 160th tick, just as with one
        // owl, so the other owl being stepped during the pause does not end it early.
        var room = Host.Play(SlugName.Owl, "SU_T01", [], Host.Box, (Type.Slugcat, 2, 1), (Type.Slugcat, 4, 1));
        Press(room.PlayersInRoom[0]);
        Host.Tick(room, 21);
        Assert.True(room.game.paused);
        Host.Tick(room, 138);
        Assert.True(room.game.paused);
        Host.Tick(room, 1);
        Assert.False(room.game.paused);
    }

    /// <summary>
    /// Records the timeStacker it is drawn with, starting at -1 so a draw that never happened
    /// shows.
    /// </summary>
    class Drawn : CosmeticSprite
    {
        public float timeStacker = -1f;

        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => this.timeStacker = timeStacker;
    }

    /// <summary>
    /// Implementing IPausedUpdate is what lets this sprite keep updating and be drawn live while
    /// the room is paused.
    /// </summary>
    class DrawnWhilePaused : Drawn, IPausedUpdate;

    [Fact]
    public void ThePausedRoomStepsTheOwlItsLightsAndNewObjectsAndDrawsOnlyThemLive()
    {
        var room = Owl();
        var player = room.PlayersInRoom.Single();
        var light = new LightSource(player.mainBodyChunk.pos, false, Color.white, player);
        var frozen = new Drawn();
        var live = new DrawnWhilePaused();
        room.AddObject(light);
        room.AddObject(frozen);
        room.AddObject(live);
        Press(player);
        Host.Tick(room, 21);
        // stayAlive is cleared after the pause starts; finding it true again shows the paused room
        // still steps the player's light.
        light.stayAlive = false;

        // A shock wave with a lifetime of 5, added during the stop, is gone after 6 ticks, so
        // objects added while paused are stepped.
        var wave = new ShockWave(player.mainBodyChunk.pos, 10f, 1f, 5, false);
        room.AddObject(wave);
        Host.Tick(room, 6);
        Assert.True(wave.slatedForDeletetion);
        Assert.True(light.stayAlive);
        // With 0.25 passed in, the frozen sprite is drawn with timeStacker 1, a fixed pose, while
        // the IPausedUpdate sprite gets the real 0.25.
        room.game.GrafUpdate(0.25f);
        Assert.Equal(1f, frozen.timeStacker);
        Assert.Equal(0.25f, live.timeStacker);
        Assert.True(room.game.paused);
    }
}
