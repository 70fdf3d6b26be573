// Stand-in for the game's objects and creatures: abstract entities realized in rooms, body chunks,
// grabbing, throwing and damage reduced to what the plug-in reads, the creature AIs it hooks, and
// the player with its inputs and graphics.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class AbstractPhysicalObject(World world, AbstractPhysicalObject.AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
{
    public World world = world;
    public AbstractObjectType type = type;
    public PhysicalObject realizedObject = realizedObject;
    public WorldCoordinate pos = pos;
    public EntityID ID = ID;
    public bool slatedForDeletion;

    public AbstractRoom Room => world.GetAbstractRoom(pos.room);

    /// <summary>
    /// Creates nothing in the base stub, while the game builds the realized object for every object
    /// type here.
    /// </summary>
    public virtual void Realize()
    {
    }

    public void RealizeInRoom()
    {
        Realize();
        realizedObject.PlaceInRoom(Room.realizedRoom);
    }

    public class AbstractObjectType(string value, bool register = false) : ExtEnum<AbstractObjectType>(value, register)
    {
        public static readonly AbstractObjectType Creature = new("Creature", true);
        public static readonly AbstractObjectType Spear = new("Spear", true);
    }
}

public class AbstractSpear(World world, Spear realizedSpear, WorldCoordinate pos, EntityID ID, bool explosive)
    : AbstractPhysicalObject(world, AbstractObjectType.Spear, realizedSpear, pos, ID)
{
    public float hue;

    public override void Realize() => realizedObject ??= new Spear(this, world);
}

public class AbstractCreature : AbstractPhysicalObject
{
    public CreatureTemplate creatureTemplate;
    public CreatureState state = new();
    public AbstractCreatureAI abstractAI;
    public int remainInDenCounter;
    public bool InDen;

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID)
        : base(world, AbstractObjectType.Creature, realizedCreature, pos, ID)
    {
        this.creatureTemplate = creatureTemplate;
        if (creatureTemplate.type == CreatureTemplate.Type.Overseer) abstractAI = new OverseerAbstractAI(world, this);
        if (creatureTemplate.type == CreatureTemplate.Type.Scavenger) abstractAI = new ScavengerAbstractAI(world, this);
    }

    public Creature realizedCreature => realizedObject as Creature;

    public override void Realize()
    {
        if (realizedObject != null) return;
        var t = creatureTemplate.type;
        // Only these types get their own class in this stub; every other type falls back to a
        // plain Creature, while the game builds a distinct class for each type.
        realizedObject = t == CreatureTemplate.Type.Slugcat ? new Player(this, world)
            : t == CreatureTemplate.Type.Overseer ? new Overseer(this, world)
            : creatureTemplate.IsVulture ? new Vulture(this, world)
            : t == CreatureTemplate.Type.BigSpider ? new BigSpider(this, world)
            : t == CreatureTemplate.Type.DropBug ? new DropBug(this, world)
            : t.value.EndsWith("Lizard") ? new Lizard(this, world)
            : new Creature(this, world);
    }

    /// <summary>
    /// Empty here, while the game ticks the abstract AI and moves creatures between rooms
    /// offscreen.
    /// </summary>
    public void Update(int time)
    {
    }

    public bool WantToStayInDenUntilEndOfCycle() =>
        Hooks.Chain<On.AbstractCreature.orig_WantToStayInDenUntilEndOfCycle>(self => self.remainInDenCounter > 0)(this);

    public void OpportunityToEnterDen(WorldCoordinate den) =>
        Hooks.Chain<On.AbstractCreature.orig_OpportunityToEnterDen>((self, d) =>
        {
            self.pos = d;
            self.InDen = true;
        })(this, den);
}

public class CreatureState
{
    public bool alive = true;
}

public class CreatureTemplate(CreatureTemplate.Type type)
{
    public Type type = type;
    public string name = type.value;
    /// <summary>
    /// Every relationship starts as Ignores with intensity 0 in this stub, while the game fills
    /// them per pair of templates at startup.
    /// </summary>
    public Relationship[] relationships = Enumerable.Repeat(new Relationship(Relationship.Type.Ignores, 0f), Type.values.entries.Count).ToArray();

