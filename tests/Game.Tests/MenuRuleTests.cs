/*
 * Checks the saved-data and menu rules the menu flows rest on: level unlocking and start-over, ad
 * and boss-menu rules from remote level lists, the revival offer, where Go leads, localization
 * fallback, dialog callbacks, the no-ads and restore purchases, settings that survive a restart,
 * and the back key. Tests read and write Prefs directly or drive menus through MenuTest helpers
 * such as StartGame, Click, Shown, DialogText and WaitScene, while Host sets the platform, store
 * answers, remote settings and ad results.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>The rules, branches and error paths the menu jobs rest on.</summary>
public class MenuRuleTests : MenuTest {
    [Fact]
    public void LevelProgress_DefaultsToLevel1_NeverLowers_StartOverKeepsPurchasesAndCoins() {
        // A fresh save sits at level 1 with only level 1 unlocked.
        Assert.Equal(1, Prefs.GetCurrentLevel());
        Assert.True(Prefs.IsUnlockedLevel(1));
        Assert.False(Prefs.IsUnlockedLevel(2));

        Prefs.SetLevelUnlocked(5);
        // Unlocking 1 after 5 leaves 5 unlocked, so the unlocked mark never goes down.
        Prefs.SetLevelUnlocked(1);
        Assert.True(Prefs.IsUnlockedLevel(5));
        Assert.False(Prefs.IsUnlockedLevel(6));

        Prefs.SetCurrentLevel(5);
        Prefs.SetTotalPoint(300);
        Prefs.SetNoAdsPurchased();
        // Start over returns to level 1 and locks level 2 again but keeps the no-ads purchase and
        // the 300 coins; the boss ticket also reads as purchased after the no-ads purchase alone.
        Prefs.ClearForStartOver();
        Assert.Equal(1, Prefs.GetCurrentLevel());
        Assert.False(Prefs.IsUnlockedLevel(2));
        Assert.True(Prefs.IsNoAdsPurchased());
        Assert.True(Prefs.HasPurchasedChallengeTheBossTicket());
        Assert.Equal(300, Prefs.GetTotalPoint());
    }

    [Fact]
    public void AdAndBossRules_FollowRemoteListsRecordedAdsAndTheNoAdsPurchase() {
        StartGame();
        // Both "3, 7" and "4;8" must yield two levels, so commas, spaces and semicolons all split
        // the lists.
        Host.SetRemoteSetting("UnSkippableAdsLevels", "3, 7");
        Host.SetRemoteSetting("SkippableAdsLevels", "4;8");
        SetRemote("BossAdsLevels", "5,10");
        Assert.True(Prefs.ShouldUnSkipabbleAds(3) && Prefs.ShouldUnSkipabbleAds(7));
        Assert.True(Prefs.ShouldShowSkipabbleAds(4) && Prefs.ShouldShowSkipabbleAds(8));
        Assert.True(Prefs.ShouldShowChallengeTheBossMenu(5) && Prefs.ShouldShowChallengeTheBossMenu(10));
        Assert.False(Prefs.ShouldUnSkipabbleAds(4) || Prefs.ShouldShowSkipabbleAds(3) || Prefs.ShouldShowChallengeTheBossMenu(3));
        // 37 is not matched from "3, 7", so levels match as whole numbers, not as digits or
        // substrings.
        Assert.False(Prefs.ShouldUnSkipabbleAds(37) || Prefs.ShouldShowChallengeTheBossMenu(1));

        // SetAdWatchedIfSkippable clears only skippable level 4, leaving unskippable level 3 due;
        // SetAdWatched clears unskippable level 7, while the boss menu at 5 still shows.
        Prefs.SetAdWatchedIfSkippable(3);
        Prefs.SetAdWatchedIfSkippable(4);
        Prefs.SetAdWatched(7);
        Prefs.SetAdWatched(5);
        Assert.True(Prefs.ShouldUnSkipabbleAds(3));
        Assert.False(Prefs.ShouldShowSkipabbleAds(4) || Prefs.ShouldUnSkipabbleAds(7));
        Assert.True(Prefs.ShouldShowChallengeTheBossMenu(5));

        // Replacing the list drops level 3 and adds level 9.
        SetRemote("UnSkippableAdsLevels", "9");
        Assert.False(Prefs.ShouldUnSkipabbleAds(3));
        Assert.True(Prefs.ShouldUnSkipabbleAds(9));

        Prefs.SetChallengeTheBossTicketPurchased();
        // With the boss ticket bought, all three checked ad and boss-menu rules turn false.
        Assert.False(Prefs.ShouldUnSkipabbleAds(9) || Prefs.ShouldShowSkipabbleAds(8) || Prefs.ShouldShowChallengeTheBossMenu(10));
    }

    [Theory]
    [InlineData(-1, -1, 1, 0, true)]
    [InlineData(-1, -1, 0, 0, false)]
    [InlineData(-1, -1, 1, 1, false)]
    [InlineData(2, 2, 1, 0, false)]
    [InlineData(2, 2, 2, 1, true)]
    [InlineData(2, 2, 2, 2, false)]
    public void Revival_OfferedAfterEnoughLossesWhileRevivalsRemain(int failCount, int revivals, int streakFail, int streakRevival, bool offered) {
        // Rows with -1 leave both settings at their defaults, where one loss with no revival used
        // is enough. With both set to 2, two losses and one revival qualify, but one loss or two
        // revivals do not.
        if (failCount >= 0) {
            Prefs.SetFailCountForRevival(failCount);
            Prefs.SetStreakRevivalCount(revivals);
        }
        Assert.Equal(offered, Prefs.ShouldSupportRevivalChance(streakFail, streakRevival));
    }

    /// <summary>Go on level 1 (the guide seen, level 1 in one list or none): which scene, and whether its ad is still due.</summary>
    [Theory]
    [InlineData("BossAdsLevels", true, ShowResult.Finished, Scenes.IntermediateMenuScene, false)]
    [InlineData("SkippableAdsLevels", true, ShowResult.Finished, "Level1", false)]
    [InlineData("SkippableAdsLevels", true, ShowResult.Skipped, "Level1", false)]
    [InlineData("SkippableAdsLevels", false, ShowResult.Finished, "Level1", true)]
    [InlineData("UnSkippableAdsLevels", true, ShowResult.Skipped, "Level1", true)]
    [InlineData("UnSkippableAdsLevels", true, ShowResult.Failed, "Level1", true)]
    [InlineData("UnSkippableAdsLevels", false, ShowResult.Finished, "Level1", true)]
    [InlineData("", true, ShowResult.Finished, "Level1", false)]
    public void Go_PicksBossMenuOrAdWhenReadyElseLevel_AndRecordsWatchedAds(string list, bool adReady, ShowResult result, string scene, bool adStillDue) {
        Prefs.SetGameControlGuideShown();
        StartGame();
        // Puts level 1 in the row's list; the empty row leaves it in none, with the guide marked
        // seen for every row.
        if (list != "") {
            SetRemote(list, "1");
        }
        // Expected: the boss list leads to the intermediate menu; a ready skippable ad counts as
        // watched whether finished or skipped; an unskippable ad stays due when skipped or failed;
        // an ad that is not ready stays due.
        Host.SetAdReady(adReady, result);
        Click("Go");
        WaitScene(scene);
        Assert.Equal(adStillDue, Prefs.ShouldShowSkipabbleAds(1) || Prefs.ShouldUnSkipabbleAds(1));
        Assert.Equal(1, Prefs.GetCurrentLevel());
        NoErrors();
    }

    [Fact]
    public void Localization_MissingKeyGivesTheDefault() {
        StartGame();
        // A known key returns its text, not the "x" default.
        Assert.Equal("Quit", LocalizationManager.instance.GetLocalizedText("quit", "x"));
        Assert.Equal("fallback", LocalizationManager.instance.GetLocalizedText("no_such_key", "fallback"));
    }

    /// <summary>A dialog shown twice (as a second pause menu) still runs its callback once per click.</summary>
    [Theory]
    [InlineData("MessageCenter")]
    [InlineData("MessageLeft")]
    [InlineData("MessageRight")]
    [InlineData("MessageFirst")]
    [InlineData("MessageSecond")]
    [InlineData("MessageThird")]
    public void Dialog_ShownTwice_RunsItsCallbackOncePerClick(string button) {
        StartGame();
        MessagePanel panel = Scenes.Find("MessagePanel").GetComponent<MessagePanel>();
        int runs = 0;
        Action run = () => runs++;
        // Showing the same panel twice must not double the handler: one click must run the
        // callback once.
        for (int i = 0; i < 2; i++) {
            MessagePanel.Builder builder = panel.GetBuilder().SetMessage("m");
            if (button == "MessageCenter") {
                builder.SetPositiveButton("OK", () => run());
            } else if (button == "MessageLeft" || button == "MessageRight") {
                builder.SetPositiveButton("Yes", () => run()).SetNegativeButton("No", () => run());
            } else {
                builder.SetFirstButton("A", () => run()).SetSecondButton("B", () => run()).SetThirdButton("C", () => run());
            }
            builder.Show();
        }
        Click(button);
        Host.Run(0.5f);
        Assert.Equal(1, runs);
    }

    [Fact]
    public void NoAds_BeforeTheStoreAnswersAsksToTryLater() {
        // Loads startup, then the main menu, and steps one frame so the store has not initialized
        // when NoAds is pressed.
        Host.LoadScene(Scenes.StartupScene);
        Host.LoadScene(Scenes.MainMenuScene);
        Host.Step();
        Assert.False(IAPManager.instance.IsInitialized());
        Click("NoAdsButton");
        Assert.True(Shown("MessagePanel"));
        Assert.Contains("try again later", DialogText());
        Host.Run(0.5f);
        // Refusing before the store answers must not record the purchase.
        Assert.False(Prefs.IsNoAdsPurchased());
    }

    [Fact]
    public void Restore_UnpaidSaysNoHistory_ConfirmedHidesBothButtonsAndSaves() {
        // The iPhone platform is set before the menu loads, and the Restore button must then be
        // shown.
        Host.SetPlatform(RuntimePlatform.IPhonePlayer);
        StartGame();
        Assert.True(Shown("RestoreButton"));
        Click("RestoreButton");
        Host.Run(0.2f);
        Assert.Contains("no purchase history", DialogText());
        Click("MessageCenter");
        Host.Run(0.5f);

        // Once the store pays, Restore must hide both Restore and NoAds and save the purchase.
        Host.MakeStorePayForTest(true);
        Click("RestoreButton");
        Host.Run(0.2f);
        Assert.False(Shown("RestoreButton") || Shown("NoAdsButton"));
        Assert.True(Prefs.IsNoAdsPurchased());
        NoErrors();
    }

    /// <summary>Each choice is saved by its own step: a touch speed, then the no-ads purchase.</summary>
    [Fact]
    public void SavedChoices_SurviveANewRun() {
        StartGame();
        Click("TouchSpeedButton");
        Click("Speed4");
        // NewRun keeps saved data, so the speed factor of 4 read afterwards comes from the save.
        NewRun();
        Assert.Equal(4, Prefs.GetUserDraggingSpeedFactor());

        Host.MakeStorePayForTest(true);
        Click("NoAdsButton");
        Host.Run(0.5f);
        NewRun();
        Assert.True(Prefs.IsNoAdsPurchased());
        // After the purchase, the new run's menu has no NoAds button.
        Assert.Null(Scenes.Find("NoAdsButton"));
    }

    /// <summary>
    /// Repeats the GameTest constructor's setup but keeps saved data; Quiet and the scene
    /// registrations are set again after the reset, then the menu is reopened.
    /// </summary>
    private static void NewRun() {
        Host.Reset(keepSavedData: true);
        Host.Quiet = true;
        Scenes.RegisterAll();
        StartGame();
    }

    [Fact]
    public void BackKey_ShopClosesThenLeavesForMenu_MenuAsksAndQuits() {
        // The first back closes the shop without a dialog, and the second leaves for the main
        // menu.
        OpenIntermediateMenu();
        Click("ShopButton");
        Host.PressBack();
        Host.Step();
        Assert.False(Shown("ShopMenu") || Shown("MessagePanel"));
        Host.PressBack();
        WaitScene(Scenes.MainMenuScene);
        Assert.False(Shown("MessagePanel"));

        // On the main menu, back asks to quit without showing Boss1, and the left button confirms,
        // which must request quit.
        Host.PressBack();
        Host.Step();
        Assert.Equal("Do you want to quit the game?", DialogText());
        Assert.False(Shown("Boss1"));
        Click("MessageLeft");
        Host.Run(0.5f);
        Assert.True(Host.QuitRequested);
    }
}
