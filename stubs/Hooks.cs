// Stand-in for the hook events that MonoMod's HookGen generates from the game (namespaces On and
// IL). An On event holds its hooks; the stand-in's method runs them newest first, each orig
// calling the next one and the last calling the stand-in's own body. IL hooks are kept, not run.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using RWCustom;
using UnityEngine;
using ILManipulator = MonoMod.Cil.ILContext.Manipulator;

#pragma warning disable CS0067

internal static class Hooks
{
    /// <summary>The body wrapped in the hooks of the On event that TOrig belongs to.</summary>
    public static TOrig Chain<TOrig>(TOrig body) where TOrig : Delegate
    {
        // C# keeps each field-like event in a private static field with the event's name, so
        // orig_X reads the hooks added to event X. If a delegate type has no such event, GetField
        // gives null and this line throws.
        var hooks = (Delegate)typeof(TOrig).DeclaringType.GetField(typeof(TOrig).Name.Substring("orig_".Length), BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        if (hooks == null) return body;
        var parameters = typeof(TOrig).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        // GetInvocationList gives the hooks oldest first, and each one wraps the chain built so
        // far. With hooks A then B, a call runs B, B's orig runs A, and A's orig runs the body.
        foreach (var hook in hooks.GetInvocationList())
            body = Expression.Lambda<TOrig>(Expression.Invoke(Expression.Constant(hook), parameters.Prepend<Expression>(Expression.Constant(body))), parameters).Compile();
        return body;
    }
}

namespace On
{
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        public delegate void orig_PostModsInit(global::RainWorld self);
        public delegate void hook_PostModsInit(orig_PostModsInit orig, global::RainWorld self);
        public static event hook_PostModsInit PostModsInit;
    }

    public static class RainWorldGame
    {
        public delegate void orig_ctor(global::RainWorldGame self, global::ProcessManager manager);
        public delegate void hook_ctor(orig_ctor orig, global::RainWorldGame self, global::ProcessManager manager);
        public static event hook_ctor ctor;
        public delegate void orig_Update(global::RainWorldGame self);
        public delegate void hook_Update(orig_Update orig, global::RainWorldGame self);
        public static event hook_Update Update;
    }

    public static class Room
    {
        public delegate void orig_Loaded(global::Room self);
        public delegate void hook_Loaded(orig_Loaded orig, global::Room self);
        public static event hook_Loaded Loaded;
        public delegate void orig_NowViewed(global::Room self);
        public delegate void hook_NowViewed(orig_NowViewed orig, global::Room self);
        public static event hook_NowViewed NowViewed;
        public delegate void orig_PausedUpdate(global::Room self);
        public delegate void hook_PausedUpdate(orig_PausedUpdate orig, global::Room self);
        public static event hook_PausedUpdate PausedUpdate;
        public delegate void orig_AddObject(global::Room self, global::UpdatableAndDeletable obj);
        public delegate void hook_AddObject(orig_AddObject orig, global::Room self, global::UpdatableAndDeletable obj);
        public static event hook_AddObject AddObject;
    }

    public static class AbstractRoom
    {
        public delegate global::AbstractRoom.CreatureRoomAttraction orig_AttractionForCreature(global::AbstractRoom self, global::CreatureTemplate.Type tp);
        public delegate global::AbstractRoom.CreatureRoomAttraction hook_AttractionForCreature(orig_AttractionForCreature orig, global::AbstractRoom self, global::CreatureTemplate.Type tp);
        public static event hook_AttractionForCreature AttractionForCreature;
    }