    public bool IsCicada => type == Type.CicadaA || type == Type.CicadaB;
    public bool IsVulture => type == Type.Vulture || type == Type.KingVulture;

    public class Type(string value, bool register = false) : ExtEnum<Type>(value, register)
    {
        public static readonly Type Slugcat = new("Slugcat", true);
        public static readonly Type Overseer = new("Overseer", true);
        public static readonly Type Scavenger = new("Scavenger", true);
        public static readonly Type GreenLizard = new("GreenLizard", true);
        public static readonly Type PinkLizard = new("PinkLizard", true);
        public static readonly Type Vulture = new("Vulture", true);
        public static readonly Type KingVulture = new("KingVulture", true);
        public static readonly Type CicadaA = new("CicadaA", true);
        public static readonly Type CicadaB = new("CicadaB", true);
        public static readonly Type BigSpider = new("BigSpider", true);
        public static readonly Type DropBug = new("DropBug", true);
        public static readonly Type Leech = new("Leech", true);
        public static readonly Type Spider = new("Spider", true);
        public static readonly Type GarbageWorm = new("GarbageWorm", true);
        public static readonly Type PoleMimic = new("PoleMimic", true);
    }

    public struct Relationship(Relationship.Type type, float intensity)
    {
        public Type type = type;
        public float intensity = intensity;

        public class Type(string value, bool register = false) : ExtEnum<Type>(value, register)
        {
            public static readonly Type Ignores = new("Ignores", true);
            public static readonly Type Eats = new("Eats", true);
            public static readonly Type Afraid = new("Afraid", true);
            public static readonly Type SocialDependent = new("SocialDependent", true);
        }
    }
}

public static class StaticWorld
{
    static readonly Dictionary<CreatureTemplate.Type, CreatureTemplate> templates = [];

    /// <summary>
    /// Makes a template the first time a type is asked for, while the game builds all templates at
    /// startup and looks them up by the type's index.
    /// </summary>
    public static CreatureTemplate GetCreatureTemplate(CreatureTemplate.Type type) =>
        templates.TryGetValue(type, out var template) ? template : templates[type] = new CreatureTemplate(type);
}

public class AbstractCreatureAI(World world, AbstractCreature parent)
{
    public WorldCoordinate destination = parent.pos;
}

public class OverseerAbstractAI(World world, AbstractCreature parent) : AbstractCreatureAI(world, parent)
{
    public AbstractCreature targetCreature;

    public void SetTargetCreature(AbstractCreature target) => targetCreature = target;
}

public class ScavengerAbstractAI(World world, AbstractCreature parent) : AbstractCreatureAI(world, parent)
{
    public void GoToRoom(int dstRoom) =>
        Hooks.Chain<On.ScavengerAbstractAI.orig_GoToRoom>((self, r) => self.destination = new WorldCoordinate(r, -1, -1, 0))(this, dstRoom);
}

public class BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
{
    public PhysicalObject owner = owner;
    public int index = index;
    public Vector2 pos = pos, lastPos = pos, vel;
    public float mass = mass;
}

public class PhysicalObject(AbstractPhysicalObject abstractPhysicalObject) : UpdatableAndDeletable
{
    public AbstractPhysicalObject abstractPhysicalObject = abstractPhysicalObject;
    public BodyChunk[] bodyChunks = [];
    public List<Creature.Grasp> grabbedBy = [];
    public GraphicsModule graphicsModule;

    public BodyChunk firstChunk => bodyChunks[0];
    public float TotalMass => bodyChunks.Sum(c => c.mass);

    public virtual void InitiateGraphicsModule()
    {
    }

    public virtual void GraphicsModuleUpdated(bool actuallyViewed, bool eu)
    {
    }

    public virtual void NewRoom(Room newRoom)
    {
    }

    public virtual void Grabbed(Creature.Grasp grasp)
    {
    }

