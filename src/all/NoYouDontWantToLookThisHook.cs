/*
 * Offers one of two characters from the sleep screen and then starts the game as the one picked.
 * After the screen's data loads, the GetDataFromGame hook checks save progress and may show a
 * themed dialog. Confirming it starts a thread running NotThisPlugin.AddFood or AddOwl and calls
 * the matching callback. The Update hook polls that thread through the shared loadThread and box
 * fields. Once the thread has finished, it picks the character from the dialog's hue and switches
 * to the game. OnModsInit must run first, so that the hooks and callbacks are in place.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using System.Threading;
using BepInEx;
using RWCustom;
using UnityEngine;
using Menu;
using On;
using MoreSlugcats;
using Menu.Remix.MixedUI;
using Menu.Remix;
using UnityEngine.SocialPlatforms;
using Object = UnityEngine.Object;
using Mono.Cecil.Cil;
using MonoMod;
using MonoMod.Cil;
using MonoMod.Utils;
using MonoMod.RuntimeDetour;


namespace Selralin.all;

public class NoYouDontWantToLookThisHook {
    /// <summary>
    /// Set by the OK callback and polled every frame by the Update hook; null means no load is
    /// pending.
    /// </summary>
    static Thread loadThread;
    /// <summary>
    /// The most recent dialog shown; Update needs it non-null and reads its hue to choose the
    /// character.
    /// </summary>
    static DialogBox box;
    static Action foodEnabled;
    static Action OwlEnabled;

    /// <summary>
    /// The two flags record whether each character is already present, and GetDataFromGame skips
    /// the offer for a character whose flag is true.
    /// </summary>
    public static void OnModsInit(Action foodEnabled, Action OwlEnabled, bool hasFood, bool hasOwl) {
        On.Menu.SleepAndDeathScreen.GetDataFromGame += SleepAndDeathScreen_GetDataFromGame;
        On.Menu.SleepAndDeathScreen.Update += SleepAndDeathScreen_Update;
        NoYouDontWantToLookThisHook.foodEnabled = foodEnabled;
        NoYouDontWantToLookThisHook.OwlEnabled = OwlEnabled;
        NotThisPlugin.Food = hasFood;
        NotThisPlugin.Owl = hasOwl;
    }

    private static void SleepAndDeathScreen_GetDataFromGame(On.Menu.SleepAndDeathScreen.orig_GetDataFromGame orig, Menu.SleepAndDeathScreen self, Menu.KarmaLadderScreen.SleepDeathScreenDataPackage package) {
        // The original runs first so that killsDisplay and saveState are filled before the checks
        // below read them.
        orig.Invoke(self, package);

        // The Food offer needs a sleep screen, at least 10 kill trophies, an Outlaw tracker at its
        // max and Food not yet added; with 9 trophies no dialog appears.
        if (self.killsDisplay != null && self.killsDisplay.killTrophies.Count >= 10
            && !NotThisPlugin.Food
            && self.IsSleepScreen
            && self.saveState.deathPersistentSaveData.winState.GetTracker(WinState.EndgameID.Outlaw, false) is WinState.IntegerTracker outlaw
            && outlaw.progress == outlaw.max
        ) {
            // Hue is left at 0 here, which Update reads as Food; the empty cancel action is still
            // non-null, so Singal closes the dialog on Cancel.
            self.manager.ShowDialog(box = new DialogBox($"V0FOTkEgQSBDSEFMTEVOR0UgRk9SIFlPVT8=", self.manager, () => {
                loadThread = new Thread(NotThisPlugin.AddFood);
                loadThread.Start();
                foodEnabled();
                self.PlaySound(MoreSlugcatsEnums.MSCSoundID.Cap_Bump_Vengeance, 0f, 1.2f, 0.9f);
            }, () => {
                })
            );
        }
        else if (self.saveState.malnourished 
            && self.killsDisplay == null
            && !NotThisPlugin.Owl
            && self.IsSleepScreen
            && self.saveState.deathPersistentSaveData.winState.GetTracker(WinState.EndgameID.Saint, false) is WinState.IntegerTracker saint
            && saint.progress == saint.max
        ) {
            self.manager.ShowDialog(box = new DialogBox($"SVQnUyBHT05OQSBCRSBBIFdFSVJEIFRSSVAuLi4=", self.manager, () => {
                loadThread = new Thread(NotThisPlugin.AddOwl);
                loadThread.Start();
                OwlEnabled();
                self.PlaySound(MoreSlugcatsEnums.MSCSoundID.Cap_Bump_Vengeance, 0f, 1.2f, 0.9f);
            }, () => {
                }){
                // Any non-zero hue marks this dialog as the Owl offer, because Update tests
                // box.hue == 0 to choose the character.
                hue = 0.45882353f
                }
            );
        }
    }

    private static void SleepAndDeathScreen_Update(On.Menu.SleepAndDeathScreen.orig_Update orig, SleepAndDeathScreen self) {
        orig.Invoke(self);
        // Clearing loadThread straight away makes this block run once per load.
        if (loadThread != null && !loadThread.IsAlive && box != null) {
            loadThread = null;
            // The in-memory save state is dropped so that the Load condition below starts the game
            // for the newly selected character.
            self.manager.rainWorld.progression.currentSaveState = null;
            self.manager.rainWorld.progression.miscProgressionData.currentlySelectedSinglePlayerSlugcat = box.hue == 0 ? SlugName.Food : SlugName.Owl;
            // Under Jolly Co-op, player one's class is set to the same character.
            if (ModManager.JollyCoop) JollyCoop.JollyCustom.JollyOptions(0).playerClass = box.hue == 0 ? SlugName.Food : SlugName.Owl;
            self.manager.menuSetup.startGameCondition = ProcessManager.MenuSetup.StoryGameInitCondition.Load;
            self.manager.RequestMainProcessSwitch(ProcessManager.ProcessID.Game);
            // Setting fadeOutCounter to zero starts the dialog's fade-out, and the dialog stops
            // itself 40 frames later.
            box.fadeOutCounter = 0;
            box = null;
        }
    }

    /// <summary>
    /// A confirm dialog that fades in, pulses in its hue, and fades out through its counters.
    /// </summary>
    public class DialogBox : DialogConfirm {
        /// <summary>
        /// Frames since the dialog was created; it drives the fade-in and the pulse.
        /// </summary>
        int counter;
        /// <summary>
        /// Frames since OK was first pressed; it stays 0 until then.
        /// </summary>
        int pressedCounter;
        /// <summary>
        /// -1 means no fade-out yet; any other value counts up each frame.
        /// </summary>
        public int fadeOutCounter = -1;
        /// <summary>
        /// Sets the border, label and OK button colours; the outer Update treats 0 as the Food
        /// dialog.
        /// </summary>
        public float hue;
        bool isPressed;

        public DialogBox(string description, ProcessManager manager, Action onOK, Action onCancel) : base(description, manager, onOK, onCancel) {
        }

        public DialogBox(string description, Vector2 size, ProcessManager manager, Action onOK, Action onCancel) : base(description, size, manager, onOK, onCancel) {
        }

        /// <summary>
        /// Fade-out example: at fadeOutCounter 15 the fade-out factor is 1 - 0.5² = 0.75.
        /// </summary>
        public override void Update() {
            base.Update();
            counter++;
            if (isPressed) pressedCounter++;
            if (fadeOutCounter != -1) fadeOutCounter++;

            // Fade-in follows sqrt(counter/30): 0.5 at frame 7.5 and full at frame 30. Fade-out
            // reaches zero when fadeOutCounter hits 30.
            roundedRect.fillAlpha = okButton.roundedRect.fillAlpha = cancelButton.roundedRect.fillAlpha = descriptionLabel.label.alpha = darkSprite.alpha = Mathf.Clamp01(Mathf.Pow(counter / 30f, 0.5f))
                * Mathf.Clamp01(1 - Mathf.Pow(fadeOutCounter / 30f, 2)); 
            // The sine of counter/80·π has a period of 160 frames, so lightness swings between
            // 0.25 and 1 times the current alpha.
            HSLColor lightColor = HSLColor.Lerp(new(hue, 1f, 0.25f * darkSprite.alpha), new(hue, 1f, 1f * darkSprite.alpha), (Mathf.Sin(counter / 80f * Mathf.PI) + 1f) / 2f);
            roundedRect.borderColor = lightColor;
            descriptionLabel.label.color = Custom.HSL2RGB(hue, 1f, 0.5f) * darkSprite.alpha;

            // After OK, the OK button dims over 30 frames using pressedCounter.
            lightColor.lightness *= Mathf.Clamp01(1f - Mathf.Pow(pressedCounter / 30f, 2f));
            okButton.roundedRect.borderColor = lightColor;
            okButton.labelColor = lightColor;

            // Saturation 0 keeps the cancel button grey whatever the hue, dimmed after OK like the
            // OK button.
            HSLColor cancelColor = HSLColor.Lerp(new(0, 0f, 0.25f * darkSprite.alpha), new(hue, 0f, 1f * darkSprite.alpha*Mathf.Clamp01(1 - Mathf.Pow(pressedCounter / 30f, 2))), (Mathf.Sin(counter / 80f * Mathf.PI) + 1f) / 2f);
            cancelButton.roundedRect.borderColor = cancelColor;
            cancelButton.labelColor = cancelColor;
            if (fadeOutCounter >= 40) manager.StopSideProcess(this);
        }

        /// <summary>
        /// OK runs onOK only on the first press, because isPressed blocks repeats; the dialog stays
        /// open until the outer Update starts the fade-out. Cancel closes it only when onCancel is
        /// set.
        /// </summary>
        public override void Singal(MenuObject sender, string message) {
            if (message != null) {
                if (message == "OK") {
                    if (onOK != null && !isPressed) {
                        onOK();
                        descriptionLabel.label.text = "You made your Choice...";
                    }
                    isPressed = true;
                } else if (message == "CANCEL") {
                    if (onCancel != null) {
                        onCancel();
                        manager.StopSideProcess(this);
                    }
                }
            }
        }
    }
}
