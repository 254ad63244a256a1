/*
 * Plays the game's menus from tests the way a player would, through the real scenes. The abstract
 * base wraps the host's scene loading, clicks, remote settings and waits. The test class runs one
 * job per test and checks saved preferences, shown objects and dialog text. A test sets
 * preferences before StartGame when the menu must start from them, and ends with NoErrors. Battles
 * are entered with StartBattle, and WinRound finishes one by shooting every soldier.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's steps outside the battle, shared by the menu tests.</summary>
public abstract class MenuTest : GameTest {
    /// <summary>
    /// PrefUtil.GetInstance is called again on every read, so tests reach whatever instance it
    /// returns at that moment.
    /// </summary>
    protected static PrefUtil Prefs {
        get { return PrefUtil.GetInstance(); }
    }

    /// <summary>The startup scene, until the main menu has started.</summary>
    protected static void StartGame() {
        Host.LoadScene(Scenes.StartupScene);
        WaitScene(Scenes.MainMenuScene);
    }

    /// <summary>
    /// Polls the host's scene name with a limit of 6. One more Host.Step follows the match, so the
    /// test inspects the scene a step after it was loaded, not in the same step.
    /// </summary>
    protected static void WaitScene(string name) {
        Program.WaitFor("scene " + name, () => Host.SceneName == name, 6);
        Host.Step();
    }

    protected static void NoErrors() {
        // On failure the assertion message is the last error the host recorded, so the cause shows
        // in the test output.
        Assert.True(Host.ErrorCount == 0, Host.LastError);
    }

    protected static void Click(string name) {
        Host.Click(Scenes.Find(name));
    }

    protected static bool Shown(string name) {
        GameObject go = Scenes.Find(name);
        // A missing name gives false instead of failing, and activeInHierarchy counts an object
        // under an inactive parent as hidden.
        return go != null && go.activeInHierarchy;
    }

    protected static string DialogText() {
        // Reads the message panel's body text; the dialog tests compare against it.
        return Scenes.Find("MessageText").GetComponent<Text>().text;
    }

    protected static void SetRemote(string key, string value) {
        // The updated event is raised after the value is stored, so code reacting to the event
        // reads the new value.
        Host.SetRemoteSetting(key, value);
        Host.RaiseRemoteSettingsUpdated();
    }

    protected static LevelButton LevelButtonOf(int level) {
        // First throws when no button has that levelNum, so a wrong level fails here instead of
        // later.
        return Object.FindObjectsOfType<LevelButton>().First(b => b.levelNum == level);
    }

    /// <summary>Go on level 1 of the boss list (the guide already seen) opens the intermediate menu.</summary>
    protected static void OpenIntermediateMenu() {
        // Marking the guide shown first keeps Go from detouring to the guide scene (see Job03).
        // BossAdsLevels is set to 1 only after the menu has started, and Go on the preselected
        // level then leads to the intermediate menu.
        Prefs.SetGameControlGuideShown();
        StartGame();
        SetRemote("BossAdsLevels", "1");
        Click("Go");
        WaitScene(Scenes.IntermediateMenuScene);
    }

    /// <summary>Aims at each soldier that stopped to shoot and taps until it dies.</summary>
    protected static void WinRound() {
        // One pass per mission enemy, each waiting up to 15 for a soldier that ReadyEnemy reports.
        for (int kill = 0; kill < Scenes.MissionEnemyCount; kill++) {
            EnemySoldier soldier = null;
            // The lambda assigns soldier as a side effect, so the object that ended the wait is
            // the one aimed at.
            Program.WaitFor("a soldier in position", () => (soldier = Program.ReadyEnemy()) != null, 15);
            EnemyHealth health = soldier.GetComponent<EnemyHealth>();
            Program.AimAt(soldier.GetComponentInChildren<EnemySoldierHead>().transform.position);
            // Health is checked before every tap and there are at most 6 taps; a soldier dying on
            // the third tap gets only three.
            for (int shot = 0; shot < 6 && health.GetCurrentHealth() > 0; shot++) {
                Program.Tap();
            }
        }
    }
}

/// <summary>Jobs 1-12 of JOBS.md: one test each, played through the example's scenes.</summary>
public class MenuTests : MenuTest {
    [Fact]
    public void Job01_StartupLoadsTextsKeepsManagersStoresRemoteSettingsAndOpensMenu() {
        StartGame();
        Assert.True(LocalizationManager.instance.GetIsReady());
        Assert.Equal("OK", LocalizationManager.instance.GetLocalizedText("ok", "default"));
        Assert.NotNull(LevelUtil.instance);
        Assert.NotNull(IAPManager.instance);
        Assert.NotNull(Find<AdManager>());
        Assert.NotNull(Find<LevelSelectManager>());

        // A remote value of 4 must make the boss menu test true for level 4 without reloading any
        // scene.
        SetRemote("BossAdsLevels", "4");
        Assert.True(Prefs.ShouldShowChallengeTheBossMenu(4));
        NoErrors();
    }

    [Fact]
    public void Job02_LevelSelectShowsLocksAndBossesPreselectsSavedLevelAndPages() {
        // Level 7 is unlocked and saved as current before startup, so the level select opens with
        // 7 preselected.
        Prefs.SetLevelUnlocked(7);
        Prefs.SetCurrentLevel(7);
        StartGame();
        LevelPageView view = Find<LevelPageView>();
        // 30 buttons exist across all pages; 7 is open, 8 locked, and only 10 of the pair 9 and 10
        // shows a boss image.
        Assert.Equal(30, Object.FindObjectsOfType<LevelButton>().Length);
        Assert.False(LevelButtonOf(7).lockedOverlay.activeSelf);
        Assert.True(LevelButtonOf(8).lockedOverlay.activeSelf);
        Assert.True(LevelButtonOf(10).bossImage.gameObject.activeSelf);
        Assert.False(LevelButtonOf(9).bossImage.gameObject.activeSelf);
        Assert.Same(LevelButtonOf(7).selectedSprite, LevelButtonOf(7).backgroundImage.sprite);
        Assert.Equal(7, LevelUtil.GetStartedLevel());
        // On start the page at index 1 sits at the centre position, and Boss2 is shown with it.
        Assert.Equal(view.centerPositionForHide.position, view.pages[1].position);
        Assert.True(Shown("Boss2"));

        Click("NextPage");
        // Half a second lets the page slide finish before positions are compared.
        Host.Run(0.5f);
        Assert.Equal(view.centerPositionForHide.position, view.pages[2].position);
        Assert.True(Shown("Boss3") && !Shown("Boss2"));
        Click("PrevPage");
        Host.Run(0.5f);
        Assert.Equal(view.centerPositionForHide.position, view.pages[1].position);

        // Clicking locked level 8 leaves the started level at 7; clicking 3 moves both the
        // selection and the selected sprite.
        Host.Click(LevelButtonOf(8).gameObject);
        Assert.Equal(7, LevelUtil.GetStartedLevel());
        Host.Click(LevelButtonOf(3).gameObject);
        Assert.Equal(3, LevelUtil.GetStartedLevel());
        Assert.Same(LevelButtonOf(3).selectedSprite, LevelButtonOf(3).backgroundImage.sprite);
        Assert.Same(LevelButtonOf(7).normalSprite, LevelButtonOf(7).backgroundImage.sprite);
        NoErrors();
    }

    [Fact]
    public void Job03_GoOpensGuideOnFirstRunThenLoadsChosenLevelAndSavesIt() {
        StartGame();
        Click("Go");
        WaitScene(Scenes.GuideMenuScene);

        // After the first-run guide, the guide is marked shown and level 2 unlocked. The menu is
        // reloaded directly with one step, so level 2 can be chosen.
        Prefs.SetGameControlGuideShown();
        Prefs.SetLevelUnlocked(2);
        Host.LoadScene(Scenes.MainMenuScene);
        Host.Step();
        Host.Click(LevelButtonOf(2).gameObject);
        Click("Go");
        WaitScene(LevelUtil.GetLevelName(2));
        // Loading the level saves it as the current level.
        Assert.Equal(2, Prefs.GetCurrentLevel());
        NoErrors();
    }

    [Fact]
    public void Job04_GuideDragTapsAndHoldEachEndInGotItThenSavesAndStartsLevel() {
        StartGame();
        Click("Go");
        WaitScene(Scenes.GuideMenuScene);
        // The hint dialog must be dismissed with its centre button before the guide takes input.
        Program.WaitFor("the hint dialog", () => Shown("MessagePanel"), 2);
        Click("MessageCenter");
        Host.Run(0.5f);

        // Screen centre. The 40 moves go right 40 px each to +800 at i = 20, then back: i = 21
        // gives 1600 - 840 = 760 and i = 40 gives 0.
        float x = Program.ScreenX(0.5f), y = Program.ScreenY(0.5f);
        Host.PointerDown(x, y);
        Host.Step();
        for (int i = 1; i <= 40; i++) {
            Host.PointerMove(x + (i <= 20 ? 40 * i : 1600 - 40 * i), y);
            Host.Step();
        }
        Host.PointerUp();
        Host.Step();
        PressGotIt();
        // Second guide step: five taps, then Got It.
        for (int i = 0; i < 5; i++) {
            Program.Tap();
        }
        PressGotIt();
        // Third step: a 2.5 s hold. The guide is still unsaved until its Got It is pressed, and
        // then level 1 loads.
        Host.PointerDown(x, y);
        Host.Run(2.5f);
        Host.PointerUp();
        Host.Step();
        Assert.False(Prefs.IsGameControlGuideShown());
        PressGotIt();

        Assert.True(Prefs.IsGameControlGuideShown());
        WaitScene(LevelUtil.GetLevelName(1));
        NoErrors();
    }

    /// <summary>
    /// Waits up to 2 for the Got It button, clicks it, and steps once so the click takes effect.
    /// </summary>
    private static void PressGotIt() {
        Program.WaitFor("Got It", () => Shown("GotIt"), 2);
        Click("GotIt");
        Host.Step();
    }

    [Fact]
    public void Job05_IntermediateMenuLoadsWithSavedCoinsOpensShopWhenShortThenStartsLevel() {
        // 150 points. Loading the minigun must leave 50, so the load costs 100 and gives 20
        // bullets. The 50 left is too few for the RPG, so its load opens the shop.
        Prefs.SetTotalPoint(150);
        OpenIntermediateMenu();
        Click("LoadMinigun");
        Host.Run(1);
        Assert.False(Shown("ShopMenu"));
        Assert.Equal(("50", "20", 50), (Scenes.Find("RemainStarCoin").GetComponent<Text>().text,
            Scenes.Find("LoadedBulletCountMinigun").GetComponent<Text>().text, Prefs.GetTotalPoint()));
        Click("LoadRPG");
        Assert.True(Shown("ShopMenu"));
        Click("CloseShop");
        Click("StartBattle");
        // The loading screen must show before the level scene arrives.
        Assert.True(Shown("Loading"));
        WaitScene(LevelUtil.GetLevelName(1));
        NoErrors();
    }

    [Fact]
    public void Job06_ShopShowsPricesFailsUnpaidBuysRewardsAnAdAndCloses() {
        // The store price is set before the shop exists, so its label shows it.
        Host.SetStorePrice(IAPManager.NO_ADS, "$2.49");
        Prefs.SetTotalPoint(300);
        OpenIntermediateMenu();
        Click("ShopButton");
        Assert.True(Shown("ShopMenu"));
        Assert.Equal("$2.49", Scenes.Find("Price_" + IAPManager.NO_ADS).GetComponent<Text>().text);

        // The store is not yet set to pay, so both purchases fail and the 300 coins and the No Ads
        // button stay.
        Click("Buy_" + IAPManager.STAR_COIN_100);
        Click("Buy_" + IAPManager.NO_ADS);
        Host.Run(1);
        Assert.Equal("300", Scenes.Find("RemainStarCoin").GetComponent<Text>().text);
        Assert.False(Prefs.IsNoAdsPurchased());
        Assert.True(Shown("Buy_" + IAPManager.NO_ADS));

        // A finished reward ad closes the shop and adds 100: 300 becomes 400.
        Host.SetAdReady(true, UnityEngine.Advertisements.ShowResult.Finished);
        Click("RewardAd");
        Host.Run(1);
        Assert.False(Shown("ShopMenu"));
        Assert.Equal(400, Prefs.GetTotalPoint());

        // With the store paying, the star purchase raises 400 to 2400 on both the label and the
        // saved total.
        Host.MakeStorePayForTest(true);
        Click("ShopButton");
        Click("Buy_" + IAPManager.STAR_COIN_100);
        Host.Run(3);
        Assert.Equal(("2400", 2400), (Scenes.Find("RemainStarCoin").GetComponent<Text>().text, Prefs.GetTotalPoint()));

        Click("ShopButton");
        Click("CloseShop");
        Assert.False(Shown("ShopMenu"));
        NoErrors();
    }

    [Fact]
    public void Job07_NoAdsUnpaidShowsMessageAndAConfirmedPurchaseHidesButtonAndRecordsIt() {
        StartGame();
        // Unpaid No Ads shows a try again message, and Boss1 stays hidden until the dialog is
        // closed.
        Click("NoAdsButton");
        Host.Run(0.2f);
        Assert.Contains("try again later", DialogText());
        Assert.False(Shown("Boss1"));
        Click("MessageCenter");
        Host.Run(0.5f);
        Assert.False(Shown("MessagePanel"));
        Assert.True(Shown("Boss1"));
        Assert.False(Prefs.IsNoAdsPurchased());

        // A paid purchase hides the button, shows a confirmation and saves the purchase.
        Host.MakeStorePayForTest(true);
        Click("NoAdsButton");
        Host.Run(0.2f);
        Assert.False(Shown("NoAdsButton"));
        Assert.Contains("No Ads will be displayed", DialogText());
        Assert.True(Prefs.IsNoAdsPurchased());
        NoErrors();
    }

    [Fact]
    public void Job08_TouchSpeedChosenInMenuIsSavedAndSpeedsUpNextBattlesDrag() {
        StartGame();
        Click("TouchSpeedButton");
        Assert.True(Shown("TouchSettingMenu"));
        // Speed3 is the preselected option; isSelected is read by name through Program.Get.
        Assert.True(Program.Get<bool>(Scenes.Find("Speed3").GetComponent<SettingOptionButton>(), "isSelected"));
        Click("Speed5");
        Host.Run(0.5f);
        Assert.False(Shown("TouchSettingMenu"));
        Assert.Equal(5, Prefs.GetUserDraggingSpeedFactor());

        StartBattle(1);
        Transform crosshair = Find<CrosshairMovement>().transform;
        // The crosshair's x is recorded before a drag of ten 10 px moves.
        float before = crosshair.position.x, x = Program.ScreenX(0.5f), y = Program.ScreenY(0.5f);
        Host.PointerDown(x, y);
        Host.Step();
        for (int i = 1; i <= 10; i++) {
            Host.PointerMove(x + 10 * i, y);
            Host.Step();
        }
        Host.PointerUp();
        Host.Step();
        // 100 px at 50 px a unit, doubled at speed 5.
        Assert.Equal(4f, crosshair.position.x - before, 3);
        NoErrors();
    }

    [Fact]
    public void Job09_DialogsWithOneTwoOrThreeButtonsRunTheClickedCallbackOnce() {
        StartGame();
        MessagePanel panel = Scenes.Find("MessagePanel").GetComponent<MessagePanel>();
        // The slots count the callbacks OK, Yes, No, A, B and C in that order.
        int[] runs = new int[6];
        panel.GetBuilder().SetPositiveButton("OK", () => runs[0]++).SetMessage("one").Show();
        Assert.Equal("one", DialogText());
        Assert.True(Shown("MessageCenter") && !Shown("MessageLeft"));
        Click("MessageCenter");
        Host.Run(0.5f);
        Assert.False(Shown("MessagePanel"));

        panel.GetBuilder().SetPositiveButton("Yes", () => runs[1]++).SetNegativeButton("No", () => runs[2]++)
            .SetMessage("two").Show();
        Assert.True(Shown("MessageLeft") && Shown("MessageRight") && !Shown("MessageCenter"));
        // The right button is the negative one: the final check expects runs[2], the No callback,
        // to be 1.
        Click("MessageRight");
        Host.Run(0.5f);

        panel.GetBuilder().SetFirstButton("A", () => runs[3]++).SetSecondButton("B", () => runs[4]++)
            .SetThirdButton("C", () => runs[5]++).SetMessage("three").Show();
        Assert.True(Shown("MessageFirst") && Shown("MessageThird") && !Shown("MessageRight"));
        // The second of three buttons runs B, so runs[4] becomes 1. Every other slot stays as it
        // was, which shows that each click ran exactly one callback, once.
        Click("MessageSecond");
        Host.Run(0.5f);
        Assert.Equal(new[] { 1, 0, 1, 0, 1, 0 }, runs);
        Assert.False(Shown("MessagePanel"));
        NoErrors();
    }

    [Fact]
    public void Job10_BackKeyInBattlePausesAndAsksToQuitAndCancelResumes() {
        StartGame();
        GameController game = StartBattle(1);
        // Back pauses the game by setting timeScale to 0 and asks about quitting. The right button
        // cancels, restoring timeScale 1 with the round still running and no quit requested.
        Host.PressBack();
        Host.Step();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("MessagePanel"));
        Assert.Equal("Do you want to quit the game?", DialogText());
        Click("MessageRight");
        Host.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("MessagePanel"));
        Assert.True(game.isInGame());
        Assert.False(Host.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void Job11_PauseOffersQuitMenuAndResume() {
        StartGame();
        StartBattle(1);
        Click("PauseButton");
        Assert.Equal(0f, Time.timeScale);
        // The pause dialog's third button is Resume.
        Assert.Equal("Resume", Scenes.Find("MessageThirdLabel").GetComponent<Text>().text);
        Click("MessageThird");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("MessagePanel"));

        Click("PauseButton");
        // The first button requests quit; the host only records it, so the test goes on.
        Click("MessageFirst");
        Assert.True(Host.QuitRequested);

        Click("PauseButton");
        // The second button returns to the main menu with timeScale back at 1.
        Click("MessageSecond");
        WaitScene(Scenes.MainMenuScene);
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void Job12_AfterLevel30EndingLoadsAndStartOverResetsProgressToMenu() {
        // All 30 levels are opened and 30 saved as current, so the battle starts at the last
        // level.
        Prefs.SetLevelUnlockedTest(30);
        Prefs.SetCurrentLevel(30);
        StartGame();
        StartBattle(30);
        WinRound();
        Program.WaitFor("the finish button", () => Shown("GameFinish"), 10);
        Click("GameFinish");
        WaitScene(Scenes.EndingScene);

        // Start Over resets progress: current level 1, level 2 locked again, and level 1
        // preselected.
        Click("StartOver");
        WaitScene(Scenes.MainMenuScene);
        Assert.Equal(1, Prefs.GetCurrentLevel());
        Assert.False(Prefs.IsUnlockedLevel(2));
        Assert.Equal(1, LevelUtil.GetStartedLevel());
        Assert.True(LevelButtonOf(2).lockedOverlay.activeSelf);
        NoErrors();
    }
}