    public void PlaceInRoom(Room placeRoom)
    {
        foreach (var chunk in bodyChunks) chunk.pos = chunk.lastPos = placeRoom.MiddleOfTile(new IntVector2(abstractPhysicalObject.pos.x, abstractPhysicalObject.pos.y));
        placeRoom.AddObject(this);
    }

    /// <summary>
    /// Only moves each chunk by its velocity in this stub; the game also applies gravity, terrain
    /// collision and friction here.
    /// </summary>
    public override void Update(bool eu)
    {
        foreach (var chunk in bodyChunks)
        {
            chunk.lastPos = chunk.pos;
            chunk.pos += chunk.vel;
        }
    }

    public class Appendage
    {
        public class Pos
        {
        }
    }
}

public class Creature : PhysicalObject
{
    public Grasp[] grasps = new Grasp[2];
    public AbstractCreature killTag;
    public bool dead, inShortcut;
    public int stun;

    public Creature(AbstractCreature abstractCreature, World world) : base(abstractCreature) =>
        bodyChunks = [new BodyChunk(this, 0, default, 10f, 0.5f)];

    public AbstractCreature abstractCreature => (AbstractCreature)abstractPhysicalObject;
    public BodyChunk mainBodyChunk => bodyChunks[0];

    public void Die()
    {
        dead = true;
        abstractCreature.state.alive = false;
    }

    /// <summary>A hit stuns by its damage and bonus, and a full point of damage kills.</summary>
    public virtual void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus) =>
        Hooks.Chain<On.Creature.orig_Violence>((self, src, dir, chunk, app, t, dmg, bonus) =>
        {
            if (src?.owner is Creature killer) self.killTag = killer.abstractCreature;
            self.stun = Math.Max(self.stun, (int)(dmg * 30f + bonus));
            if (dmg >= 1f) self.Die();
        })(this, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);

    public void Grab(PhysicalObject obj, int graspUsed)
    {
        var grasp = new Grasp(this, obj, graspUsed);
        grasps[graspUsed] = grasp;
        obj.grabbedBy.Add(grasp);
        obj.Grabbed(grasp);
    }

    public void ReleaseGrasp(int grasp)
    {
        grasps[grasp].grabbed.grabbedBy.Remove(grasps[grasp]);
        grasps[grasp] = null;
    }

    public class Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed)
    {
        public Creature grabber = grabber;
        public PhysicalObject grabbed = grabbed;
        public int graspUsed = graspUsed;
    }

    public class DamageType(string value, bool register = false) : ExtEnum<DamageType>(value, register)
    {
        public static readonly DamageType Blunt = new("Blunt", true);
        public static readonly DamageType Stab = new("Stab", true);
        public static readonly DamageType Explosion = new("Explosion", true);
    }
}

