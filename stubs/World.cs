// Stand-in for the game's world and rooms: abstract rooms with their connections, a realized room
// built from a small text layout, its objects and shortcuts, and the room effects the plug-in reads.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class World(RainWorldGame game)
{
    public RainWorldGame game = game;
    public List<AbstractRoom> abstractRooms = [];
    public RainCycle rainCycle = new();
    public bool singleRoomWorld;

    public AbstractRoom GetAbstractRoom(int room) => abstractRooms.Find(r => r.index == room);
}

public class RainCycle
{
    public int sunDownStartTime, dayNightCounter, duskPalette = 23, nightPalette = 10;
}

public struct WorldCoordinate(int room, int x, int y, int abstractNode)
{
    public int room = room, x = x, y = y, abstractNode = abstractNode;
}

/// <summary>
/// A room of the world. Its layout is rows of tiles from the top: '#' solid, '.' air, and the
/// shortcut entrances 'S' normal, 'E' room exit, 'N' NPC passage, 'D' den. Room exits take the
/// connections in reading order.
/// </summary>
public class AbstractRoom(string name, int[] connections, int index, World world, string[] layout)
{
    public string name = name;
    public int[] connections = connections;
    public int index = index;
    public World world = world;
    public string[] layout = layout;
    public bool gate;
    public Room realizedRoom;
    public List<AbstractCreature> creatures = [];

    public void AddEntity(AbstractPhysicalObject entity)
    {
        entity.pos.room = index;
        if (entity is AbstractCreature creature) creatures.Add(creature);
        if (realizedRoom != null) entity.RealizeInRoom();
    }

    public void RealizeRoom(World world, RainWorldGame game)
    {
        realizedRoom = new Room(game, world, this);
        realizedRoom.Loaded();
    }

    public CreatureRoomAttraction AttractionForCreature(CreatureTemplate.Type tp) =>
        Hooks.Chain<On.AbstractRoom.orig_AttractionForCreature>((self, t) => CreatureRoomAttraction.Neutral)(this, tp);

    public class CreatureRoomAttraction(string value, bool register = false) : ExtEnum<CreatureRoomAttraction>(value, register)
    {
        public static readonly CreatureRoomAttraction Forbidden = new("Forbidden", true);
        public static readonly CreatureRoomAttraction Neutral = new("Neutral", true);
    }
}

public class Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
{
    public RainWorldGame game = game;
    public World world = world;
    public AbstractRoom abstractRoom = abstractRoom;
    public RoomSettings roomSettings = new();
    public List<UpdatableAndDeletable> updateList = [];
    public List<IDrawable> drawableObjects = [];
    public ShortcutData[] shortcuts = [];
    public IntVector2[] shortcutsIndex = [];
    public List<IntVector2> lockedShortcuts = [];
    public bool waterInverted;
    Tile[,] tiles = new Tile[0, 0];

    public List<Player> PlayersInRoom => updateList.OfType<Player>().ToList();
    public float PixelHeight => tiles.GetLength(1) * 20f;

    public void Loaded() => Hooks.Chain<On.Room.orig_Loaded>(self => self.LoadLayout())(this);

    void LoadLayout()
    {
        var rows = abstractRoom.layout;
        tiles = new Tile[rows[0].Length, rows.Length];
        var found = new List<ShortcutData>();
        for (var y = 0; y < rows.Length; y++)
        for (var x = 0; x < rows[0].Length; x++)
        {
            var c = rows[rows.Length - 1 - y][x];
            tiles[x, y] = new Tile(c == '#' ? Tile.TerrainType.Solid : c == '.' ? Tile.TerrainType.Air : Tile.TerrainType.ShortcutEntrance);
            var type = c switch { 'S' => ShortcutData.Type.Normal, 'E' => ShortcutData.Type.RoomExit, 'N' => ShortcutData.Type.NPCTransportation, 'D' => ShortcutData.Type.CreatureHole, _ => null };
            if (type != null) found.Add(new ShortcutData(type, new IntVector2(x, y), type == ShortcutData.Type.RoomExit ? found.Count(s => s.shortCutType == ShortcutData.Type.RoomExit) : -1));
        }
        shortcuts = found.ToArray();
        shortcutsIndex = shortcuts.Select(s => s.StartTile).ToArray();
        AddObject(new ShortcutHelper(this));
        foreach (var creature in abstractRoom.creatures.ToList()) creature.RealizeInRoom();
    }

