/*
 * Checks how Delicious fights, grabs and is hurt. Fight builds a walled box with the player at
 * (2,1) for a given character, and Spawn adds a creature at (4,1). Each test drives the game's own
 * Player, Spear and Creature methods and reads the result. Several tests also run White or the
 * Owl, so a change must hold only for the characters the asserts name.
 */
using Xunit;
using Type = CreatureTemplate.Type;

namespace Selralin.Tests;

public class CombatTests
{
    static Room Fight(SlugcatStats.Name character) => Host.Play(character, "SU_C01", [], Host.Box, (Type.Slugcat, 2, 1));

    static Creature Spawn(Room room, Type type) => Host.Spawn(room.abstractRoom, type, 4, 1).realizedCreature;

    [Fact]
    public void DeliciousHoldsASpearInOneHandThrowsItHardAndIsOnlyStunnedBySpears()
    {
        var room = Fight(SlugName.Food);
        var player = room.PlayersInRoom.Single();
        var lizard = Spawn(room, Type.GreenLizard);
        var spear = Host.Spear(room, 3, 1);

        // Delicious holds a spear in one hand and the thrown spear carries Delicious's damage
        // bonus. The hit on the lizard's second chunk kills it and credits the player through
        // killTag.
        Assert.Equal(Player.ObjectGrabability.OneHand, player.Grabability(spear));
        Assert.True(player.CanIPickThisUp(spear));
        player.Grab(spear, 0);
        player.ThrowObject(0, false);
        Assert.Equal(114514f, spear.spearDamageBonus);
        spear.HitSomething(new SharedPhysics.CollisionResult(lizard, lizard.bodyChunks[1], null, true, default), false);
        Assert.True(lizard.dead);
        Assert.Same(player.abstractCreature, lizard.killTag);

        // A spear hitting Delicious reports a hit and sticks in it, but only stuns it for 20
        // ticks.
        var other = Host.Spear(room, 3, 1);
        Assert.True(other.HitSomething(new SharedPhysics.CollisionResult(player, player.mainBodyChunk, null, true, default), false));
        Assert.False(player.dead);
        Assert.Equal(20, player.stun);
        Assert.Same(player, other.stuckInObject);
    }

    [Fact]
    public void DeliciousJumpsHigherDiesToExplosionsAndToTheGrabsOfHunters()
    {
        var room = Fight(SlugName.Food);
        var player = room.PlayersInRoom.Single();
        player.Jump();
        // The jump boost is 6 times 1.2, so 7.2, checked to four places.
        Assert.Equal(6f * 1.2f, player.jumpBoost, 4);
        // The same 0.4 damage is survived as Blunt and fatal as Explosion.
        player.Violence(null, null, player.mainBodyChunk, null, Creature.DamageType.Blunt, 0.4f, 0f);
        Assert.False(player.dead);
        player.Violence(null, null, player.mainBodyChunk, null, Creature.DamageType.Explosion, 0.4f, 0f);
        Assert.True(player.dead);

        // A grab by a vulture, big spider or drop bug kills Delicious, and a green lizard's grab
        // kills the Owl. A scavenger's grab of Delicious and a green lizard's grab of White do
        // not.
        foreach (var (character, hunter) in new[] { (SlugName.Food, Type.Vulture), (SlugName.Food, Type.BigSpider), (SlugName.Food, Type.DropBug), (SlugName.Owl, Type.GreenLizard) })
        {
            room = Fight(character);
            Spawn(room, hunter).Grab(room.PlayersInRoom.Single(), 0);
            Assert.True(room.PlayersInRoom.Single().dead);
        }
        room = Fight(SlugName.Food);
        Spawn(room, Type.Scavenger).Grab(room.PlayersInRoom.Single(), 0);
        Assert.False(room.PlayersInRoom.Single().dead);
        room = Fight(SlugcatStats.Name.White);
        Spawn(room, Type.GreenLizard).Grab(room.PlayersInRoom.Single(), 0);
        Assert.False(room.PlayersInRoom.Single().dead);
    }

    [Fact]
    public void AHeavyHitOnALizardsHeadShieldGoesToItsBody()
    {
        var room = Fight(SlugName.Food);
        var lizard = Spawn(room, Type.GreenLizard);
        // With the head at x=100 ahead of the body at x=80 the lizard faces right, so a direction
        // of (-10,0) strikes the head from the front.
        lizard.bodyChunks[0].pos = new UnityEngine.Vector2(100f, 30f);
        lizard.bodyChunks[1].pos = new UnityEngine.Vector2(80f, 30f);
        var head = lizard.bodyChunks[0];
        var fromTheFront = new UnityEngine.Vector2(-10f, 0f);

        // The test pins the cutoff: 1000 of stab damage leaves the lizard alive, and 1001 reaches
        // the body and kills it.
        lizard.Violence(null, fromTheFront, head, null, Creature.DamageType.Stab, 1000f, 0f);
        Assert.False(lizard.dead);
        lizard.Violence(null, fromTheFront, head, null, Creature.DamageType.Stab, 1001f, 0f);
        Assert.True(lizard.dead);
    }

