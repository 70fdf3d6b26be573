/*
 * Tests the plugin's public calls that add, remove, force-disable and force-init its two
 * characters. They check the SlugBase character and scene registries, the loaded flags, the
 * registered enums and the hooks attached to the game's On and IL events. Attached reads each
 * event's static backing delegate through reflection and builds a sorted list of the hooks from
 * the four hook classes, so a test can compare that list before a disable and after an init. The
 * force test sets up a played room first because, after re-init, it drives real game objects to
 * show that each hook set runs again.
 */
using System.Reflection;
using Menu;
using Selralin.all;
using Selralin.food;
using Selralin.owl;
using SlugBase;
using SlugBase.Assets;
using Xunit;

namespace Selralin.Tests;

public class PublicCallTests
{
    /// <summary>
    /// True only when both the SlugBase character and its custom menu scene are registered. The
    /// tests negate it with ||, so a removal must clear both registries for each character.
    /// </summary>
    static bool Registered(SlugcatStats.Name character, string scene) =>
        SlugBaseCharacter.Registry.TryGet(character, out _) && CustomScene.Registry.TryGet(new MenuScene.SceneID(scene), out _);

    [Fact]
    public void RemovedCharactersLeaveSlugBaseAndAddedOnesComeBack()
    {
        // Both characters are added before they are removed, so the removal starts from a fully
        // registered state.
        Host.Start();
        NotThisPlugin.AddFood();
        NotThisPlugin.AddOwl();

        NotThisPlugin.RemoveFood();
        NotThisPlugin.RemoveOwl();
        Assert.False(Registered(SlugName.Food, "slugcat-delicious") || Registered(SlugName.Owl, "slugcat-nightowl"));
        Assert.False(NotThisPlugin.FoodLoaded || NotThisPlugin.OwlLoaded);

        // Adding again after removal must re-register the characters and scenes and set both
        // flags, so removal leaves nothing behind that blocks a second registration.
        NotThisPlugin.AddFood();
        NotThisPlugin.AddOwl();
        Assert.True(Registered(SlugName.Food, "slugcat-delicious") && Registered(SlugName.Owl, "slugcat-nightowl"));
        Assert.True(NotThisPlugin.Food && NotThisPlugin.FoodLoaded && NotThisPlugin.Owl && NotThisPlugin.OwlLoaded);
    }

    /// <summary>Each hook of the four hook sets on an On or IL event, as event and method.</summary>
    static List<string> Attached() => typeof(RainWorld).Assembly.GetTypes()
        .Where(t => t.Namespace is "IL" || t.Namespace?.StartsWith("On") == true)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        .SelectMany(f => (((Delegate)f.GetValue(null))?.GetInvocationList() ?? []).Select(d => (f, d.Method)))
        .Where(h => new[] { typeof(FoodHook), typeof(OwlHook), typeof(OwlGraphicsHook), typeof(SceneHook) }.Contains(h.Method.DeclaringType))
        .Select(h => $"{h.f.DeclaringType}.{h.f.Name} {h.Method.DeclaringType.Name}.{h.Method.Name}").Order().ToList();

    [Fact]
    public void ForceDisableDetachesEveryPartAndForceInitBringsEachBackOnce()
    {
        // The owl room, with a spear two tiles from the player, is built before the snapshot. The
        // hooks checked after ForceInit then act on live game objects.
        var room = Host.Play(SlugName.Owl, "LC_junction", [], Host.Box, (CreatureTemplate.Type.Slugcat, 2, 1));
        var spear = Host.Spear(room, 3, 1);
        // This is the hook list as attached at start, and ForceInit must restore exactly this
        // list.
        var attached = Attached();
        NotThisPlugin.AddFood();
        NotThisPlugin.AddOwl();

        NotThisPlugin.ForceDisable();
        Assert.False(Registered(SlugName.Food, "slugcat-delicious") || Registered(SlugName.Owl, "slugcat-nightowl"));
        Assert.Null(Enums.Scene.HoloMenu);
        // Besides the characters, force disabling unregisters the BattleManager object type and
        // clears the HoloMenu scene enum.
        Assert.DoesNotContain("BattleManager", AbstractPhysicalObject.AbstractObjectType.values.entries);
        Assert.Empty(Attached());
        var prompt = room.game.cameras[0].hud.textPrompt;
        // The prompt is emptied and the maul tutorial flag reset so that moving the camera shows
        // whether anything still posts a message to it. Nothing may.
        prompt.messages.Clear();
        ((StoryGameSession)room.game.session).saveState.deathPersistentSaveData.ArtificerMaulTutorial = false;
        room.game.cameras[0].MoveCamera(room, 0);
        Assert.Empty(prompt.messages);

        NotThisPlugin.ForceInit();
        Assert.Contains("BattleManager", AbstractPhysicalObject.AbstractObjectType.values.entries);
        // Equality with the snapshot means every hook is back. Equality with its Distinct means no
        // hook is attached twice by the disable and init pair.
        Assert.Equal(attached, Attached());
        Assert.Equal(attached.Distinct(), attached);
        // A hook of each set runs again: the owl's, its graphics', the food's and the scenes'.
        var player = room.PlayersInRoom.Single();
        Assert.Equal(Player.ObjectGrabability.CantGrab, player.Grabability(spear));
        Assert.Equal("Hologram", new RoomCamera.SpriteLeaser(player.graphicsModule, room.game.cameras[0]).sprites[0].shader.name);
        // The value is set to 1 so that building a RoomCamera, which runs the food hook, can be
        // seen resetting it to 0.
        FoodHook.hellEffect = 1f;
        new RoomCamera(room.game, 1);
        Assert.Equal(0f, FoodHook.hellEffect);
        var illustration = new MenuDepthIllustration(null, null, "scenes", "holo", default, 1f, new MenuDepthIllustration.MenuShader("HoloMenu"));
        Assert.Equal("HoloMenu", illustration.sprite.shader.name);
    }
}