    public void NowViewed() => Hooks.Chain<On.Room.orig_NowViewed>(self => { })(this);

    public void AddObject(UpdatableAndDeletable obj) => Hooks.Chain<On.Room.orig_AddObject>((self, o) =>
    {
        self.updateList.Add(o);
        o.room = self;
        if (o is IDrawable drawable) self.AddDrawable(drawable);
        if (o is PhysicalObject physicalObject)
        {
            physicalObject.InitiateGraphicsModule();
            if (physicalObject.graphicsModule != null) self.AddDrawable(physicalObject.graphicsModule);
            physicalObject.NewRoom(self);
        }
    })(this, obj);

    void AddDrawable(IDrawable drawable)
    {
        drawableObjects.Add(drawable);
        foreach (var camera in game.cameras.Where(c => c.room == this)) camera.spriteLeasers.Add(new RoomCamera.SpriteLeaser(drawable, camera));
    }

    public void RemoveObject(UpdatableAndDeletable obj)
    {
        updateList.Remove(obj);
        drawableObjects.Remove(obj as IDrawable);
    }

    public void Update()
    {
        foreach (var obj in updateList.ToList())
            if (!obj.slatedForDeletetion && obj.room == this) obj.Update(false);
        foreach (var obj in updateList.Where(o => o.slatedForDeletetion).ToList()) RemoveObject(obj);
    }

    public void PausedUpdate() => Hooks.Chain<On.Room.orig_PausedUpdate>(self =>
    {
        foreach (var obj in self.updateList.ToList()) obj.PausedUpdate();
    })(this);

    /// <summary>
    /// This is empty, so no sound plays here, unlike the game, which plays the sound at the given
    /// pan, volume and pitch.
    /// </summary>
    public void PlaySound(SoundID soundId, float pan, float vol, float pitch)
    {
    }

    /// <summary>
    /// This is empty, like the overload above, so sounds at a position are dropped as well.
    /// </summary>
    public void PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch)
    {
    }

    public Tile GetTile(IntVector2 pos) =>
        pos.x >= 0 && pos.y >= 0 && pos.x < tiles.GetLength(0) && pos.y < tiles.GetLength(1) ? tiles[pos.x, pos.y] : new Tile(Tile.TerrainType.Solid);

    public IntVector2 GetTilePosition(Vector2 pos) => new((int)Math.Floor(pos.x / 20f), (int)Math.Floor(pos.y / 20f));

    public Vector2 MiddleOfTile(IntVector2 pos) => new(pos.x * 20f + 10f, pos.y * 20f + 10f);

    public WorldCoordinate GetWorldCoordinate(IntVector2 pos) => new(abstractRoom.index, pos.x, pos.y, -1);

    public IntVector2 RandomTile() => new(UnityEngine.Random.Range(0, tiles.GetLength(0)), UnityEngine.Random.Range(0, tiles.GetLength(1)));

    public ShortcutData shortcutData(IntVector2 pos) => shortcuts.FirstOrDefault(s => s.StartTile == pos);

    /// <summary>The side of the entrance that opens to the room.</summary>
    public IntVector2 ShorcutEntranceHoleDirection(IntVector2 pos)
    {
        foreach (var dir in new[] { new IntVector2(0, 1), new IntVector2(1, 0), new IntVector2(0, -1), new IntVector2(-1, 0) })
            if (GetTile(pos + dir).Terrain == Tile.TerrainType.Air) return dir;
        return new IntVector2(0, 0);
    }

    public class Tile(Tile.TerrainType terrain)
    {
        public TerrainType Terrain = terrain;
        public bool Solid => Terrain == TerrainType.Solid;

        public enum TerrainType
        {
            Air,
            Solid,
            ShortcutEntrance
        }
    }
}

public class RoomSettings
{
    public float Clouds;
    public List<RoomEffect> effects = [];