public class Player : Creature
{
    public SlugcatStats slugcatStats;
    public InputPackage[] input = new InputPackage[10];
    public int wantToJump, canJump, shortcutDelay, quarterFoodPoints;
    public float jumpBoost, customPlayerGravity = 0.9f;
    public Player onBack;
    public IntVector2? enteringShortCut;
    public WorldCoordinate NPCTransportationDestination;

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) =>
        Hooks.Chain<On.Player.orig_ctor>((self, a, w) =>
        {
            self.slugcatStats = new SlugcatStats(w.game.session.characterStats.name, false);
            self.bodyChunks = [new BodyChunk(self, 0, default, 9f, 0.35f), new BodyChunk(self, 1, default, 8f, 0.3f)];
        })(this, abstractCreature, world);

    public override void InitiateGraphicsModule() => graphicsModule ??= new PlayerGraphics(this);

    /// <summary>
    /// input[0] is what the controller holds now; checkInput rolls it into the history at the end
    /// of the tick, so a press is new while input[1] doesn't hold it.
    /// </summary>
    public override void Update(bool eu) => Hooks.Chain<On.Player.orig_Update>((self, e) => self.PlayerUpdate(e))(this, eu);

    void PlayerUpdate(bool eu)
    {
        wantToJump = input[0].jmp && !input[1].jmp ? 5 : Math.Max(0, wantToJump - 1);
        canJump = room.GetTile(room.GetTilePosition(bodyChunks[1].pos) + new IntVector2(0, -1)).Solid ? 5 : 0;
        if (ModManager.MSC) UpdateMSC();
        GrabUpdate(eu);
        if (enteringShortCut.HasValue)
        {
            room.game.shortcuts.SuckInCreature(this, room, room.shortcutData(enteringShortCut.Value));
            enteringShortCut = null;
        }
        base.Update(eu);
        checkInput();
    }

    /// <summary>
    /// Only shifts the input history by one slot in this stub, while the game also reads the
    /// controller into input[0].
    /// </summary>
    public void checkInput() => Hooks.Chain<On.Player.orig_checkInput>(self => Array.Copy(self.input, 0, self.input, 1, self.input.Length - 1))(this);

    public void UpdateMSC() => Hooks.Chain<On.Player.orig_UpdateMSC>(self => { })(this);

    public void GrabUpdate(bool eu) => Hooks.Chain<On.Player.orig_GrabUpdate>((self, e) => { })(this, eu);

    public void Jump() => Hooks.Chain<On.Player.orig_Jump>(self => self.jumpBoost = 6f)(this);

    public override void NewRoom(Room newRoom) => Hooks.Chain<On.Player.orig_NewRoom>((self, r) => { })(this, newRoom);

    public override void Grabbed(Grasp grasp) => Hooks.Chain<On.Player.orig_Grabbed>((self, g) => { })(this, grasp);

    /// <summary>
    /// A three-way choice by class in this stub, while the game decides grabability for many object
    /// and creature types one by one.
    /// </summary>
    public ObjectGrabability Grabability(PhysicalObject obj) => Hooks.Chain<On.Player.orig_Grabability>((self, o) =>
        o is Weapon ? ObjectGrabability.BigOneHand : o is Creature ? ObjectGrabability.TwoHands : ObjectGrabability.OneHand)(this, obj);

    public bool CanIPickThisUp(PhysicalObject obj) => Hooks.Chain<On.Player.orig_CanIPickThisUp>((self, o) =>
        o.grabbedBy.Count == 0 && self.Grabability(o) != ObjectGrabability.CantGrab)(this, obj);

    /// <summary>
    /// Marks the weapon thrown but gives it no velocity or direction in this stub, while the game
    /// launches it along the throw direction.
    /// </summary>
    public void ThrowObject(int grasp, bool eu)
    {
        if (grasps[grasp]?.grabbed is not Weapon weapon) return;
        ReleaseGrasp(grasp);
        weapon.mode = Weapon.Mode.Thrown;
        weapon.thrownBy = this;
        if (weapon is Spear spear) ThrownSpear(spear);
    }

    public void ThrownSpear(Spear spear) => Hooks.Chain<On.Player.orig_ThrownSpear>((self, s) => { })(this, spear);

    public void AddQuarterFood() => quarterFoodPoints++;

    public struct InputPackage
    {
        public int x, y;
        public bool jmp, pckp, mp;
    }

    public enum ObjectGrabability
    {
        CantGrab,
        OneHand,
        BigOneHand,
        TwoHands
    }
}

public class PlayerCarryableItem(AbstractPhysicalObject abstractPhysicalObject) : PhysicalObject(abstractPhysicalObject)
{
    public int forbiddenToPlayer;
}

public class Weapon(AbstractPhysicalObject abstractPhysicalObject) : PlayerCarryableItem(abstractPhysicalObject)
{
    public Mode mode = Mode.Free;
    public Creature thrownBy;

    public class Mode(string value, bool register = false) : ExtEnum<Mode>(value, register)
    {
        public static readonly Mode Free = new("Free", true);
        public static readonly Mode Thrown = new("Thrown", true);
        public static readonly Mode OnBack = new("OnBack", true);
        public static readonly Mode StuckInCreature = new("StuckInCreature", true);
    }
}

public class Spear : Weapon, IDrawable
{
    public float spearDamageBonus = 1f;
    public Color color;
    public PhysicalObject stuckInObject;

