// Stand-in for the game's processes and sessions: RainWorld (the mods init the loader's plug-ins
// hook), the process manager, the game loop, its session, save state and progression.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RainWorld
{
    /// <summary>The game's own shaders that the plug-in draws with, beside the ones it adds.</summary>
    public Dictionary<string, FShader> Shaders = new()
    {
        ["Hologram"] = FShader.CreateShader("Hologram", null),
        ["LightSource"] = FShader.CreateShader("LightSource", null)
    };
    /// <summary>
    /// Fixed in this stub, while the game takes the size from the chosen resolution.
    /// </summary>
    public Vector2 screenSize = new(1366f, 768f);
    public Options options = new();
    public PlayerProgression progression = new();
    public ProcessManager processManager;

    public RainWorld()
    {
        RWCustom.Custom.rainWorld = this;
        processManager = new ProcessManager(this);
    }

    public void OnModsInit() => Hooks.Chain<On.RainWorld.orig_OnModsInit>(self => { })(this);

    public void PostModsInit() => Hooks.Chain<On.RainWorld.orig_PostModsInit>(self => { })(this);
}

public class Options
{
    public bool friendlySteal;
}

public class PlayerProgression
{
    public SaveState currentSaveState;
    public MiscProgressionData miscProgressionData = new();

    public class MiscProgressionData
    {
        public SlugcatStats.Name currentlySelectedSinglePlayerSlugcat = SlugcatStats.Name.White;
    }
}

public static class ModManager
{
    /// <summary>More Slugcats, whose sounds and enums the plug-in uses, is on.</summary>
    public static bool MSC = true;
    public static bool JollyCoop;
    public static bool CoopAvailable;
}

public class SoundID(string value, bool register = false) : ExtEnum<SoundID>(value, register)
{
}

public class ProcessManager(RainWorld rainWorld)
{
    public RainWorld rainWorld = rainWorld;
    public MenuSetup menuSetup = new();
    public Music.MusicPlayer musicPlayer = new();
    public List<MainLoopProcess> sideProcesses = [];
    public ProcessID upcomingProcess;

    public void ShowDialog(Menu.Menu dialog) => sideProcesses.Add(dialog);

    public void StopSideProcess(MainLoopProcess process) => sideProcesses.Remove(process);

    public void RequestMainProcessSwitch(ProcessID ID) => upcomingProcess = ID;

    public class ProcessID(string value, bool register = false) : ExtEnum<ProcessID>(value, register)
    {
        public static readonly ProcessID Game = new("Game", true);
        public static readonly ProcessID SleepScreen = new("SleepScreen", true);
        public static readonly ProcessID DeathScreen = new("DeathScreen", true);
        public static readonly ProcessID SlugcatSelect = new("SlugcatSelect", true);
    }

    public class MenuSetup
    {
        public StoryGameInitCondition startGameCondition;

        public class StoryGameInitCondition(string value, bool register = false) : ExtEnum<StoryGameInitCondition>(value, register)
        {
            public static readonly StoryGameInitCondition New = new("New", true);
            public static readonly StoryGameInitCondition Load = new("Load", true);
        }
    }
}

public class MainLoopProcess(ProcessManager manager, ProcessManager.ProcessID ID)
{
    public ProcessManager manager = manager;
    public ProcessManager.ProcessID ID = ID;

    public virtual void Update()
    {
    }
}

public class SlugcatStats(SlugcatStats.Name name, bool malnourished)
{
    public Name name = name;

    public class Name(string value, bool register = false) : ExtEnum<Name>(value, register)
    {
        public static readonly Name White = new("White", true);
    }
}

public class SaveState(SlugcatStats.Name saveStateNumber)
{
    public SlugcatStats.Name saveStateNumber = saveStateNumber;
    public bool malnourished;
    public DeathPersistentSaveData deathPersistentSaveData = new();
}

public class DeathPersistentSaveData
{
    public WinState winState = new();
    public bool ArtificerMaulTutorial;
}

public class WinState
{
    public List<EndgameTracker> endgameTrackers = [];

    public EndgameTracker GetTracker(EndgameID ID, bool addIfMissing)
    {
        var tracker = endgameTrackers.FirstOrDefault(t => t.ID == ID);
        // Any missing ID gets an IntegerTracker in this stub, while the game makes the tracker
        // type that belongs to each ID.
        if (tracker == null && addIfMissing) endgameTrackers.Add(tracker = new IntegerTracker(ID));
        return tracker;
    }

