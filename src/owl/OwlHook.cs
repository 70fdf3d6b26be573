/*
 * Changes game behaviour through runtime hooks whenever the session's or player's character stats
 * name is SlugName.Owl. The changes cover: a forced night palette and sky colours, spawning of
 * overseers, refusing to grab objects that have mass, half gravity, instant shortcut entry, NPC
 * passages used as random teleports inside a room, and the player plus some objects updating and
 * drawing while the game is paused. OnModsInit creates the shared state before subscribing every
 * hook, and Disable unsubscribes the same set. The modules table gives each Owl player a module,
 * which Player_Update drives. Room_AddObject queues objects added during a pause into
 * pausedUpdateList, which Room_PausedUpdate then updates. The overseers list holds weak references
 * and caps how many overseers Room_Loaded spawns.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;
using MonoMod.RuntimeDetour;
using RWCustom;
using System.Reflection;
using MonoMod.Cil;
using Expedition;
using Menu;
using Mono.Cecil.Cil;
using MoreSlugcats;

namespace Selralin.owl;

internal static class OwlHook
{
    /// <summary>
    /// Keyed weakly by Player, so an entry is dropped with its player. It is filled once per Owl
    /// player in Player_ctor and read in Player_Update.
    /// </summary>
    private static ConditionalWeakTable<Player, OwlModule> modules;
    /// <summary>
    /// Holds objects added to any room while the game was paused. Room_PausedUpdate updates them on
    /// each paused tick and removes only those slated for deletion, so survivors are updated again
    /// in later pauses.
    /// </summary>
    public static List<UpdatableAndDeletable> pausedUpdateList;
    /// <summary>
    /// Holds overseers spawned by Room_Loaded. Collected entries are pruned on each room load, and
    /// the live count keeps spawning at no more than five.
    /// </summary>
    private static List<WeakReference<AbstractCreature>> overseers;
    /// <summary>
    /// Unhooks every hook added in OnModsInit.
    /// </summary>
    public static void Disable()
    {
        On.ShortcutGraphics.Draw -= ShortcutGraphics_Draw;
        IL.Player.MovementUpdate -= Player_MovementUpdate;
        IL.Player.DirectIntoHoles -= Player_DirectIntoHoles;
        IL.Player.TerrainImpact -= Player_TerrainImpact;
        On.ShortcutHelper.ctor -= ShortcutHelper_ctor;
        On.Player.GrabUpdate -= Player_GrabUpdate;
        On.ShortcutHandler.ShortCutVessel.ctor -= ShortCutVessel_ctor;
        On.Room.PausedUpdate -= Room_PausedUpdate;
        On.RoomCamera.PausedDrawUpdate -= RoomCamera_PausedDrawUpdate;
        On.Room.AddObject -= Room_AddObject;
        On.Room.Loaded -= Room_Loaded;
        On.RoomCamera.UpdateDayNightPalette -= RoomCamera_UpdateDayNightPalette;
        On.AboveCloudsView.Update -= AboveCloudsView_Update;
        On.RoofTopView.Update -= RoofTopView_Update;
        On.Room.NowViewed -= Room_NowViewed;
        On.Player.ctor -= Player_ctor;
        On.Player.Update -= Player_Update;
        On.Player.UpdateMSC -= Player_UpdateMSC;
        On.Player.NewRoom -= Player_NewRoom;
        On.Player.Grabability -= Player_Grabability;
    }

    /// <summary>
    /// The collections are created before any hook is subscribed because the hooks read them. A
    /// second call replaces them with empty ones.
    /// </summary>
    public static void OnModsInit()
    {
        modules = new ConditionalWeakTable<Player, OwlModule>();
        pausedUpdateList = new List<UpdatableAndDeletable>();
        overseers = new List<WeakReference<AbstractCreature>>();
        On.ShortcutGraphics.Draw += ShortcutGraphics_Draw;
        IL.Player.MovementUpdate += Player_MovementUpdate;
        IL.Player.DirectIntoHoles += Player_DirectIntoHoles;
        IL.Player.TerrainImpact += Player_TerrainImpact;
        On.ShortcutHelper.ctor += ShortcutHelper_ctor;
        On.Player.GrabUpdate += Player_GrabUpdate;
        On.ShortcutHandler.ShortCutVessel.ctor += ShortCutVessel_ctor;
        On.Room.PausedUpdate += Room_PausedUpdate;
        On.RoomCamera.PausedDrawUpdate += RoomCamera_PausedDrawUpdate;
        On.Room.AddObject += Room_AddObject;
        On.Room.Loaded += Room_Loaded;
        On.RoomCamera.UpdateDayNightPalette += RoomCamera_UpdateDayNightPalette;
        On.AboveCloudsView.Update += AboveCloudsView_Update;
        On.RoofTopView.Update += RoofTopView_Update;
        On.Room.NowViewed += Room_NowViewed;
        On.Player.ctor += Player_ctor;
        On.Player.Update += Player_Update;
        On.Player.UpdateMSC += Player_UpdateMSC;
        On.Player.NewRoom += Player_NewRoom;
        On.Player.Grabability += Player_Grabability;
    }

    /// <summary>
    /// Runs each time a room becomes viewed in an Owl session, and resets the clock to deep night.
    /// With dayNightCounter 3750, the palette hook's last branch (3750 &gt; 2534.4) applies, and
    /// the sky hooks give dusk progress (3750-1320)/1320 ≈ 1.84 and night progress 2430/1650 ≈
    /// 1.47, so both pick the plain night colours.
    /// </summary>
    private static void Room_NowViewed(On.Room.orig_NowViewed orig, Room self)
    {
        orig.Invoke(self);
        if (self.game.session?.characterStats?.name == SlugName.Owl)
        {
            PlacedObject.DayNightData data = new(null) { nightPalette = 10 };
            data.Apply(self);
            // Darkness is only raised, never lowered, so a palette already darker than 0.8 keeps
            // its value.
            if (self.game.cameras[0].currentPalette.darkness < 0.8f)
            {
                self.game.cameras[0].effect_dayNight = 1f;
                self.game.cameras[0].currentPalette.darkness = 0.8f;
            }
            self.roomSettings.Clouds = 7f / 8f;
            // Moving sundown to 0 and the counter past every threshold makes the day/night hooks
            // treat the whole cycle as night.
            self.world.rainCycle.sunDownStartTime = 0;
            self.world.rainCycle.dayNightCounter = 3750;
        }
    }

    /// <summary>
    /// Runs after the original update and overwrites its sky alphas and shader colours with an
    /// Owl-specific day to dusk to night curve.
    /// </summary>
    private static void RoofTopView_Update(On.RoofTopView.orig_Update orig, RoofTopView self, bool eu)
    {
        orig.Invoke(self, eu);
        if (self.room.game.session.characterStats.name == SlugName.Owl)
        {
            float dayNightTime = 1320f;
            // Day progress runs 0 to 1 over the first 1320 ticks, dusk progress over the next 1320
            // and night progress over 1650. At counter 1980, dusk is 0.5 and night is 0.4.
            float dayProgress = self.room.world.rainCycle.dayNightCounter / dayNightTime;
            float duskProgress = (self.room.world.rainCycle.dayNightCounter - dayNightTime) / dayNightTime;
            float nightProgress = (self.room.world.rainCycle.dayNightCounter - dayNightTime) / (dayNightTime * 1.25f);

            Color dayAtmosphere = new Color(0.16078432f, 0.23137255f, 0.31764707f);
            Color duskAtmosphere = new Color(0.0627451f, 0.38431373f, 0.3019608f);
            Color nightAtmosphere = new Color(0.04882353f, 0.0527451f, 0.06843138f);
            Color duskMultiply = new Color(0.75686276f, 0.46666667f, 0.45882353f);
            Color nightMultiply = new Color(0.078431375f, 0.14117648f, 0.21176471f);
            // A Rivulet story save under MoreSlugcats uses different dusk colours, and the night
            // colours are unchanged.
            if (ModManager.MSC && self.room.game.IsStorySession && self.room.game.GetStorySession.saveStateNumber == MoreSlugcatsEnums.SlugcatStatsName.Rivulet)
            {
                duskAtmosphere = new Color(0.78039217f, 0.41568628f, 0.39607844f);
                duskMultiply = new Color(1f, 0.79f, 0.47f);
            }
            // Both stay null when no branch applies. At counter 0 (day progress 0) and at exactly
            // 1320 (dusk and night progress 0), nothing is written and the original update's
            // colours stand.
            Color? atmosphere = null;
            Color? multiply = null;
            if (dayProgress > 0f && dayProgress < 1f)
            {
                self.daySky.alpha = 1f - dayProgress;
                atmosphere = Color.Lerp(dayAtmosphere, duskAtmosphere, dayProgress);
                multiply = Color.Lerp(Color.white, duskMultiply, dayProgress);
            }
            // Once day is over, the atmosphere follows dusk progress and the multiply colour
            // follows the slower night progress, so the two reach night at 2640 and 2970 ticks
            // respectively.
            if (dayProgress >= 1f)
            {
                self.daySky.alpha = 0f;
                if (duskProgress > 0f && duskProgress < 1f)
                {
                    self.duskSky.alpha = 1f - duskProgress;
                    atmosphere = Color.Lerp(duskAtmosphere, nightAtmosphere, duskProgress);
                }
                if (duskProgress >= 1f)
                {
                    self.duskSky.alpha = 0f;
                    atmosphere = nightAtmosphere;
                }
                if (nightProgress > 0f && nightProgress < 1f)
                {
                    multiply = Color.Lerp(duskMultiply, nightMultiply, nightProgress);
                }
                if (nightProgress >= 1f)
                {
                    multiply = nightMultiply;
                }
            }
            if (atmosphere != null)
            {
                self.atmosphereColor = atmosphere.Value;
                // The colours are set as shader globals, so they reach every material that reads
                // these names, not just this view.
                Shader.SetGlobalVector("_AboveCloudsAtmosphereColor", self.atmosphereColor);
            }
            if (multiply != null)
            {
                Shader.SetGlobalVector("_MultiplyColor", multiply.Value);
            }
        }
    }

    /// <summary>
    /// Uses the same three-stage curve as RoofTopView_Update with other dusk colours, and also
    /// fades in the spire lights and lightning. Both stay off until the day ends and then rise with
    /// dusk progress, capped at 1. At counter 1980 they are at 0.5 and at 2640 they reach full
    /// strength.
    /// </summary>
    private static void AboveCloudsView_Update(On.AboveCloudsView.orig_Update orig, AboveCloudsView self, bool eu)
    {
        orig.Invoke(self, eu);
        if (self.room.game.session.characterStats.name == SlugName.Owl)
        {
            float dayNightTime = 1320f;
            float dayProgress = self.room.world.rainCycle.dayNightCounter / dayNightTime;
            float duskProgress = (self.room.world.rainCycle.dayNightCounter - dayNightTime) / dayNightTime;
            float nightProgress = (self.room.world.rainCycle.dayNightCounter - dayNightTime) / (dayNightTime * 1.25f);

            Color dayAtmosphere = new Color(0.16078432f, 0.23137255f, 0.31764707f);
            Color duskAtmosphere = new Color(0.5176471f, 0.3254902f, 0.40784314f);
            Color nightAtmosphere = new Color(0.04882353f, 0.0527451f, 0.06843138f);
            Color duskMultiply = new Color(1f, 0.79f, 0.47f);
            Color nightMultiply = new Color(0.078431375f, 0.14117648f, 0.21176471f);
            if (ModManager.MSC && self.room.game.IsStorySession && self.room.game.GetStorySession.saveStateNumber == MoreSlugcatsEnums.SlugcatStatsName.Rivulet)
            {
                duskAtmosphere = new Color(0.7564706f, 0.3756863f, 0.3756863f);
                duskMultiply = new Color(1f, 0.79f, 0.47f);
            }
            Color? atmosphere = null;
            Color? multiply = null;
            if (self.spireLights != null)
            {
                if (duskProgress > 0f)
                {
                    self.spireLights.alpha = Mathf.Min(1f, duskProgress);
                }
                else
                {
                    self.spireLights.alpha = 0f;
                }
            }
            if (self.pebblesLightning != null)
            {
                if (duskProgress > 0f)
                {
                    self.pebblesLightning.intensityMultiplier = Mathf.Min(1f, duskProgress);
                }
                else
                {
                    self.pebblesLightning.intensityMultiplier = 0f;
                }
            }
            if (dayProgress > 0f && dayProgress < 1f)
            {
                self.daySky.alpha = 1f - dayProgress;
                atmosphere = Color.Lerp(dayAtmosphere, duskAtmosphere, dayProgress);
                multiply = Color.Lerp(Color.white, duskMultiply, dayProgress);
            }
            if (dayProgress >= 1f)
            {
                self.daySky.alpha = 0f;
                if (duskProgress > 0f && duskProgress < 1f)
                {
                    self.duskSky.alpha = 1f - duskProgress;
                    atmosphere = Color.Lerp(duskAtmosphere, nightAtmosphere, duskProgress);
                }
                if (duskProgress >= 1f)
                {
                    self.duskSky.alpha = 0f;
                    atmosphere = nightAtmosphere;
                }
                if (nightProgress > 0f && nightProgress < 1f)
                {
                    multiply = Color.Lerp(duskMultiply, nightMultiply, nightProgress);
                }
                if (nightProgress >= 1f)
                {
                    multiply = nightMultiply;
                }
            }
            if (atmosphere != null)
            {
                self.atmosphereColor = atmosphere.Value;
                Shader.SetGlobalVector("_AboveCloudsAtmosphereColor", self.atmosphereColor);
            }
            if (multiply != null)
            {
                Shader.SetGlobalVector("_MultiplyColor", multiply.Value);
            }
        }
    }
    /// <summary>
    /// Runs after the original and replaces its palette blending with fixed thresholds of 1320,
    /// 1320×1.47 = 1940.4 and 1320×1.92 = 2534.4 ticks. The equality branches match only a counter
    /// exactly equal to a threshold, and the ranges between them blend toward the dusk palette and
    /// then the night palette.
    /// </summary>
    private static void RoomCamera_UpdateDayNightPalette(On.RoomCamera.orig_UpdateDayNightPalette orig, RoomCamera self)
    {
        orig.Invoke(self);
        if (self.room != null && self.room.game.session?.characterStats?.name == SlugName.Owl)
        {
            float dayNightTime = 1320f;
            float multiplier1 = 1.47f;
            float multiplier2 = 1.92f;
            if (self.room.world.rainCycle.dayNightCounter < dayNightTime)
            {
                // In rooms with both an above-clouds view and sky bloom, bloom is switched off
                // during the day stage.
                if (self.room.roomSettings.GetEffectAmount(RoomSettings.RoomEffect.Type.AboveCloudsView) > 0f && self.room.roomSettings.GetEffectAmount(RoomSettings.RoomEffect.Type.SkyAndLightBloom) > 0f)
                {
                    self.room.roomSettings.GetEffect(RoomSettings.RoomEffect.Type.SkyAndLightBloom).amount = 0;
                }
                // The blend is raised only for ApplyFade and then restored, so the stored blend is
                // not compounded. With a stored value of 0.2 at counter 660, the fade is drawn at
                // 0.6 and paletteBlend returns to 0.2.
                float storedBlend = self.paletteBlend;
                self.paletteBlend = Mathf.Lerp(storedBlend, 1f, self.room.world.rainCycle.dayNightCounter / dayNightTime);
                self.ApplyFade();
                self.paletteBlend = storedBlend;
            }
            else if (self.room.world.rainCycle.dayNightCounter == dayNightTime)
            {
                self.ChangeBothPalettes(self.paletteB, self.room.world.rainCycle.duskPalette, 0f);
            }
            else if (self.room.world.rainCycle.dayNightCounter < dayNightTime * multiplier1)
            {
                // The palettes are reloaded only when the camera is not already blending toward
                // the dusk palette, or when a refresh is requested, because reloading every tick
                // would reset the blend.
                if (!(self.paletteBlend != 1f && self.paletteB == self.room.world.rainCycle.duskPalette) || self.dayNightNeedsRefresh)
                {
                    self.ChangeBothPalettes(self.paletteB, self.room.world.rainCycle.duskPalette, 0f);
                }
                // The blend rises linearly across the dusk range, so at counter 1640.2 it is 0.5.
                self.paletteBlend = Mathf.InverseLerp(dayNightTime, dayNightTime * multiplier1, self.room.world.rainCycle.dayNightCounter);
                self.ApplyFade();
            }
            else if (self.room.world.rainCycle.dayNightCounter == dayNightTime * multiplier1)
            {
                self.ChangeBothPalettes(self.room.world.rainCycle.duskPalette, self.room.world.rainCycle.nightPalette, 0f);
            }
            else if (self.room.world.rainCycle.dayNightCounter < dayNightTime * multiplier2)
            {
                if (!(self.paletteBlend != 1f && self.paletteB == self.room.world.rainCycle.nightPalette && self.paletteA == self.room.world.rainCycle.duskPalette) || self.dayNightNeedsRefresh)
                {
                    self.ChangeBothPalettes(self.room.world.rainCycle.duskPalette, self.room.world.rainCycle.nightPalette, 0f);
                }
                // Scaling by effect_dayNight × 0.99 keeps the night blend just short of full even
                // when the day/night effect is 1.
                self.paletteBlend = Mathf.InverseLerp(dayNightTime * multiplier1, dayNightTime * multiplier2, self.room.world.rainCycle.dayNightCounter) * (self.effect_dayNight * 0.99f);
                self.ApplyFade();
            }
            else if (self.room.world.rainCycle.dayNightCounter == dayNightTime * multiplier2)
            {
                self.ChangeBothPalettes(self.room.world.rainCycle.duskPalette, self.room.world.rainCycle.nightPalette, self.effect_dayNight * 0.99f);
            }
            else if (self.room.world.rainCycle.dayNightCounter > dayNightTime * multiplier2)
            {
                if (!(self.paletteBlend != 1f && self.paletteB == self.room.world.rainCycle.nightPalette && self.paletteA == self.room.world.rainCycle.duskPalette) || self.dayNightNeedsRefresh)
                {
                    self.ChangeBothPalettes(self.room.world.rainCycle.duskPalette, self.room.world.rainCycle.nightPalette, self.effect_dayNight);
                }
                self.paletteBlend = self.effect_dayNight * 0.99f;
                self.ApplyFade();
            }
            // These values are written on every call, so the darkness ends at 0.6 here even after
            // Room_NowViewed raised it to 0.8.
            self.dayNightNeedsRefresh = false;
            self.currentPalette.darkness = 0.6f;
            self.effect_darkness = 0.6f;
            self.effect_desaturation = 0.65f;
        }
    }
    /// <summary>
    /// Once a room loads in an Owl session with a living player, it may gain one overseer at a
    /// random tile. The overseer targets the first living player.
    /// </summary>
    private static void Room_Loaded(On.Room.orig_Loaded orig, Room self)
    {
        orig.Invoke(self);
        // Pruning happens before the count check so collected overseers free a slot.
        overseers.RemoveAll(i => !i.TryGetTarget(out _));
        // A room that already holds any overseer gets none, and no spawning happens once five
        // tracked overseers are alive.
        if (overseers.Count < 5 && self.game != null && self.game.AlivePlayers.Count > 0 && self.game?.session?.characterStats?.name == SlugName.Owl && self.abstractRoom.creatures.All(i => i.creatureTemplate.type != CreatureTemplate.Type.Overseer))
        {
            AbstractCreature abstractCreature = new AbstractCreature(self.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Overseer), null, self.GetWorldCoordinate(self.RandomTile()), self.game.GetNewID());
            self.abstractRoom.AddEntity(abstractCreature);
            overseers.Add(new WeakReference<AbstractCreature>(abstractCreature));
            (abstractCreature.abstractAI as OverseerAbstractAI).SetTargetCreature(self.game.AlivePlayers[0]);
        }
    }

    /// <summary>
    /// An Owl player cannot grab any object with positive total mass. Objects with zero or less
    /// mass fall through to the original rule.
    /// </summary>
    private static Player.ObjectGrabability Player_Grabability(On.Player.orig_Grabability orig, Player self, PhysicalObject obj)
    {
        if (self.slugcatStats.name == SlugName.Owl && obj.TotalMass > 0) return Player.ObjectGrabability.CantGrab;
        return orig.Invoke(self, obj);
    }

    private static void Player_ctor(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world)
    {
        orig.Invoke(self, abstractCreature, world);
        // ConditionalWeakTable.Add throws on an existing key, so the lookup guards against a
        // second module for the same player.
        if (self.slugcatStats.name == SlugName.Owl && !modules.TryGetValue(self, out _)) modules.Add(self, new OwlModule(self));
    }

    private static void Player_NewRoom(On.Player.orig_NewRoom orig, Player self, Room newRoom)
    {
        orig.Invoke(self, newRoom);
        // A HologramFootprint is added to the new room unless the player's room already lists one
        // among its drawable objects.
        if (self.slugcatStats.name == SlugName.Owl && !self.room.drawableObjects.Any(i => i is HologramFootprint)) newRoom.AddObject(new HologramFootprint(self));
    }

    private static void Player_Update(On.Player.orig_Update orig, Player self, bool eu)
    {
        orig.Invoke(self, eu);
        // Only players given a module in Player_ctor are updated, and always after the original
        // update.
        if (modules.TryGetValue(self, out var module)) module.Update();
    }

    private static void Player_UpdateMSC(On.Player.orig_UpdateMSC orig, Player self)
    {
        // Set before the original runs so that this update already uses gravity 0.5.
        if (self.slugcatStats.name == SlugName.Owl) self.customPlayerGravity = .5f;
        orig.Invoke(self);
    }

    private static void Room_AddObject(On.Room.orig_AddObject orig, Room self, UpdatableAndDeletable obj)
    {
        orig.Invoke(self, obj);
        // Only objects added while the game is paused are queued. Objects added while unpaused are
        // never queued.
        if (self.game != null && self.game.paused) pausedUpdateList.Add(obj);
    }

    /// <summary>
    /// While paused, recomputes the camera position the way a normal draw would and redraws every
    /// sprite leaser. The Owl player's graphics, light sources, lightning bolts and IPausedUpdate
    /// objects get the real timeStacker, so they move smoothly. All other sprites are drawn with 1,
    /// their latest state.
    /// </summary>
    private static void RoomCamera_PausedDrawUpdate(On.RoomCamera.orig_PausedDrawUpdate orig, RoomCamera self, float timeStacker, float timeSpeed)
    {
        orig.Invoke(self, timeStacker, timeSpeed);
        if (self.room != null && self.game.paused)
        {
            RoomCamera room = self;
            room.GetCameraBestIndex();
            // Lerp with t = 1 returns room.pos, so no interpolation toward the last position
            // happens here.
            Vector2 pos = Vector2.Lerp(room.lastPos, room.pos, 1f);
            room.virtualMicrophone.DrawUpdate(1f, self.game.TimeSpeedFac);
            if (room.applyPosChangeWhenTextureIsLoaded) room.ApplyPositionChange();
            if (room.microShake > 0f)
            {
                pos += Custom.RNV() * 8f * room.microShake * UnityEngine.Random.value;
            }
            if (!room.voidSeaMode)
            {
                // Keeps the camera within a window around the current camera position: x from −12
                // to +28 around CamPos.x + hDisplace, and y from +1 to +33, widened by 192 on each
                // side in split screen.
                pos.x = Mathf.Clamp(pos.x, room.CamPos(room.currentCameraPosition).x + room.hDisplace + 8f - 20f, room.CamPos(room.currentCameraPosition).x + room.hDisplace + 8f + 20f);
                pos.y = Mathf.Clamp(pos.y, room.CamPos(room.currentCameraPosition).y + 8f - 7f - (room.splitScreenMode ? 192f : 0f), room.CamPos(room.currentCameraPosition).y + 33f + (room.splitScreenMode ? 192f : 0f));
                room.levelGraphic.isVisible = true;
                if (room.backgroundGraphic.isVisible)
                {
                    room.backgroundGraphic.color = Color.Lerp(room.currentPalette.blackColor, room.currentPalette.fogColor, room.currentPalette.fogAmount);
                }
            }
            else
            {
                room.levelGraphic.isVisible = false;
                // In void sea mode the level graphic is hidden. The view is held at or below −528,
                // or under MoreSlugcats with inverted water at or above the room's pixel height
                // plus 128.
                if (!ModManager.MSC || !room.room.waterInverted) pos.y = Mathf.Min(pos.y, -528f);
                else pos.y = Mathf.Max(pos.y, room.room.PixelHeight + 128f);
            }
            // Flooring snaps the view to whole pixels, and the 0.02 shift is applied after that.
            pos = new Vector2(Mathf.Floor(pos.x), Mathf.Floor(pos.y));
            pos.x -= 0.02f;
            pos.y -= 0.02f;
            pos += room.offset;
            pos += room.hardLevelGfxOffset;
            // Deleted leasers are removed before the foreach, since the list cannot be changed
            // while it is being enumerated.
            room.spriteLeasers.RemoveAll(i => i.deleteMeNextFrame);
            foreach (RoomCamera.SpriteLeaser leaser in room.spriteLeasers)
            {
                if ((leaser.drawableObject is PlayerGraphics graphics && graphics.player.slugcatStats.name == SlugName.Owl) || leaser.drawableObject is LightSource || leaser.drawableObject is LightningBolt || leaser.drawableObject is IPausedUpdate)
                {
                    leaser.Update(timeStacker, room, pos);
                }
                else
                {
                    leaser.Update(1f, room, pos);
                }
            }
        }
    }

    /// <summary>
    /// Keeps the Owl player simulating while the game is paused. This happens only in an Owl story
    /// and only for the room shown by the first camera. Player updates run first, then every object
    /// queued by Room_AddObject.
    /// </summary>
    private static void Room_PausedUpdate(On.Room.orig_PausedUpdate orig, Room self)
    {
        orig.Invoke(self);
        if (self.game.paused && self == self.game.cameras[0].room && self.game.StoryCharacter == SlugName.Owl)
        {
            RoomCamera camera = self.game.cameras[0];
            camera.GetCameraBestIndex();
            camera.virtualMicrophone.Update();
            if (camera.applyPosChangeWhenTextureIsLoaded) camera.ApplyPositionChange();
            for (int i = 0; i < camera.spriteLeasers.Count; i++)
            {
                // The Owl player gets a full tick: body, abstract creature, graphics module and
                // the graphics sync. GrabUpdate clears enteringShortCut while paused, so no
                // shortcut is entered during these ticks.
                if (camera.spriteLeasers[i].drawableObject is PlayerGraphics player && player.player.slugcatStats.name == SlugName.Owl)
                {
                    player.player.Update(false);
                    player.player.abstractCreature.Update(1);
                    player.player.graphicsModule.Update();
                    player.player.GraphicsModuleUpdated(true, false);
                }
                else if (camera.spriteLeasers[i].drawableObject is LightSource lightSource && lightSource.tiedToObject is Player)
                {
                    lightSource.Update(false);
                    // Light sources tied to a player are kept alive, so their update does not
                    // remove them during the pause.
                    lightSource.stayAlive = true;
                }
            }
            for (int j = 0; j < pausedUpdateList.Count; j++)
            {
                pausedUpdateList[j]?.Update(false);
                // Queued creatures also advance their abstract creature by one tick, and any
                // physical object refreshes its graphics module.
                if (pausedUpdateList[j] is Creature creature) creature.abstractCreature.Update(1);
                if (pausedUpdateList[j] is PhysicalObject physicalObject)
                {
                    physicalObject.graphicsModule?.Update();
                    physicalObject.GraphicsModuleUpdated(true, false);
                }
            }
            pausedUpdateList.RemoveAll(i => i.slatedForDeletetion);
        }
    }

    /// <summary>
    /// An Owl player always enters a shortcut with a wait of 1, whatever the caller passed.
    /// </summary>
    private static void ShortCutVessel_ctor(On.ShortcutHandler.ShortCutVessel.orig_ctor orig, ShortcutHandler.ShortCutVessel self, IntVector2 pos, Creature creature, AbstractRoom room, int wait)
    {
        if (creature is Player player && player.slugcatStats.name == SlugName.Owl) wait = 1;
        orig.Invoke(self, pos, creature, room, wait);
    }

    /// <summary>
    /// In Owl sessions, the pushers built by the original are replaced. NPC passages then do not
    /// push the player out, and room exits whose connection is −1 do, outside single-room worlds
    /// and gates. Normal shortcuts and other room exits do not push.
    /// </summary>
    private static void ShortcutHelper_ctor(On.ShortcutHelper.orig_ctor orig, ShortcutHelper self, Room room)
    {
        orig.Invoke(self, room);
        if (room.game?.session?.characterStats?.name != SlugName.Owl) return;
        self.pushers = new List<ShortcutHelper.ShortcutPusher>();
        for (int i = 0; i < room.shortcuts.Length; i++)
        {
            bool isPusher = room.shortcuts[i].shortCutType != ShortcutData.Type.Normal && room.shortcuts[i].shortCutType != ShortcutData.Type.RoomExit && room.shortcuts[i].shortCutType != ShortcutData.Type.NPCTransportation;
            // The destination node is range-checked before indexing connections, so out-of-range
            // nodes keep the non-pusher value.
            if (room.shortcuts[i].shortCutType == ShortcutData.Type.RoomExit && !room.world.singleRoomWorld && !room.abstractRoom.gate && room.shortcuts[i].destNode >= 0 && room.shortcuts[i].destNode < room.abstractRoom.connections.Length && room.abstractRoom.connections[room.shortcuts[i].destNode] == -1)
            {
                isPusher = true;
            }
            self.pushers.Add(new ShortcutHelper.ShortcutPusher(room, isPusher, room.shortcuts[i].StartTile, room.ShorcutEntranceHoleDirection(room.shortcuts[i].StartTile)));
        }
        // Each pair of pushers is checked once, with j before k.
        for (int j = 0; j < self.pushers.Count; j++)
        {
            for (int k = j + 1; k < self.pushers.Count; k++)
            {
                self.pushers[j].LookForNeighbors(room, self.pushers[k]);
            }
        }
        // The object pushers start empty.
        self.pushOutObjects = new List<ShortcutHelper.ObjectPusher>();
    }
    /// <summary>
    /// Lets an Owl player enter an NPC passage as a teleport. This requires no shortcut delay and,
    /// under MoreSlugcats, that the player is neither carried on a back nor held by another player.
    /// Both body chunks look one tile ahead in the input direction.
    /// </summary>
    private static void Player_GrabUpdate(On.Player.orig_GrabUpdate orig, Player self, bool eu)
    {
        if (self.slugcatStats.name == SlugName.Owl && self.shortcutDelay < 1 && (!ModManager.MSC || self.onBack == null && (self.grabbedBy.Count == 0 || self.grabbedBy[0].grabber is not Player)))
        {
            for (int i = 0; i < 2; i++)
            {
                IntVector2 tile = self.room.GetTilePosition(self.bodyChunks[i].pos) + new IntVector2(self.input[0].x, self.input[0].y);
                if (!self.enteringShortCut.HasValue && self.room.GetTile(tile).Terrain == Room.Tile.TerrainType.ShortcutEntrance)
                {
                    IntVector2 holeDirection = self.room.ShorcutEntranceHoleDirection(tile);
                    ShortcutData data = self.room.shortcutData(tile);
                    // The input must point into the hole, opposite its direction. A hole facing
                    // (1, 0) needs input (−1, 0).
                    if (self.input[0].x == -holeDirection.x && self.input[0].y == -holeDirection.y && data.shortCutType == ShortcutData.Type.NPCTransportation)
                    {
                        // The destination is a random NPC passage in the same room, other than the
                        // one being entered. With no other one, the passage is not entered.
                        var destination = self.room.shortcuts.Where(i => i.shortCutType == ShortcutData.Type.NPCTransportation && i.StartTile != data.StartTile).OrderBy(i => UnityEngine.Random.value).Select(i => (IntVector2?)i.StartTile).FirstOrDefault();
                        // Without another passage, the next body chunk is tried. After a match,
                        // the HasValue check keeps the second chunk from overriding it.
                        if (!destination.HasValue) continue;
                        self.enteringShortCut = tile;
                        self.NPCTransportationDestination = self.room.GetWorldCoordinate(destination.Value);
                    }
                }
            }
        }
        // Cleared before the original runs, so a paused update never starts entering a shortcut.
        if (self.room.game.paused)
        {
            self.enteringShortCut = null;
        }
        orig.Invoke(self, eu);
    }
    /// <summary>
    /// After the check of local 6's shortcut type against Normal, the resulting bool is passed
    /// through a delegate together with that shortcut and the player, so that an Owl player treats
    /// an NPC passage as a normal shortcut. If the pattern is not found, an error is logged and the
    /// method stays unchanged.
    /// </summary>
    private static void Player_TerrainImpact(ILContext il)
    {
        ILCursor c = new(il);
        if (c.TryGotoNext(MoveType.After, i => i.MatchLdloc(6), i => i.MatchLdfld<ShortcutData>("shortCutType"), i => i.MatchLdsfld(typeof(ShortcutData.Type).GetField("Normal", BindingFlags.Static | BindingFlags.Public)), i => i.MatchCall(out var mref) && mref.Name == "op_Equality"))
        {
            c.Emit(OpCodes.Ldloc_S, (byte)6);
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate((bool isNormal, ShortcutData shortcut, Player player) =>
            {
                if (player.slugcatStats.name == SlugName.Owl && shortcut.shortCutType == ShortcutData.Type.NPCTransportation) isNormal = true;
                return isNormal;
            });
        }
        else Debug.LogError("Player TerrainImpact IL hook error");
    }

    /// <summary>
    /// After local 1 is compared with RoomExit, the result is forced to false for an Owl player
    /// when that type is an NPC passage. The emitted loads supply the delegate's second and third
    /// arguments in stack order.
    /// </summary>
    private static void Player_DirectIntoHoles(ILContext il)
    {
        ILCursor c = new(il);
        if (c.TryGotoNext(MoveType.After, i => i.OpCode == OpCodes.Ldloc_1, i => i.MatchLdsfld(typeof(ShortcutData.Type).GetField("RoomExit", BindingFlags.Static | BindingFlags.Public)), i => i.OpCode == OpCodes.Call))
        {
            c.Emit(OpCodes.Ldloc_1);
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate((bool isRoomExit, ShortcutData.Type type, Player player) =>
            {
                if (player.slugcatStats.name == SlugName.Owl && type == ShortcutData.Type.NPCTransportation) isRoomExit = false;
                return isRoomExit;
            });
        }
        else Debug.LogError("Player DirectIntoHoles IL hook error");
    }

    /// <summary>
    /// After local 31 is compared with Normal, an NPC passage counts as Normal for an Owl player.
    /// If the pattern is missing, an error is logged and movement stays unchanged.
    /// </summary>
    private static void Player_MovementUpdate(ILContext il)
    {
        ILCursor c = new(il);
        if (c.TryGotoNext(MoveType.After, i => i.MatchLdloc(31), i => i.MatchLdsfld(typeof(ShortcutData.Type).GetField("Normal", BindingFlags.Static | BindingFlags.Public)), i => i.MatchCall(out var mref) && mref.Name == "op_Equality"))
        {
            c.Emit(OpCodes.Ldloc_S, (byte)31);
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate((bool isNormal, ShortcutData.Type type, Player player) =>
            {
                if (player.slugcatStats.name == SlugName.Owl && type == ShortcutData.Type.NPCTransportation) isNormal = true;
                return isNormal;
            });
        }
        else Debug.LogError("Player Movement IL hook error");
    }

    /// <summary>
    /// The waiting flag is read before the original runs, since drawing may change it. Afterwards,
    /// in Owl sessions, every first-column entrance sprite named ShortcutDoubleArrow is made
    /// visible.
    /// </summary>
    private static void ShortcutGraphics_Draw(On.ShortcutGraphics.orig_Draw orig, ShortcutGraphics self, float timeStacker, Vector2 camPos)
    {
        bool isLoading = self.waitingForRoomToGenerateShortcuts;
        orig.Invoke(self, timeStacker, camPos);
        if ((isLoading || self.camera.game.session == null || self.camera.game.session.characterStats.name != SlugName.Owl) || self.entranceSprites == null) return;
        for (int i = 0; i < self.entranceSprites.GetLength(0); i++)
        {
            if (self.entranceSprites[i, 0] != null && self.entranceSprites[i, 0].element.name == "ShortcutDoubleArrow")
            {
                self.entranceSprites[i, 0].isVisible = true;
            }
        }
    }
}