    [Fact]
    public void PickingUpFollowsDeliciousRulesForWeaponsAndTheGamesForTheRest()
    {
        var room = Fight(SlugName.Food);
        var player = room.PlayersInRoom.Single();
        var held = Host.Spear(room, 3, 1);
        var thrown = Host.Spear(room, 3, 1);
        var forbidden = Host.Spear(room, 3, 1);
        var onBack = Host.Spear(room, 3, 1);
        thrown.mode = Weapon.Mode.Thrown;
        forbidden.forbiddenToPlayer = 10;
        onBack.mode = Weapon.Mode.OnBack;
        // With one spear in hand, none of the four can be picked up: the held one, a thrown one,
        // one forbidden to the player and one on a back.
        player.Grab(held, 0);
        Assert.False(player.CanIPickThisUp(held) || player.CanIPickThisUp(thrown) || player.CanIPickThisUp(forbidden) || player.CanIPickThisUp(onBack));

        // Both hands full of heavy things leave no room for a spear; a creature falls to the game's rule.
        player.ReleaseGrasp(0);
        var creature = Spawn(room, Type.Scavenger);
        Assert.True(player.CanIPickThisUp(creature));
        // Two scavengers now fill both hands for the next two checks.
        player.Grab(creature, 0);
        player.Grab(Spawn(room, Type.Scavenger), 1);
        Assert.False(player.CanIPickThisUp(held));
        Assert.False(player.CanIPickThisUp(creature));

        // Spears on a back are refused for every character; other characters hold spears as the game does.
        room = Fight(SlugcatStats.Name.White);
        onBack = Host.Spear(room, 3, 1);
        onBack.mode = Weapon.Mode.OnBack;
        Assert.False(room.PlayersInRoom.Single().CanIPickThisUp(onBack));
        Assert.Equal(Player.ObjectGrabability.BigOneHand, room.PlayersInRoom.Single().Grabability(onBack));
    }

    [Fact]
    public void TheMapButtonOnlyTellsDeliciousOffAndItsMetersStayShown()
    {
        var room = Fight(SlugName.Food);
        var player = room.PlayersInRoom.Single();
        var hud = room.game.cameras[0].hud;
        // Each of two map presses is cleared from the input, yet the dialog shows the message only
        // once.
        for (var i = 0; i < 2; i++)
        {
            player.input[0].mp = true;
            player.checkInput();
            Assert.False(player.input[0].mp);
        }
        Assert.Equal("No MAP FOR YOU, Because you have NO SENSE of direction", Assert.Single(hud.dialogBox.messages));
        Assert.Equal(new UnityEngine.Color(1f, 0.2f, 0.2f), hud.dialogBox.currentColor);
        // After five ticks the karma and rain meters stay fully shown.
        Host.Tick(room, 5);
        Assert.Equal(1f, hud.karmaMeter.fade);
        Assert.Equal(1f, hud.rainMeter.fade);

        // With the HUD removed, a map press is still cleared even though there is no dialog to
        // show.
        room.game.cameras[0].hud = null;
        player.input[0].mp = true;
        player.checkInput();
        Assert.False(player.input[0].mp);
    }

    [Fact]
    public void InADeliciousSessionInjuriesDontMatterAndNoCreatureStaysInItsDen()
    {
        // In a Delicious game injury utility reads 0, even for a new tracker, and no creature
        // wants to stay in its den despite a remainInDenCounter of 100. In White's game the usual
        // values hold.
        foreach (var character in new[] { SlugName.Food, SlugcatStats.Name.White })
        {
            var lizard = (Lizard)Spawn(Fight(character), Type.GreenLizard);
            lizard.abstractCreature.remainInDenCounter = 100;
            var food = character == SlugName.Food;
            Assert.Equal(food ? 0f : 1f, lizard.AI.injuryTracker.Utility());
            Assert.Equal(food ? 0f : 1f, new InjuryTracker(lizard.AI, 0.5f).Utility());
            Assert.Equal(!food, lizard.AI.WantToStayInDenUntilEndOfCycle());
            Assert.Equal(!food, lizard.abstractCreature.WantToStayInDenUntilEndOfCycle());
        }
    }
}