    public RoomEffect GetEffect(RoomEffect.Type type) => effects.Find(e => e.type == type);

    public float GetEffectAmount(RoomEffect.Type type) => GetEffect(type)?.amount ?? 0f;

    public class RoomEffect(RoomEffect.Type type, float amount)
    {
        public Type type = type;
        public float amount = amount;

        public class Type(string value, bool register = false) : ExtEnum<Type>(value, register)
        {
            public static readonly Type AboveCloudsView = new("AboveCloudsView", true);
            public static readonly Type SkyAndLightBloom = new("SkyAndLightBloom", true);
        }
    }
}

public class PlacedObject
{
    public class DayNightData(PlacedObject owner)
    {
        public int duskPalette = 23, nightPalette = 10;

        public void Apply(Room room)
        {
            room.world.rainCycle.duskPalette = duskPalette;
            room.world.rainCycle.nightPalette = nightPalette;
        }
    }
}

public class ShortcutData(ShortcutData.Type shortCutType, IntVector2 StartTile, int destNode)
{
    public Type shortCutType = shortCutType;
    public IntVector2 StartTile = StartTile;
    public int destNode = destNode;

    public class Type(string value, bool register = false) : ExtEnum<Type>(value, register)
    {
        public static readonly Type Normal = new("Normal", true);
        public static readonly Type RoomExit = new("RoomExit", true);
        public static readonly Type CreatureHole = new("CreatureHole", true);
        public static readonly Type NPCTransportation = new("NPCTransportation", true);
    }
}

/// <summary>Pushes objects out of the shortcut entrances that aren't for them.</summary>
public class ShortcutHelper : UpdatableAndDeletable
{
    public List<ShortcutPusher> pushers = [];
    public List<ObjectPusher> pushOutObjects = [];

    public ShortcutHelper(Room room) => Hooks.Chain<On.ShortcutHelper.orig_ctor>((self, r) =>
    {
        foreach (var s in r.shortcuts)
        {
            var pushOut = s.shortCutType != ShortcutData.Type.Normal && s.shortCutType != ShortcutData.Type.RoomExit;
            self.pushers.Add(new ShortcutPusher(r, pushOut, s.StartTile, r.ShorcutEntranceHoleDirection(s.StartTile)));
        }
    })(this, room);

    public class ShortcutPusher(Room room, bool pushOut, IntVector2 shortcutPos, IntVector2 shortcutDir)
    {
        public bool pushOut = pushOut;

        public void LookForNeighbors(Room room, ShortcutPusher other)
        {
        }
    }

    public class ObjectPusher
    {
    }
}

/// <summary>Carries creatures through shortcuts.</summary>
public class ShortcutHandler(RainWorldGame game)
{
    public List<ShortCutVessel> transportVessels = [];

    public void SuckInCreature(Creature creature, Room room, ShortcutData shortCut)
    {
        transportVessels.Add(new ShortCutVessel(shortCut.StartTile, creature, room.abstractRoom, 20));
        creature.inShortcut = true;
        creature.RemoveFromRoom();
    }

    public class ShortCutVessel
    {
        public int wait;

        public ShortCutVessel(IntVector2 pos, Creature creature, AbstractRoom room, int wait) =>
            Hooks.Chain<On.ShortcutHandler.ShortCutVessel.orig_ctor>((self, p, c, r, w) => self.wait = w)(this, pos, creature, room, wait);
    }
}

public struct MovementConnection
{
    public MovementType type;
    public WorldCoordinate startCoord, destinationCoord;
    public int distance;

    public MovementConnection(MovementType type, WorldCoordinate startCoord, WorldCoordinate destinationCoord, int distance)
    {
        this = default;
        var self = this;
        Hooks.Chain<On.MovementConnection.orig_ctor>((ref MovementConnection s, MovementType t, WorldCoordinate a, WorldCoordinate b, int d) =>
        {
            s.type = t;
            s.startCoord = a;
            s.destinationCoord = b;
            s.distance = d;
        })(ref self, type, startCoord, destinationCoord, distance);
        this = self;
    }

