/*
 * Tests the sleep-screen unlock offers. After a cycle, the screen opens a dialog offering
 * delicious when there are enough kills and the Outlaw tracker is full, or nightowl after a
 * malnourished sleep with no kills and a full Saint tracker. OK adds the character through
 * SlugBase, selects it, clears the current save and loads a game as it. The unlock is written
 * under the config path, so a later start adds the character again and stops offering it. Screen
 * builds and feeds a screen with the chosen trophies and tracker, and Accept drives the dialog
 * until the game process is requested.
 */
using BepInEx;
using Menu;
using SlugBase;
using SlugBase.Assets;
using Selralin.all;
using Xunit;

namespace Selralin.Tests;

public class UnlockTests
{
    /// <summary>The game hands the screen its data after a cycle.</summary>
    static SleepAndDeathScreen Screen(RainWorld rainWorld, int kills, WinState.EndgameID full, bool malnourished = false, bool trackerFull = true, ProcessManager.ProcessID id = null)
    {
        // The save is always a White campaign save; only malnourishment, the tracker and the kill
        // list vary between cases.
        var saveState = new SaveState(SlugcatStats.Name.White) { malnourished = malnourished };
        var tracker = (WinState.IntegerTracker)saveState.deathPersistentSaveData.winState.GetTracker(full, true);
        // Progress 6 of 6 counts as full, and 5 of 6 is the unmet case.
        tracker.max = 6;
        tracker.progress = trackerFull ? 6 : 5;
        var screen = new SleepAndDeathScreen(rainWorld.processManager, id ?? ProcessManager.ProcessID.SleepScreen);
        var trophy = new IconSymbol.IconSymbolData(CreatureTemplate.Type.GreenLizard, AbstractPhysicalObject.AbstractObjectType.Creature, 0);
        // The same green lizard trophy is repeated, so only the count matters: 10 or 12 kills meet
        // the delicious offer and 9 do not.
        screen.GetDataFromGame(new KarmaLadderScreen.SleepDeathScreenDataPackage { saveState = saveState, kills = Enumerable.Repeat(trophy, kills).ToList() });
        return screen;
    }

    /// <summary>Presses OK, then updates the screen until the load ends and the game is requested.</summary>
    static NoYouDontWantToLookThisHook.DialogBox Accept(SleepAndDeathScreen screen)
    {
        var dialog = Assert.IsType<NoYouDontWantToLookThisHook.DialogBox>(Assert.Single(screen.manager.sideProcesses));
        dialog.Singal(dialog.okButton, "OK");
        // A second OK before the load ends starts nothing more.
        dialog.Singal(dialog.okButton, "OK");
        Assert.Equal("You made your Choice...", dialog.descriptionLabel.label.text);
        // Sleeps 1 ms between updates and gives up after 1000 rounds; the loop stops as soon as a
        // next process is set.
        for (var i = 0; i < 1000 && screen.manager.upcomingProcess == null; i++)
        {
            Thread.Sleep(1);
            dialog.Update();
            screen.Update();
        }
        Assert.Equal(ProcessManager.ProcessID.Game, screen.manager.upcomingProcess);
        Assert.Equal(ProcessManager.MenuSetup.StoryGameInitCondition.Load, screen.manager.menuSetup.startGameCondition);
        return dialog;
    }

