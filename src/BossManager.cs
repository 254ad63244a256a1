/*
 * Keeps one boss manager per scene and counts down the bosses left, showing the number in a UI
 * text taken from the CanvasProvider. Each boss death lowers the count. At zero the game is won;
 * otherwise the MachineSpawner sends the next machine. A reset restores the count, and a revive
 * either brings back saved machines or starts spawning again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossManager : BaseBehavior
{
    public static BossManager instance;

    public MachineSpawner machineSpawner;
    Text bossCountText;
    int remainBossCount;
    public int bossCount = 1;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // Looks up the counter text here in Awake, so UpdateBossCount in Start can use it; this
        // needs a CanvasProvider in the scene.
        CanvasProvider canvasProvider = FindObjectOfType<CanvasProvider>();
        bossCountText = canvasProvider.GetBossCountText();
        if (bossCountText.gameObject.transform.parent != null)
        {
            bossCountText.gameObject.transform.parent.gameObject.SetActive(true);
        }
    }

    public override void Start()
    {
        base.Start();
        // The counter starts from the inspector value bossCount, which defaults to 1.
        remainBossCount = bossCount;
        UpdateBossCount();
    }


    public int GetBossCount()
    {
        return bossCount;
    }

    /// <summary>
    /// Example: with bossCount 3, the third call brings remainBossCount from 1 to 0 and calls
    /// WinGame; the first two calls spawn the next machine instead.
    /// </summary>
    public void OnBossDead()
    {
        remainBossCount--;
        UpdateBossCount();
        if (remainBossCount == 0)
        {
            GameController.instance.WinGame();
        }
        else
        {
            machineSpawner.SpawnNextMachine();
        }
    }

    public bool BossIsAlive()
    {
        return remainBossCount > 0;
    }

    public override void OnGameStartedMessage()
    {
        machineSpawner.StartSpawn();
    }

    public override void OnGameEndMessage()
    {
        machineSpawner.OnGameEnd();
        UpdateBossCount();
    }

    public override void OnGameResetMessage()
    {
        remainBossCount = bossCount;
        UpdateBossCount();
    }

    public override void OnGameMayEndMessage()
    {
        machineSpawner.OnGameMayEnd();
    }

    public override void OnPlayerRevivedMessage()
    {
        // Saved machines take priority; a fresh spawn cycle starts only when none were recreated
        // and at least one boss is still left.
        bool machineRecreated = machineSpawner.RespawnSavedMachines();
        if (!machineRecreated && remainBossCount > 0)
        {
            machineSpawner.StartSpawn();
        }
    }

    void UpdateBossCount()
    {
        bossCountText.text = remainBossCount.ToString();
    }
}