    public class EndgameID(string value, bool register = false) : ExtEnum<EndgameID>(value, register)
    {
        public static readonly EndgameID Outlaw = new("Outlaw", true);
        public static readonly EndgameID Saint = new("Saint", true);
    }

    public class EndgameTracker(EndgameID ID)
    {
        public EndgameID ID = ID;
    }

    public class IntegerTracker(EndgameID ID) : EndgameTracker(ID)
    {
        public int progress, max;
    }
}

public class GameSession(RainWorldGame game, SlugcatStats.Name name)
{
    public RainWorldGame game = game;
    public SlugcatStats characterStats = new(name, false);
}

public class StoryGameSession(RainWorldGame game, SlugcatStats.Name saveStateNumber) : GameSession(game, saveStateNumber)
{
    public SlugcatStats.Name saveStateNumber = saveStateNumber;
    public SaveState saveState = new(saveStateNumber);
}

public struct EntityID(int spawner, int number)
{
    public int number = number;
}

/// <summary>
/// The game loop. A story session of the selected slugcat, a world that the host fills with its
/// rooms, and one camera. Each tick updates every realized room while not paused, then lets each
/// run its PausedUpdate; drawing goes through the cameras.
/// </summary>
public class RainWorldGame : MainLoopProcess
{
    public RainWorld rainWorld;
    public GameSession session;
    public World world;
    public RoomCamera[] cameras;
    public ShortcutHandler shortcuts;
    public bool paused;
    int nextID;

    public RainWorldGame(ProcessManager manager) : base(manager, ProcessManager.ProcessID.Game)
    {
        Hooks.Chain<On.RainWorldGame.orig_ctor>((self, m) =>
        {
            self.rainWorld = m.rainWorld;
            self.session = new StoryGameSession(self, m.rainWorld.progression.miscProgressionData.currentlySelectedSinglePlayerSlugcat);
            self.world = new World(self);
            self.shortcuts = new ShortcutHandler(self);
            self.cameras = [new RoomCamera(self, 0)];
        })(this, manager);
    }

    public bool IsStorySession => session is StoryGameSession;
    public StoryGameSession GetStorySession => session as StoryGameSession;
    public SlugcatStats.Name StoryCharacter => GetStorySession?.saveStateNumber;
    /// <summary>
    /// Fixed at 1 in this stub, while the game lowers it when time is slowed.
    /// </summary>
    public float TimeSpeedFac => 1f;

    /// <summary>
    /// Found by scanning every abstract room for slugcats in this stub, while the game keeps the
    /// players in a list on its session.
    /// </summary>
    public List<AbstractCreature> Players => world.abstractRooms.SelectMany(r => r.creatures).Where(c => c.creatureTemplate.type == CreatureTemplate.Type.Slugcat).ToList();
    public List<AbstractCreature> AlivePlayers => Players.Where(p => p.state.alive).ToList();

    public EntityID GetNewID() => new(-1, ++nextID);

    public override void Update() => Hooks.Chain<On.RainWorldGame.orig_Update>(self =>
    {
        foreach (var room in self.world.abstractRooms.Select(r => r.realizedRoom).Where(r => r != null).ToList())
        {
            if (!self.paused) room.Update();
            room.PausedUpdate();
        }
        foreach (var camera in self.cameras) camera.Update();
    })(this);

    public void GrafUpdate(float timeStacker)
    {
        foreach (var camera in cameras)
        {
            if (paused) camera.PausedDrawUpdate(timeStacker, TimeSpeedFac);
            else camera.DrawUpdate(timeStacker, TimeSpeedFac);
        }
    }
}

public static class HeavyTexturesCache
{
    public static List<string> futileAtlasListings = [];

    /// <summary>
    /// Only records the name in this stub, while the game also loads the texture as an atlas into
    /// Futile.
    /// </summary>
    public static void LoadAndCacheAtlasFromTexture(string atlasName, Texture2D texture, bool textureFromAsset)
    {
        if (!futileAtlasListings.Contains(atlasName)) futileAtlasListings.Add(atlasName);
    }
}