    public static class RoomCamera
    {
        public delegate void orig_ctor(global::RoomCamera self, global::RainWorldGame game, int cameraNumber);
        public delegate void hook_ctor(orig_ctor orig, global::RoomCamera self, global::RainWorldGame game, int cameraNumber);
        public static event hook_ctor ctor;
        public delegate void orig_ApplyPalette(global::RoomCamera self);
        public delegate void hook_ApplyPalette(orig_ApplyPalette orig, global::RoomCamera self);
        public static event hook_ApplyPalette ApplyPalette;
        public delegate void orig_ApplyFade(global::RoomCamera self);
        public delegate void hook_ApplyFade(orig_ApplyFade orig, global::RoomCamera self);
        public static event hook_ApplyFade ApplyFade;
        public delegate void orig_UpdateDayNightPalette(global::RoomCamera self);
        public delegate void hook_UpdateDayNightPalette(orig_UpdateDayNightPalette orig, global::RoomCamera self);
        public static event hook_UpdateDayNightPalette UpdateDayNightPalette;
        public delegate void orig_PausedDrawUpdate(global::RoomCamera self, float timeStacker, float timeSpeed);
        public delegate void hook_PausedDrawUpdate(orig_PausedDrawUpdate orig, global::RoomCamera self, float timeStacker, float timeSpeed);
        public static event hook_PausedDrawUpdate PausedDrawUpdate;
    }

    public static class VirtualMicrophone
    {
        public delegate void orig_Update(global::VirtualMicrophone self);
        public delegate void hook_Update(orig_Update orig, global::VirtualMicrophone self);
        public static event hook_Update Update;
    }

    public static class ShortcutGraphics
    {
        public delegate void orig_Draw(global::ShortcutGraphics self, float timeStacker, Vector2 camPos);
        public delegate void hook_Draw(orig_Draw orig, global::ShortcutGraphics self, float timeStacker, Vector2 camPos);
        public static event hook_Draw Draw;
    }

    public static class ShortcutHelper
    {
        public delegate void orig_ctor(global::ShortcutHelper self, global::Room room);
        public delegate void hook_ctor(orig_ctor orig, global::ShortcutHelper self, global::Room room);
        public static event hook_ctor ctor;
    }

    public static class ShortcutHandler
    {
        public static class ShortCutVessel
        {
            public delegate void orig_ctor(global::ShortcutHandler.ShortCutVessel self, IntVector2 pos, global::Creature creature, global::AbstractRoom room, int wait);
            public delegate void hook_ctor(orig_ctor orig, global::ShortcutHandler.ShortCutVessel self, IntVector2 pos, global::Creature creature, global::AbstractRoom room, int wait);
            public static event hook_ctor ctor;
        }
    }

    public static class MovementConnection
    {
        public delegate void orig_ctor(ref global::MovementConnection self, global::MovementConnection.MovementType type, global::WorldCoordinate startCoord, global::WorldCoordinate destinationCoord, int distance);
        public delegate void hook_ctor(orig_ctor orig, ref global::MovementConnection self, global::MovementConnection.MovementType type, global::WorldCoordinate startCoord, global::WorldCoordinate destinationCoord, int distance);
        public static event hook_ctor ctor;
    }

    public static class AbstractCreature
    {
        public delegate bool orig_WantToStayInDenUntilEndOfCycle(global::AbstractCreature self);
        public delegate bool hook_WantToStayInDenUntilEndOfCycle(orig_WantToStayInDenUntilEndOfCycle orig, global::AbstractCreature self);
        public static event hook_WantToStayInDenUntilEndOfCycle WantToStayInDenUntilEndOfCycle;
        public delegate void orig_OpportunityToEnterDen(global::AbstractCreature self, global::WorldCoordinate den);
        public delegate void hook_OpportunityToEnterDen(orig_OpportunityToEnterDen orig, global::AbstractCreature self, global::WorldCoordinate den);
        public static event hook_OpportunityToEnterDen OpportunityToEnterDen;
    }

    public static class ScavengerAbstractAI
    {
        public delegate void orig_GoToRoom(global::ScavengerAbstractAI self, int dstRoom);
        public delegate void hook_GoToRoom(orig_GoToRoom orig, global::ScavengerAbstractAI self, int dstRoom);
        public static event hook_GoToRoom GoToRoom;
    }

    public static class InjuryTracker
    {
        public delegate float orig_Utility(global::InjuryTracker self);
        public delegate float hook_Utility(orig_Utility orig, global::InjuryTracker self);
        public static event hook_Utility Utility;
    }

    public static class DenFinder
    {
        public delegate global::WorldCoordinate? orig_GetDenPosition(global::DenFinder self);
        public delegate global::WorldCoordinate? hook_GetDenPosition(orig_GetDenPosition orig, global::DenFinder self);
        public static event hook_GetDenPosition GetDenPosition;
    }

