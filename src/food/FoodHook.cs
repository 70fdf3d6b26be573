/*
 * Changes how the game plays, looks and sounds for the Food character by attaching hooks to game
 * methods; OnModsInit registers every handler and Disable removes the same set. Several hooks read
 * the shared static hellEffect as a blend weight that shifts the palette, prompt text, spear and
 * eye colors, HUD icon alpha, camera ghost mode and music fading toward a red look. InBattleRoom
 * holds room indices that the creature AI hooks treat as closed: no dens, no attraction, no
 * scavenger travel, and only normal shortcuts from them. RainWorldGame_ctor clears that list and
 * stores the world those hooks read, Room_Loaded puts a BattleManager into each room, and
 * HUD_InitSinglePlayerHud creates the BattleHud that shows creature icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreSlugcats;
using On;
using RWCustom;
using SlugBase.DataTypes;
using UnityEngine;
using Color = UnityEngine.Color;
// ReSharper disable InconsistentNaming

namespace Selralin.food;

internal static class FoodHook
{
    /// <summary>
    /// The BattleHud made by the latest Food HUD initialization; each new HUD replaces it.
    /// </summary>
    public static BattleHud battleHud;
    /// <summary>
    /// The camera's ghostMode as it was before the last microphone update, kept so ApplyFade can
    /// run with that value instead of the overridden one.
    /// </summary>
    public static float origGhost;
    /// <summary>
    /// Palettes loaded in RoomCamera_ctor before the original constructor runs; ApplyPalette mixes
    /// the two half and half.
    /// </summary>
    public static Texture2D texA;
    public static Texture2D texB;
    /// <summary>
    /// Incremented once per game update and reset for each new game; it sets the phase of the spear
    /// color pulse.
    /// </summary>
    private static int pulseCounter;

    /// <summary>
    /// Reads the player's "Eyes" custom color, which DrawSprites blends onto the eye sprite.
    /// </summary>
    private static PlayerColor eyeColor = new("Eyes");
    /// <summary>
    /// Starts at -1 and is reset to 0 by each new RoomCamera. Some hooks act whenever it is
    /// nonzero, while others act only when it is above zero. Color.Lerp clamps it, so a negative
    /// value acts like 0 as a weight.
    /// </summary>
    public static float hellEffect = -1f;
    /// <summary>
    /// Indices of rooms currently treated as battle rooms. The movement, den, attraction and
    /// scavenger hooks look these up by room index.
    /// </summary>
    public static List<int> InBattleRoom = [];

    /// <summary>
    /// Set only for Food story sessions. MovementConnection_ctor uses it to find the realized room
    /// of a battle room.
    /// </summary>
    public static World world;

    /// <summary>
    /// Each handler decides for itself whether to call the original method, so registration order
    /// does not matter here.
    /// </summary>
    public static void OnModsInit()
    {
        On.RoomCamera.ApplyPalette += RoomCamera_ApplyPalette;

        On.RoomCamera.ctor += RoomCamera_ctor;

        On.RoomCamera.ApplyFade += RoomCamera_ApplyFade;

        On.VirtualMicrophone.Update += VirtualMicrophone_Update;

        On.Spear.ApplyPalette += Spear_ApplyPalette;
        On.Room.Loaded += Room_Loaded;

        On.InjuryTracker.Utility += InjuryTracker_Utility;

        On.LizardAI.LizardInjuryTracker.Utility += LizardInjuryTracker_Utility;

        On.AbstractCreature.WantToStayInDenUntilEndOfCycle += AbstractCreature_WantToStayInDenUntilEndOfCycle;

        On.LizardAI.WantToStayInDenUntilEndOfCycle += LizardAI_WantToStayInDenUntilEndOfCycle;

        On.DenFinder.GetDenPosition += DenFinder_GetDenPosition;

        On.AbstractCreature.OpportunityToEnterDen += AbstractCreature_OpportunityToEnterDen;

        On.MovementConnection.ctor += MovementConnection_ctor;

        On.AbstractRoom.AttractionForCreature += AbstractRoom_AttractionForCreature;

        On.RainWorldGame.Update += RainWorldGame_Update;

        On.RainWorldGame.ctor += RainWorldGame_ctor;

        On.ScavengerAbstractAI.GoToRoom += ScavengerAbstractAI_GoToRoom;

        On.Music.MusicPlayer.FadeOutAllNonGhostSongs += MusicPlayer_FadeOutAllNonGhostSongs;

        On.HUD.HUD.InitSinglePlayerHud += HUD_InitSinglePlayerHud;

        On.HUD.TextPrompt.Draw += TextPrompt_Draw;

        On.Spear.HitSomething += Spear_HitSomething;

        On.Player.Grabbed += Player_Grabbed;

        On.Creature.Violence += Creature_Violence;

        On.Player.ThrownSpear += Player_ThrownSpear;

        On.Player.CanIPickThisUp += Player_CanIPickThisUp;

        On.Player.checkInput += Player_checkInput;
        On.Player.Grabability += Player_Grabability;

        On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;

        On.Player.Jump += Player_Jump;

        On.Lizard.Violence += Lizard_Violence;
    }

    /// <summary>
    /// Must mirror OnModsInit exactly; a handler added there without a removal here stays attached
    /// after disabling.
    /// </summary>
    public static void Disable()
    {
        On.RoomCamera.ApplyPalette -= RoomCamera_ApplyPalette;

        On.RoomCamera.ctor -= RoomCamera_ctor;

        On.RoomCamera.ApplyFade -= RoomCamera_ApplyFade;

        On.VirtualMicrophone.Update -= VirtualMicrophone_Update;

        On.Spear.ApplyPalette -= Spear_ApplyPalette;
        On.Room.Loaded -= Room_Loaded;

        On.InjuryTracker.Utility -= InjuryTracker_Utility;

        On.LizardAI.LizardInjuryTracker.Utility -= LizardInjuryTracker_Utility;

        On.AbstractCreature.WantToStayInDenUntilEndOfCycle -= AbstractCreature_WantToStayInDenUntilEndOfCycle;

        On.LizardAI.WantToStayInDenUntilEndOfCycle -= LizardAI_WantToStayInDenUntilEndOfCycle;

        On.DenFinder.GetDenPosition -= DenFinder_GetDenPosition;

        On.AbstractCreature.OpportunityToEnterDen -= AbstractCreature_OpportunityToEnterDen;

        On.MovementConnection.ctor -= MovementConnection_ctor;

        On.AbstractRoom.AttractionForCreature -= AbstractRoom_AttractionForCreature;

        On.RainWorldGame.Update -= RainWorldGame_Update;

        On.RainWorldGame.ctor -= RainWorldGame_ctor;

        On.ScavengerAbstractAI.GoToRoom -= ScavengerAbstractAI_GoToRoom;

        On.Music.MusicPlayer.FadeOutAllNonGhostSongs -= MusicPlayer_FadeOutAllNonGhostSongs;

        On.HUD.HUD.InitSinglePlayerHud -= HUD_InitSinglePlayerHud;

        On.HUD.TextPrompt.Draw -= TextPrompt_Draw;

        On.Spear.HitSomething -= Spear_HitSomething;

        On.Player.Grabbed -= Player_Grabbed;

        On.Creature.Violence -= Creature_Violence;

        On.Player.ThrownSpear -= Player_ThrownSpear;

        On.Player.CanIPickThisUp -= Player_CanIPickThisUp;

        On.Player.checkInput -= Player_checkInput;
        On.Player.Grabability -= Player_Grabability;

        On.PlayerGraphics.DrawSprites -= PlayerGraphics_DrawSprites;

        On.Player.Jump -= Player_Jump;

        On.Lizard.Violence -= Lizard_Violence;
    }

    /// <summary>
    /// Rewrites the type of a connection that leaves a battle room before the original constructor
    /// stores it. Shortcut and highway connections become Standard unless the destination is a
    /// normal shortcut entrance, so creatures there cannot path out through dens or transport
    /// routes.
    /// </summary>
    private static void MovementConnection_ctor(On.MovementConnection.orig_ctor orig, ref MovementConnection self,
        MovementConnection.MovementType type,
        WorldCoordinate startCoord, WorldCoordinate destinationCoord, int distance)
    {
        // Any exception, such as world being null outside a Food story session, is swallowed so
        // that the original constructor still runs with the unchanged type.
        try
        {
            if (InBattleRoom.Contains(startCoord.room)
                && (type == MovementConnection.MovementType.ShortCut
                    || type == MovementConnection.MovementType.NPCTransportation
                    || type == MovementConnection.MovementType.SkyHighway
                    || type == MovementConnection.MovementType.SideHighway)
                && world.GetAbstractRoom(startCoord.room).realizedRoom?.shortcutsIndex != null)
            {
                // Looks for a shortcut entrance on the destination tile. Example: a destination of
                // (12,5) with no entrance there gives -1, so the connection becomes Standard.
                var shortcutIndex = Array.IndexOf(world.GetAbstractRoom(startCoord.room).realizedRoom.shortcutsIndex,
                    new IntVector2(destinationCoord.x, destinationCoord.y));
                if (shortcutIndex == -1 || world.GetAbstractRoom(startCoord.room).realizedRoom.shortcuts[shortcutIndex].shortCutType !=
                    ShortcutData.Type.Normal)
                    type = MovementConnection.MovementType.Standard;
            }
        }
        catch
        {
            // ignored
        }

        // Receives the possibly rewritten type and builds the struct through the ref parameter.
        orig(ref self, type, startCoord, destinationCoord, distance);
    }

    /// <summary>
    /// Runs the original draw first and then replaces the label color. At hellEffect 0 the original
    /// color stays.
    /// </summary>
    private static void TextPrompt_Draw(On.HUD.TextPrompt.orig_Draw orig, HUD.TextPrompt self, float timeStacker)
    {
        orig(self, timeStacker);
        if (hellEffect != 0f)
        {
            // Pulsing applies in game-over mode, once cycleTick is above -1, or when the first
            // message is darkened; any other case gets the steady color below.
            if (!(!self.gameOverMode && self.cycleTick <= -1) || self.messages.Count > 0 && self.messages[0].darken)
            {
                var grey = Menu.Menu.MenuRGB(Menu.Menu.MenuColors.MediumGrey);
                var white = Menu.Menu.MenuRGB(Menu.Menu.MenuColors.White);
                // Maps the interpolated sin counter onto a 0..1 wave that repeats every 60 units
                // of sin. For example, sin 15 gives 0.5 + 0.5·sin(π/2) = 1.
                var pulse = 0.5f + 0.5f * Mathf.Sin(Mathf.Lerp(self.lastSin, self.sin, timeStacker) / 60f * (float)Math.PI *
                                                    2f);
                var pulsingGrey = Color.Lerp(grey, white, pulse);

                var darkRed = new Color(0.7f, 0.1f, 0.1f);
                var lightRed = new Color(1f, 0.2f, 0.2f);
                // Mixes the usual grey-to-white pulse with a dark-to-light red pulse of the same
                // phase. For example, hellEffect 0.5 with pulse 1 gives halfway between white and
                // light red.
                self.label.color = Color.Lerp(pulsingGrey, Color.Lerp(darkRed, lightRed, pulse), hellEffect);
            }
            else
            {
                // The steady case blends medium grey toward light red by hellEffect.
                self.label.color = Color.Lerp(Menu.Menu.MenuRGB(Menu.Menu.MenuColors.MediumGrey),
                    new Color(1f, 0.2f, 0.2f), hellEffect);
            }
        }
    }

    private static void HUD_InitSinglePlayerHud(On.HUD.HUD.orig_InitSinglePlayerHud orig, HUD.HUD self, RoomCamera cam)
    {
        orig(self, cam);

        // Only Food sessions get the BattleHud; other characters keep the HUD the original built.
        if (cam.game.session.characterStats.name == SlugName.Food)
        {
            self.AddPart(battleHud = new BattleHud(self));
            Debug.Log("[Debug] HUD INIT");
        }
    }

    /// <summary>
    /// Saves ghostMode before the original update. Afterward it forces the camera's ghostMode to
    /// hellEffect whenever that is positive, and the value stays there until ApplyFade changes it.
    /// </summary>
    private static void VirtualMicrophone_Update(On.VirtualMicrophone.orig_Update orig, VirtualMicrophone self)
    {
        origGhost = self.camera.ghostMode;
        orig(self);
        if (hellEffect > 0) self.camera.ghostMode = hellEffect;
    }

    private static void MusicPlayer_FadeOutAllNonGhostSongs(On.Music.MusicPlayer.orig_FadeOutAllNonGhostSongs orig,
        Music.MusicPlayer self, float fadeOutTime)
    {
        // Any nonzero hellEffect stops all non-ghost songs from fading out.
        if (hellEffect != 0f) return;

        orig(self, fadeOutTime);
    }

    private static void RoomCamera_ctor(On.RoomCamera.orig_ctor orig, RoomCamera self, RainWorldGame game,
        int cameraNumber)
    {
        // Both palettes are loaded before the original constructor. hellEffect is then reset after
        // it, so each new camera starts with the effect off.
        self.LoadPalette(39, ref texA);
        self.LoadPalette(31, ref texB);

        orig(self, game, cameraNumber);

        hellEffect = 0f;
    }

    private static void RoomCamera_ApplyPalette(On.RoomCamera.orig_ApplyPalette orig, RoomCamera self)
    {
        if (hellEffect != 0f)
        {
            // Rewrites rows 0–7 across 32 columns. Each target pixel in row j-8 moves toward the
            // average of texA and texB, and each texture is itself mixed between row j and row j-8
            // by fadeCoord.y. For example, j = 8 writes row 0 from source rows 8 and 0. At
            // hellEffect 1 the old pixel is fully replaced.
            for (var i = 0; i < 32; i++)
            for (var j = 8; j < 16; j++)
                self.paletteTexture.SetPixel(i, j - 8, Color.Lerp(self.paletteTexture.GetPixel(i, j - 8),
                    Color.Lerp(
                        Color.Lerp(texA.GetPixel(i, j), texA.GetPixel(i, j - 8), self.fadeCoord.y),
                        Color.Lerp(texB.GetPixel(i, j), texB.GetPixel(i, j - 8), self.fadeCoord.y), 0.5f),
                    hellEffect));
            // Uploads the edited texture without mipmaps before the original ApplyPalette runs on
            // it.
            self.paletteTexture.Apply(false);
        }

        orig(self);
    }

    /// <summary>
    /// The original fade runs with the ghostMode saved before the microphone override. Afterward
    /// ghostMode is set to 0.3 × hellEffect, so hellEffect 1 leaves 0.3.
    /// </summary>
    private static void RoomCamera_ApplyFade(On.RoomCamera.orig_ApplyFade orig, RoomCamera self)
    {
        if (hellEffect > 0f) self.ghostMode = origGhost;

        orig(self);

        if (hellEffect > 0f) self.ghostMode = hellEffect * 0.3f;
    }

    private static AbstractRoom.CreatureRoomAttraction AbstractRoom_AttractionForCreature(
        On.AbstractRoom.orig_AttractionForCreature orig, AbstractRoom self, CreatureTemplate.Type tp)
    {
        // Every creature type finds a battle room forbidden, so abstract AI will not choose it as
        // a destination.
        return InBattleRoom.Contains(self.index)
            ? AbstractRoom.CreatureRoomAttraction.Forbidden
            : orig(self, tp);
    }

    private static void ScavengerAbstractAI_GoToRoom(On.ScavengerAbstractAI.orig_GoToRoom orig,
        ScavengerAbstractAI self, int dstRoom)
    {
        // Moves toward a battle room are dropped entirely, so the scavenger keeps its current
        // destination.
        if (InBattleRoom.Contains(dstRoom)) return;
        orig(self, dstRoom);
    }

    private static WorldCoordinate? DenFinder_GetDenPosition(On.DenFinder.orig_GetDenPosition orig, DenFinder self)
    {
        // Returning null means creatures inside a battle room have no den to head for.
        return InBattleRoom.Contains(self.creature.Room.index)
            ? null
            : orig(self);
    }

    private static void Spear_ApplyPalette(On.Spear.orig_ApplyPalette orig, Spear self,
        RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
        // The original sets the palette colors first, and this hook then overrides them for Food
        // sessions. A spear with no room keeps the original colors.
        orig(self, sLeaser, rCam, palette);
        if (self.room == null) return;
        if (self.room.game.session.characterStats.name == SlugName.Food)
        {
            // The pulse phase is pulseCounter·π/80 plus x/300, so a spear at a fixed spot cycles
            // every 160 updates and spears at different x positions are out of step. (sin+1)/2
            // picks between pure red and pale pink, and that color is blended from palette black
            // by hellEffect, so at 0 the spear is black.
            self.color = Color.Lerp(palette.blackColor,
                Color.Lerp(Color.red, new Color(1f, 0.7f, 0.7f),
                    (Mathf.Sin(pulseCounter * (float)Math.PI / 40f / 2f + self.bodyChunks[0].pos.x / 300f) + 1f) /
                    2f), hellEffect);
            // Bug spears take the pulse color on sprite 1 and a hue shifted from their own on
            // sprite 0. Other spears color only sprite 0.
            if (self.bugSpear)
            {
                sLeaser.sprites[1].color = self.color;
                sLeaser.sprites[0].color = Custom.HSL2RGB(Custom.Decimal(self.abstractSpear.hue + EggBugGraphics.HUE_OFF), 1f, 0.5f);
            }
            else
            {
                sLeaser.sprites[0].color = self.color;
            }
        }
    }

    private static void RainWorldGame_ctor(On.RainWorldGame.orig_ctor orig, RainWorldGame self,
        ProcessManager manager)
    {
        // Per-game state is reset after the original constructor: the pulse phase and the battle
        // room list for every session, and world only for Food story sessions.
        orig(self, manager);
        pulseCounter = 0;
        InBattleRoom.Clear();
        if (self.IsStorySession && self.session.characterStats.name == SlugName.Food)
            world = self.world;
    }

    private static void RainWorldGame_Update(On.RainWorldGame.orig_Update orig, RainWorldGame self)
    {
        orig(self);
        pulseCounter++;
        // Every update keeps the rain and karma meters fully shown for Food sessions, overriding
        // whatever fade the HUD computed.
        if (self.cameras[0].hud != null && self.session.characterStats.name == SlugName.Food)
        {
            self.cameras[0].hud.rainMeter.fade = 1f;
            self.cameras[0].hud.karmaMeter.fade = 1f;
        }
    }

    private static void AbstractCreature_OpportunityToEnterDen(On.AbstractCreature.orig_OpportunityToEnterDen orig,
        AbstractCreature self, WorldCoordinate den)
    {
        // In a battle room the original is skipped and the den counter is zeroed, so the creature
        // never enters the offered den.
        if (InBattleRoom.Contains(self.Room.index))
        {
            self.remainInDenCounter = 0;
        }
        else
        {
            orig(self, den);
        }
    }

    private static void Room_Loaded(On.Room.orig_Loaded orig, Room self)
    {
        orig(self);
        // The Count check keeps a room to one BattleManager even if Loaded runs on it again.
        if (self.game?.session?.characterStats.name == SlugName.Food &&
            self.updateList.Count(i => i is BattleManager) == 0)
            self.AddObject(new BattleManager());
    }

    private static float LizardInjuryTracker_Utility(On.LizardAI.LizardInjuryTracker.orig_Utility orig,
        LizardAI.LizardInjuryTracker self)
    {
        // A utility of 0 removes injury as a factor in lizard AI decisions for Food sessions.
        return self.AI.creature.world.game.session.characterStats.name == SlugName.Food
            ? 0f
            : orig(self);
    }

    private static float InjuryTracker_Utility(On.InjuryTracker.orig_Utility orig, InjuryTracker self)
    {
        // Same rule for the general injury tracker: no injury-driven behavior in Food sessions.
        return self.AI.creature.world.game.session.characterStats.name == SlugName.Food
            ? 0f
            : orig(self);
    }

    private static bool
        AbstractCreature_WantToStayInDenUntilEndOfCycle(
            On.AbstractCreature.orig_WantToStayInDenUntilEndOfCycle
                orig,
            AbstractCreature self)
    {
        // && short-circuits, so in Food sessions the original is not even called and the creature
        // never chooses to wait in its den.
        return self.world.game.session.characterStats.name != SlugName.Food &&
               orig(self);
    }

    private static bool LizardAI_WantToStayInDenUntilEndOfCycle(
        On.LizardAI.orig_WantToStayInDenUntilEndOfCycle
            orig,
        LizardAI self)
    {
        // Lizards follow the same rule through their AI's own check.
        return self.creature.world.game.session.characterStats.name != SlugName.Food &&
               orig(self);
    }

    private static void Lizard_Violence(On.Lizard.orig_Violence orig, Lizard self, BodyChunk source,
        Vector2? directionAndMomentum,
        BodyChunk hitChunk, PhysicalObject.Appendage.Pos onAppendagePos, Creature.DamageType type, float damage,
        float stunBonus)
    {
        // A blow over 1000 damage that hits the head shield is moved onto body chunk 1 before the
        // original handles it, so the shield check applies to a different chunk.
        if (directionAndMomentum != null && self.HitHeadShield((Vector2)directionAndMomentum) && damage > 1000f)
        {
            hitChunk = self.bodyChunks[1];
        }

        orig(self, source, directionAndMomentum, hitChunk, onAppendagePos, type, damage, stunBonus);
    }

    private static void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self,
        RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        // Runs after the original so its sprite and color choices overwrite it.
        orig(self, sLeaser, rCam, timeStacker, camPos);
        if (self.player?.slugcatStats.name == SlugName.Food || self.player?.slugcatStats.name == SlugName.Owl)
        {
            // Swaps the head atlas element by name for Food and Owl, for example "HeadA0" becomes
            // "HeadB0"; the HeadB element must exist in the atlas.
            if (sLeaser.sprites[3].element.name.StartsWith("HeadA"))
                sLeaser.sprites[3].element =
                    Futile.atlasManager.GetElementWithName(sLeaser.sprites[3].element.name.Replace("HeadA", "HeadB"));
            // Only Food gets the eye tint, blended from white by hellEffect; it is skipped when no
            // custom eye color is set.
            if (eyeColor.GetColor(self) != null && self.player?.slugcatStats.name == SlugName.Food)
                sLeaser.sprites[9].color =
                    Color.Lerp(Color.white, eyeColor.GetColor(self) ?? Color.clear, hellEffect);
        }
    }

    private static Player.ObjectGrabability Player_Grabability(On.Player.orig_Grabability orig, Player self,
        PhysicalObject obj)
    {
        // Every spear counts as one-handed for Food, which also feeds the grab count in
        // Player_CanIPickThisUp.
        if (self.slugcatStats.name == SlugName.Food && obj is Spear)
        {
            return Player.ObjectGrabability.OneHand;
        }

        return orig(self, obj);
    }

    private static void Player_checkInput(On.Player.orig_checkInput orig, Player self)
    {
        // Runs after the original has read the controls, then clears the map button so the map
        // never opens for Food.
        orig(self);
        if (self.slugcatStats != null && self.slugcatStats.name == SlugName.Food)
        {
            if (self.input[0].mp)
            {
                self.input[0].mp = false;
                // Leaves early without a camera or HUD; the button has already been cleared by
                // then.
                if (!(self.room != null && self.room.game != null && self.room.game.cameras != null &&
                      self.room.game.cameras.Length > 0 && self.room.game.cameras[0] != null) ||
                    self.room.game.cameras[0].hud == null) return;
                // Creates the dialog box only once and stores it on the HUD, so later presses
                // reuse it.
                if (self.room.game.cameras[0].hud.dialogBox == null)
                {
                    var dialog = new HUD.DialogBox(self.room.game.cameras[0].hud);
                    dialog.defaultYPos = -10f;
                    self.room.game.cameras[0].hud.AddPart(dialog);
                    self.room.game.cameras[0].hud.dialogBox = dialog;
                }

                // A new message is queued only when nothing is showing, so holding the button does
                // not stack messages.
                if (!self.room.game.cameras[0].hud.dialogBox.ShowingAMessage)
                {
                    self.room.game.cameras[0].hud.dialogBox.currentColor = new Color(1f, 0.2f, 0.2f);
                    self.room.game.cameras[0].hud.dialogBox.NewMessage("No MAP FOR YOU, Because you have NO SENSE of direction",
                        0);
                }
            }

            self.input[0].mp = false;
        }
    }

    private static bool Player_CanIPickThisUp(On.Player.orig_CanIPickThisUp orig, Player self, PhysicalObject obj)
    {
        var heavyGrasps = 0;
        // heavyGrasps counts held items that need more than one hand. The character may pick up a
        // weapon unless both hands are busy or such an item is already held, unless the new item
        // needs two hands or fewer.
        for (var j = 0; j < 2; j++)
            if (self.grasps[j] != null)
            {
                // Something already held in either hand can never be picked up again.
                if (self.grasps[j].grabbed == obj)
                    return false;
                if (self.Grabability(self.grasps[j].grabbed) > Player.ObjectGrabability.OneHand)
                    heavyGrasps++;
            }

        var grabability = (int)self.Grabability(obj);
        // In co-op without friendly stealing, nothing another player holds can be taken, for any
        // character.
        if (ModManager.CoopAvailable && !Custom.rainWorld.options.friendlySteal)
            if (obj.grabbedBy.Any(x => x.grabber is Player))
                return false;

        // Spears stored on the back are refused for every character, before the Food check.
        if (obj is Spear spear && spear.mode == Weapon.Mode.OnBack)
        {
            return false;
        }

        if (obj is Weapon weapon && self.slugcatStats.name == SlugName.Food)
        {
            // Food cannot catch weapons in flight or take weapons marked forbidden to players.
            if (weapon.mode == Weapon.Mode.Thrown)
                return false;

            if (weapon.forbiddenToPlayer > 0)
                return false;

            // With both hands holding heavy items the answer is no. With one heavy item, the new
            // weapon passes only if its grabability value is at most 2.
            return heavyGrasps != 2 && (heavyGrasps <= 0 || grabability <= 2);
        }

        return orig(self, obj);
    }

    private static void Creature_Violence(On.Creature.orig_Violence orig, Creature self,
        BodyChunk source, Vector2? directionAndMomentum,
        BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, Creature.DamageType type,
        float damage, float stunBonus)
    {
        // Explosion damage to a Food player is tripled before the original runs, so 1.5 becomes
        // 4.5.
        if (self is Player player && player.slugcatStats.name == SlugName.Food &&
            type == Creature.DamageType.Explosion)
            damage *= 3f;

        orig(self, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
    }

    private static bool Spear_HitSomething(On.Spear.orig_HitSomething orig, Spear self,
        SharedPhysics.CollisionResult result, bool eu)
    {
        // A spear that hits a Food player does no damage, only a stun bonus of 20 with a push of
        // velocity × mass × 2. It lodges in the player, and returning true skips the original hit
        // logic.
        if (result.obj is Player player && player.slugcatStats.name == SlugName.Food)
        {
            player.Violence(self.firstChunk, self.firstChunk.vel * self.firstChunk.mass * 2f, result.chunk,
                result.onAppendagePos, Creature.DamageType.Stab, 0f, 20f);
            self.LodgeInCreature(result, eu);

            return true;
        }

        return orig(self, result, eu);
    }

    private static void Player_Grabbed(On.Player.orig_Grabbed orig, Player self, Creature.Grasp grasp)
    {
        orig(self, grasp);
        // After the original grab is processed, a grab by a lizard, vulture, big spider or drop
        // bug kills a living Food or Owl player at once.
        if (grasp.grabber is Lizard or Vulture or BigSpider
            or DropBug)
            if ((self.slugcatStats.name == SlugName.Food || self.slugcatStats.name == SlugName.Owl) &&
                !self.dead)
            {
                self.Die();
            }
    }

    private static void Player_Jump(On.Player.orig_Jump orig, Player self)
    {
        orig(self);

        // Scales the boost the original jump set, so 8 becomes 9.6.
        if (self.slugcatStats.name == SlugName.Food)
            self.jumpBoost *= 1.2f;
    }

    private static void Player_ThrownSpear(On.Player.orig_ThrownSpear orig, Player self, Spear spear)
    {
        orig(self, spear);

        // Set after the original throw so it overrides any bonus assigned there.
        if (self.slugcatStats.name == SlugName.Food)
            spear.spearDamageBonus = 114514;
    }

    /// <summary>
    /// Shows one icon per tracked creature along the top right of the screen. infos and sprites are
    /// parallel lists, so index i of each describes the same creature; every add and removal must
    /// keep them aligned.
    /// </summary>
    public class BattleHud(HUD.HUD hud) : HUD.HudPart(hud)
    {
        private List<CreatureInfo> infos = [];
        private List<FSprite> sprites = [];

        /// <summary>
        /// Entries marked dead count up toward 40, and entries fading in count down to 0 and then
        /// stop fading. An entry that reaches 40 is removed from both lists.
        /// </summary>
        public override void Update()
        {
            base.Update();
            foreach (var item in infos)
            {
                if (item.isDie)
                {
                    item.dieCounter++;
                }

                if (!item.fadeIn || item.isDie) continue;
                item.dieCounter--;
                if (item.dieCounter == 0) item.fadeIn = false;
            }

            // sprites is pruned first because its predicate looks up infos by the sprite's
            // position, which only lines up while infos is still unpruned.
            sprites.RemoveAll(i => infos[sprites.IndexOf(i)].dieCounter >= 40);
            infos.RemoveAll(i => i.dieCounter >= 40);
        }

        /// <summary>
        /// Replaces all current icons with one per creature, each fully visible, and attaches them
        /// to HUD container 1 after the lists are filled.
        /// </summary>
        public void InitAllBattle(List<AbstractCreature> creatures)
        {
            ClearSprites();
            foreach (var i in creatures)
            {
                var icon = new IconSymbol.IconSymbolData(i.creatureTemplate.type,
                    AbstractPhysicalObject.AbstractObjectType.Creature, 0);
                sprites.Add(new FSprite(CreatureSymbol.SpriteNameOfCreature(icon))
                {
                    isVisible = true,
                    alpha = 1f,
                    color = CreatureSymbol.ColorOfCreature(icon),
                    anchorX = 1f,
                    anchorY = 1f,
                    scale = 1.1f
                });
                infos.Add(new CreatureInfo(i.creatureTemplate.type));
            }

            sprites.ForEach(i => hud.fContainers[1].AddChild(i));
        }

        public void AddCreature(AbstractCreature creature)
        {
            var icon = new IconSymbol.IconSymbolData(creature.creatureTemplate.type, AbstractPhysicalObject.AbstractObjectType.Creature, 0);
            var sprite = new FSprite(CreatureSymbol.SpriteNameOfCreature(icon))
            {
                isVisible = true,
                alpha = 1f,
                color = CreatureSymbol.ColorOfCreature(icon),
                anchorX = 1f,
                anchorY = 1f,
                scale = 1.1f
            };
            sprites.Add(sprite);
            // Starting at 39 with fadeIn set, the icon begins almost transparent and narrow, then
            // grows in over 39 updates as Update counts down.
            infos.Add(new CreatureInfo(creature.creatureTemplate.type){fadeIn = true, dieCounter = 39});

            hud.fContainers[1].AddChild(sprite);
        }

        public void RemoveCreature(AbstractCreature creature)
        {
            // Marks the entry as gone, which makes Draw fade it out without the red tint used for
            // deaths.
            Die(creature,true);
        }

        public override void ClearSprites()
        {
            // Both lists are emptied together so they stay parallel; each sprite is detached from
            // its container first.
            infos.Clear();
            if (sprites != null)
            {
                for (var i = 0; i < sprites.Count; i++)
                {
                    sprites[i].RemoveFromContainer();
                    sprites[i] = null;
                }

                sprites.Clear();
            }

            base.ClearSprites();
        }

        public override void Draw(float timeStacker)
        {
            // Icons are laid out right to left from 20 pixels inside the right edge, each one
            // shifted left by the visible width of those before it.
            if (sprites == null) return;
            var offset = 0f;
            for (var i = 0; i < sprites.Count; i++)
            {
                // hellEffect caps every icon's alpha, so at 0 all icons are hidden.
                sprites[i].alpha = hellEffect;
                sprites[i].y = hud.rainWorld.screenSize.y - 40f;
                sprites[i].x = hud.rainWorld.screenSize.x - 20 - offset;
                if (infos[i].isDie || infos[i].fadeIn)
                {
                    if (!infos[i].isGone && !infos[i].fadeIn)
                        sprites[i].color = Color.Lerp(sprites[i].color, Color.red, 0.05f);

                    // Fading alpha is 1 − √(dieCounter/40). For example, dieCounter 10 gives √0.25
                    // = 0.5, so the icon is at most half visible and takes up half its width in
                    // the row.
                    sprites[i].alpha = Mathf.Min(Mathf.Lerp(1f, 0f, Mathf.Pow(infos[i].dieCounter / 40f, 0.5f)),
                        sprites[i].alpha);
                }

                offset += sprites[i].width - Mathf.Pow(infos[i].dieCounter / 40f, 0.5f) * sprites[i].width;
            }
        }

        /// <summary>
        /// Marks only the first living entry whose type matches, so several creatures of one type
        /// need one call each.
        /// </summary>
        public void Die(AbstractCreature creature, bool gone = false)
        {
            foreach (var info in infos)
            {
                if (info.isDie || info.type != creature.creatureTemplate.type) continue;
                info.isDie = true;
                info.isGone = gone;
                break;
            }
        }

        /// <summary>
        /// Tracks the fade state of one icon; dieCounter runs from 0 to 40, and 40 removes the
        /// entry.
        /// </summary>
        public class CreatureInfo(CreatureTemplate.Type type)
        {
            public bool fadeIn = false;
            public int dieCounter = 0;
            public bool isDie = false;
            public bool isGone = false;
            public CreatureTemplate.Type type = type;
        }
    }
}
