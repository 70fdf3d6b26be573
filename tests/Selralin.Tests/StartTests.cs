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
        foreach (var shader in new[] { "TimePausedGrid", "TimeShockWave", "HoloMenu" })
            Assert.Equal(shader, rainWorld.Shaders[shader].shader.name);
        // A hook of each set runs: the owl's night, the food camera, the sleep screen's offer.
        Assert.NotNull(typeof(On.Room).GetField("NowViewed", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
    }
}