    public Spear(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject) =>
        bodyChunks = [new BodyChunk(this, 0, default, 5f, 0.07f)];

    public AbstractSpear abstractSpear => abstractPhysicalObject as AbstractSpear;
    public bool bugSpear => abstractSpear.hue != 0f;

    /// <summary>A creature hit takes the spear's damage from its thrower, and the spear lodges in it.</summary>
    public bool HitSomething(SharedPhysics.CollisionResult result, bool eu) => Hooks.Chain<On.Spear.orig_HitSomething>((self, r, e) =>
    {
        if (r.obj is not Creature creature) return false;
        if (self.thrownBy != null) creature.killTag = self.thrownBy.abstractCreature;
        creature.Violence(self.firstChunk, self.firstChunk.vel * self.firstChunk.mass, r.chunk, r.onAppendagePos, Creature.DamageType.Stab, self.spearDamageBonus, 0f);
        self.LodgeInCreature(r, e);
        return true;
    })(this, result, eu);

    public void LodgeInCreature(SharedPhysics.CollisionResult result, bool eu)
    {
        stuckInObject = result.obj;
        mode = Mode.StuckInCreature;
    }

    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) =>
        sLeaser.sprites = bugSpear ? [new FSprite("SmallSpear"), new FSprite("SpearBug")] : [new FSprite("SmallSpear")];

    /// <summary>
    /// Empty in this stub; the game places and rotates the spear's sprites here each frame.
    /// </summary>
    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
    }

    public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) =>
        Hooks.Chain<On.Spear.orig_ApplyPalette>((self, s, c, p) =>
        {
            self.color = p.blackColor;
            s.sprites[0].color = self.color;
        })(this, sLeaser, rCam, palette);

    /// <summary>
    /// Empty in this stub; the game moves the sprites into the camera's container for the item
    /// layer.
    /// </summary>
    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
    }
}

public class ArtificialIntelligence(AbstractCreature creature, World world)
{
    public AbstractCreature creature = creature;
}

public class InjuryTracker(ArtificialIntelligence AI, float fleeingMinimumHealth)
{
    public ArtificialIntelligence AI = AI;

    /// <summary>
    /// Fixed at 1 in this stub, while the game derives the utility from the creature's health.
    /// </summary>
    public virtual float Utility() => Hooks.Chain<On.InjuryTracker.orig_Utility>(self => 1f)(this);
}

/// <summary>Finds the den of the creature's room.</summary>
public class DenFinder(ArtificialIntelligence AI)
{
    public AbstractCreature creature = AI.creature;

    public WorldCoordinate? GetDenPosition() => Hooks.Chain<On.DenFinder.orig_GetDenPosition>(self =>
    {
        var room = self.creature.Room.realizedRoom;
        return room?.shortcuts.FirstOrDefault(s => s.shortCutType == ShortcutData.Type.CreatureHole) is ShortcutData den ? room.GetWorldCoordinate(den.StartTile) : null;
    })(this);
}

public class LizardAI : ArtificialIntelligence
{
    public DenFinder denFinder;
    public InjuryTracker injuryTracker;

    public LizardAI(AbstractCreature creature, World world) : base(creature, world)
    {
        denFinder = new DenFinder(this);
        injuryTracker = new LizardInjuryTracker(this, 0.4f);
    }

    public bool WantToStayInDenUntilEndOfCycle() =>
        Hooks.Chain<On.LizardAI.orig_WantToStayInDenUntilEndOfCycle>(self => self.creature.WantToStayInDenUntilEndOfCycle())(this);

    public class LizardInjuryTracker(ArtificialIntelligence AI, float fleeingMinimumHealth) : InjuryTracker(AI, fleeingMinimumHealth)
    {
        public override float Utility() => Hooks.Chain<On.LizardAI.LizardInjuryTracker.orig_Utility>(self => self.BaseUtility())(this);

        float BaseUtility() => base.Utility();
    }
}

public class Lizard : Creature
{
    public LizardAI AI;

