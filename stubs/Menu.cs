// Stand-in for the game's menus (Menu): the sleep and death screen, confirm dialogs, the slugcat
// select menu and the scenes of illustrations it shows, built from SlugBase's registered scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SlugBase;
using SlugBase.Assets;
using UnityEngine;

namespace Menu
{
    public class Menu(ProcessManager manager, ProcessManager.ProcessID ID) : MainLoopProcess(manager, ID)
    {
        public List<MenuObject> pages = [];

        public static Color MenuRGB(MenuColors color) => color == MenuColors.White ? new Color(1f, 1f, 1f) : new Color(0.6f, 0.6f, 0.6f);

        /// <summary>
        /// Plays nothing in this stub, unlike the game's menu, which plays the sound.
        /// </summary>
        public void PlaySound(SoundID soundID, float pan, float vol, float pitch)
        {
        }

        public virtual void Singal(MenuObject sender, string message)
        {
        }

        public enum MenuColors
        {
            MediumGrey,
            White
        }
    }

    public class MenuObject(Menu menu, MenuObject owner)
    {
        public Menu menu = menu;
        public MenuObject owner = owner;
        public List<MenuObject> subObjects = [];
    }

    public class MenuLabel(Menu menu, MenuObject owner, string text) : MenuObject(menu, owner)
    {
        public FLabel label = new() { text = text };
    }

    public class RoundedRect(Menu menu, MenuObject owner) : MenuObject(menu, owner)
    {
        public float fillAlpha;
        public HSLColor borderColor;
    }

    public class SimpleButton(Menu menu, MenuObject owner, string signalText) : MenuObject(menu, owner)
    {
        public RoundedRect roundedRect = new(menu, owner);
        public HSLColor labelColor;
    }

    /// <summary>A dialog with a text and OK and CANCEL buttons, shown as a side process.</summary>
    public class DialogConfirm : Menu
    {
        public MenuLabel descriptionLabel;
        public SimpleButton okButton, cancelButton;
        public RoundedRect roundedRect;
        public FSprite darkSprite = new("pixel");
        public Action onOK, onCancel;

        public DialogConfirm(string description, ProcessManager manager, Action onOK, Action onCancel)
            : this(description, new Vector2(480f, 320f), manager, onOK, onCancel)
        {
        }

        /// <summary>
        /// The size is ignored and nothing here calls onOK or onCancel. The game's dialog lays
        /// itself out to the size and runs them when its buttons signal.
        /// </summary>
        public DialogConfirm(string description, Vector2 size, ProcessManager manager, Action onOK, Action onCancel) : base(manager, null)
        {
            this.onOK = onOK;
            this.onCancel = onCancel;
            descriptionLabel = new MenuLabel(this, null, description);
            okButton = new SimpleButton(this, null, "OK");
            cancelButton = new SimpleButton(this, null, "CANCEL");
            roundedRect = new RoundedRect(this, null);
        }
    }

    public class KarmaLadderScreen(ProcessManager manager, ProcessManager.ProcessID ID) : Menu(manager, ID)
    {
        public SaveState saveState;

        public class SleepDeathScreenDataPackage
        {
            public SaveState saveState;
            public List<IconSymbol.IconSymbolData> kills = [];
        }
    }

    public class SleepScreenKills(List<IconSymbol.IconSymbolData> killTrophies)
    {
        public List<IconSymbol.IconSymbolData> killTrophies = killTrophies;
    }

    /// <summary>The screen between cycles. The cycle's kills are shown when there are any.</summary>
    public class SleepAndDeathScreen(ProcessManager manager, ProcessManager.ProcessID ID) : KarmaLadderScreen(manager, ID)
    {
        public SleepScreenKills killsDisplay;

        public bool IsSleepScreen => ID == ProcessManager.ProcessID.SleepScreen;

