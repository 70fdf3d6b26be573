/*
 * Checks the Owl's world: its night on arrival, the palette and skies driven by dayNightCounter,
 * NPC passages opened to it, and how it floats, grabs and is drawn. Each test builds a one-room
 * game with Host.Play, ticks it and reads the game's own objects. The passage test compares
 * against a White game on the same layout to show what the Owl changes.
 */
using RWCustom;
using Selralin.owl;
using UnityEngine;
using Xunit;
using Type = CreatureTemplate.Type;

namespace Selralin.Tests;

public class OwlWorldTests
{
    [Fact]
    public void ArrivingInARoomBringsNightAnOverseerCompanionFootprintsAndTheLabHintOnce()
    {
        var room = Host.Play(SlugName.Owl, "LC_junction", [], Host.Box, (Type.Slugcat, 2, 1));
        var camera = room.game.cameras[0];

        // Arrival sets night palette 10 and darkness 0.8, turns the day-night effect on, sets
        // clouds to 7/8, and starts the counter at 3750 with sundown at 0.
        Assert.Equal(10, room.world.rainCycle.nightPalette);
        Assert.Equal(0.8f, camera.currentPalette.darkness);
        Assert.Equal(1f, camera.effect_dayNight);
        Assert.Equal(7f / 8f, room.roomSettings.Clouds);
        Assert.Equal((0, 3750), (room.world.rainCycle.sunDownStartTime, room.world.rainCycle.dayNightCounter));
        // One overseer is added and targets the first living player.
        var overseer = room.abstractRoom.creatures.Single(c => c.creatureTemplate.type == Type.Overseer);
        Assert.Same(room.game.AlivePlayers[0], ((OverseerAbstractAI)overseer.abstractAI).targetCreature);
        Assert.Single(room.updateList.OfType<HologramFootprint>());
        Assert.Equal("Press pick up and jump to stop time, touch overseer to get food.", Assert.Single(camera.hud.textPrompt.messages).text);

        // Moving the camera into the same room again adds no second hint.
        camera.MoveCamera(room, 0);
        Assert.Single(camera.hud.textPrompt.messages);
    }

    [Fact]
    public void TheCamerasPaletteAndTheSkiesFollowTheDayNightCounter()
    {
        var room = Host.Play(SlugName.Owl, "SI_A01", [], Host.Box, (Type.Slugcat, 2, 1));
        var camera = room.game.cameras[0];
        var cycle = room.world.rainCycle;
        // Both sky effects are switched on so that the AboveCloudsView and RoofTopView follow the
        // counter.
        room.roomSettings.effects = [new(RoomSettings.RoomEffect.Type.AboveCloudsView, 1f), new(RoomSettings.RoomEffect.Type.SkyAndLightBloom, 1f)];
        var clouds = new AboveCloudsView();
        var roof = new RoofTopView();
        room.AddObject(clouds);
        room.AddObject(roof);

        // At 660 the bloom reads 0, the palette blend keeps its 0.3 and the day sky is half faded.
        cycle.dayNightCounter = 660;
        camera.paletteBlend = 0.3f;
        Host.Tick(room, 1);
        Assert.Equal(0f, room.roomSettings.GetEffectAmount(RoomSettings.RoomEffect.Type.SkyAndLightBloom));
        Assert.Equal(0.3f, camera.paletteBlend);
        Assert.Equal(0.5f, clouds.daySky.alpha, 4);

        // At 1600 the blend is the InverseLerp from 1320 to 1320*1.47=1940.4, so
        // (1600-1320)/620.4, about 0.45.
        cycle.dayNightCounter = 1600;
        Host.Tick(room, 1);
        Assert.Equal(Mathf.InverseLerp(1320f, 1320f * 1.47f, 1600f), camera.paletteBlend);

        // At 3750 the camera blends dusk into night at 0.99, darkness and desaturation settle at
        // 0.6 and 0.65, and the sky colours and spire lights follow.
        cycle.dayNightCounter = 3750;
        Host.Tick(room, 1);
        Assert.Equal((cycle.duskPalette, cycle.nightPalette), (camera.paletteA, camera.paletteB));
        Assert.Equal(0.99f, camera.paletteBlend, 4);
        Assert.Equal((0.6f, 0.6f, 0.65f), (camera.currentPalette.darkness, camera.effect_darkness, camera.effect_desaturation));
        Assert.Equal(0.06843138f, clouds.atmosphereColor.b);
        Assert.Equal(0.06843138f, roof.atmosphereColor.b);
        Assert.Equal(1f, clouds.spireLights.alpha);
        Assert.Equal(0.21176471f, Shader.GetGlobalVector("_MultiplyColor").z);
    }