    public static class LizardAI
    {
        public delegate bool orig_WantToStayInDenUntilEndOfCycle(global::LizardAI self);
        public delegate bool hook_WantToStayInDenUntilEndOfCycle(orig_WantToStayInDenUntilEndOfCycle orig, global::LizardAI self);
        public static event hook_WantToStayInDenUntilEndOfCycle WantToStayInDenUntilEndOfCycle;

        public static class LizardInjuryTracker
        {
            public delegate float orig_Utility(global::LizardAI.LizardInjuryTracker self);
            public delegate float hook_Utility(orig_Utility orig, global::LizardAI.LizardInjuryTracker self);
            public static event hook_Utility Utility;
        }
    }

    public static class Creature
    {
        public delegate void orig_Violence(global::Creature self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
        public delegate void hook_Violence(orig_Violence orig, global::Creature self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
        public static event hook_Violence Violence;
    }

    public static class Lizard
    {
        public delegate void orig_Violence(global::Lizard self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos onAppendagePos, global::Creature.DamageType type, float damage, float stunBonus);
        public delegate void hook_Violence(orig_Violence orig, global::Lizard self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos onAppendagePos, global::Creature.DamageType type, float damage, float stunBonus);
        public static event hook_Violence Violence;
    }

    public static class Spear
    {
        public delegate void orig_ApplyPalette(global::Spear self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::RoomPalette palette);
        public delegate void hook_ApplyPalette(orig_ApplyPalette orig, global::Spear self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::RoomPalette palette);
        public static event hook_ApplyPalette ApplyPalette;
        public delegate bool orig_HitSomething(global::Spear self, global::SharedPhysics.CollisionResult result, bool eu);
        public delegate bool hook_HitSomething(orig_HitSomething orig, global::Spear self, global::SharedPhysics.CollisionResult result, bool eu);
        public static event hook_HitSomething HitSomething;
    }

    public static class Player
    {
        public delegate void orig_ctor(global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public delegate void hook_ctor(orig_ctor orig, global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public static event hook_ctor ctor;
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update;
        public delegate void orig_UpdateMSC(global::Player self);
        public delegate void hook_UpdateMSC(orig_UpdateMSC orig, global::Player self);
        public static event hook_UpdateMSC UpdateMSC;
        public delegate void orig_GrabUpdate(global::Player self, bool eu);
        public delegate void hook_GrabUpdate(orig_GrabUpdate orig, global::Player self, bool eu);
        public static event hook_GrabUpdate GrabUpdate;
        public delegate void orig_checkInput(global::Player self);
        public delegate void hook_checkInput(orig_checkInput orig, global::Player self);
        public static event hook_checkInput checkInput;
        public delegate void orig_Jump(global::Player self);
        public delegate void hook_Jump(orig_Jump orig, global::Player self);
        public static event hook_Jump Jump;
        public delegate void orig_NewRoom(global::Player self, global::Room newRoom);
        public delegate void hook_NewRoom(orig_NewRoom orig, global::Player self, global::Room newRoom);
        public static event hook_NewRoom NewRoom;
        public delegate void orig_Grabbed(global::Player self, global::Creature.Grasp grasp);
        public delegate void hook_Grabbed(orig_Grabbed orig, global::Player self, global::Creature.Grasp grasp);
        public static event hook_Grabbed Grabbed;
        public delegate global::Player.ObjectGrabability orig_Grabability(global::Player self, global::PhysicalObject obj);
        public delegate global::Player.ObjectGrabability hook_Grabability(orig_Grabability orig, global::Player self, global::PhysicalObject obj);
        public static event hook_Grabability Grabability;
        public delegate bool orig_CanIPickThisUp(global::Player self, global::PhysicalObject obj);
        public delegate bool hook_CanIPickThisUp(orig_CanIPickThisUp orig, global::Player self, global::PhysicalObject obj);
        public static event hook_CanIPickThisUp CanIPickThisUp;
        public delegate void orig_ThrownSpear(global::Player self, global::Spear spear);
        public delegate void hook_ThrownSpear(orig_ThrownSpear orig, global::Player self, global::Spear spear);
        public static event hook_ThrownSpear ThrownSpear;
    }

    public static class PlayerGraphics
    {
        public delegate void orig_InitiateSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
        public delegate void hook_InitiateSprites(orig_InitiateSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
        public static event hook_InitiateSprites InitiateSprites;
        public delegate void orig_DrawSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
        public static event hook_DrawSprites DrawSprites;
    }

    public static class AboveCloudsView
    {
        public delegate void orig_Update(global::AboveCloudsView self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::AboveCloudsView self, bool eu);
        public static event hook_Update Update;
    }

    public static class RoofTopView
    {
        public delegate void orig_Update(global::RoofTopView self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::RoofTopView self, bool eu);
        public static event hook_Update Update;
    }
}

namespace On.Menu
{
    public static class SleepAndDeathScreen
    {
        public delegate void orig_GetDataFromGame(global::Menu.SleepAndDeathScreen self, global::Menu.KarmaLadderScreen.SleepDeathScreenDataPackage package);
        public delegate void hook_GetDataFromGame(orig_GetDataFromGame orig, global::Menu.SleepAndDeathScreen self, global::Menu.KarmaLadderScreen.SleepDeathScreenDataPackage package);
        public static event hook_GetDataFromGame GetDataFromGame;
        public delegate void orig_Update(global::Menu.SleepAndDeathScreen self);
        public delegate void hook_Update(orig_Update orig, global::Menu.SleepAndDeathScreen self);
        public static event hook_Update Update;
    }

    public static class SlugcatSelectMenu
    {
        public delegate void orig_ctor(global::Menu.SlugcatSelectMenu self, global::ProcessManager manager);
        public delegate void hook_ctor(orig_ctor orig, global::Menu.SlugcatSelectMenu self, global::ProcessManager manager);
        public static event hook_ctor ctor;
    }

    public static class MenuIllustration
    {
        public delegate void orig_LoadFile_string(global::Menu.MenuIllustration self, string folder);
        public delegate void hook_LoadFile_string(orig_LoadFile_string orig, global::Menu.MenuIllustration self, string folder);
        public static event hook_LoadFile_string LoadFile_string;
    }

    public static class MenuDepthIllustration
    {
        public delegate void orig_ctor(global::Menu.MenuDepthIllustration self, global::Menu.Menu menu, global::Menu.MenuObject owner, string folder, string fileName, Vector2 pos, float depth, global::Menu.MenuDepthIllustration.MenuShader shader);
        public delegate void hook_ctor(orig_ctor orig, global::Menu.MenuDepthIllustration self, global::Menu.Menu menu, global::Menu.MenuObject owner, string folder, string fileName, Vector2 pos, float depth, global::Menu.MenuDepthIllustration.MenuShader shader);
        public static event hook_ctor ctor;
    }
}

namespace On.HUD
{
    public static class HUD
    {
        public delegate void orig_InitSinglePlayerHud(global::HUD.HUD self, global::RoomCamera cam);
        public delegate void hook_InitSinglePlayerHud(orig_InitSinglePlayerHud orig, global::HUD.HUD self, global::RoomCamera cam);
        public static event hook_InitSinglePlayerHud InitSinglePlayerHud;
    }

    public static class TextPrompt
    {
        public delegate void orig_Draw(global::HUD.TextPrompt self, float timeStacker);
        public delegate void hook_Draw(orig_Draw orig, global::HUD.TextPrompt self, float timeStacker);
        public static event hook_Draw Draw;
    }
}

namespace On.Music
{
    public static class MusicPlayer
    {
        public delegate void orig_FadeOutAllNonGhostSongs(global::Music.MusicPlayer self, float fadeOutTime);
        public delegate void hook_FadeOutAllNonGhostSongs(orig_FadeOutAllNonGhostSongs orig, global::Music.MusicPlayer self, float fadeOutTime);
        public static event hook_FadeOutAllNonGhostSongs FadeOutAllNonGhostSongs;
    }
}

namespace IL
{
    public static class Player
    {
        /// <summary>
        /// Adding to one of HookGen's IL events rewrites the method's IL at once. These events only
        /// store the manipulator, so an IL hook changes nothing in the stubbed methods.
        /// </summary>
        public static event ILManipulator MovementUpdate;
        public static event ILManipulator DirectIntoHoles;
        public static event ILManipulator TerrainImpact;
    }
}