        public void GetDataFromGame(SleepDeathScreenDataPackage package) => Hooks.Chain<On.Menu.SleepAndDeathScreen.orig_GetDataFromGame>((self, p) =>
        {
            self.saveState = p.saveState;
            self.killsDisplay = p.kills.Count > 0 ? new SleepScreenKills(p.kills) : null;
        })(this, package);

        public override void Update() => Hooks.Chain<On.Menu.SleepAndDeathScreen.orig_Update>(self => { })(this);
    }

    /// <summary>One page with the select scene of each SlugBase character ("select_menu_scene").</summary>
    public class SlugcatSelectMenu : Menu
    {
        public SlugcatSelectMenu(ProcessManager manager) : base(manager, ProcessManager.ProcessID.SlugcatSelect) =>
            Hooks.Chain<On.Menu.SlugcatSelectMenu.orig_ctor>((self, m) =>
            {
                var page = new MenuObject(self, null);
                self.pages.Add(page);
                foreach (var character in SlugBaseCharacter.Registry.Values)
                    if (character.json["features"]?["select_menu_scene"] is JToken scene)
                        page.subObjects.Add(new MenuScene(self, page, new MenuScene.SceneID((string)scene, false)));
            })(this, manager);
    }

    /// <summary>A scene of illustrations: a registered scene's come from its JSON's "images".</summary>
    public class MenuScene : MenuObject
    {
        public MenuScene(Menu menu, MenuObject owner, SceneID sceneID) : base(menu, owner)
        {
            // An ID that SlugBase has not registered leaves the scene empty here, where the game
            // would build its own scene for it.
            if (!CustomScene.Registry.TryGet(sceneID, out var scene)) return;
            var folder = (string)scene.json["scene_folder"];
            foreach (var image in scene.json["images"])
            {
                var pos = new Vector2((float)image["pos"][0], (float)image["pos"][1]);
                subObjects.Add(image["depth"] == null
                    ? new MenuIllustration(menu, this, folder, (string)image["name"], pos, true, false)
                    : new MenuDepthIllustration(menu, this, folder, (string)image["name"], pos, (float)image["depth"], new MenuDepthIllustration.MenuShader((string)image["shader"] ?? "Basic", false)));
            }
        }

        public class SceneID(string value, bool register = false) : ExtEnum<SceneID>(value, register)
        {
        }
    }

    public class MenuIllustration : MenuObject
    {
        public string fileName;
        public Texture2D texture;
        public FSprite sprite;

        /// <summary>
        /// pos, crispPixels and anchorCenter are ignored here, while the game's illustration uses
        /// them to place and filter its sprite.
        /// </summary>
        public MenuIllustration(Menu menu, MenuObject owner, string folder, string fileName, Vector2 pos, bool crispPixels, bool anchorCenter) : base(menu, owner)
        {
            this.fileName = fileName;
            LoadFile(folder);
            sprite = new FSprite(fileName);
        }

        /// <summary>Loads the image file of the folder: art is not here, so its texture is blank.</summary>
        public void LoadFile(string folder) => Hooks.Chain<On.Menu.MenuIllustration.orig_LoadFile_string>((self, f) =>
        {
            self.texture = new Texture2D(1, 1) { name = f + "/" + self.fileName };
            HeavyTexturesCache.LoadAndCacheAtlasFromTexture(self.fileName, self.texture, false);
        })(this, folder);
    }

    public class MenuDepthIllustration : MenuIllustration
    {
        public float depth;
        public MenuShader shader;

        public MenuDepthIllustration(Menu menu, MenuObject owner, string folder, string fileName, Vector2 pos, float depth, MenuShader shader)
            : base(menu, owner, folder, fileName, pos, true, false) =>
            Hooks.Chain<On.Menu.MenuDepthIllustration.orig_ctor>((self, m, o, f, n, p, d, s) =>
            {
                self.depth = d;
                self.shader = s;
            })(this, menu, owner, folder, fileName, pos, depth, shader);

        public class MenuShader(string value, bool register = false) : ExtEnum<MenuShader>(value, register)
        {
        }
    }
}
