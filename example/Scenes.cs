/*
 * Builds the game's scenes in code for Host. RegisterAll maps the five named scenes and
 * Level1..Level30 to builder methods. Each builder creates objects through Obj, which records
 * every object made outside a prefab in a shared list that Find searches newest first. Prefab
 * builds a reusable template once per static slot, hands it to Host.MakePrefab and keeps its parts
 * out of that list, so they never shadow scene objects in Find. Battle assembles controllers,
 * camera, player, input, canvas and enemies, and the public Add* methods add optional content such
 * as bosses, civilians, barrels or parachutes. Small helpers wire components, world positions,
 * hidden objects, click listeners and placeholder audio.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part for the engine scenes: each builder creates, in C#, only the objects and serialized
/// fields that the game's code looks up in that scene, with blank placeholders for art. Builders run
/// inside Host.Build (Host.RegisterScene does that), so every Awake comes after all fields are set, as
/// in Unity. Buttons get the click listeners a scene file would hold. The Add* helpers extend a battle
/// scene; call them inside the same build, after Battle.
/// </summary>
public static class Scenes {
    /// <summary>
    /// Scene names registered in RegisterAll and compared against Host.SceneName in Program.
    /// </summary>
    public const string StartupScene = "A0_Startup";
    public const string MainMenuScene = "A1_MainMenu";
    public const string GuideMenuScene = "A2_GuideMenu";
    public const string IntermediateMenuScene = "A3_IntermediateMenu";
    public const string EndingScene = "LevelEnding";
    /// <summary>
    /// Number of battle scenes registered; it also gives the menu 30 / 5 = 6 level pages and sets
    /// LevelEnding's GameController.level.
    /// </summary>
    public const int LastLevel = 30;

    /// <summary>Enemy soldiers to kill in every battle.</summary>
    public const int MissionEnemyCount = 3;
    /// <summary>
    /// Seconds given to each battle's GameController.battleTime.
    /// </summary>
    public const float BattleTime = 120f;

    /// <summary>The crosshair's place at the start of a battle; enemies stand at its depth.</summary>
    public static readonly Vector3 CrosshairStart = new Vector3(0, 2, 20);

    /// <summary>
    /// Objects made by Obj outside prefab building, in creation order. Entries that now compare
    /// equal to null are pruned on each add, so destroyed objects from earlier scenes do not pile
    /// up.
    /// </summary>
    private static readonly List<GameObject> named = new List<GameObject>();
    /// <summary>
    /// True while a Prefab build runs, so Obj leaves template parts out of named.
    /// </summary>
    private static bool buildingPrefab;
    /// <summary>
    /// Template slots, null until first use and then reused by every later build that asks for the
    /// same slot. explosionPrefab, for example, serves both rocket templates and the grenade.
    /// </summary>
    private static GameObject levelButtonPrefab, coinPrefab, soldierPrefab, droidPrefab, tankPrefab, planePrefab;
    private static GameObject playerRocketPrefab, enemyRocketPrefab, enemyGrenadePrefab, pickupPrefab, civilianPrefab;
    private static GameObject fixedWeaponPrefab, explosionPrefab, effectPrefab;
    private static GameObject turretPrefab, helicopterPrefab, combatPlanePrefab, parachutePrefab;

    /// <summary>Registers every scene name the game loads with its builder.</summary>
    public static void RegisterAll() {
        Host.RegisterScene(StartupScene, Startup);
        Host.RegisterScene(MainMenuScene, MainMenu);
        Host.RegisterScene(GuideMenuScene, GuideMenu);
        Host.RegisterScene(IntermediateMenuScene, IntermediateMenu);
        Host.RegisterScene(EndingScene, LevelEnding);
        for (int level = 1; level <= LastLevel; level++) {
            // The copy matters: a for loop has one variable for all iterations, so capturing level
            // itself would make every builder see 31 once the loop ends.
            int thisLevel = level;
            Host.RegisterScene(LevelUtil.GetLevelName(level), () => Battle(thisLevel));
        }
    }

    /// <summary>The newest live scene object of that name made by a builder, or null.</summary>
    public static GameObject Find(string name) {
        // Newest first, so an object name that occurs more than once (each menu's own "Loading",
        // each weapon's "AutoShotSound") resolves to the one created last. Null entries are
        // skipped.
        for (int i = named.Count - 1; i >= 0; i--) {
            if (named[i] != null && named[i].name == name) {
                return named[i];
            }
        }
        return null;
    }

    // ---- The startup scene: the managers kept across scenes; StartupManager then opens the menu.

    public static void Startup() {
        // All five components share one Managers object. Program's StartGame checks that LevelUtil
        // and IAPManager still exist once the menu has loaded.
        GameObject managers = Obj("Managers");
        managers.AddComponent<DontDestroy>();
        managers.AddComponent<LevelUtil>();
        managers.AddComponent<AdManager>();
        managers.AddComponent<IAPManager>();
        managers.AddComponent<ApplicationController>();
        Obj("Localization").AddComponent<LocalizationManager>();
        Obj("Startup").AddComponent<StartupManager>();
    }

    // ---- A1_MainMenu: level pages and Go, no-ads and restore, touch speed, back key.

    public static void MainMenu() {
        // Built first so NoAdsManager and the back-button interceptor can be handed the same
        // panel.
        MessagePanel messagePanel = AddMessagePanel();

        GameObject pageRoot = Obj("LevelPages");
        LevelPageView pageView = pageRoot.AddComponent<LevelPageView>();
        // Hide positions are world points: left at x = −20, centre at the origin, right at x =
        // +20.
        pageView.leftPositionForHide = At(Obj("LeftPosition", pageRoot), -20, 0, 0).transform;
        pageView.centerPositionForHide = Obj("CenterPosition", pageRoot).transform;
        pageView.rightPositionForHide = At(Obj("RightPosition", pageRoot), 20, 0, 0).transform;
        // 30 levels / 5 = 6 pages, each with a boss object. The same page transforms become
        // LevelSelectManager's grid panels below.
        int pageCount = LastLevel / 5;
        pageView.pages = new Transform[pageCount];
        pageView.bossObjects = new GameObject[pageCount];
        for (int i = 0; i < pageCount; i++) {
            pageView.pages[i] = Obj("Page" + (i + 1), pageRoot).transform;
            pageView.bossObjects[i] = Obj("Boss" + (i + 1), pageRoot);
        }
        // The page buttons get the page view's own move methods as their second click action.
        pageView.prevLevelButton = PageButton("PrevPage", pageView.MoveToPrevPage);
        pageView.nextLevelButton = PageButton("NextPage", pageView.MoveToNextPage);

        LevelSelectManager levelSelect = Obj("LevelSelect").AddComponent<LevelSelectManager>();
        // The level button template is built once into levelButtonPrefab and reused on later menu
        // builds.
        levelSelect.buttonPrefab = Prefab(ref levelButtonPrefab, LevelButtonPrefab);
        levelSelect.gridPanels = pageView.pages;
        levelSelect.loading = Hidden(Obj("Loading"));
        levelSelect.loadingProgressImage = Add<Image>(levelSelect.loading, "LoadingProgress");
        // No parent, so Go sits at the scene root; Program finds it by this name.
        Btn(null, "Go", levelSelect.OnGoButtonClicked);

        NoAdsManager noAds = Obj("NoAds").AddComponent<NoAdsManager>();
        noAds.messagePanel = messagePanel;
        noAds.levelPageView = pageView;
        // Btn attaches the click listener, then NoAdsButton is added to the same object, so the
        // button both calls BuyNoAds and carries that component.
        noAds.noAdsButton = Btn(null, "NoAdsButton", noAds.BuyNoAds).gameObject.AddComponent<NoAdsButton>();
        noAds.restoreButton = Btn(null, "RestoreButton", noAds.Restore).gameObject.AddComponent<RestoreButton>();

        GameObject settingMenu = Hidden(Obj("TouchSettingMenu"));
        TouchSettingMenu touchSettingMenu = settingMenu.AddComponent<TouchSettingMenu>();
        // Five speed options, Speed1..Speed5, each a labelled button with a SettingOptionButton;
        // the menu itself starts hidden.
        touchSettingMenu.optionButtons = new SettingOptionButton[5];
        for (int i = 0; i < 5; i++) {
            GameObject option = TextBtn(settingMenu, "Speed" + (i + 1), null);
            touchSettingMenu.optionButtons[i] = option.AddComponent<SettingOptionButton>();
        }
        // TouchSpeedButton gets no listener from Btn, only the menu reference.
        Btn(null, "TouchSpeedButton", null).gameObject.AddComponent<TouchSpeedButton>().touchSettingMenu = touchSettingMenu;

        // The page view is passed as a BackButtonHandleBehavior, so LevelPageView must be one for
        // this to compile; ShopManager and GameController are passed the same way below.
        AddBackButtonInterceptor(pageView, messagePanel);
    }

    /// <summary>
    /// The listener calls MyButton.OnClick before the page move, so the button's own click handling
    /// comes first.
    /// </summary>
    private static MyButton PageButton(string name, Action move) {
        Button button = Btn(null, name, null);
        button.gameObject.AddComponent<Image>();
        MyButton myButton = button.gameObject.AddComponent<MyButton>();
        myButton.enableSprite = new Sprite();
        myButton.disableSprite = new Sprite();
        myButton.clickSoundClip = Clip();
        button.onClick.AddListener(() => { myButton.OnClick(); move(); });
        return myButton;
    }

    /// <summary>
    /// Runs under Prefab, so none of these parts enter named. The boss image starts hidden, while
    /// the locked overlay and locked image stay active.
    /// </summary>
    private static GameObject LevelButtonPrefab() {
        GameObject go = Obj("LevelButton");
        go.AddComponent<Button>();
        LevelButton levelButton = go.AddComponent<LevelButton>();
        levelButton.backgroundImage = go.AddComponent<Image>();
        levelButton.normalSprite = new Sprite();
        levelButton.selectedSprite = new Sprite();
        levelButton.levelText = Add<Text>(go, "LevelNumber");
        levelButton.bossImage = Add<Image>(go, "BossImage");
        levelButton.bossImage.gameObject.SetActive(false);
        levelButton.lockedOverlay = Obj("LockedOverlay", go);
        levelButton.lockedImage = Obj("LockedImage", go);
        return go;
    }

    // ---- A2_GuideMenu: the controls guide (drag, taps, hold, each with Got It), then the level.

    public static void GuideMenu() {
        // This panel is the hint dialog that Program waits for and closes with its centre button.
        MessagePanel messagePanel = AddMessagePanel();
        GameObject guide = Obj("Guide");
        GuideController guideController = guide.AddComponent<GuideController>();
        // GuideController and ControlGuidePanel share the Guide object. The shoot images start
        // hidden, and there is a single AutoShootImage.
        ControlGuidePanel guidePanel = guide.AddComponent<ControlGuidePanel>();
        guideController.crosshairImage = Obj("GuideCrosshair", guide);
        guideController.singleShootImage = Hidden(Obj("SingleShootImage", guide));
        guideController.autoShootImages = new AutoShootImage[] {
            Hidden(Obj("AutoShootImage", guide)).AddComponent<AutoShootImage>()
        };
        guideController.oneShotAudioSource = Audio(Obj("OneShotSound", guide));
        guideController.autoShotAudioSource = Audio(Obj("AutoShotSound", guide));
        // GotIt gets no listener and starts active, so whether it shows is left to the game's
        // code.
        guidePanel.gotItButton = Btn(guide, "GotIt", null).gameObject;
        guidePanel.loadingObject = Hidden(Obj("Loading", guide));
        guidePanel.progressImage = Add<Image>(guidePanel.loadingObject, "LoadingProgress");
        Obj("GuideMessage").AddComponent<GuideMessage>().messagePanel = messagePanel;
        // The guide scene's interceptor has no handler, only the message panel.
        AddBackButtonInterceptor(null, messagePanel);
    }

    // ---- A3_IntermediateMenu: load ammunition with star coins (or the shop opens), then the level.

    public static void IntermediateMenu() {
        MessagePanel messagePanel = AddMessagePanel();
        // WeaponManager, a BaseBehavior, registers with the scene's GameController.
        Obj("GameController").AddComponent<GameController>();
        Obj("WeaponManager").AddComponent<WeaponManager>();

        GameObject shopRoot = Obj("Shop");
        ShopManager shop = shopRoot.AddComponent<ShopManager>();
        shop.messagePanel = messagePanel;
        // The AudioSource goes on the shop object itself.
        shop.clickAudio = Audio(shopRoot);
        shop.remainStarCoinText = Add<Text>(shopRoot, "RemainStarCoin");
        shop.purchaseEffect = Add<ParticleSystem>(shopRoot, "PurchaseEffect");
        shop.purchaseEffect.gameObject.SetActive(false);
        StarCoinChargeAnimation charge = Add<StarCoinChargeAnimation>(shopRoot, "StarCoinCharge");
        // The charge animation writes to the shop's coin Text, not a Text of its own.
        charge.starCoinAmountText = shop.remainStarCoinText;
        charge.starCoinImageAnimation = Add<ImagePumpingScaleAnimation>(shopRoot, "StarCoinImage");
        charge.coinAudio = Audio(charge.gameObject);
        shop.starCoinChargeAnimation = charge;
        Btn(null, "ShopButton", shop.ShowShopMenu);
        GameObject menu = Hidden(Obj("ShopMenu"));
        shop.shopMenu = menu.AddComponent<ShopUI>();
        // Parallel arrays: index i pairs a product id with its buy handler. The price texts are
        // stored in the same order, so both arrays must keep the same length and order.
        string[] products = { IAPManager.STAR_COIN_100, IAPManager.STAR_COIN_200, IAPManager.STAR_COIN_300, IAPManager.NO_ADS };
        Action[] buys = { shop.OnClickBuyStarCoin100, shop.OnClickBuyStarCoin200, shop.OnClickBuyStarCoin300, shop.OnClickBuyNoAds };
        shop.shopMenu.iapPriceTextList = new IAPPriceText[products.Length];
        for (int i = 0; i < products.Length; i++) {
            Button buy = Btn(menu, "Buy_" + products[i], buys[i]);
            Text price = Add<Text>(buy.gameObject, "Price_" + products[i]);
            IAPPriceText priceText = price.gameObject.AddComponent<IAPPriceText>();
            priceText.productId = products[i];
            shop.shopMenu.iapPriceTextList[i] = priceText;
        }
        // Searched right after the loop, so the newest "Buy_" + NO_ADS object is the button just
        // made.
        shop.noAdsButton = Find("Buy_" + IAPManager.NO_ADS);
        Btn(menu, "RewardAd", shop.ShowRewardAd);
        Btn(menu, "CloseShop", shop.HideMenu);

        LoadAmmunitionSceneManager sceneManager = Obj("AmmunitionMenu").AddComponent<LoadAmmunitionSceneManager>();
        sceneManager.messagePanel = messagePanel;
        sceneManager.loading = Hidden(Obj("Loading"));
        sceneManager.loadingProgressImage = Add<Image>(sceneManager.loading, "LoadingProgress");
        Btn(null, "StartBattle", sceneManager.StartBattleLevel);
        // The shop and both loaders share the one coin label.
        LoadAmmunition minigun = AmmunitionLoader(WeaponType.Minigun, 100, 20, shop.remainStarCoinText);
        // Minigun: 100 star coins for 20 bullets; RPG: 100 star coins for 5.
        LoadAmmunition rpg = AmmunitionLoader(WeaponType.RPG, 100, 5, shop.remainStarCoinText);
        // Names come from the enum, as in "LoadRPG". Both loaders must already exist for these
        // lookups, which is why this follows the two AmmunitionLoader calls.
        minigun.otherWeaponLoadButton = Find("Load" + WeaponType.RPG).GetComponent<Button>();
        rpg.otherWeaponLoadButton = Find("Load" + WeaponType.Minigun).GetComponent<Button>();

        AddBackButtonInterceptor(shop, messagePanel);
    }

    /// <summary>
    /// Every child name carries the weapon type, so the two loaders' parts stay apart in Find.
    /// </summary>
    private static LoadAmmunition AmmunitionLoader(WeaponType type, int starCoins, int bullets, Text coinLabel) {
        GameObject go = Obj("Ammunition" + type);
        LoadAmmunition loader = go.AddComponent<LoadAmmunition>();
        loader.weaponType = type;
        loader.ONE_TIME_SPEND_STARCOIN_COUNT = starCoins;
        loader.ONE_TIME_LOAD_BULLET_COUNT = bullets;
        loader.remainStarCoinText = coinLabel;
        loader.oneTimeSpendStarCoinText = Add<Text>(go, "SpendStarCoin" + type);
        loader.oneTimeLoadBulletCountText = Add<Text>(go, "LoadBulletCount" + type);
        loader.loadedBulletCountText = Add<Text>(go, "LoadedBulletCount" + type);
        loader.loadingSound = Audio(go);
        loader.weaponImageAnimation = Add<ImagePumpingScaleAnimation>(go, "WeaponImage" + type);
        GameObject spend = Obj("StarCoinSpend" + type, go);
        // RectTransform is added before the spend animation, and the spend object doubles as the
        // coin container.
        spend.AddComponent<RectTransform>();
        loader.starCoinSpendAnimation = spend.AddComponent<StarCoinSpendAnimation>();
        loader.starCoinSpendAnimation.starCoinContainer = spend.transform;
        // The coin template goes into the shared coinPrefab slot, so the second loader reuses what
        // the first built.
        loader.starCoinSpendAnimation.starCoinImagePrefab = Prefab(ref coinPrefab, () => {
            GameObject coin = Obj("StarCoinImage");
            coin.AddComponent<RectTransform>();
            return coin;
        });
        Btn(go, "Load" + type, loader.StartLoadAmmunition);
        return loader;
    }

    // ---- LevelEnding: after level 30; start over resets progress and opens the menu.

    public static void LevelEnding() {
        // LevelEnding's controller is set to the last level; the StartOver button calls its
        // StartOver.
        GameController gameController = Obj("GameController").AddComponent<GameController>();
        gameController.level = LastLevel;
        Btn(null, "StartOver", gameController.StartOver);
    }

    // ---- Level1..Level30: one battle (camera, player and weapons, touch input, canvas, enemy soldiers).

    public static void Battle(int level) {
        // The start/end panel's slide clips end with these animation events.
        Host.RegisterAnimationEvent("SlideOutPanel", "OnPanelSlideOut");
        Host.RegisterAnimationEvent("SlideInPanel", "OnPanelSlideIn");

        // The controller is created first and given the level, the battle time and its timeout and
        // win sounds.
        GameObject game = Obj("GameController");
        GameController gameController = game.AddComponent<GameController>();
        gameController.level = level;
        gameController.battleTime = BattleTime;
        gameController.timeoutSound = Audio(Obj("TimeoutSound", game));
        gameController.winSound = Audio(Obj("WinSound", game));
        Obj("GamePointManager").AddComponent<GamePointManager>();
        GameObject music = Obj("BackgroundSound");
        Audio(music);
        music.AddComponent<BackgroundSoundManager>();
        Obj("WeaponManager").AddComponent<WeaponManager>();

        // The camera starts at (0,2,−10), the same spot as the in-battle holder; the pre-battle
        // holder is at (0,3,−12). The MainCamera tag is what Camera.main looks for, which
        // Program.AimAt uses.
        GameObject cameraObject = At(Obj("MainCamera"), 0, 2, -10);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>().fieldOfView = 26;
        Audio(cameraObject);
        cameraObject.AddComponent<CameraShake>();
        CameraController cameraController = cameraObject.AddComponent<CameraController>();
        cameraController.positionHolderBeforeBattle = At(Obj("CameraBeforeBattle"), 0, 3, -12).transform;
        cameraController.positionHolderInBattle = At(Obj("CameraInBattle"), 0, 2, -10).transform;

        // AimAt reads this object's z (20) to project targets onto the crosshair's depth.
        GameObject crosshair = At(Obj("Crosshair"), CrosshairStart.x, CrosshairStart.y, CrosshairStart.z);
        crosshair.AddComponent<SpriteRenderer>();
        crosshair.AddComponent<ImagePumpingScaleAnimation>();
        CrosshairMovement crosshairMovement = crosshair.AddComponent<CrosshairMovement>();
        crosshairMovement.normalCrosshair = new Sprite();
        crosshairMovement.zoomInCrosshair = new Sprite();
        crosshairMovement.bulletProgressImage = Add<Image>(crosshair, "BulletProgress");

        AddPlayer();

        GameObject input = Obj("TouchInput");
        input.AddComponent<TouchController>();
        input.AddComponent<PinchZoomController>().zoomAudioSource = Audio(input);

        // AddCanvas returns the panel so the back-button interceptor can use the same one.
        MessagePanel messagePanel = AddCanvas();
        AddWeaponButtons();
        // Three star pickups: two at height 6 to the sides at z 20, one higher and deeper at
        // (0,7,22).
        AddPickups<StarPickupAction>("StarPickups", new Vector3(-6, 6, 20), new Vector3(6, 6, 20), new Vector3(0, 7, 22));
        AddEnemySoldiers();
        AddBackButtonInterceptor(gameController, messagePanel);
    }

    private static void AddPlayer() {
        // Player root at (0,0,−10). At sets world positions, so the enemy aim points (0,1.5,−10)
        // and (0,1,−9) are world points, not offsets.
        GameObject playerObject = At(Obj("Player"), 0, 0, -10);
        playerObject.tag = "Player";
        Player player = playerObject.AddComponent<Player>();
        playerObject.AddComponent<PlayerHealth>();
        player.positionForEnemy = At(Obj("PositionForEnemy", playerObject), 0, 1.5f, -10).transform;
        player.positionForEnemyRPG = At(Obj("PositionForEnemyRPG", playerObject), 0, 1f, -9).transform;
        // What enemy rockets and grenades hit.
        GameObject wall = Obj("PlayerWall", playerObject);
        // The box is centred 1.5 up and 1 forward of the player and sized 6×4×1, on the layer
        // named PlayerWall.
        wall.layer = LayerMask.NameToLayer("PlayerWall");
        BoxCollider wallCollider = wall.AddComponent<BoxCollider>();
        wallCollider.center = new Vector3(0, 1.5f, 1);
        wallCollider.size = new Vector3(6, 4, 1);

        // The weapon holder is at (0,1.5,−9.5), half a unit in front of the player.
        GameObject weapons = At(Obj("Weapons", playerObject), 0, 1.5f, -9.5f);
        PlayerShoot playerShoot = weapons.AddComponent<PlayerShoot>();
        // The hit-impact particle sits at the scene root, not under the weapons, and starts
        // hidden.
        playerShoot.hitImpactParticle = Add<ParticleSystem>(null, "HitImpact");
        playerShoot.hitImpactParticle.gameObject.SetActive(false);
        WeaponSwitcher weaponSwitcher = weapons.AddComponent<WeaponSwitcher>();
        AK ak = PlayerWeapon<AK>(weapons);
        MiniGun minigun = PlayerWeapon<MiniGun>(weapons);
        minigun.autoShotAudioSource = Audio(Obj("AutoShotSound", minigun.gameObject));
        minigun.autoBulletTracer = Add<ParticleSystem>(minigun.gameObject, "AutoBulletTracer");
        RPG rpg = PlayerWeapon<RPG>(weapons);
        // The RPG fires through a Rocket child. Player rockets use the RocketHead template in
        // playerRocketPrefab, apart from the enemy rocket slot.
        RocketFire rocketFire = Add<RocketFire>(rpg.gameObject, "Rocket");
        rocketFire.rocketPrefab = Prefab(ref playerRocketPrefab, () => RocketPrefab<RocketHead>("Rocket"));
        // Ordered by WeaponType.
        weaponSwitcher.weapons = new Weapon[] { ak, minigun, rpg };
    }

    private static T PlayerWeapon<T>(GameObject weapons) where T : Weapon {
        // Each weapon is a child named after its class (AK, MiniGun, RPG), tagged Weapon, with its
        // own shot audio, muzzle flash and bullet tracer.
        T weapon = Add<T>(weapons, typeof(T).Name);
        weapon.gameObject.tag = "Weapon";
        weapon.oneShotAudioSource = Audio(weapon.gameObject);
        weapon.muzzleFlash = Add<ParticleSystem>(weapon.gameObject, "MuzzleFlash");
        weapon.bulletTracer = Add<ParticleSystem>(weapon.gameObject, "BulletTracer");
        return weapon;
    }

    /// <summary>The battle canvas with what CanvasProvider hands out; returns its message panel.</summary>
    private static MessagePanel AddCanvas() {
        GameObject canvas = Obj("Canvas");
        CanvasProvider canvasProvider = canvas.AddComponent<CanvasProvider>();
        // The timer and enemy count are found through their tags, as Program does with
        // FindGameObjectWithTag, so each tag sits on its own Text object.
        Text timer = Add<Text>(canvas, "TimerText");
        timer.gameObject.tag = "TimerText";
        Text enemyCount = Add<Text>(canvas, "EnemyCountText");
        enemyCount.gameObject.tag = "EnemyCountText";
        canvasProvider.bossCountText = Add<Text>(Hidden(Obj("BossCountPanel", canvas)), "BossCountText");
        // The pause button carries GotoLevelMenuButton with no listener from Btn.
        Btn(canvas, "PauseButton", null).gameObject.AddComponent<GotoLevelMenuButton>();
        Button zoomButton = Btn(canvas, "ZoomButton", null);
        ZoomButton zoom = zoomButton.gameObject.AddComponent<ZoomButton>();
        zoom.buttonImage = zoomButton.gameObject.AddComponent<Image>();
        zoom.dayzoomInSprite = new Sprite();
        zoom.nightZoomInSprite = new Sprite();
        zoom.zoomOutSprite = new Sprite();
        // The zoom overlay and the loading image start hidden; the overlay is scaled 3×3 in x and
        // y.
        canvasProvider.zoomScopeOverlay = Hidden(Obj("ZoomScopeOverlay", canvas)).AddComponent<ZoomScopeOverlay>();
        canvasProvider.zoomScopeOverlay.transform.localScale = new Vector3(3, 3, 1);
        canvasProvider.loadingImage = Hidden(Obj("Loading", canvas)).AddComponent<LoadingImage>();
        canvasProvider.loadingImage.loadingProgress = Add<Image>(canvasProvider.loadingImage.gameObject, "LoadingProgress");
        // The message panel is built at the scene root, not under the canvas, because
        // AddMessagePanel takes no parent.
        canvasProvider.messagePanel = AddMessagePanel();
        canvasProvider.startEndPanel = AddStartEndPanel(canvas);
        return canvasProvider.messagePanel;
    }

    private static StartEndPanel AddStartEndPanel(GameObject canvas) {
        GameObject go = Obj("StartEndPanel", canvas);
        // The Animator plays the slide clips whose end events Battle registers.
        go.AddComponent<Animator>();
        GameStartDisplayController start = go.AddComponent<GameStartDisplayController>();
        StartEndPanel panel = go.AddComponent<StartEndPanel>();
        // All start texts start hidden, and so does the Start button, which Program waits to see.
        start.titleText = HiddenText(go, "Title");
        start.enemyCountText = HiddenText(go, "EnemyCount");
        start.enemyCountWithBossText = HiddenText(go, "EnemyCountWithBoss");
        start.bossCountText = HiddenText(go, "BossCount");
        start.timeText = HiddenText(go, "Time");
        start.revivalCountdownText = HiddenText(go, "RevivalCountdown");
        start.startButton = Btn(go, "StartButton", panel.OnStartButtonClicked);
        start.startButton.gameObject.SetActive(false);
        start.audioSource = Audio(go);
        panel.previousLevelButton = Btn(go, "PreviousLevelButton", null);
        panel.loadingObject = Hidden(Obj("NextLevelLoading", go));
        // The next-level loading image is tagged LoadingImage inside a hidden loading object.
        Add<Image>(panel.loadingObject, "NextLevelLoadingImage").gameObject.tag = "LoadingImage";

        // The end display starts hidden. Fail and complete rows share the panel's retry and menu
        // handlers, and CompleteNext and GameFinish both call OnNextButtonClicked.
        GameObject endObject = Hidden(Obj("GameEnd", go));
        GameEndDisplayController end = endObject.AddComponent<GameEndDisplayController>();
        panel.gameEndDisplayController = end;
        end.audioSource = Audio(endObject);
        end.endTitleText = HiddenText(endObject, "EndTitle");
        end.timePoint = Bonus(endObject, "TimeBonus");
        end.lifePoint = Bonus(endObject, "LifeBonus");
        end.totalPoint = Bonus(endObject, "TotalPoint");
        end.failRetryButton = HiddenBtn(endObject, "FailRetry", panel.OnRetryButtonClicked);
        end.failMenuButton = HiddenBtn(endObject, "FailMenu", panel.OnMenuButtonClicked);
        end.failReviveButton = HiddenBtn(endObject, "FailRevive", panel.OnReviveButtonClicked);
        // The revive progress image sits under the FailRevive button.
        end.reviveProgressImage = Add<Image>(end.failReviveButton.gameObject, "ReviveProgress").gameObject.AddComponent<ProgressImage>();
        end.completeRetryButton = HiddenBtn(endObject, "CompleteRetry", panel.OnRetryButtonClicked);
        end.completeMenuButton = HiddenBtn(endObject, "CompleteMenu", panel.OnMenuButtonClicked);
        end.completeNextButton = HiddenBtn(endObject, "CompleteNext", panel.OnNextButtonClicked);
        end.gameFinishButton = HiddenBtn(endObject, "GameFinish", panel.OnNextButtonClicked);
        return panel;
    }

    private static BonusTextWithAnimation Bonus(GameObject parent, string name) {
        // Each row has two Texts named after it, such as TimeBonusRecord and TimeBonusPoint, and
        // starts hidden.
        BonusTextWithAnimation bonus = Add<BonusTextWithAnimation>(parent, name);
        bonus.recordText = Add<Text>(bonus.gameObject, name + "Record");
        bonus.pointText = Add<Text>(bonus.gameObject, name + "Point");
        bonus.gameObject.SetActive(false);
        return bonus;
    }

    /// <summary>A weapon button per weapon and a load button for each loadable one (hidden when zoomed).</summary>
    private static void AddWeaponButtons() {
        GameObject panel = Obj("WeaponButtons");
        // The whole panel carries the InvisibleWhenZoom tag.
        panel.tag = "InvisibleWhenZoom";
        WeaponType[] types = { WeaponType.AK, WeaponType.Minigun, WeaponType.RPG };
        // Parallel to types: AK 1, Minigun 40, RPG 10 as MAX_LOAD_COUNT.
        int[] maxLoads = { 1, 40, 10 };
        for (int i = 0; i < types.Length; i++) {
            WeaponButton button = Add<WeaponButton>(panel, "WeaponButton" + types[i]);
            button.weaponType = types[i];
            button.MAX_LOAD_COUNT = maxLoads[i];
            button.backImage = Add<Image>(button.gameObject, "Back" + types[i]);
            button.weaponImage = Add<Image>(button.gameObject, "Weapon" + types[i]);
            button.frameImage = Add<Image>(button.gameObject, "Frame" + types[i]);
            button.remainBulletCountText = Add<Text>(button.gameObject, "RemainBullets" + types[i]);
            button.remainImage = Add<Image>(button.gameObject, "RemainGauge" + types[i]);
            button.clickAudio = Audio(button.gameObject);
            button.defaultOverlaySprite = new Sprite();
            button.selectedOverlaySprite = new Sprite();
            button.defaultFrameSprite = new Sprite();
            button.selectedFrameSprite = new Sprite();
            // AK gets no load button, so only Minigun and RPG get a WeaponLoadButton linked to
            // their weapon button.
            if (types[i] == WeaponType.AK) {
                continue;
            }
            WeaponLoadButton load = Add<WeaponLoadButton>(panel, "WeaponLoadButton" + types[i]);
            load.gameObject.AddComponent<Image>();
            load.weaponType = types[i];
            load.weaponButton = button;
            load.dimmedImage = Add<Image>(load.gameObject, "Dimmed" + types[i]);
            load.needStartPointText = Add<Text>(load.gameObject, "NeedStars" + types[i]);
            load.clickAudio = Audio(load.gameObject);
        }
    }

    /// <summary>The enemy soldiers: a manager, a spawner and three spawn points, each with a short path.</summary>
    private static void AddEnemySoldiers() {
        EnemySoldierManager manager = Obj("EnemySoldierManager").AddComponent<EnemySoldierManager>();
        manager.missionEnemyCount = MissionEnemyCount;
        GameObject spawnerObject = Obj("EnemySoldierSpawner");
        EnemySoldierSpawner spawner = spawnerObject.AddComponent<EnemySoldierSpawner>();
        manager.enemySoldierSpawner = spawner;
        spawner.spawnPrefab = Prefab(ref soldierPrefab, () => SoldierPrefab<EnemySoldier>("EnemySoldier"));
        spawner.spawnSetting = new EnemySpawnSetting();
        // Spawns come every 1 to 2 s with at most 2 soldiers on screen. Each soldier idles 2 to 3
        // s and loads 2 to 3 s per attack, up to 2 attacks.
        spawner.spawnSetting.min_spawn_interval = 1f;
        spawner.spawnSetting.max_spawn_interval = 2f;
        spawner.spawnSetting.max_enemy_count_on_screen = 2;
        spawner.attackSetting = new EnemyAttackSetting();
        spawner.attackSetting.soldier_shoot_idle_min_time = 2f;
        spawner.attackSetting.soldier_shoot_idle_max_time = 3f;
        spawner.attackSetting.soldier_shoot_loading_min_time = 2f;
        spawner.attackSetting.soldier_shoot_loading_max_time = 3f;
        spawner.attackSetting.soldier_max_attack_count = 2;
        // Parallel arrays. Spawns at (−12,0,20), (12,0,20) and (0,0,30) run to (−5,0,20), (5,0,20)
        // and (0,0,20). Every stop is at z 20, the crosshair's depth.
        Vector3[] starts = { new Vector3(-12, 0, 20), new Vector3(12, 0, 20), new Vector3(0, 0, 30) };
        Vector3[] stops = { new Vector3(-5, 0, 20), new Vector3(5, 0, 20), new Vector3(0, 0, 20) };
        spawner.spawnInfos = new EnemySpawnInfo[starts.Length];
        for (int i = 0; i < starts.Length; i++) {
            EnemySpawnInfo info = At(Obj("SpawnPoint" + (i + 1), spawnerObject), starts[i].x, starts[i].y, starts[i].z)
                .AddComponent<EnemySpawnInfo>();
            // Each path has just one point, the spot where that soldier stops.
            info.movePathList = new EnemyWayPointHolder[] { Path("Path" + (i + 1), stops[i]) };
            spawner.spawnInfos[i] = info;
        }
    }

    /// <summary>
    /// Parachutes (for the tests): every enemy soldier drops in from that height over its spawn point,
    /// hanging under the canopy, lands on the ground (Environment) and runs its path from there.
    /// </summary>
    public static void AddParachutes(float height) {
        // The spawner is found by name, so this must run in a battle build after AddEnemySoldiers;
        // elsewhere Find returns null and the GetComponent call throws.
        Obj("Environment").AddComponent<Environment>();
        EnemySoldierSpawner spawner = Find("EnemySoldierSpawner").GetComponent<EnemySoldierSpawner>();
        spawner.parachutePrefab = Prefab(ref parachutePrefab, () => {
            GameObject go = Obj("Parachute");
            go.AddComponent<Parachute>();
            Obj("Canopy", go).AddComponent<MeshRenderer>().gameObject.AddComponent<ParachuteRenderer>();
            // The EnemyHolder child is tagged so the code that drops the soldier can find the slot
            // under the canopy.
            Obj("EnemyHolder", go).tag = "EnemyHolder";
            return go;
        });
        foreach (EnemySpawnInfo info in spawner.spawnInfos) {
            info.fallFromParachute = true;
            // Each spawn point moves straight up by height, keeping its x and z.
            info.transform.position += Vector3.up * height;
        }
    }

    /// <summary>An enemy path through the given points (the last one is where the enemy shoots).</summary>
    public static EnemyWayPointHolder Path(string name, params Vector3[] points) {
        // Points are children named name + "Point1", "Point2", and so on, in the order given; the
        // holder component is added after them.
        GameObject holder = Obj(name);
        for (int i = 0; i < points.Length; i++) {
            At(Obj(name + "Point" + (i + 1), holder), points[i].x, points[i].y, points[i].z).AddComponent<EnemyWayPoint>();
        }
        return holder.AddComponent<EnemyWayPointHolder>();
    }

    /// <summary>
    /// An enemy soldier (or droid): body and head colliders on the Shootable layer, health, movement,
    /// attack bar, and the four enemy weapons ordered by WeaponType.
    /// </summary>
    private static GameObject SoldierPrefab<T>(string name) where T : EnemySoldier {
        GameObject root = Obj(name);
        root.layer = LayerMask.NameToLayer("Shootable");
        BoxCollider body = root.AddComponent<BoxCollider>();
        // The body box spans y 0 to 1.6, and the 0.5 head box centred at 1.85 spans 1.6 to 2.1, so
        // the head sits on top of the body without overlapping it.
        body.center = new Vector3(0, 0.8f, 0);
        body.size = new Vector3(0.8f, 1.6f, 0.6f);
        root.AddComponent<Animator>();
        T soldier = root.AddComponent<T>();
        root.AddComponent<EnemyHealth>();
        root.AddComponent<EnemySoldierMovement>();
        root.AddComponent<EnemyProgress>().attackTimeProgressImage = Add<Image>(root, "AttackProgress");
        GameObject head = Obj("Head", root);
        head.transform.localPosition = new Vector3(0, 1.85f, 0);
        // The head takes the root's Shootable layer, and both colliders are listed as bullet
        // colliders.
        head.layer = root.layer;
        BoxCollider headCollider = head.AddComponent<BoxCollider>();
        headCollider.size = new Vector3(0.5f, 0.5f, 0.5f);
        head.AddComponent<EnemySoldierHead>();
        soldier.bulletColliders = new Collider[] { body, headCollider };
        soldier.normalAppearance = Add<EnemyAppearance>(root, "Appearance");
        soldier.rocketAppearance = Add<EnemyAppearance>(root, "RocketAppearance");
        soldier.dieParticle = Add<ParticleSystem>(root, "DieParticle");
        soldier.dieSound = Audio(root);

        GameObject weapons = Obj("Weapons", root);
        // Enemy guns sit 1.3 up and 0.4 forward of the soldier's root.
        weapons.transform.localPosition = new Vector3(0, 1.3f, 0.4f);
        weapons.AddComponent<EnemySoldierShoot>();
        EnemyWeaponSwitcher switcher = weapons.AddComponent<EnemyWeaponSwitcher>();
        EnemyAK ak = EnemyGun<EnemyAK>(weapons);
        EnemyMinigun minigun = EnemyGun<EnemyMinigun>(weapons);
        EnemyRPG rpg = EnemyGun<EnemyRPG>(weapons);
        // Enemy rockets use EnemyRocketHead through their own enemyRocketPrefab slot.
        Add<RocketFire>(rpg.gameObject, "EnemyRocketFire").rocketPrefab =
            Prefab(ref enemyRocketPrefab, () => RocketPrefab<EnemyRocketHead>("EnemyRocket"));
        EnemyGrenadeWeapon grenade = EnemyGun<EnemyGrenadeWeapon>(weapons);
        grenade.grenadeStartPosition = Obj("GrenadeStart", grenade.gameObject).transform;
        grenade.grenadeThrow = grenade.gameObject.AddComponent<GrenadeThrow>();
        grenade.grenadeThrow.grenadePrefab = Prefab(ref enemyGrenadePrefab, EnemyGrenadePrefab);
        switcher.weapons = new EnemyWeapon[] { ak, minigun, rpg, grenade };
        return root;
    }

    private static T EnemyGun<T>(GameObject weapons) where T : EnemyWeapon {
        // Each enemy weapon gets a muzzle flash, shot audio on itself, auto-shot audio on an
        // AutoShotSound child, and a Light.
        T weapon = Add<T>(weapons, typeof(T).Name);
        weapon.muzzleFlash = Add<ParticleSystem>(weapon.gameObject, "MuzzleFlash");
        weapon.oneShotAudioSource = Audio(weapon.gameObject);
        weapon.autoShotAudioSource = Audio(Obj("AutoShotSound", weapon.gameObject));
        weapon.gunLight = weapon.gameObject.AddComponent<Light>();
        return weapon;
    }

    /// <summary>A rocket: a small trigger that explodes on contact with what its class aims at.</summary>
    private static GameObject RocketPrefab<T>(string name) where T : RocketHead {
        GameObject go = Obj(name);
        // A 0.3×0.3×0.8 trigger box. The explosion particle comes from the explosionPrefab slot,
        // shared with the grenade.
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.3f, 0.3f, 0.8f);
        go.AddComponent<MeshRenderer>();
        Audio(go);
        T rocket = go.AddComponent<T>();
        rocket.trailGlowParticle = Add<ParticleSystem>(go, "TrailGlow");
        rocket.explosionParticle = Prefab(ref explosionPrefab, () => Obj("Explosion").AddComponent<ParticleSystem>().gameObject)
            .GetComponent<ParticleSystem>();
        return go;
    }

    private static GameObject EnemyGrenadePrefab() {
        GameObject go = Obj("EnemyGrenade");
        // A trigger sphere with a Rigidbody.
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<Rigidbody>();
        go.AddComponent<MeshRenderer>();
        Audio(go);
        go.AddComponent<EnemyGrenade>().explosionParticle =
            Prefab(ref explosionPrefab, () => Obj("Explosion").AddComponent<ParticleSystem>().gameObject)
            .GetComponent<ParticleSystem>();
        return go;
    }

    // ---- Additions to a battle (for the tests): call inside the same build, after Battle.

    /// <summary>Civilians that appear one at a time at the given spots; hitting one ends the round.</summary>
    public static CivilianManager AddCivilians(params Vector3[] spots) {
        GameObject go = Obj("Civilians");
        // Spawner and manager share one object, and civilianCount equals the number of spots, one
        // spawn info per spot.
        CivilianSpawner spawner = go.AddComponent<CivilianSpawner>();
        CivilianManager manager = go.AddComponent<CivilianManager>();
        manager.civilianSpawner = spawner;
        manager.civilianCount = spots.Length;
        spawner.spawnSetting = new CivilianSpawnSetting();
        spawner.spawnPrefab = Prefab(ref civilianPrefab, () => {
            GameObject civilian = Obj("Civilian");
            // Civilians go on the Civilian layer, not Shootable.
            civilian.layer = LayerMask.NameToLayer("Civilian");
            BoxCollider body = civilian.AddComponent<BoxCollider>();
            body.center = new Vector3(0, 0.8f, 0);
            body.size = new Vector3(0.8f, 1.6f, 0.6f);
            civilian.AddComponent<Animator>();
            Audio(civilian);
            Civilian behavior = civilian.AddComponent<Civilian>();
            behavior.appearances = new GameObject[] { Obj("CivilianAppearance", civilian) };
            behavior.whiteAppearances = new GameObject[] { Obj("CivilianWhiteAppearance", civilian) };
            return civilian;
        });
        spawner.spawnInfos = new CivilianSpawnInfo[spots.Length];
        for (int i = 0; i < spots.Length; i++) {
            spawner.spawnInfos[i] = At(Obj("CivilianSpot" + (i + 1), go), spots[i].x, spots[i].y, spots[i].z)
                .AddComponent<CivilianSpawnInfo>();
        }
        return manager;
    }

    /// <summary>Barrels at the given spots that explode when shot, damaging what is near.</summary>
    public static BarrelManager AddBarrels(params Vector3[] spots) {
        BarrelManager manager = Obj("Barrels").AddComponent<BarrelManager>();
        manager.barrels = new Barrel[spots.Length];
        for (int i = 0; i < spots.Length; i++) {
            GameObject barrel = At(Obj("Barrel" + (i + 1), manager.gameObject), spots[i].x, spots[i].y, spots[i].z);
            barrel.layer = LayerMask.NameToLayer("Shootable");
            // The box spans y 0 to 1.2 above each spot on the Shootable layer, with a per-barrel
            // explosion particle named by index.
            BoxCollider box = barrel.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 0.6f, 0);
            box.size = new Vector3(0.8f, 1.2f, 0.8f);
            barrel.AddComponent<MeshRenderer>();
            Add<ParticleSystem>(barrel, "BarrelExplosion" + (i + 1));
            manager.barrels[i] = barrel.AddComponent<Barrel>();
            manager.barrels[i].explosionSound = Audio(barrel);
        }
        return manager;
    }

    /// <summary>Fixed guns at the given spots: they fire in sessions, have a weak point, and explode.</summary>
    public static FixedWeaponSpawner AddFixedWeapons(params Vector3[] spots) {
        // Plain fixed guns and turrets share AddFixedGuns but keep separate template slots.
        return AddFixedGuns("FixedWeapon", ref fixedWeaponPrefab, false, spots);
    }

    /// <summary>Fixed guns whose turret turns to the player, then its barrel, before each fire.</summary>
    public static FixedWeaponSpawner AddTurrets(params Vector3[] spots) {
        return AddFixedGuns("Turret", ref turretPrefab, true, spots);
    }

    private static FixedWeaponSpawner AddFixedGuns(string name, ref GameObject slot, bool turret, Vector3[] spots) {
        // The spawner object is named with an s, such as Turrets. The template is a 2×2×2 machine
        // without patrol, plus a BulletHitImpact.
        FixedWeaponSpawner spawner = Obj(name + "s").AddComponent<FixedWeaponSpawner>();
        spawner.spawnPrefab = Prefab(ref slot, () => {
            GameObject go = MachinePrefab<FixedWeapon>(name, new Vector3(2, 2, 2), false, turret);
            MachineBehavior machine = go.GetComponent<MachineBehavior>();
            machine.bulletHitImpact = go.AddComponent<BulletHitImpact>();
            return go;
        });
        // Each spot becomes a child transform of the spawner, used as a spawn position.
        spawner.spawnInfos = new Transform[spots.Length];
        for (int i = 0; i < spots.Length; i++) {
            spawner.spawnInfos[i] = At(Obj(name + "Spot" + (i + 1), spawner.gameObject), spots[i].x, spots[i].y, spots[i].z).transform;
        }
        return spawner;
    }

    /// <summary>A boss droid (an enemy soldier that teleports, shoots and explodes); the round is won only after it.</summary>
    public static BossManager AddDroidBoss(int bossCount = 1) {
        MachineEnemySpawner spawner = Obj("BossSpawner").AddComponent<MachineEnemySpawner>();
        spawner.spawnPrefab = Prefab(ref droidPrefab, () => {
            // The droid reuses the soldier template, so it has the same colliders and enemy
            // weapons, with BASE_HEALTH 400 and an explosion part.
            GameObject go = SoldierPrefab<EnemyDroid>("EnemyDroid");
            EnemyDroid droid = go.GetComponent<EnemyDroid>();
            droid.BASE_HEALTH = 400;
            droid.explosion = ExplosionPart(go);
            return go;
        });
        spawner.spawnInfo = At(Obj("BossSpawnPoint", spawner.gameObject), 0, 0, 24).transform;
        // The droid moves by teleporting among its path's points (it has no run speed).
        spawner.wayPointHolder = Path("BossPath", new Vector3(-3, 0, 22), new Vector3(3, 0, 22), new Vector3(0, 0, 24));
        foreach (EnemyWayPoint point in spawner.wayPointHolder.GetComponentsInChildren<EnemyWayPoint>()) {
            // Every point of the boss path is marked for teleporting.
            point.teleport = true;
        }
        // Passing a MachineEnemySpawner where a MachineSpawner is expected means the former
        // derives from the latter.
        return AddBossManager(spawner, bossCount);
    }

    /// <summary>A boss tank that patrols its route, stops in the shooting area to fire, and explodes.</summary>
    public static BossManager AddTankBoss(int bossCount = 1) {
        // A 4×2.5×6 moving tank spawned at its route's first point, (−20,0,30). Of the four route
        // points, the middle two (z 28) form its shooting area.
        return AddMachineBoss(Prefab(ref tankPrefab, () => MachinePrefab<Tank>("Tank", new Vector3(4, 2.5f, 6), true)),
            new Vector3(-20, 0, 30), bossCount, MachinePath("TankRoute", new Vector3(-20, 0, 30), new Vector3(-4, 0, 28), new Vector3(4, 0, 28), new Vector3(20, 0, 30)));
    }

    /// <summary>A boss combat plane that patrols its route back and forth, firing as it crosses the shooting area.</summary>
    public static BossManager AddCombatPlaneBoss(int bossCount = 1) {
        return AddMachineBoss(Prefab(ref combatPlanePrefab, () => {
            GameObject go = MachinePrefab<CombatPlane>("CombatPlane", new Vector3(6, 1.5f, 4), true);
            // This plane does not stop on entering the shooting area.
            go.GetComponent<MachineShootingSectionMovement>().stopOnEnterShootingArea = false;
            // A short idle, so it fires within one crossing of the area.
            MachineWeapon weapon = go.GetComponentInChildren<MachineWeapon>();
            // Idle lasts 1 to 2 s between attacks.
            weapon.IDLE_MODE_MIN_INTERVAL = 1;
            weapon.IDLE_MODE_MAX_INTERVAL = 2;
            return go;
        }), new Vector3(-14, 5, 36), bossCount, MachinePath("PlaneRoute", new Vector3(-14, 5, 36), new Vector3(-12, 5, 36), new Vector3(12, 5, 36), new Vector3(14, 5, 36)));
    }

    /// <summary>
    /// A boss helicopter in its rig: it hovers over the ground its ray meets, strafes, fires in
    /// sessions, and spins, explodes and takes its rig away.
    /// </summary>
    public static BossManager AddHelicopterBoss(int bossCount = 1) {
        // The ground its hover ray meets (on the Default layer, which shots pass).
        At(Obj("Ground"), 0, -0.5f, 30).AddComponent<BoxCollider>().size = new Vector3(80, 1, 80);
        // The rig is the template root and the helicopter its child, placed with
        // worldPositionStays false. No route is passed, so the spawner gets an empty list.
        return AddMachineBoss(Prefab(ref helicopterPrefab, () => {
            GameObject rig = Obj("HelicopterRig");
            GameObject go = MachinePrefab<Helicopter>("Helicopter", new Vector3(5, 2, 5), false);
            go.transform.SetParent(rig.transform, false);
            // Drag settles its hover and strafing.
            go.AddComponent<Rigidbody>().drag = 2;
            // The propeller is an empty child handed to HelicopterMovement.
            go.AddComponent<HelicopterMovement>().propeller = Obj("Propeller", go);
            go.GetComponent<Helicopter>().hoveringSound = Audio(go);
            return rig;
        }), new Vector3(0, 4, 35), bossCount);
    }

    private static BossManager AddMachineBoss(GameObject prefab, Vector3 spawn, int bossCount, params MachineWayPointHolder[] routes) {
        // Each boss call makes a new BossSpawner with a spawn point child and the given routes.
        MachineSpawner spawner = Obj("BossSpawner").AddComponent<MachineSpawner>();
        spawner.spawnPrefab = prefab;
        spawner.spawnInfo = At(Obj("BossSpawnPoint", spawner.gameObject), spawn.x, spawn.y, spawn.z).transform;
        spawner.wayPointHolderList = routes;
        return AddBossManager(spawner, bossCount);
    }

    private static BossManager AddBossManager(MachineSpawner spawner, int bossCount) {
        // The manager is told how many bosses the round needs.
        BossManager boss = Obj("BossManager").AddComponent<BossManager>();
        boss.machineSpawner = spawner;
        boss.bossCount = bossCount;
        return boss;
    }

    /// <summary>An air attack plane that flies its route over the battle, fires, and is replaced.</summary>
    public static AirAttackManager AddAirAttack() {
        AirAttackManager manager = Obj("AirAttackManager").AddComponent<AirAttackManager>();
        MachineSpawner spawner = Obj("AirAttackSpawner").AddComponent<MachineSpawner>();
        spawner.spawnPrefab = Prefab(ref planePrefab, () => {
            GameObject go = MachinePrefab<AirAttackPlane>("AirAttackPlane", new Vector3(6, 1.5f, 4), true);
            MachineShootingSectionMovement movement = go.GetComponent<MachineShootingSectionMovement>();
            // The plane flies its route once without looping or stopping, starting at (−40,12,40)
            // and leaving at (40,12,40).
            movement.loop = false;
            movement.stopOnEnterShootingArea = false;
            go.GetComponent<AirAttackPlane>().flySound = Audio(go);
            return go;
        });
        spawner.spawnInfo = At(Obj("AirAttackSpawnPoint", spawner.gameObject), -40, 12, 40).transform;
        spawner.wayPointHolderList = new MachineWayPointHolder[] {
            MachinePath("AirAttackRoute", new Vector3(-40, 12, 40), new Vector3(-30, 10, 35), new Vector3(30, 10, 35), new Vector3(40, 12, 40))
        };
        manager.machineSpawner = spawner;
        return manager;
    }

    /// <summary>A machine route; the middle points (not the ends) are its shooting area.</summary>
    public static MachineWayPointHolder MachinePath(string name, params Vector3[] points) {
        GameObject holder = Obj(name);
        for (int i = 0; i < points.Length; i++) {
            MachineWayPoint point = At(Obj(name + "Point" + (i + 1), holder), points[i].x, points[i].y, points[i].z)
                .AddComponent<MachineWayPoint>();
            // With four points, indices 1 and 2 are the shooting area; with two points, none are.
            point.shootingArea = i > 0 && i < points.Length - 1;
        }
        return holder.AddComponent<MachineWayPointHolder>();
    }

    /// <summary>
    /// A machine: a Shootable body with health and a weak point, a gun firing at the player in
    /// sessions with its attack bar (a turret that turns to the player first, when turret), damage
    /// smoke, flash, shake and explosion; with a patrol along the route its spawner gives when moving.
    /// </summary>
    private static GameObject MachinePrefab<T>(string name, Vector3 size, bool moving, bool turret = false) where T : MachineBehavior {
        GameObject root = Obj(name);
        root.layer = LayerMask.NameToLayer("Shootable");
        BoxCollider body = root.AddComponent<BoxCollider>();
        // The box is centred at half the height, so it rises from the root. For the tank, 2.5
        // tall, it spans y 0 to 2.5.
        body.center = new Vector3(0, size.y / 2, 0);
        body.size = size;
        MeshRenderer meshRenderer = root.AddComponent<MeshRenderer>();
        FlashRenderer flash = root.AddComponent<FlashRenderer>();
        flash.meshRenderers = new List<MeshRenderer> { meshRenderer };
        flash.skinnedMeshRenderers = new List<SkinnedMeshRenderer>();
        root.AddComponent<MachineShake>();
        MachineShoot shoot = root.AddComponent<MachineShoot>();
        MachineHealth health = root.AddComponent<MachineHealth>();
        MachineDamage damage = root.AddComponent<MachineDamage>();
        T machine = root.AddComponent<T>();
        // These components all sit on the root and reference one another; MachineHealth points
        // back to the machine.
        machine.flashRenderer = flash;
        machine.machineShoot = shoot;
        machine.machineHealth = health;
        machine.machineDamage = damage;
        machine.explosion = ExplosionPart(root);
        health.enemyBehavior = machine;
        health.thisCanvas = Add<Canvas>(root, "HealthCanvas");
        health.healthBar = Add<RectTransform>(health.thisCanvas.gameObject, "HealthBar");
        // Damage smoke uses the shared effectPrefab and spawns at two smoke spots on the root.
        damage.damageParticle = Prefab(ref effectPrefab, () => Obj("Smoke").AddComponent<ParticleSystem>().gameObject)
            .GetComponent<ParticleSystem>();
        damage.spawnPositions = new Transform[] { Obj("SmokeSpot1", root).transform, Obj("SmokeSpot2", root).transform };
        // Only moving machines get a patrol component with its own moving sound.
        if (moving) {
            MachineShootingSectionMovement movement = root.AddComponent<MachineShootingSectionMovement>();
            movement.movingSound = Audio(root);
            machine.machinePatrolMovement = movement;
        }

        GameObject weakPoint = Obj("WeakPoint", root);
        // The weak point sits half a unit above the top; for the tank that is 2.5 + 0.5 = 3.
        weakPoint.transform.localPosition = new Vector3(0, size.y + 0.5f, 0);
        weakPoint.layer = root.layer;
        weakPoint.AddComponent<BoxCollider>();
        weakPoint.AddComponent<MachineWeakPoint>().machineHealthAttachedObject = root;

        GameObject gun = Obj("Gun", root);
        // The gun sits on top at the front, at (0, size.y, size.z/2); the tank's is at (0, 2.5,
        // 3).
        gun.transform.localPosition = new Vector3(0, size.y, size.z / 2);
        MachineWeapon weapon;
        if (turret) {
            MachineTurretWeapon turretWeapon = gun.AddComponent<MachineTurretWeapon>();
            // For a turret, the gun object itself turns, with a Barrel child as the barrel holder.
            turretWeapon.turret = gun;
            turretWeapon.barrelHolder = Obj("Barrel", gun);
            weapon = turretWeapon;
        } else {
            weapon = gun.AddComponent<MachineWeapon>();
        }
        MachineGunFire fire = gun.AddComponent<MachineGunFire>();
        fire.muzzleFlash = Add<ParticleSystem>(gun, "GunMuzzleFlash");
        fire.autoShotAudioSource = Audio(gun);
        fire.loadSound = Audio(Obj("GunLoadSound", gun));
        weapon.machineFire = fire;
        // The attack bar has its own Canvas and image, and the machine's shoot list holds this one
        // weapon.
        GameObject progress = Obj("AttackProgress", root);
        weapon.attackProgress = progress.AddComponent<MachineAttackProgress>();
        weapon.attackProgress.thisCanvas = progress.AddComponent<Canvas>();
        weapon.attackProgress.attackTimeProgressImage = Add<Image>(progress, "AttackProgressImage");
        shoot.machineWeaponList = new List<MachineWeapon> { weapon };
        return root;
    }

    private static Explosion ExplosionPart(GameObject parent) {
        // An Explosion child with its own particle system and audio.
        Explosion explosion = Add<Explosion>(parent, "Explosion");
        explosion.gameObject.AddComponent<ParticleSystem>();
        Audio(explosion.gameObject);
        return explosion;
    }

    // ---- Parts shared by scenes.

    /// <summary>A dialog with its message text first (MessagePanel shows it with GetComponentInChildren).</summary>
    public static MessagePanel AddMessagePanel() {
        GameObject go = Hidden(Obj("MessagePanel"));
        // Each button's label Text comes after this one, so GetComponentInChildren<Text>() in
        // Program also reads the message, not a label.
        Add<Text>(go, "MessageText");
        MessagePanel panel = go.AddComponent<MessagePanel>();
        // The panel starts hidden, and its six buttons are labelled but get no listeners here.
        panel.clickSound = Audio(go);
        panel.leftButton = TextBtn(go, "MessageLeft", null);
        panel.rightButton = TextBtn(go, "MessageRight", null);
        panel.centerButton = TextBtn(go, "MessageCenter", null);
        panel.firstButton = TextBtn(go, "MessageFirst", null);
        panel.secondButton = TextBtn(go, "MessageSecond", null);
        panel.thirdButton = TextBtn(go, "MessageThird", null);
        return panel;
    }

    private static void AddBackButtonInterceptor(BackButtonHandleBehavior handler, MessagePanel messagePanel) {
        // Each scene gets one interceptor with the given handler (possibly null) and panel.
        BackButtonInterceptor interceptor = Obj("BackButtonInterceptor").AddComponent<BackButtonInterceptor>();
        interceptor.handler = handler;
        interceptor.messagePanel = messagePanel;
    }

    /// <summary>Pickups of one kind (T: StarPickupAction or HeartPickupAction) at the given spots.</summary>
    public static PickupManager AddPickups<T>(string name, params Vector3[] spots) where T : PickupAction {
        GameObject go = Obj(name);
        PickupManager manager = go.AddComponent<PickupManager>();
        // The PickupAction component T sits on the manager's object. The template slot does not
        // depend on T, so every pickup kind reuses the first template built.
        manager.pickupAction = go.AddComponent<T>();
        manager.spawnPrefab = Prefab(ref pickupPrefab, () => {
            GameObject item = Obj("Pickup");
            item.layer = LayerMask.NameToLayer("Shootable");
            item.AddComponent<BoxCollider>();
            PickupItem pickupItem = item.AddComponent<PickupItem>();
            pickupItem.spinParticle = Obj("SpinParticle", item);
            pickupItem.pickupParticle = Obj("PickupParticle", item);
            pickupItem.audioSouce = Audio(item);
            return item;
        });
        manager.spawnPositions = new Transform[spots.Length];
        for (int i = 0; i < spots.Length; i++) {
            manager.spawnPositions[i] = At(Obj(name + "Spot" + (i + 1), go), spots[i].x, spots[i].y, spots[i].z).transform;
        }
        return manager;
    }

    // ---- Small helpers.

    private static GameObject Obj(string name, GameObject parent = null) {
        GameObject go = Host.Create(name, parent);
        // Prefab parts stay out of named; scene objects are added after the list is pruned of dead
        // entries.
        if (!buildingPrefab) {
            named.RemoveAll(old => old == null);
            named.Add(go);
        }
        return go;
    }

    private static T Add<T>(GameObject parent, string name) where T : Component {
        // Creates a child named name, or a root object when parent is null, and returns the new
        // component.
        return Obj(name, parent).AddComponent<T>();
    }

    private static GameObject At(GameObject go, float x, float y, float z) {
        // Sets the world position, not the local one, even for children.
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    private static GameObject Hidden(GameObject go) {
        go.SetActive(false);
        return go;
    }

    private static Text HiddenText(GameObject parent, string name) {
        Text text = Add<Text>(parent, name);
        text.gameObject.SetActive(false);
        return text;
    }

    private static AudioClip Clip() {
        AudioClip clip = new AudioClip();
        // Every placeholder clip is 0.5 s long.
        clip.length = 0.5f;
        return clip;
    }

    private static AudioSource Audio(GameObject go) {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Clip();
        return source;
    }

    /// <summary>A button whose click runs onClick (the listener a scene file would hold).</summary>
    private static Button Btn(GameObject parent, string name, Action onClick) {
        Button button = Add<Button>(parent, name);
        // With a null onClick the button has no listener.
        if (onClick != null) {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    private static Button HiddenBtn(GameObject parent, string name, Action onClick) {
        Button button = Btn(parent, name, onClick);
        button.gameObject.SetActive(false);
        return button;
    }

    /// <summary>A button with a label child.</summary>
    private static GameObject TextBtn(GameObject parent, string name, Action onClick) {
        Button button = Btn(parent, name, onClick);
        Add<Text>(button.gameObject, name + "Label");
        return button.gameObject;
    }

    /// <summary>
    /// The prefab kept in slot, built once (again after Host.Reset destroys it); its parts are not
    /// scene objects.
    /// </summary>
    private static GameObject Prefab(ref GameObject slot, Func<GameObject> build) {
        if (slot == null) {
            // The outer flag is saved and restored in finally, so nested builds keep suppression.
            // The soldier template, for example, builds enemyRocketPrefab, which builds
            // explosionPrefab. A throwing build also cannot leave the flag set.
            bool outer = buildingPrefab;
            buildingPrefab = true;
            try {
                slot = build();
            } finally {
                buildingPrefab = outer;
            }
            // Only a newly built template is handed to Host.MakePrefab; a filled slot is returned
            // as is.
            Host.MakePrefab(slot);
        }
        return slot;
    }
}
