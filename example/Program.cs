/*
 * Runs the game headlessly through Host. It wipes and recreates a saved-data folder, points Host
 * at it, resets Host and registers the builders from Scenes, then plays a first session from
 * startup through the menu, the guide and the level 1 battle. A second session follows, without
 * deleting the folder. Time passes only through Host.Step and Host.Run, and input comes only from
 * Host pointer and click calls. Waits poll game state each frame through WaitFor with a time
 * limit. A failed step throws StepFailed, and Main turns that or any other exception into exit
 * code 1.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the game as a player would, doing Unity's part with the scenes of Scenes: a fresh install
/// from the startup scene through the main menu, the controls guide and the first battle back to the
/// menu, then a second run that skips the guide. Each line is read from the game's own state. Exit
/// code 0 when every step happened, 1 otherwise.
/// </summary>
public static class Program {
    /// <summary>
    /// Viewport fraction for the screen's middle. ScreenX(Center) is half the screen width, and
    /// every press in this class starts there.
    /// </summary>
    private const float Center = 0.5f;

    private static int Main() {
        try {
            Play();
            Say("done: every step happened");
            return 0;
        } catch (Exception e) {
            // A StepFailed message already names the step that failed, so only its text is
            // printed; any other exception is printed with its stack trace through ToString.
            Say("FAILED: " + (e is StepFailed ? e.Message : e.ToString()));
            return 1;
        }
    }

    private static void Play() {
        // The folder sits beside the executable. Deleting it first makes the first run a fresh
        // install, so prefs such as level unlocks and the guide flag start from the game's
        // defaults.
        string dataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "saved-data");
        if (Directory.Exists(dataPath)) {
            Directory.Delete(dataPath, true);
        }
        Directory.CreateDirectory(dataPath);
        // Each run repeats this sequence, data path and reset, then Quiet, then RegisterAll,
        // before the startup scene is loaded.
        Host.DataPath = dataPath;
        Host.Reset();
        Host.Quiet = true;
        Scenes.RegisterAll();

        Say("== First run (fresh install, saved data in " + dataPath + ")");
        StartGame();
        PlayMainMenu();
        PlayGuide();
        PlayBattle();
        CheckNoErrors();

        Say("== Second run (saved data kept)");
        // The second run does not delete the folder, so the prefs written in the first run (level
        // 2 unlock, guide flag, star coins) are what StartGame and the next line read back.
        Host.Reset(true);
        Host.Quiet = true;
        Scenes.RegisterAll();
        StartGame();
        Say("saved progress read back: level 2 unlocked = " + PrefUtil.GetInstance().IsUnlockedLevel(2)
            + ", guide shown = " + PrefUtil.GetInstance().IsGameControlGuideShown()
            + ", star coins = " + PrefUtil.GetInstance().GetTotalPoint());
        PressGo();
        // Waits for any scene other than the menu, then checks which one it is. Waiting for Level2
        // by name would report a timeout instead of naming the wrong scene that loaded.
        WaitFor("a scene after the menu", () => Host.SceneName != Scenes.MainMenuScene, 5);
        if (Host.SceneName != LevelUtil.GetLevelName(2)) {
            throw new StepFailed("expected Level2 without the guide, got " + Host.SceneName);
        }
        Say("scene loaded: " + Host.SceneName + " (the guide is skipped: its flag was saved)");
        CheckNoErrors();
    }

    /// <summary>An exception in the game's code or a logged error fails the run, as it would fail a player.</summary>
    private static void CheckNoErrors() {
        if (Host.ErrorCount > 0) {
            throw new StepFailed(Host.ErrorCount + " error(s) logged by the game, the last: " + Host.LastError);
        }
    }

    private static void StartGame() {
        // The startup scene builds the managers, and its StartupManager opens the main menu
        // without input, so the test only waits up to 5 s for it.
        Host.LoadScene(Scenes.StartupScene);
        Say("scene loaded: " + Host.SceneName);
        WaitScene(Scenes.MainMenuScene, 5);
        // LevelUtil.instance and an IAPManager are looked up after the menu has loaded; both are
        // created in the startup scene, so finding them shows they outlived the scene change.
        Say("texts loaded: " + LocalizationManager.instance.GetIsReady() + ", kept across scenes: "
            + (LevelUtil.instance != null && UnityEngine.Object.FindObjectOfType<IAPManager>() != null));
    }

    private static void PlayMainMenu() {
        // One frame lets the menu's own start-up code run before its prefs and selected level are
        // printed.
        Host.Step();
        Say("level 1 unlocked = " + PrefUtil.GetInstance().IsUnlockedLevel(1)
            + ", level 2 unlocked = " + PrefUtil.GetInstance().IsUnlockedLevel(2)
            + ", selected level = " + LevelUtil.GetStartedLevel());
        PressGo();
    }

    public static void PressGo() {
        Host.Step();
        // Find returns the newest built object named Go. Its click listener, set in
        // Scenes.MainMenu, is LevelSelectManager.OnGoButtonClicked.
        Host.Click(Scenes.Find("Go"));
        Say("pressed Go on level " + LevelUtil.GetStartedLevel());
    }

    // ---- The controls guide: the load-ammunition hint, then drag, taps and hold, each ended by Got It.

    private static void PlayGuide() {
        // On the first run the guide flag is not yet saved, so Go leads here rather than straight
        // to a level.
        WaitScene(Scenes.GuideMenuScene, 5);
        MessagePanel hint = Scenes.Find("MessagePanel").GetComponent<MessagePanel>();
        WaitFor("the guide's hint dialog", () => hint.gameObject.activeSelf, 2);
        // The message text is split on spaces and newlines with empty pieces dropped, then joined
        // with single spaces, so "Load\n  ammo" prints as "Load ammo" on one line.
        Say("dialog: \"" + string.Join(" ", hint.GetComponentInChildren<Text>().text.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries)) + "\" -> OK");
        Host.Click(hint.centerButton);
        WaitFor("the dialog to close", () => !hint.gameObject.activeSelf, 2);

        GuideController guide = UnityEngine.Object.FindObjectOfType<GuideController>();
        GameObject gotIt = Scenes.Find("GotIt");
        Say("guide stage: " + GuideStage(guide));

        // Drag stage: press at the centre, then 40 moves. For i = 1..20, x = 40·i, reaching 800;
        // for i = 21..40, x = 800 − 40·(i − 20), falling back to 0. The pointer therefore goes
        // from centre−360 to centre+400 and ends at centre−400, one frame per move.
        Host.PointerDown(ScreenX(Center), ScreenY(Center));
        Host.Step();
        for (int i = 1; i <= 40; i++) {
            int x = i <= 20 ? 40 * i : 800 - 40 * (i - 20);
            Host.PointerMove(ScreenX(Center) - 400 + x, ScreenY(Center));
            Host.Step();
        }
        Host.PointerUp();
        Host.Step();
        PressGotIt(guide, gotIt, "dragged 1600 px");

        // Single-shoot stage: five taps, each a press and release at the centre.
        for (int i = 0; i < 5; i++) {
            Tap();
        }
        PressGotIt(guide, gotIt, "tapped 5 times");

        // Auto-shoot stage: a press held for 2.5 s of game time by Host.Run.
        Host.PointerDown(ScreenX(Center), ScreenY(Center));
        Host.Run(2.5f);
        Host.PointerUp();
        Host.Step();
        PressGotIt(guide, gotIt, "held 2.5 s");
        Say("guide saved as shown = " + PrefUtil.GetInstance().IsGameControlGuideShown());
    }

    private static void PressGotIt(GuideController guide, GameObject gotIt, string done) {
        // Got It shows once the game judges the stage done. The click is followed by one frame, so
        // GuideStage reads the stage that the click moved to.
        WaitFor("Got It after: " + done, () => gotIt.activeInHierarchy, 2);
        Host.Click(gotIt);
        Host.Step();
        Say(done + " -> Got It -> guide stage: " + GuideStage(guide));
    }

    /// <summary>
    /// Reads private flags by reflection through Get, checked in a fixed order. If several flags
    /// are set, the first one wins; if none is set, the result is "done".
    /// </summary>
    private static string GuideStage(GuideController guide) {
        if (Get<bool>(guide, "dragGuideStage")) {
            return "drag";
        }
        if (Get<bool>(guide, "singleShootGuideStage")) {
            return "single shoot";
        }
        if (Get<bool>(guide, "autoShootGuideStage")) {
            return "auto shoot";
        }
        return "done";
    }

    // ---- The battle: Start, then aim at each soldier that stopped to shoot and tap until it dies.

    private static void PlayBattle() {
        // After the guide, LevelUtil.GetLevelName(1) is the scene the guide loads.
        WaitScene(LevelUtil.GetLevelName(1), 5);
        GameController game = GameController.instance;
        GameStartDisplayController ready = UnityEngine.Object.FindObjectOfType<GameStartDisplayController>();
        // Scenes builds the Start button inactive, so this waits for the game to show it, up to 6
        // s.
        WaitFor("the Start button", () => ready.startButton.gameObject.activeInHierarchy, 6);
        Say("ready screen: " + ready.titleText.text + " | " + ready.enemyCountText.text + " | " + ready.timeText.text);
        Host.Click(ready.startButton.gameObject);
        WaitFor("the round to start", () => game.isInGame(), 3);
        Say("round started (the panel slid out), timer " + GameObject.FindGameObjectWithTag("TimerText").GetComponent<Text>().text);

        PlayerHealth health = UnityEngine.Object.FindObjectOfType<PlayerHealth>();
        Text enemyCount = GameObject.FindGameObjectWithTag("EnemyCountText").GetComponent<Text>();
        // One pass per mission enemy: Scenes.MissionEnemyCount, 3, matching the count Scenes gives
        // EnemySoldierManager.
        for (int kill = 1; kill <= Scenes.MissionEnemyCount; kill++) {
            EnemySoldier soldier = null;
            // The lambda assigns soldier as it polls, so when the wait ends the captured variable
            // holds the enemy that satisfied it.
            WaitFor("an enemy soldier in position", () => (soldier = ReadyEnemy()) != null, 15);
            EnemyHealth enemyHealth = soldier.GetComponent<EnemyHealth>();
            // The head's position is read once, before aiming; AimAt projects it onto the
            // crosshair's depth.
            Vector3 head = soldier.GetComponentInChildren<EnemySoldierHead>().transform.position;
            Say("enemy soldier stopped at " + Show(soldier.transform.position) + " to shoot, health "
                + enemyHealth.GetCurrentHealth() + "; dragging the crosshair onto its head");
            AimAt(head);
            // Taps until health reaches 0 or below; a seventh tap fails the step. Damage is health
            // before minus after, and Math.Max keeps the printed health from going negative. A
            // drop above 10 is printed as head, and any other drop as body.
            for (int shot = 1; enemyHealth.GetCurrentHealth() > 0; shot++) {
                if (shot > 6) {
                    throw new StepFailed("the soldier was not killed by 6 shots");
                }
                int before = enemyHealth.GetCurrentHealth();
                Tap();
                int damage = before - enemyHealth.GetCurrentHealth();
                Say("  tap " + shot + ": " + (damage == 0 ? "missed" : "hit for " + damage + " (" + (damage > 10 ? "head" : "body")
                    + "), enemy health " + Math.Max(0, enemyHealth.GetCurrentHealth())));
            }
            // The counter text is saved before waiting. The wait also ends when the round is over,
            // because the last kill can end the round before the text changes.
            string count = enemyCount.text;
            WaitFor("the kill to be counted", () => enemyCount.text != count || !game.isInGame(), 3);
            Say("enemy killed: " + enemyCount.text + " left; player health " + health.GetRemainHealthRatio() + "%");
        }

        StartEndPanel panel = UnityEngine.Object.FindObjectOfType<CanvasProvider>().GetStartEndPanel();
        GameEndDisplayController end = panel.gameEndDisplayController;
        WaitFor("the end screen's buttons", () => end.completeMenuButton.gameObject.activeInHierarchy, 10);
        // gameEndCause is a field of StartEndPanel read by reflection; its type is
        // GameController.EndCause.
        Say("round ended: " + Get<GameController.EndCause>(panel, "gameEndCause") + " (\"" + end.endTitleText.text + "\")");
        Say("time bonus " + end.timePoint.recordText.text + " -> " + end.timePoint.pointText.text
            + ", life bonus " + end.lifePoint.recordText.text + " -> " + end.lifePoint.pointText.text
            + ", star coins " + end.totalPoint.pointText.text + " (saved " + PrefUtil.GetInstance().GetTotalPoint() + ")");
        Say("level 2 unlocked = " + PrefUtil.GetInstance().IsUnlockedLevel(2) + ", current level = "
            + PrefUtil.GetInstance().GetCurrentLevel() + "; analytics: " + AnalyticsNames());
        // Menu returns to the main menu, where level 2 should now be unlocked and selected.
        Host.Click(end.completeMenuButton.gameObject);
        Say("pressed Menu");
        WaitScene(Scenes.MainMenuScene, 5);
        Say("level 2 unlocked = " + PrefUtil.GetInstance().IsUnlockedLevel(2) + ", selected level = "
            + LevelUtil.GetStartedLevel());
    }

    /// <summary>
    /// Joins the keys of Host.AnalyticsEvents with ", " in enumeration order; with no events
    /// recorded the result is an empty string.
    /// </summary>
    private static string AnalyticsNames() {
        string names = "";
        foreach (var recorded in Host.AnalyticsEvents) {
            names += (names.Length > 0 ? ", " : "") + recorded.Key;
        }
        return names;
    }

    /// <summary>A live soldier that reached its spot and started its attack, if any.</summary>
    public static EnemySoldier ReadyEnemy() {
        // Returns the first match in the order FindObjectsOfType gives, or null. A soldier counts
        // only after IsShootStarted and while its health is above 0.
        foreach (EnemySoldier soldier in UnityEngine.Object.FindObjectsOfType<EnemySoldier>()) {
            if (soldier.IsShootStarted() && soldier.GetComponent<EnemyHealth>().GetCurrentHealth() > 0) {
                return soldier;
            }
        }
        return null;
    }

    /// <summary>
    /// Drags over 12 frames until the crosshair sits where the camera's line to the point crosses the
    /// crosshair's depth: TouchController moves it one unit per 50 px at speed 3. (A drag under 20 px
    /// ends within 0.3 s, so TouchController takes it for a tap and fires.)
    /// </summary>
    public static void AimAt(Vector3 point) {
        // Scales the camera-to-point ray so that its z equals the crosshair's z. Example: camera
        // (0,2,−10), crosshair (0,2,20), head (5,1.85,20): the factor is 30/30 = 1, so target =
        // head and dx = 5·50 = 250 px, dy = −0.15·50 = −7.5 px. Each of the 12 moves adds a
        // twelfth of that, about 20.8 px.
        Vector3 camera = Camera.main.transform.position;
        Vector3 crosshair = UnityEngine.Object.FindObjectOfType<CrosshairMovement>().transform.position;
        Vector3 target = camera + (point - camera) * ((crosshair.z - camera.z) / (point.z - camera.z));
        float dx = (target.x - crosshair.x) * 50, dy = (target.y - crosshair.y) * 50;
        const int steps = 12;
        Host.PointerDown(ScreenX(Center), ScreenY(Center));
        Host.Step();
        for (int i = 1; i <= steps; i++) {
            Host.PointerMove(ScreenX(Center) + dx * i / steps, ScreenY(Center) + dy * i / steps);
            Host.Step();
        }
        Host.PointerUp();
        Host.Step();
    }

    /// <summary>A tap: pressed and released within 0.3 s without moving.</summary>
    public static void Tap() {
        // The release is followed by two frames, so the shot has taken effect before PlayBattle
        // reads the enemy's health right after the call.
        Host.PointerDown(ScreenX(Center), ScreenY(Center));
        Host.Step();
        Host.PointerUp();
        Host.Step(2);
    }

    // ---- Helpers.

    public static void WaitScene(string name, float seconds) {
        // One more frame after the name matches, before callers look up the new scene's objects.
        WaitFor("scene " + name, () => Host.SceneName == name, seconds);
        Host.Step();
        Say("scene loaded: " + Host.SceneName);
    }

    /// <summary>Steps frames until done() or the time is up (then the step failed).</summary>
    public static void WaitFor(string what, Func<bool> done, float seconds) {
        // done() is checked before each frame, so a condition that is already true returns without
        // stepping. waited grows by Host.FrameTime per frame, and the step fails once it exceeds
        // seconds.
        for (float waited = 0; !done(); waited += Host.FrameTime) {
            if (waited > seconds) {
                throw new StepFailed("no " + what + " after " + seconds + " s (scene " + Host.SceneName + ")");
            }
            Host.Step();
        }
    }

    public static T Get<T>(object target, string field) {
        // Walks from the runtime type up through its base types, because GetField with NonPublic
        // does not return private fields declared in a base class. A value of another type makes
        // the cast throw, which Main prints as an unexpected error.
        for (Type type = target.GetType(); type != null; type = type.BaseType) {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null) {
                return (T)info.GetValue(target);
            }
        }
        throw new StepFailed("no field " + field + " in " + target.GetType().Name);
    }

    /// <summary>
    /// Viewport fraction to pixels: 0.5 gives half of Host.ScreenWidth. ScreenY does the same with
    /// the height.
    /// </summary>
    public static float ScreenX(float viewport) {
        return viewport * Host.ScreenWidth;
    }

    public static float ScreenY(float viewport) {
        return viewport * Host.ScreenHeight;
    }

    private static string Show(Vector3 v) {
        // "0.#" prints at most one decimal: 20 → "20", −12.34 → "−12.3".
        return "(" + v.x.ToString("0.#") + ", " + v.y.ToString("0.#") + ", " + v.z.ToString("0.#") + ")";
    }

    private static void Say(string line) {
        Console.WriteLine(line);
    }

    /// <summary>
    /// Marks an expected step failure, whose message alone is enough for Main to print.
    /// </summary>
    private sealed class StepFailed : Exception {
        public StepFailed(string message) : base(message) {
        }
    }
}