    public Lizard(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        bodyChunks = [new BodyChunk(this, 0, default, 8f, 0.4f), new BodyChunk(this, 1, default, 8f, 0.4f), new BodyChunk(this, 2, default, 8f, 0.4f)];
        AI = new LizardAI(abstractCreature, world);
    }

    /// <summary>A hit meets the head shield when it travels from the head toward the body.</summary>
    public bool HitHeadShield(Vector2 direction) => Vector2.Dot(direction.normalized, Custom.DirVec(bodyChunks[0].pos, bodyChunks[1].pos)) > 0.5f;

    /// <summary>A hit on the head that meets its shield does nothing.</summary>
    public override void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos onAppendagePos, DamageType type, float damage, float stunBonus) =>
        Hooks.Chain<On.Lizard.orig_Violence>((self, src, dir, chunk, app, t, dmg, bonus) =>
        {
            if (chunk == self.bodyChunks[0] && dir.HasValue && self.HitHeadShield(dir.Value)) return;
            self.BaseViolence(src, dir, chunk, app, t, dmg, bonus);
        })(this, source, directionAndMomentum, hitChunk, onAppendagePos, type, damage, stunBonus);

    void BaseViolence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos onAppendagePos, DamageType type, float damage, float stunBonus) =>
        base.Violence(source, directionAndMomentum, hitChunk, onAppendagePos, type, damage, stunBonus);
}

public class Vulture(AbstractCreature abstractCreature, World world) : Creature(abstractCreature, world)
{
}

public class BigSpider(AbstractCreature abstractCreature, World world) : Creature(abstractCreature, world)
{
}

public class DropBug(AbstractCreature abstractCreature, World world) : Creature(abstractCreature, world)
{
}

public class Overseer(AbstractCreature abstractCreature, World world) : Creature(abstractCreature, world)
{
    public Mode mode = Mode.Watching;
    public float size = 1f;

    public class Mode(string value, bool register = false) : ExtEnum<Mode>(value, register)
    {
        public static readonly Mode Watching = new("Watching", true);
        public static readonly Mode Zipping = new("Zipping", true);
    }
}

public class GraphicsModule(PhysicalObject owner) : IDrawable
{
    public PhysicalObject owner = owner;

    public virtual void Update()
    {
    }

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

/// <summary>A slugcat's twelve sprites: the head is sprite 3, the face sprite 9.</summary>
public class PlayerGraphics(PhysicalObject ow) : GraphicsModule(ow)
{
    public Player player => (Player)owner;

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) =>
        Hooks.Chain<On.PlayerGraphics.orig_InitiateSprites>((self, s, c) =>
            s.sprites = Enumerable.Range(0, 12).Select(i => new FSprite(i == 3 ? "HeadA0" : i == 9 ? "FaceA0" : "pixel")).ToArray())(this, sLeaser, rCam);

    /// <summary>
    /// Only resets the head sprite's element in this stub; the game positions all twelve sprites
    /// and changes the head and face by animation.
    /// </summary>
    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) =>
        Hooks.Chain<On.PlayerGraphics.orig_DrawSprites>((self, s, c, t, p) =>
            s.sprites[3].element = Futile.atlasManager.GetElementWithName("HeadA0"))(this, sLeaser, rCam, timeStacker, camPos);
}

public static class EggBugGraphics
{
    public const float HUE_OFF = 0.5f;
}

public static class IconSymbol
{
    public struct IconSymbolData(CreatureTemplate.Type critType, AbstractPhysicalObject.AbstractObjectType itemType, int intData)
    {
        public CreatureTemplate.Type critType = critType;
    }
}

public static class CreatureSymbol
{
    /// <summary>
    /// Joins a prefix to the type name for every type in this stub, while the game picks each
    /// type's icon name case by case.
    /// </summary>
    public static string SpriteNameOfCreature(IconSymbol.IconSymbolData iconData) => "Kill_" + iconData.critType;

    /// <summary>
    /// White for every type in this stub, while the game returns a colour for each creature type.
    /// </summary>
    public static Color ColorOfCreature(IconSymbol.IconSymbolData iconData) => Color.white;
}
