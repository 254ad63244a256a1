using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one shared state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine and saved data, with the example's scenes registered; the
/// player's hands are the example's (Program.Tap, AimAt, WaitFor).
/// </summary>
public abstract class GameTest : IDisposable {
    protected GameTest() {
        Host.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-data");
        Host.Reset();
        Host.Quiet = true;
        Scenes.RegisterAll();
        // Game statics that outlive Host.Reset go back to a new run's values.
        GameController.instance = null;
        LevelUtil.SetFocusLevel(0);
        TouchController.uiControlIsTouchDowned = false;
        GuideController.uiControlIsTouchDowned = false;
    }

    public void Dispose() {
        Host.Reset();
    }

    /// <summary>Loads Level{level} (after addToScene adds to it), presses Start and waits for the round.</summary>
    protected static GameController StartBattle(int level = 1, Action addToScene = null) {
        if (addToScene != null) {
            Host.RegisterScene(LevelUtil.GetLevelName(level), () => { Scenes.Battle(level); addToScene(); });
        }
        Host.LoadScene(LevelUtil.GetLevelName(level));
        GameStartDisplayController ready = UnityEngine.Object.FindObjectOfType<GameStartDisplayController>();
        Program.WaitFor("the Start button", () => ready.startButton.gameObject.activeInHierarchy, 6);
        Host.Click(ready.startButton.gameObject);
        Program.WaitFor("the round to start", () => GameController.instance.isInGame(), 3);
        return GameController.instance;
    }

    protected static T Find<T>() where T : UnityEngine.Object {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