    [Fact]
    public void TenTrophiesAndTheOutlawTrackerOfferDeliciousAndOkStartsAGameAsIt()
    {
        var rainWorld = Host.Start();
        // A current save is set here so the later null check shows that accepting clears it.
        rainWorld.progression.currentSaveState = new SaveState(SlugcatStats.Name.White);
        var screen = Screen(rainWorld, 10, WinState.EndgameID.Outlaw);

        var dialog = Accept(screen);

        // Delicious gets hue 0, while nightowl in the next test gets a nonzero hue.
        Assert.Equal(0f, dialog.hue);
        Assert.True(SlugBaseCharacter.Registry.TryGet(SlugName.Food, out _));
        Assert.True(CustomScene.Registry.TryGet(new MenuScene.SceneID("slugcat-delicious"), out _));
        Assert.Null(rainWorld.progression.currentSaveState);
        Assert.Equal(SlugName.Food, rainWorld.progression.miscProgressionData.currentlySelectedSinglePlayerSlugcat);
        // After acceptance the dialog stays for 39 more updates and leaves the side processes on
        // the 40th.
        for (var i = 0; i < 39; i++) dialog.Update();
        Assert.Contains(dialog, rainWorld.processManager.sideProcesses);
        dialog.Update();
        Assert.Empty(rainWorld.processManager.sideProcesses);

        // The unlock is remembered: the next start adds delicious again and offers it no more.
        rainWorld = Host.Start(Paths.ConfigPath);
        Assert.True(NotThisPlugin.FoodLoaded && SlugBaseCharacter.Registry.TryGet(SlugName.Food, out _));
        Screen(rainWorld, 10, WinState.EndgameID.Outlaw);
        Assert.Empty(rainWorld.processManager.sideProcesses);
    }

    [Fact]
    public void AMalnourishedSleepWithoutKillsAndTheSaintTrackerOfferNightowlAndOkStartsAGameAsIt()
    {
        var rainWorld = Host.Start();
        // With Jolly Co-op on, accepting also sets the first co-op player's class to the owl.
        ModManager.JollyCoop = true;
        var screen = Screen(rainWorld, 0, WinState.EndgameID.Saint, malnourished: true);

        var dialog = Accept(screen);

        Assert.NotEqual(0f, dialog.hue);
        Assert.True(SlugBaseCharacter.Registry.TryGet(SlugName.Owl, out _));
        Assert.True(CustomScene.Registry.TryGet(new MenuScene.SceneID("slugcat-nightowl"), out _));
        Assert.Equal(SlugName.Owl, rainWorld.progression.miscProgressionData.currentlySelectedSinglePlayerSlugcat);
        Assert.Equal(SlugName.Owl, JollyCoop.JollyCustom.JollyOptions(0).playerClass);
        // The config folder holds a single file, containing the unlocked name followed by a
        // newline.
        Assert.Equal("nightowl\n", File.ReadAllText(Directory.GetFiles(Paths.ConfigPath).Single()));
    }

    [Fact]
    public void UnmetConditionsShowNoDialogAndCancelLoadsNothing()
    {
        var rainWorld = Host.Start();
        // Each of the first five calls misses one condition: 9 kills, a tracker at 5 of 6, a death
        // screen instead of a sleep screen, no malnourishment, or one kill. The sixth meets them
        // all, but nightowl is already added, so it is not offered.
        Screen(rainWorld, 9, WinState.EndgameID.Outlaw);
        Screen(rainWorld, 10, WinState.EndgameID.Outlaw, trackerFull: false);
        Screen(rainWorld, 10, WinState.EndgameID.Outlaw, id: ProcessManager.ProcessID.DeathScreen);
        Screen(rainWorld, 0, WinState.EndgameID.Saint, malnourished: false);
        Screen(rainWorld, 1, WinState.EndgameID.Saint, malnourished: true);
        NotThisPlugin.AddOwl();
        Screen(rainWorld, 0, WinState.EndgameID.Saint, malnourished: true);
        Assert.Empty(rainWorld.processManager.sideProcesses);

        var screen = Screen(rainWorld, 12, WinState.EndgameID.Outlaw);
        var dialog = Assert.Single(rainWorld.processManager.sideProcesses);
        ((Menu.Menu)dialog).Singal(null, "CANCEL");
        screen.Update();
        Assert.Empty(rainWorld.processManager.sideProcesses);
        Assert.False(NotThisPlugin.FoodLoaded);
        Assert.Null(rainWorld.processManager.upcomingProcess);
    }
}
