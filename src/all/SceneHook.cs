/*
 * Loads an embedded asset bundle, registers three shaders from it, and hooks menu and room code.
 * Each time the slugcat select menu is built, the bundle is loaded again and global shader values
 * are set. Menu illustrations whose names carry a marker take their textures from the bundle
 * rather than from disk. Depth illustrations using HoloMenu get the registered shader, and
 * entering certain rooms as Owl shows a one-time tutorial. Disable removes the hooks and the
 * shaders.
 */
using On;
using Menu;
using Menu.Remix;
using Menu.Remix.MixedUI;
using Object = UnityEngine.Object;
using System.IO;
using RWCustom;
using UnityEngine;

namespace Selralin.all; 
internal static partial class SceneHook {
    /// <summary>
    /// Unloaded with false once the shaders are built, then reloaded by the select menu hook so
    /// that LoadFile_string can read textures from it.
    /// </summary>
    static AssetBundle images;
    public static void OnModsInit() {
        images = AssetBundle.LoadFromMemory(NotThisRes.notthisassets);
        Custom.rainWorld.Shaders.Add("TimePausedGrid", FShader.CreateShader("TimePausedGrid", images.LoadAsset<Shader>("TimePausedGrid")));
        Custom.rainWorld.Shaders.Add("TimeShockWave", FShader.CreateShader("TimeShockWave", images.LoadAsset<Shader>("TimeShockWave")));
        Custom.rainWorld.Shaders.Add("HoloMenu", FShader.CreateShader("HoloMenu", images.LoadAsset<Shader>("HoloMenu")));
        // Passing false keeps the shader objects already loaded from the bundle alive.
        images.Unload(false);

        On.Menu.SlugcatSelectMenu.ctor += SlugcatSelectMenu_ctor;

        On.Menu.MenuIllustration.LoadFile_string += MenuIllustration_LoadFile_string;
        On.Menu.MenuDepthIllustration.ctor += MenuDepthIllustration_ctor;

        On.Room.NowViewed += Room_NowViewed;
    }

    private static void Room_NowViewed(On.Room.orig_NowViewed orig, Room self) {
        orig.Invoke(self);
        // The ArtificerMaulTutorial flag marks the prompt as shown and is set before the message,
        // so the prompt appears at most once per save.
        if((self.abstractRoom.name == "LC_junction" || self.abstractRoom.name == "LC_toplab" || self.abstractRoom.name == "LC_midlab" || self.abstractRoom.name == "LC_LAB05") 
            && self.game.session is StoryGameSession session 
            && !session.saveState.deathPersistentSaveData.ArtificerMaulTutorial
            && session.characterStats.name == SlugName.Owl && self.game.cameras[0]?.hud != null) {
            session.saveState.deathPersistentSaveData.ArtificerMaulTutorial = true;
            self.game.cameras[0].hud.textPrompt.AddMessage("Press pick up and jump to stop time, touch overseer to get food.", 0, 400, false, true);
        } 
    }

    public static void Disable() {
        On.Menu.SlugcatSelectMenu.ctor -= SlugcatSelectMenu_ctor;

        On.Menu.MenuIllustration.LoadFile_string -= MenuIllustration_LoadFile_string;
        On.Menu.MenuDepthIllustration.ctor -= MenuDepthIllustration_ctor;

        On.Room.NowViewed -= Room_NowViewed;

        Custom.rainWorld.Shaders.Remove("TimePausedGrid");
        Custom.rainWorld.Shaders.Remove("TimeShockWave");
        Custom.rainWorld.Shaders.Remove("HoloMenu");
    }

    private static void SlugcatSelectMenu_ctor(On.Menu.SlugcatSelectMenu.orig_ctor orig, SlugcatSelectMenu self, ProcessManager manager) {
        // The previous bundle is unloaded first because Unity refuses to load a bundle that is
        // already loaded.
        if (images) images.Unload(false);
        // The threshold is 0.5 when the render scale is above 1, otherwise 0.65.
        Shader.SetGlobalFloat("_hologramThreshold", Futile.screen.renderScale > 1 ? 0.5f : 0.65f);
        Shader.SetGlobalFloat("_RAIN", 0.5f);
        images = AssetBundle.LoadFromMemory(NotThisRes.notthisassets);
        orig.Invoke(self, manager);
    }
    private static void MenuIllustration_LoadFile_string(On.Menu.MenuIllustration.orig_LoadFile_string orig, Menu.MenuIllustration self, string folder) {
        // The asset name drops the marker, "SlugBase Assets" and path separators, so
        // "_HIDEASSET_Title" loads the asset "Title".
        if (self.fileName.Contains("_HIDEASSET_")) {
            Debug.Log($"[DEBUG] Change load file name :{self.fileName.Replace("_HIDEASSET_", "").Replace(Path.DirectorySeparatorChar+"", "")}");
            self.texture = images.LoadAsset<Texture2D>(self.fileName.Replace("_HIDEASSET_", "").Replace("SlugBase Assets", "").Replace(Path.DirectorySeparatorChar + "", ""));
            // The atlas is cached under the unmodified fileName, so later lookups by the
            // illustration's name find it.
            HeavyTexturesCache.LoadAndCacheAtlasFromTexture(self.fileName, self.texture, false);
        } else orig.Invoke(self, folder);
    }

    private static void MenuDepthIllustration_ctor(On.Menu.MenuDepthIllustration.orig_ctor orig, MenuDepthIllustration self, Menu.Menu menu, MenuObject owner, string folder, string fileName, Vector2 pos, float depth, MenuDepthIllustration.MenuShader shader) {
        orig.Invoke(self, menu, owner, folder, fileName, pos, depth, shader);
        // Illustrations made with the HoloMenu shader draw with the shader registered in OnModsInit.
        if (shader != null && shader == Enums.Scene.HoloMenu) self.sprite.shader = Custom.rainWorld.Shaders["HoloMenu"];
    }
}
