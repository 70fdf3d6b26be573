/*
 * Tests that the slugcat select menu loads the nightowl scene image from the asset bundle with the
 * HoloMenu shader, and that it sets global hologram shader values that depend on Futile's render
 * scale. Only illustration names carrying the _HIDEASSET_ marker come from the bundle; other names
 * keep the game's usual folder path.
 */
using Menu;
using UnityEngine;
using Xunit;

namespace Selralin.Tests;

public class SceneTests
{
    [Fact]
    public void TheSelectMenuBuildsNightowlsSceneFromTheBundleWithTheHoloMenuShader()
    {
        var rainWorld = Host.Start();
        NotThisPlugin.AddOwl();
        // Render scale 2 gives a hologram threshold of 0.5, while scale 1 in the next test gives
        // 0.65.
        Futile.screen.renderScale = 2f;

        var menu = new SlugcatSelectMenu(rainWorld.processManager);

        Assert.Equal(0.5f, Shader.GetGlobalFloat("_hologramThreshold"));
        Assert.Equal(0.5f, Shader.GetGlobalFloat("_RAIN"));
        var scene = Assert.IsType<MenuScene>(Assert.Single(menu.pages[0].subObjects));
        var image = Assert.IsType<MenuDepthIllustration>(Assert.Single(scene.subObjects));
        Assert.Equal("nightowl", image.texture.name);
        Assert.Contains("_HIDEASSET_nightowl", HeavyTexturesCache.futileAtlasListings);
        Assert.Equal("HoloMenu", image.sprite.shader.name);
    }

    [Fact]
    public void OnlyMarkedIllustrationsComeFromTheBundleReloadedWithEachMenu()
    {
        var rainWorld = Host.Start();
        Futile.screen.renderScale = 1f;
        // A first menu is built and dropped, so the second shows that the bundle assets and shader
        // values are set up again for each menu and not only once.
        new SlugcatSelectMenu(rainWorld.processManager);
        var menu = new SlugcatSelectMenu(rainWorld.processManager);
        Assert.Equal(0.65f, Shader.GetGlobalFloat("_hologramThreshold"));

        var marked = new MenuIllustration(menu, null, "scenes", Path.Combine("SlugBase Assets", "_HIDEASSET_delicious"), default, true, false);
        Assert.Equal("delicious", marked.texture.name);
        var plain = new MenuIllustration(menu, null, "illustrations", "title", default, true, false);
        Assert.Equal("illustrations/title", plain.texture.name);
        var depth = new MenuDepthIllustration(menu, null, "scenes", "_HIDEASSET_nightowl", default, 1f, new MenuDepthIllustration.MenuShader("Basic"));
        Assert.Equal("nightowl", depth.texture.name);
        // A marked depth illustration that asks for the Basic shader still gets the bundle
        // texture, but its sprite is left with no shader, unlike the HoloMenu case.
        Assert.Null(depth.sprite.shader);
    }
}
