/*
 * Checks that starting the game loads the plugin. The game's static rainWorld is set, the
 * BattleManager object type, HoloMenu scene and HoloMenu menu shader are registered, the bundle's
 * three shaders sit in the shader table, and each hook set is attached.
 */
using RWCustom;
using Selralin.all;
using Xunit;

namespace Selralin.Tests;

public class StartTests
{
    [Fact]
    public void TheLoadedPluginAttachesItsHooksRegistersItsEnumsAndTheBundlesShaders()
    {
        var rainWorld = Host.Start();

        Assert.Same(rainWorld, Custom.rainWorld);
        Assert.Contains("BattleManager", AbstractPhysicalObject.AbstractObjectType.values.entries);
        Assert.NotNull(Enums.Scene.HoloMenu);
        Assert.Contains("HoloMenu", Menu.MenuDepthIllustration.MenuShader.values.entries);
        foreach (var shader in new[] { "TimePausedGrid", "TimeShockWave", "HoloMenu" })
            Assert.Equal(shader, rainWorld.Shaders[shader].shader.name);
        // Each hook set is attached: the food and owl hooks, the scenes, the sleep screen's offers.
        Assert.Equal(2, Host.Hooks(typeof(On.Player), "Grabability"));
        // Player.Grabability carries two of the plugin's hooks, while each of these remaining
        // events carries exactly one.
        Assert.Equal(1, Host.Hooks(typeof(On.PlayerGraphics), "InitiateSprites"));
        Assert.Equal(1, Host.Hooks(typeof(On.Menu.MenuDepthIllustration), "ctor"));
        Assert.Equal(1, Host.Hooks(typeof(On.Menu.SleepAndDeathScreen), "GetDataFromGame"));
    }
}
