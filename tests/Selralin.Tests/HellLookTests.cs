/*
 * Checks how FoodHook.hellEffect changes a game's look and sound: palette pixels, ghost mode, song
 * fades, the battle HUD row and sprite colours. Hell builds a walled room for a character. Each
 * test sets hellEffect by hand, then calls the game's own draw or update methods and reads the
 * result.
 */
using Selralin.food;
using UnityEngine;
using Xunit;
using Type = CreatureTemplate.Type;

namespace Selralin.Tests;

public class HellLookTests
{
    static Room Hell(SlugcatStats.Name character) => Host.Play(character, "SU_H01", [], Host.Box, (Type.Slugcat, 2, 1));

    [Fact]
    public void TheHellEffectTurnsTheCamerasPaletteFadeAndMusic()
    {
        var camera = Hell(SlugName.Food).game.cameras[0];
        // At hellEffect 0, ApplyPalette leaves both grey pixels as set. At 1 it clears (3,2) but
        // keeps (3,9), so only some palette rows change.
        var grey = new Color(0.5f, 0.5f, 0.5f);
        Assert.Equal("palette39", FoodHook.texA.name);
        Assert.Equal("palette31", FoodHook.texB.name);
        Assert.Equal(0f, FoodHook.hellEffect);
        camera.paletteTexture.SetPixel(3, 2, grey);
        camera.paletteTexture.SetPixel(3, 9, grey);
        camera.ApplyPalette();
        Assert.Equal(grey, camera.paletteTexture.GetPixel(3, 2));

        FoodHook.hellEffect = 1f;
        camera.ApplyPalette();
        Assert.Equal(Color.clear, camera.paletteTexture.GetPixel(3, 2));
        Assert.Equal(grey, camera.paletteTexture.GetPixel(3, 9));
        // With the effect on, the microphone update forces ghost mode to 1 and ApplyFade sets it
        // to 0.3.
        camera.ghostMode = 0.2f;
        camera.virtualMicrophone.Update();
        Assert.Equal(1f, camera.ghostMode);
        camera.ApplyFade();
        Assert.Equal(0.3f, camera.ghostMode, 5);

        var music = camera.game.manager.musicPlayer;
        music.song = "Threat-Rubicon";
        // At full effect the fade spares the battle song, and at 0 the song is dropped.
        music.FadeOutAllNonGhostSongs(1f);
        Assert.Equal("Threat-Rubicon", music.song);
        FoodHook.hellEffect = 0f;
        music.FadeOutAllNonGhostSongs(1f);
        Assert.Null(music.song);
    }

    [Fact]
    public void TheBattleHudRowFadesInTheNewAndClosesOverTheDeadAndGone()
    {
        var room = Hell(SlugName.Food);
        var creatures = Enumerable.Range(0, 4).Select(_ => Host.Spawn(room.abstractRoom, Type.GreenLizard, 4, 1)).ToList();
        // icons is the ToList method itself, so each icons() call reads the container's children
        // afresh.
        var icons = room.game.cameras[0].hud.fContainers[1].children.Cast<FSprite>().ToList;
        // Icons start 20 px in from the right edge and 40 below the top, each next one 22 px
        // further left: right, right-22, right-44.
        var right = room.game.rainWorld.screenSize.x - 20f;
        FoodHook.hellEffect = 1f;
        FoodHook.battleHud.InitAllBattle(creatures.Take(3).ToList());
        FoodHook.battleHud.Draw(0f);
        Assert.Equal([right, right - 22f, right - 44f], icons().Select(i => i.x), (a, b) => Math.Abs(a - b) < 0.01f);
        Assert.All(icons(), i => Assert.Equal(room.game.rainWorld.screenSize.y - 40f, i.y));

        // Die marks the first icon dead, RemoveCreature marks the second gone, and AddCreature
        // brings in a fourth.
        FoodHook.battleHud.Die(creatures[0]);
        FoodHook.battleHud.RemoveCreature(creatures[1]);
        FoodHook.battleHud.AddCreature(creatures[3]);
        for (var i = 0; i < 10; i++) FoodHook.battleHud.Update();
        FoodHook.battleHud.Draw(0f);
        var (dead, gone, live, added) = (icons()[0], icons()[1], icons()[2], icons()[3]);
        // After ten updates only the dead icon is tinted, dead and gone sit at half alpha, the
        // live icon keeps its old slot and the new one is still faint.
        Assert.True(dead.color.g < 1f && gone.color.g == 1f && added.color.g == 1f);
        Assert.Equal(0.5f, dead.alpha, 3);
        Assert.Equal(0.5f, gone.alpha, 3);
        Assert.Equal(right - 22f, live.x, 2);
        Assert.True(added.alpha < 0.2f);

        // After 30 more updates the row has closed over dead and gone: the live icon takes the
        // first slot and the new one the second, at full alpha.
        for (var i = 0; i < 30; i++) FoodHook.battleHud.Update();
        FoodHook.battleHud.Draw(0f);
        Assert.Equal(right, live.x);
        Assert.Equal(right - 22f, added.x, 2);
        Assert.Equal(1f, added.alpha);
    }

    [Fact]
    public void HeadsEyesSpearsAndPromptsTakeTheHellLook()
    {
        foreach (var character in new[] { SlugName.Food, SlugName.Owl, SlugcatStats.Name.White })
        {
            var room = Hell(character);
            NotThisPlugin.AddFood();
            FoodHook.hellEffect = 1f;
            room.game.GrafUpdate(0f);
            var sprites = room.game.cameras[0].spriteLeasers.Single(l => l.drawableObject is PlayerGraphics).sprites;
            // Delicious and the Owl get the B head and White the A head. Only Delicious gets an
            // eye green of 26/255 and red spears.
            Assert.Equal(character == SlugcatStats.Name.White ? "HeadA0" : "HeadB0", sprites[3].element.name);
            Assert.Equal(character == SlugName.Food ? 26f / 255f : 1f, sprites[9].color.g, 4);
            var spear = Host.Spear(room, 3, 1);
            Assert.Equal(character == SlugName.Food ? 1f : 0f, room.game.cameras[0].spriteLeasers.Single(l => l.drawableObject == spear).sprites[0].color.r);
        }

        var prompt = Hell(SlugName.Food).game.cameras[0].hud.textPrompt;
        prompt.cycleTick = -1;
        FoodHook.hellEffect = 1f;
        // At full effect the prompt label draws red, with green 0.2.
        prompt.Draw(0f);
        Assert.Equal(1f, prompt.label.color.r);
        Assert.Equal(0.2f, prompt.label.color.g, 4);
    }
}