    /// <summary>Room exits at the top (the right one unconnected), NPC passages at both sides, a shortcut and a den.</summary>
    static readonly string[] Passages = ["#E#E###", "#.....#", "N.S.D.N", "#######"];

    [Fact]
    public void NpcPassagesOpenToTheOwl()
    {
        // The same layout gives the Owl a different pushOut pattern over the six entrances than
        // White gets.
        Assert.Equal([true, false, true, true, false, false], Host.Play(SlugcatStats.Name.White, "SU_P01", [2, -1], Passages, (Type.Slugcat, 1, 1))
            .updateList.OfType<ShortcutHelper>().Single().pushers.Select(p => p.pushOut));
        var room = Host.Play(SlugName.Owl, "SU_P01", [2, -1], Passages, (Type.Slugcat, 1, 1));
        Assert.Equal([false, false, true, false, false, true], room.updateList.OfType<ShortcutHelper>().Single().pushers.Select(p => p.pushOut));
        // Each of the three IL hooks on Player is attached exactly once.
        Assert.All(new[] { "MovementUpdate", "DirectIntoHoles", "TerrainImpact" }, hook => Assert.Equal(1, Host.Hooks(typeof(IL.Player), hook)));

        Host.Tick(room, 2);
        var sprites = room.game.cameras[0].shortcutGraphics.entranceSprites;
        // After two ticks entrance sprites 0 and 3 are shown.
        Assert.True(sprites[0, 0].isVisible && sprites[3, 0].isVisible);

        var player = room.PlayersInRoom.Single();
        // Holding left at (1,1), next to the left passage, sends the player to the other NPC
        // passage at (6,1), and the transport vessel's wait is 1.
        player.input[0].x = -1;
        Host.Tick(room, 1);
        Assert.Equal(room.GetWorldCoordinate(new IntVector2(6, 1)), player.NPCTransportationDestination);
        Assert.Equal(1, room.game.shortcuts.transportVessels.Single().wait);

        // The only NPC passage of a room leads nowhere else: the owl does not enter it.
        room = Host.Play(SlugName.Owl, "SU_P02", [], ["#######", "#.....#", "#.....#", "#N#####"], (Type.Slugcat, 1, 1));
        player = room.PlayersInRoom.Single();
        // Pressing down over the passage below the player enters nothing and starts no transport.
        player.input[0].y = -1;
        Host.Tick(room, 1);
        Assert.Null(player.enteringShortCut);
        Assert.Empty(room.game.shortcuts.transportVessels);
    }

    [Fact]
    public void TheOwlFloatsCarriesNothingAndDrawsAsAHologram()
    {
        var room = Host.Play(SlugName.Owl, "SU_W01", [], Host.Box, (Type.Slugcat, 2, 1), (Type.Overseer, 3, 2));
        var player = room.PlayersInRoom.Single();
        var spear = Host.Spear(room, 3, 1);
        // A spear is too heavy for the Owl. With its mass set to 0 it becomes grabbable as
        // BigOneHand.
        Assert.Equal(Player.ObjectGrabability.CantGrab, player.Grabability(spear));
        spear.firstChunk.mass = 0f;
        Assert.Equal(Player.ObjectGrabability.BigOneHand, player.Grabability(spear));

        Host.Tick(room, 1);
        // After one tick the Owl's gravity is 0.5.
        Assert.Equal(0.5f, player.customPlayerGravity);
        var leasers = room.game.cameras[0].spriteLeasers;
        var body = leasers.Single(l => l.drawableObject is PlayerGraphics).sprites;
        // Every body sprite but index 9 uses the Hologram shader, and sprite 9 has none.
        Assert.All(body.Where((_, i) => i != 9), s => Assert.Equal("Hologram", s.shader.name));
        Assert.Null(body[9].shader);
        var footprints = leasers.Single(l => l.drawableObject is HologramFootprint).sprites;
        // The footprint object shows sprites 0 and 80, with 80 in red, and hides 81.
        Assert.True(footprints[0].isVisible);
        Assert.True(footprints[80].isVisible);
        Assert.Equal(Color.red, footprints[80].color);
        Assert.False(footprints[81].isVisible);
    }
}
