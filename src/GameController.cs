/*
 * Runs one timed battle level as a scene-wide singleton. It counts elapsed time while the battle
 * is live and ends the battle on timeout, win, death or a civilian kill. Afterward it offers
 * revival, restart, next-level and menu paths. StartGame sets inGame and notifies registered
 * observer GameObjects by BroadcastMessage; FreezeGame clears inGame, which stops the clock.
 * EndGame proceeds only when its argument equals the cause recorded beforehand by Update, WinGame
 * or WillBeEndGame, so a delayed Invoke for a different cause does nothing. Fail and revival
 * streak counters feed the revival-chance check and the analytics try counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class GameController : BackButtonHandleBehavior, ADListener {

    /// <summary>
    /// Set by the first controller to wake; other scripts reach the controller through it.
    /// </summary>
    public static GameController instance;

    public int level;
    private Text timerText;


    /// <summary>
    /// Length of the battle in seconds; the countdown shown is battleTime minus elapsedTime.
    /// </summary>
    public float battleTime = 120f;

    public AudioSource timeoutSound;
    public bool isNightMode;
    public AudioSource winSound;

    /// <summary>
    /// Objects registered here receive the start, may-end, end, reset and revived broadcasts;
    /// inactive ones are skipped when sending.
    /// </summary>
    private List<GameObject> gameStateObservers = new List<GameObject>();

    public enum EndCause {
        None, TimeOut, Dead, CivilianKilled, Win
    }
    private EnemySoldierManager enemyManager;
    private PickupManager[] pickupManagers;
    private BackgroundSoundManager backgroundSoundManager;

    private StartEndPanel startEndPanel;
    private MessagePanel messagePanel;

    private bool inGame = false;
    /// <summary>
    /// Cause the current battle is expected to end by; EndGame ignores any call whose cause
    /// differs, and ResetGame puts it back to None.
    /// </summary>
    private EndCause willBeEndByThisCause = EndCause.None;

    private string levelTitle;

    private float elapsedTime;
    /// <summary>
    /// Keeps the 30-second red tint from being reapplied on every refresh; cleared along with the
    /// white reset in ResetGame.
    /// </summary>
    private bool timerTextColorChanged = false;

    /// <summary>
    /// Set by RevivePlayer so the next StartGame keeps the elapsed time and broadcasts a revival
    /// instead of a fresh start.
    /// </summary>
    private bool startByRevival = false;

    private CanvasProvider canvasProvider;
    private CameraController cameraController;
    private Player player;
    private CrosshairMovement crosshairMovement;
    private PinchZoomController pinchZoomController;

    /// <summary>
    /// Level number after which no level is unlocked and the Next button loads the ending scene.
    /// </summary>
    private int LAST_LEVEL = 30;

    /// <summary>
    /// Seconds between countdown text refreshes; updateTimerTime counts down to the next refresh.
    /// </summary>
    private float UPDATE_TIMER_INTERVAL = 1f;
    private float updateTimerTime;
    /// <summary>
    /// Consecutive non-win endings and revivals used in this streak; both are passed to the
    /// revival-chance rule, and the fail count is reported as try_count.
    /// </summary>
    private int streakFailCount = 0;
    private int streakRevivalCount = 0;

    /// <summary>
    /// Keeps the first controller as instance and destroys the GameObject of any later one, then
    /// caches scene references; the panels are fetched only when a CanvasProvider exists.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
        } else if (instance != this) {
            Destroy(gameObject);
        }

        GameObject timerObject = GameObject.FindGameObjectWithTag("TimerText");
        if (timerObject != null) {
            timerText = timerObject.GetComponent<Text>();
        }

        player = FindObjectOfType<Player>();
        pinchZoomController = FindObjectOfType<PinchZoomController>();
        cameraController = FindObjectOfType<CameraController>();
        crosshairMovement = FindObjectOfType<CrosshairMovement>();

        canvasProvider = FindObjectOfType<CanvasProvider>();
        if (canvasProvider != null) {
            startEndPanel = canvasProvider.GetStartEndPanel();
            messagePanel = canvasProvider.GetMessagePanel();
        }
    }

    /// <summary>
    /// Acts only while inGame: it advances the clock, refreshes the text once per
    /// UPDATE_TIMER_INTERVAL rather than every frame, and handles the timeout.
    /// </summary>
    void Update() {
        if (inGame) {
            elapsedTime += Time.deltaTime;
            float remainTime = battleTime - elapsedTime;

            updateTimerTime -= Time.deltaTime;
            if (updateTimerTime <= 0) {
                UpdateRemainTimeText(remainTime);
                updateTimerTime = UPDATE_TIMER_INTERVAL;
            }
            // FreezeGame clears inGame, so this block runs once. The TimeOut cause is recorded
            // before EndByTimeOut runs 0.3 s later; that method plays the sound and calls
            // EndGame(TimeOut) one second after that.
            if (remainTime <= 0) {
                FreezeGame();
                willBeEndByThisCause = EndCause.TimeOut;
                Invoke("EndByTimeOut", 0.3f);
            }
        }
    }

    public void AddGameStateObserver(GameObject go) {
        gameStateObservers.Add(go);
    }

    public void RemoveGameStateObserver(GameObject go) {
        gameStateObservers.Remove(go);
    }

    /// <summary>
    /// Managers are looked up here, and ReadyGame needs enemyManager for the soldier count. Level 7
    /// gives the title "Battle 07".
    /// </summary>
    private void Start() {
        enemyManager = FindObjectOfType<EnemySoldierManager>();
        pickupManagers = FindObjectsOfType<PickupManager>();
        backgroundSoundManager = FindObjectOfType<BackgroundSoundManager>();

        this.levelTitle = "Battle " + this.level.ToString("00");
        streakFailCount = 0;
        streakRevivalCount = 0;
        ReadyGame();
    }

    private void ReadyGame() {
        if (startEndPanel != null) {
            startEndPanel.ShowGameStartDisplay(levelTitle, enemyManager.GetSoldierCount(), this.battleTime);
            UpdateRemainTimeText(battleTime);
        }
    }

    private void UpdateRemainTimeText(float remainTime) {
        // Negative remaining time shows as zero. The text turns red once at or below 30 seconds
        // and stays red until ResetGame.
        timerText.text = Util.ConverToMinSec(remainTime >= 0 ? remainTime : 0);
        if (remainTime <= 30 && !timerTextColorChanged) {
            timerText.color = Color.red;
            timerTextColorChanged = true;
        }
    }

    public bool isInGame() {
        return inGame;
    }

    public void StartGame() {
        cameraController.PrepareCameraToBattlePosition();

        if (startByRevival) {
            startByRevival = false;
            float remainTime = GetRemainTime();
            // A revival keeps the elapsed time but guarantees at least 30 seconds. With battleTime
            // 120 and elapsedTime 110, elapsedTime becomes 90, leaving 30.
            if (remainTime < 30f) {
                elapsedTime = battleTime - 30f;
            }
            inGame = true;

            BroadcastPlayerRevived();
        } else {
            elapsedTime = 0;
            inGame = true;
            BroadcastGameStart();
        }
        // Delayed by the camera settle duration, so pickup spawning and background music begin
        // only after the camera reaches battle position.
        Invoke("SetGameStarted", CameraController.CAMERA_SETTLE_DURATION_FOR_BATTLE);
        SendAnalyticsEvent_LevelStart();
    }

    private void SetGameStarted() {
        foreach (PickupManager pickupManager in pickupManagers) {
            pickupManager.StartSpawn();
        }
        backgroundSoundManager.PlaySound();
    }

    private void BroadcastGameStart() {
        foreach (GameObject go in gameStateObservers) {
            if (go.activeSelf)
                go.BroadcastMessage(MessageDefine.OnGameStartedMessage);
        }
    }

    /// <summary>
    /// Records the expected end cause; EndByCivilianKilled and a death end take effect only after
    /// their cause has been recorded here.
    /// </summary>
    public void WillBeEndGame(EndCause endCause) {
        willBeEndByThisCause = endCause;
    }

    private void EndByTimeOut() {
        timeoutSound.PlayOneShot(timeoutSound.clip);
        Invoke("CallEndGameByTimeOut", 1f);
    }

    private void CallEndGameByTimeOut() {
        EndGame(GameController.EndCause.TimeOut);
    }

    public void EndByCivilianKilled() {
        timeoutSound.PlayOneShot(timeoutSound.clip);
        EndGame(GameController.EndCause.CivilianKilled);
    }

    /// <summary>
    /// A non-win adds to the fail streak, but once the revivals used reach the limit from PrefUtil
    /// the streak restarts at zero; a win always clears it. The battle then freezes, observers hear
    /// it may end, the end panel shows, prefs are saved and analytics are sent.
    /// </summary>
    public void EndGame(EndCause endCause) {
        // Drops calls for a cause other than the one recorded, such as a delayed timeout end after
        // another cause was set.
        if (willBeEndByThisCause != endCause) {
            return;
        }
        if (endCause != EndCause.Win) {
            streakFailCount++;
            if (streakRevivalCount >= PrefUtil.GetInstance().GetStreakRevivalCount()) {
                streakFailCount = 0;
            }
        } else {
            streakFailCount = 0;
        }
        FreezeGame();
        BroadcastGameMayEndMessage();
        ShowGameEndScreen(endCause);
        SaveGame();
        SendAnalyticsEvent_LevelEnd(endCause);
    }

    private void SendAnalyticsEvent_LevelStart() {
        Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();
        // try_count is the fail streak at the start, so the first attempt after a win reports 0.
        parameters.Add("try_count", streakFailCount);
        AnalyticsEvent.LevelStart(level, parameters);
    }

    private void SendAnalyticsEvent_LevelEnd(EndCause endCause) {
        PlayerHealth playerHealth = FindObjectOfType<PlayerHealth>();
        Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();
        // Health is reported as 0 when no PlayerHealth is found.
        parameters.Add("health", playerHealth != null ? playerHealth.GetRemainHealthRatio() : 0);
        parameters.Add("try_count", streakFailCount);
        if (endCause == EndCause.Win) {
            AnalyticsEvent.LevelComplete(level, parameters);
        } else {
            switch (endCause) {
                case EndCause.Dead: parameters.Add("cause", "Dead"); break;
                case EndCause.TimeOut: parameters.Add("cause", "Timeout"); break;
                case EndCause.CivilianKilled: parameters.Add("cause", "KillCivilian"); break;
            }
            AnalyticsEvent.LevelFail(level, parameters);
        }
    }

    private void SendAnalyticsEvent_Revival(ShowResult result) {
        Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();
        parameters.Add("level", level);
        // Finished is sent as 2 and any other result as 1; only Finished and Skipped reach here
        // from OnAdResult.
        parameters.Add("show", result == ShowResult.Finished ? 2 : 1);
        AnalyticsEvent.Custom("revival_ad", parameters);
    }

    private void SaveGame() {
        if (PrefUtil.GetInstance() != null) {
            PrefUtil.GetInstance().Save();
        }
    }

    public void FreezeGame() {
        // Returns at once when already frozen, so the sound stop and the zoom-out run once per
        // battle.
        if (!inGame) return;
        inGame = false;
        backgroundSoundManager.StopSound();
        if (pinchZoomController != null) {
            pinchZoomController.ZoomOut();
        }
    }

    /// <summary>
    /// Wins only when time remains, no boss or enemy soldier is alive and no other end cause has
    /// been recorded. Win is recorded before the player death check, so with a dead player the
    /// cause is left at Win without the battle ending here.
    /// </summary>
    public void WinGame() {
        if (GetRemainTime() <= 0) {
            return;
        }
        if (BossManager.instance != null && BossManager.instance.BossIsAlive()) {
            return;
        }
        if (EnemySoldierManager.instance.EnemyIsAlive()) {
            return;
        }
        if (willBeEndByThisCause != EndCause.None) {
            return;
        }
        willBeEndByThisCause = EndCause.Win;
        if (player != null && player.IsDead()) {
            return;
        }
        FreezeGame();
        // Below level 30 the next level is unlocked and made current before the end screen
        // appears; the last level unlocks nothing.
        if (level < LAST_LEVEL && PrefUtil.GetInstance() != null) {
            PrefUtil.GetInstance().SetLevelUnlocked(level + 1);
            PrefUtil.GetInstance().SetCurrentLevel(level + 1);
        }
        // The win sound plays 0.3 s later, and one second after that EndGame(Win) runs.
        Invoke("PlayWinSoundAndCallEndGame", 0.3f);
    }

    private void PlayWinSoundAndCallEndGame() {
        winSound.PlayOneShot(winSound.clip);
        Invoke("EndGameByWin", 1f);
    }

    private void EndGameByWin() {
        EndGame(GameController.EndCause.Win);
    }

    public void BroadcastGameEndMessage() {
        foreach (GameObject go in gameStateObservers) {
            if (go.activeSelf)
                go.BroadcastMessage(MessageDefine.OnGameEndMessage);
        }
    }

    public void BroadcastGameMayEndMessage() {
        foreach (GameObject go in gameStateObservers) {
            if (go.activeSelf)
                go.BroadcastMessage(MessageDefine.OnGameMayEndMessage);
        }
    }

    private void ShowGameEndScreen(EndCause endCause) {
        startEndPanel.ShowPanelForGameEnd(endCause);

        // Remaining counts for each weapon are saved with every end screen, whatever the cause.
        PlayerShoot playerShoot = player.GetComponentInChildren<PlayerShoot>();
        playerShoot.SaveEachWeaponRemainCount();
    }

    /// <summary>
    /// Stops time and mutes all audio; ResumeGame and GotoLevelSelectMenu restore both to 1.
    /// </summary>
    public void PauseGame() {
        Time.timeScale = 0;
        AudioListener.volume = 0;
        backgroundSoundManager.StopSound();
    }

    private void ConfirmQuit() {
        BackButtonInterceptor backButtonInterceptor = GameObject.FindObjectOfType<BackButtonInterceptor>();
        if (backButtonInterceptor != null) {
            backButtonInterceptor.ShowQuitMenu();
        }
    }

    public void ResumeGame() {
        Time.timeScale = 1;
        AudioListener.volume = 1;
        backgroundSoundManager.PlaySound();
    }

    public void GotoMenuClicked() {
        PauseGame();
        ShowActionMenu();
    }

    public void StartOver() {
        PrefUtil.GetInstance().ClearForStartOver();
        LevelUtil.SetFocusLevel(1);
        LevelUtil.instance.LoadScene("A1_MainMenu");
    }

    /// <summary>
    /// Android offers Quit, Menu and Resume, and iPhone offers only Menu and Resume. On other
    /// platforms no menu is shown and the game stays paused after GotoMenuClicked.
    /// </summary>
    public void ShowActionMenu() {
        if (Application.platform == RuntimePlatform.Android) {
            string message = LocalizationManager.instance.GetLocalizedText("choose_action", "Choose your action");
            string quit = LocalizationManager.instance.GetLocalizedText("quit", "Quit");
            string menu = LocalizationManager.instance.GetLocalizedText("menu", "Menu");
            string resume = LocalizationManager.instance.GetLocalizedText("resume", "Resume");
            messagePanel.GetBuilder()
                .SetFirstButton(quit, QuitApplication)
                .SetSecondButton(menu, GotoLevelSelectMenu)
                .SetThirdButton(resume, ResumeGame)
                .SetMessage(message)
                .Show();
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            string message = LocalizationManager.instance.GetLocalizedText("choose_action", "Choose your action");
            string menu = LocalizationManager.instance.GetLocalizedText("menu", "Menu");
            string resume = LocalizationManager.instance.GetLocalizedText("resume", "Resume");
            messagePanel.GetBuilder()
                .SetPositiveButton(menu, GotoLevelSelectMenu)
                .SetNegativeButton(resume, ResumeGame)
                .SetMessage(message)
                .Show();
        }
    }

    private void QuitApplication() {
        if (Application.platform == RuntimePlatform.Android) {
            Application.Quit();
        }
    }

    public void OnMenuButtonClicked() {
        // Delayed by the click sound length so the click can play out before the scene changes.
        Invoke("GotoLevelSelectMenu", ClickSound.CLIP_LENGTH);
    }

    public void GotoLevelSelectMenu() {
        // Cancels every pending Invoke on this controller, such as a delayed end call, before
        // leaving the scene. Time scale and volume are restored because a pause may have set both
        // to zero.
        CancelInvoke();
        SaveGame();
        inGame = false;
        LoadingImage loadingImage = canvasProvider.GetLoadingImage();
        loadingImage.gameObject.SetActive(true);
        LevelUtil.instance.LoadScene("A1_MainMenu", loadingImage.loadingProgress);
        Time.timeScale = 1;
        AudioListener.volume = 1;
    }

    public void OnNextButtonClicked() {
        SaveGame();
        // The last level goes straight to the ending scene without the click-sound delay.
        if (level == LAST_LEVEL) {
            LevelUtil.instance.LoadScene("LevelEnding");
        } else {
            Invoke("GotoNextLevel", ClickSound.CLIP_LENGTH);
        }
    }

    public bool IsLastLevel() {
        return level == LAST_LEVEL;
    }

    public void GotoNextLevel() {
        CancelInvoke();
        GameObject loadingObject = startEndPanel.GetLoadingObject();
        Image loadingImage = Util.GetChildGameObjectByTag(loadingObject, "LoadingImage").GetComponent<Image>();
        // Sets the focus level to the next one, then hands the loading object and image to
        // LevelUtil.
        LevelUtil.SetFocusLevel(level + 1);
        LevelUtil.instance.CheckAndStartBattleLevel(loadingObject, loadingImage);
    }

    public float GetRemainTime() {
        return battleTime - elapsedTime;
    }

    public void OnRestartGameClicked() {
        Invoke("DoRestartGameClicked", ClickSound.CLIP_LENGTH);
    }

    /// <summary>
    /// Performs a full restart: ResetGame(false) zeroes the clock and broadcasts a reset. The
    /// revival count is cleared while the fail streak is kept for try_count.
    /// </summary>
    private void DoRestartGameClicked() {
        cameraController.PrepareCameraToBattlePosition();
        BroadcastGameEndMessage();
        ResetGame(false);
        ShowGameStartDisplay();
        streakRevivalCount = 0;
    }

    public bool ShouldGiveRevivalChance() {
        // Without the ticket a ready ad is required; PrefUtil then decides from the two streak
        // counts.
        if (!PrefUtil.GetInstance().HasPurchasedChallengeTheBossTicket() && !Advertisement.IsReady())
            return false;
        return PrefUtil.GetInstance().ShouldSupportRevivalChance(streakFailCount, streakRevivalCount);
    }

    public void OnRevivePlayerClicked() {
        // Ticket holders revive directly; other players go through an ad first.
        if (PrefUtil.GetInstance().HasPurchasedChallengeTheBossTicket()) {
            Invoke("RevivePlayer", ClickSound.CLIP_LENGTH);
        } else {
            Invoke("TryRevivePlayer", ClickSound.CLIP_LENGTH);
        }
    }

    public bool HasUsedRevivalChance() {
        return streakRevivalCount > 0;
    }

    private void TryRevivePlayer() {
        AdManager adManager = LevelUtil.instance.GetAdManager();
        if (adManager != null && Advertisement.IsReady()) {
            adManager.ShowAd(PrefUtil.GetInstance().IsRevivalAdSkippable(), this);
        }
    }

    public void OnAdResult(ShowResult result) {
        // A Failed result brings no revival and no analytics event.
        if (result == ShowResult.Finished || result == ShowResult.Skipped) {
            SendAnalyticsEvent_Revival(result);
            RevivePlayer();
        }
    }

    /// <summary>
    /// ResetGame(true) keeps elapsedTime and sends no reset broadcast; startByRevival makes the
    /// next StartGame resume with at least 30 seconds.
    /// </summary>
    private void RevivePlayer() {
        cameraController.PrepareCameraToBattlePosition();
        crosshairMovement.ResetPosition();
        ResetGame(true);
        ShowPlayerRevivalDisplay();
        startByRevival = true;
        streakRevivalCount++;
    }

    /// <summary>
    /// Clears the recorded end cause so a new end can be accepted, restores the white timer and
    /// hides the end panel. Only a non-revival reset zeroes the clock and notifies observers.
    /// </summary>
    public void ResetGame(bool playerRevived) {
        willBeEndByThisCause = EndCause.None;
        timerText.color = Color.white;
        timerTextColorChanged = false;
        player.Reset(playerRevived);

        startEndPanel.HidePanelForGameEnd();

        if (!playerRevived) {
            elapsedTime = 0;
            BroadcastResetGame();
        }
    }

    private void BroadcastResetGame() {
        foreach (GameObject go in gameStateObservers) {
            if (go.activeSelf)
                go.BroadcastMessage(MessageDefine.OnGameResetMessage);
        }
    }

    private void BroadcastPlayerRevived() {
        foreach (GameObject go in gameStateObservers) {
            if (go.activeSelf)
                go.BroadcastMessage(MessageDefine.OnPlayerRevivedMessage);
        }
    }

    /// <summary>
    /// Shows the same display as ReadyGame but activates the panel first.
    /// </summary>
    private void ShowGameStartDisplay() {
        startEndPanel.gameObject.SetActive(true);
        startEndPanel.ShowGameStartDisplay(levelTitle, enemyManager.GetSoldierCount(), this.battleTime);
        UpdateRemainTimeText(battleTime);
    }

    private void ShowPlayerRevivalDisplay() {
        startEndPanel.gameObject.SetActive(true);
        startEndPanel.ShowPlayerRevivalDisplay();
    }

    /// <summary>
    /// The back button pauses the game and returns false; OnBackButtonCancelled resumes it.
    /// </summary>
    public override bool HandleBackButton() {
        PauseGame();
        return false;
    }

    public override void OnBackButtonCancelled() {
        ResumeGame();
    }
}