    public class MovementType(string value, bool register = false) : ExtEnum<MovementType>(value, register)
    {
        public static readonly MovementType Standard = new("Standard", true);
        public static readonly MovementType ShortCut = new("ShortCut", true);
        public static readonly MovementType NPCTransportation = new("NPCTransportation", true);
        public static readonly MovementType SkyHighway = new("SkyHighway", true);
        public static readonly MovementType SideHighway = new("SideHighway", true);
    }
}

public static class SharedPhysics
{
    public struct CollisionResult(PhysicalObject obj, BodyChunk chunk, PhysicalObject.Appendage.Pos onAppendagePos, bool hitSomething, Vector2 collisionPoint)
    {
        public PhysicalObject obj = obj;
        public BodyChunk chunk = chunk;
        public PhysicalObject.Appendage.Pos onAppendagePos = onAppendagePos;
    }

    /// <summary>The first solid tile on the line, stepping a quarter tile at a time.</summary>
    public static IntVector2? RayTraceTilesForTerrainReturnFirstSolid(Room room, Vector2 from, Vector2 to)
    {
        var steps = (int)(Custom.Dist(from, to) / 5f) + 1;
        for (var i = 0; i <= steps; i++)
        {
            var tile = room.GetTilePosition(Vector2.Lerp(from, to, i / (float)steps));
            if (room.GetTile(tile).Solid) return tile;
        }
        return null;
    }
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;

    public virtual void Update(bool eu)
    {
    }

    public virtual void PausedUpdate()
    {
    }

    public void Destroy() => slatedForDeletetion = true;

    public void RemoveFromRoom() => room?.RemoveObject(this);
}

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
}

public class CosmeticSprite : UpdatableAndDeletable, IDrawable
{
    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => sLeaser.sprites = [];

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
    }

    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
    }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
    }
}

/// <summary>
/// The position, colour and environmental flag are dropped here, whereas the game's light source
/// keeps them to draw its light.
/// </summary>
public class LightSource(Vector2 pos, bool environmentalLight, Color color, UpdatableAndDeletable tiedToObject) : CosmeticSprite
{
    public UpdatableAndDeletable tiedToObject = tiedToObject;
    public bool stayAlive;
}

public class LightningBolt(Vector2 from, Vector2 target, int type, float width, float lifeTime, float lightness, float hue, bool lightningParam) : CosmeticSprite
{
    public float intensity = 1f, life = 1f, lastLife = 1f;

    public override void Update(bool eu)
    {
        lastLife = life;
        life -= 1f / (lifeTime * 40f);
        if (lastLife <= 0f) Destroy();
    }
}

public class ShockWave(Vector2 pos, float size, float intensity, int lifeTime, bool highLayer) : CosmeticSprite
{
    int counter;

    public override void Update(bool eu)
    {
        if (++counter > lifeTime) Destroy();
    }
}

public class MusicEvent
{
    public string songName;
    public float maxThreatLevel, fadeInTime;
    public bool stopAtDeath, stopAtGate, oneSongPerCycle;
    public int roomsRange, cyclesRest, prio;
}

public class StopMusicEvent
{
    public string songName;
    public int prio;
    public float fadeOutTime;
    public Type type;

    public enum Type
    {
        AllSongs,
        SpecificSong
    }
}

/// <summary>The sky of rooms above the clouds.</summary>
public class AboveCloudsView : UpdatableAndDeletable
{
    public Sky daySky = new(), duskSky = new(), spireLights = new();
    public Lightning pebblesLightning = new();
    public Color atmosphereColor;

    public override void Update(bool eu) => Hooks.Chain<On.AboveCloudsView.orig_Update>((self, e) => { })(this, eu);

    public class Sky
    {
        public float alpha = 1f;
    }

    public class Lightning
    {
        public float intensityMultiplier;
    }
}

/// <summary>The sky of rooms on the rooftops.</summary>
public class RoofTopView : UpdatableAndDeletable
{
    public AboveCloudsView.Sky daySky = new(), duskSky = new();
    public Color atmosphereColor;

    public override void Update(bool eu) => Hooks.Chain<On.RoofTopView.orig_Update>((self, e) => { })(this, eu);
}
