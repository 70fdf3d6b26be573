using Menu;
using Selralin.food;
using SlugBase;
using SlugBase.Assets;
using Xunit;

namespace Selralin.Tests;

public class PublicCallTests
{
    static bool Registered(SlugcatStats.Name character, string scene) =>
        SlugBaseCharacter.Registry.TryGet(character, out _) && CustomScene.Registry.TryGet(new MenuScene.SceneID(scene), out _);

    [Fact]
    public void RemovedCharactersLeaveSlugBaseAndAddedOnesComeBack()
    {
        Host.Start();
        NotThisPlugin.AddFood();
        NotThisPlugin.AddOwl();

        NotThisPlugin.RemoveFood();
        NotThisPlugin.RemoveOwl();
        Assert.False(Registered(SlugName.Food, "slugcat-delicious") || Registered(SlugName.Owl, "slugcat-nightowl"));
        Assert.False(NotThisPlugin.FoodLoaded || NotThisPlugin.OwlLoaded);

        NotThisPlugin.AddFood();
        NotThisPlugin.AddOwl();
        Assert.True(Registered(SlugName.Food, "slugcat-delicious") && Registered(SlugName.Owl, "slugcat-nightowl"));
        Assert.True(NotThisPlugin.Food && NotThisPlugin.FoodLoaded && NotThisPlugin.Owl && NotThisPlugin.OwlLoaded);
    }

    [Fact]
    public void ForceDisableDetachesEveryPartAndForceInitBringsEachBackOnce()
    {
        var room = Host.Play(SlugName.Owl, "SU_A01", [], Host.Box, (CreatureTemplate.Type.Slugcat, 2, 1));
        var spear = Host.Spear(room, 3, 1);
        NotThisPlugin.AddFood();
        NotThisPlugin.AddOwl();

        NotThisPlugin.ForceDisable();
        Assert.False(Registered(SlugName.Food, "slugcat-delicious") || Registered(SlugName.Owl, "slugcat-nightowl"));
        Assert.Null(Enums.Scene.HoloMenu);
        Assert.DoesNotContain("BattleManager", AbstractPhysicalObject.AbstractObjectType.values.entries);
        Assert.Equal(0, Host.Hooks(typeof(On.Player), "Grabability"));
        Assert.Equal(0, Host.Hooks(typeof(On.PlayerGraphics), "InitiateSprites"));

        NotThisPlugin.ForceInit();
        Assert.Contains("BattleManager", AbstractPhysicalObject.AbstractObjectType.values.entries);
        Assert.Equal(2, Host.Hooks(typeof(On.Player), "Grabability"));
        // A hook of each set runs again: the owl's, its graphics', the food's and the scenes'.
        var player = room.PlayersInRoom.Single();
        Assert.Equal(Player.ObjectGrabability.CantGrab, player.Grabability(spear));
        Assert.Equal("Hologram", new RoomCamera.SpriteLeaser(player.graphicsModule, room.game.cameras[0]).sprites[0].shader.name);
        FoodHook.hellEffect = 1f;
        new RoomCamera(room.game, 1);
        Assert.Equal(0f, FoodHook.hellEffect);
        var illustration = new MenuDepthIllustration(null, null, "scenes", "holo", default, 1f, new MenuDepthIllustration.MenuShader("HoloMenu"));
        Assert.Equal("HoloMenu", illustration.sprite.shader.name);
    }
}
