using System.Reflection;
using BepInEx;
using Selralin;
using Selralin.food;
using SlugBase;
using SlugBase.Assets;
using Xunit;

// Hooks and the plug-in's state are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Selralin.Tests;

/// <summary>Starts the plug-in as the host does, and builds what the game builds for a cycle.</summary>
internal static class Host
{
    /// <summary>
    /// A fresh start: no hook attached, nothing registered or remembered; then the loader loads the
    /// plug-in, Unity calls OnEnable and the game runs its mods init. A config folder of an earlier
    /// start brings back what it remembers.
    /// </summary>
    public static RainWorld Start(string configPath = null)
    {
        foreach (var type in typeof(RainWorld).Assembly.GetTypes().Where(t => t.Namespace is "IL" || t.Namespace?.StartsWith("On") == true))
            foreach (var hooks in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic)) hooks.SetValue(null, null);
        NotThisPlugin.loaded = NotThisPlugin.enumLoaded = NotThisPlugin.Food = NotThisPlugin.Owl = NotThisPlugin.FoodLoaded = NotThisPlugin.OwlLoaded = false;
        NotThisPlugin.RemoveFood();
        NotThisPlugin.RemoveOwl();
        FoodHook.InBattleRoom.Clear();
        FoodHook.hellEffect = -1f;
        ModManager.JollyCoop = false;
        Paths.ConfigPath = configPath ?? Directory.CreateTempSubdirectory().FullName;

        var rainWorld = new RainWorld();
        var plugin = typeof(NotThisPlugin).Assembly.GetTypes().Single(t => t.GetCustomAttribute<BepInPlugin>() != null);
        plugin.GetMethod("OnEnable").Invoke(Activator.CreateInstance(plugin), null);
        rainWorld.OnModsInit();
        rainWorld.PostModsInit();
        return rainWorld;
    }

    /// <summary>A game of the character with one room, its creatures realized and viewed with a HUD.</summary>
    public static Room Play(SlugcatStats.Name character, string name, int[] connections, string[] layout, params (CreatureTemplate.Type type, int x, int y)[] creatures)
    {
        var rainWorld = Start();
        rainWorld.progression.miscProgressionData.currentlySelectedSinglePlayerSlugcat = character;
        var game = new RainWorldGame(rainWorld.processManager);
        var abstractRoom = new AbstractRoom(name, connections, 1, game.world, layout);
        game.world.abstractRooms.Add(abstractRoom);
        foreach (var (type, x, y) in creatures) Spawn(abstractRoom, type, x, y);
        abstractRoom.RealizeRoom(game.world, game);
        var player = abstractRoom.realizedRoom.PlayersInRoom.FirstOrDefault();
        if (player != null) game.cameras[0].FireUpSinglePlayerHUD(player);
        game.cameras[0].MoveCamera(abstractRoom.realizedRoom, 0);
        return abstractRoom.realizedRoom;
    }

    /// <summary>A room of air inside walls, seven tiles wide and four high.</summary>
    public static readonly string[] Box = ["#######", "#.....#", "#.....#", "#######"];

    /// <summary>Makes the creatures of a kind eat slugcats.</summary>
    public static void Hostile(CreatureTemplate.Type type) =>
        StaticWorld.GetCreatureTemplate(type).relationships[CreatureTemplate.Type.Slugcat.Index] = new(CreatureTemplate.Relationship.Type.Eats, 1f);

    /// <summary>The game's ticks, each drawn.</summary>
    public static void Tick(Room room, int ticks)
    {
        for (var i = 0; i < ticks; i++)
        {
            room.game.Update();
            room.game.GrafUpdate(0.5f);
        }
    }

    /// <summary>How many hooks an On event holds.</summary>
    public static int Hooks(Type on, string name) => ((Delegate)on.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.GetInvocationList().Length ?? 0;

    public static Spear Spear(Room room, int x, int y)
    {
        var spear = new AbstractSpear(room.world, null, new WorldCoordinate(room.abstractRoom.index, x, y, -1), room.game.GetNewID(), false);
        room.abstractRoom.AddEntity(spear);
        return (Spear)spear.realizedObject;
    }

    public static AbstractCreature Spawn(AbstractRoom room, CreatureTemplate.Type type, int x, int y)
    {
        var creature = new AbstractCreature(room.world, StaticWorld.GetCreatureTemplate(type), null, new WorldCoordinate(room.index, x, y, -1), room.world.game.GetNewID());
        room.AddEntity(creature);
        return creature;
    }
}
