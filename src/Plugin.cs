/*
 * Registers two custom slugcats and their menu scenes with SlugBase, and installs the game hooks
 * behind them. OnEnable registers the extensible enum values once and hooks RainWorld mod
 * initialization. After the game's own OnModsInit runs, Init installs the feature hooks once. Any
 * character recorded in the unlock file is then added back from embedded JSON resources.
 * ForceDisable removes the registry entries, hooks and enum values; ForceInit re-installs hooks
 * and enums but not the characters.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Text;
using BepInEx;
using HUD;
using Menu;
using SlugBase;
using SlugBase.Assets;
using SlugBase.Features;
using UnityEngine;
using Selralin.owl;

namespace Selralin
{
	[BepInPlugin("renlenor.fknver", "FK New Version", "1.0.0")]
	public class NotThisPlugin : BaseUnityPlugin
	{
		/// <summary>
		/// Set by Init after it subscribes the four hook classes and cleared only by ForceDisable,
		/// so the hooks are attached once per enable/disable cycle.
		/// </summary>
		public static bool loaded;
		/// <summary>
		/// Guards Enums.RegisterAll in OnEnable and ForceInit; only ForceDisable clears it, after
		/// the values are unregistered.
		/// </summary>
		public static bool enumLoaded;

		/// <summary>
		/// Within this class, Owl and Food are only ever set to true (by AddOwl/AddFood); the
		/// Remove methods and ForceDisable leave them unchanged.
		/// </summary>
		public static bool Owl;
		public static bool Food;
		/// <summary>
		/// OwlLoaded and FoodLoaded track whether the character is currently added to the SlugBase
		/// registries; the Remove methods clear them.
		/// </summary>
		public static bool OwlLoaded;
		public static bool FoodLoaded;

		public static void OnEnable()
		{
			SlugName.Init();
			if (!enumLoaded)
			{
				Enums.RegisterAll();
				enumLoaded = true;
			}

			// These RainWorld hooks are added on every OnEnable call and are not removed by
			// ForceDisable.
			On.RainWorld.OnModsInit += RainWorld_OnModsInit;
			On.RainWorld.PostModsInit += RainWorld_PostModsInit;
		}

		private static void RainWorld_PostModsInit(On.RainWorld.orig_PostModsInit orig, RainWorld self)
		{
			orig(self);
			SlugName.Init();
		}

		/// <summary>
		/// The original runs first, then the hooks are installed, then saved unlocks are restored,
		/// so the Loaded flags passed on reflect what was restored.
		/// </summary>
		private static void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
		{
			orig(self);
			Init();
			// A character unlocked at an earlier start is added again, and its offer skipped.
			string unlocked = File.Exists(UnlockFile) ? File.ReadAllText(UnlockFile) : "";
			if (unlocked.Contains("delicious")) AddFood();
			if (unlocked.Contains("nightowl")) AddOwl();
			// Each callback appends its character's name to the unlock file when it is invoked,
			// which lets the next start restore that character.
			Selralin.all.NoYouDontWantToLookThisHook.OnModsInit(() => Remember("delicious"), () => Remember("nightowl"), FoodLoaded, OwlLoaded);
		}

		/// <summary>
		/// The file sits in the BepInEx config folder and holds one character name per line.
		/// </summary>
		private static string UnlockFile => Path.Combine(Paths.ConfigPath, "renlenor.fknver.unlocked");

		private static void Remember(string character)
		{
			// AppendAllText needs the folder to exist, so it is created first. A repeated unlock
			// adds a duplicate line, which the Contains checks tolerate.
			Directory.CreateDirectory(Paths.ConfigPath);
			File.AppendAllText(UnlockFile, character + "\n");
		}

		private static void Init()
		{
			if (!loaded)
			{
				UnityEngine.Debug.Log("PLEASE DON'T...");
				Selralin.food.FoodHook.OnModsInit();
				Selralin.all.SceneHook.OnModsInit();
				Selralin.owl.OwlHook.OnModsInit();
				Selralin.owl.OwlGraphicsHook.OnModsInit();
				loaded = true;
			}
		}
        public static void AddOwl()
        {
        // The embedded bytes are decoded with the system default encoding and parsed as JSON
        // objects. The scene is registered before the character that uses it.
        CustomScene.Registry.Add(SlugBase.JsonAny.Parse(System.Text.Encoding.Default.GetString(NotThisRes.slugcat_nightowl)).AsObject()); 
        SlugBaseCharacter.Registry.Add(SlugBase.JsonAny.Parse(System.Text.Encoding.Default.GetString(NotThisRes.nightowl)).AsObject());
        Owl = true;
        OwlLoaded = true;
        }
        
        public static void AddFood()
        {
        CustomScene.Registry.Add(SlugBase.JsonAny.Parse(System.Text.Encoding.Default.GetString(NotThisRes.slugcat_delicious)).AsObject());
        SlugBaseCharacter.Registry.Add(SlugBase.JsonAny.Parse(System.Text.Encoding.Default.GetString(NotThisRes.delicious)).AsObject());
        Food = true;
        FoodLoaded = true;
        }
        
        public static void RemoveFood()
        {
        	// Entries are removed by ID (scene "slugcat-delicious", character "delicious"),
        	// independent of the JSON that added them; Food stays true.
        	CustomScene.Registry.Remove(new MenuScene.SceneID("slugcat-delicious", false));
        	SlugBaseCharacter.Registry.Remove(new SlugcatStats.Name("delicious", false));
        	FoodLoaded = false;
        }
        public static void RemoveOwl()
        {
        	CustomScene.Registry.Remove(new MenuScene.SceneID("slugcat-nightowl", false));
        	SlugBaseCharacter.Registry.Remove(new SlugcatStats.Name("nightowl", false));
        	OwlLoaded = false;
        }
        
        public static void ForceDisable()
        {
        // Removes both characters whatever the Loaded flags say, but leaves OwlLoaded and
        // FoodLoaded as they were.
        CustomScene.Registry.Remove(new MenuScene.SceneID("slugcat-nightowl", false));
        CustomScene.Registry.Remove(new MenuScene.SceneID("slugcat-delicious", false));
        SlugBaseCharacter.Registry.Remove(new SlugcatStats.Name("delicious", false));
        SlugBaseCharacter.Registry.Remove(new SlugcatStats.Name("nightowl", false));
        	Selralin.all.SceneHook.Disable();
        	Selralin.food.FoodHook.Disable();
        	Selralin.owl.OwlHook.Disable();
					Selralin.owl.OwlGraphicsHook.Disable();
        	// Enum values are unregistered after the hooks are detached, and both guard flags are
        	// cleared so ForceInit can register everything again.
        	Enums.UnregisterAll();
        	enumLoaded = false;
        	loaded = false;
        }
        
        public static void ForceInit()
        {
			// Follows the same order as OnEnable plus OnModsInit: enums first, then hooks. It does
			// not re-add either character.
			if (!enumLoaded)
			{
				Enums.RegisterAll();
				enumLoaded = true;
			}
        Init();
        SlugName.Init();
        }
	}

	public static class SlugName
	{
		public static void Init()
		{
		}


		/// <summary>
		/// Created with register set to false, so these only name existing IDs for comparisons,
		/// such as the one in OwlGraphicsHook.
		/// </summary>
		public static SlugcatStats.Name Food = new SlugcatStats.Name("delicious", false);
		public static SlugcatStats.Name Owl = new SlugcatStats.Name("nightowl", false);
	}

	/// <summary>
	/// RegisterAll creates each extensible enum value with registration on. UnregisterAll releases
	/// the values and nulls the fields, so a second call does nothing.
	/// </summary>
	public static class Enums
	{
		public static void RegisterAll()
		{
			Enums.Food.Register();
			Enums.Scene.Register();
		}

		public static void UnregisterAll()
		{
		Enums.Food.Unregister();
		Enums.Scene.Unregister();	
		}
		public static class Scene
		{
			public static void Register()
			{
				HoloMenu = new MenuDepthIllustration.MenuShader("HoloMenu", true);

			}

			public static void Unregister()
			{
				// The null check means Unregister does nothing before Register or when called
				// twice.
				if (HoloMenu != null)
				{
					HoloMenu.Unregister();
					HoloMenu = null;
				}

			}
			public static MenuDepthIllustration.MenuShader HoloMenu;
		}
		public static class Food
		{
			public static void Register()
			{
				BattleManager = new AbstractPhysicalObject.AbstractObjectType("BattleManager", true);
			}

			public static void Unregister()
			{
				if (BattleManager != null)
				{
					BattleManager.Unregister();
					BattleManager = null;
				}
			}
			public static AbstractPhysicalObject.AbstractObjectType BattleManager;
		}	
	}
    /// <summary>
    /// Strongly typed access to the embedded resource set "Selralin.NotThisRes". Each byte[]
    /// property fetches one entry by name with resourceCulture, which stays null, and so uses the
    /// current UI culture, unless Culture is set.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class NotThisRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal NotThisRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The ResourceManager is created lazily on first access and then reused for every
                // lookup.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selralin.NotThisRes", typeof(NotThisRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static byte[] delicious {
            get {
                // GetObject returns null for a missing entry, and the cast passes that null
                // through to the caller.
                object obj = ResourceManager.GetObject("delicious", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] nightowl {
            get {
                object obj = ResourceManager.GetObject("nightowl", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] notthisassets {
            get {
                object obj = ResourceManager.GetObject("notthisassets", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] slugcat_delicious {
            get {
                object obj = ResourceManager.GetObject("slugcat_delicious", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] slugcat_nightowl {
            get {
                object obj = ResourceManager.GetObject("slugcat_nightowl", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
