/*
 * Tracks the mission's remaining kill count and the number of enemies on screen across every
 * EnemySoldierSpawner in the scene, and allows spawning only when both have room. Spawners report
 * each placement through OnEnemySpawned. Kills and hides come in through OnEnemyKilled and
 * OnEnemyHidden, which lower the on-screen count. The owning spawner then frees its position, and
 * every other spawner is prompted to try a spawn. The last kill wins the game through
 * GameController, and game-state messages are forwarded to each spawner found in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

/*
    This is singleton class controlling EnemySoldierSpawner
*/

public class EnemySoldierManager : BaseBehavior
{
    /// <summary>
    /// Shared instance; a second manager destroys its own GameObject in Awake.
    /// </summary>
    public static EnemySoldierManager instance = null;

    Text enemyCountText;

    public EnemySoldierSpawner enemySoldierSpawner;
    public int missionEnemyCount;
    public int totalMaxEnemyCountOnScreen;

    int remainEnemyCount;
    int enemyOnScreenCount;

    EnemySoldierSpawner[] enemySoldierSpawners;

    void Awake()
    {
        remainEnemyCount = missionEnemyCount;

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        enemyCountText = GameObject.FindGameObjectWithTag("EnemyCountText").GetComponent<Text>();
        // Collected once in Awake, so spawners created later are not included in the game-state
        // forwarding or removal notifications.
        enemySoldierSpawners = GameObject.FindObjectsOfType<EnemySoldierSpawner>();
    }

    public int GetSoldierCount()
    {
        return missionEnemyCount;
    }

    public override void Start()
    {
        base.Start();
        enemyOnScreenCount = 0;
        UpdateEnemyCount();
    }

    public void StartSpawn()
    {
        enemySoldierSpawner.StartSpawn(null);
    }

    public bool CanSpawn()
    {
        if (enemyOnScreenCount >= totalMaxEnemyCountOnScreen)
        {
            return false;
        }
        
        // Never shows more enemies than are left to kill: with 2 remaining and 2 on screen,
        // further spawns are refused.
        if (enemyOnScreenCount >= remainEnemyCount)
        {
            return false;
        }

        
        return true;
    }

    public void SetMaxEnemyCountOnScreen(int count)
    {
        // Only the first positive value sticks, so when several spawners report their maximum, the
        // first caller wins unless the inspector value was already positive.
        if (totalMaxEnemyCountOnScreen <= 0)
        {
            totalMaxEnemyCountOnScreen = count;
        }
    }

    public void OnEnemyKilled(EnemySoldier enemy)
    {
        remainEnemyCount--;
        UpdateEnemyCount();

        // The final kill wins the game and skips the removal notification, so no replacement is
        // scheduled.
        if (remainEnemyCount == 0)
        {
            WinGame();
        }
        else
        {
            OnEnemyRemoved(enemy, true);
        }
    }

    public void OnEnemyHidden(EnemySoldier enemy)
    {
        OnEnemyRemoved(enemy, false);
    }

    void OnEnemyRemoved(EnemySoldier enemy, bool killed)
    {
        // decrease on screen count
        enemyOnScreenCount--;
        // Keeps the count at zero when a removal arrives after OnGameMayEndMessage or
        // OnGameResetMessage has already zeroed it.
        if (enemyOnScreenCount < 0)
        {
            enemyOnScreenCount = 0;
        }

        EnemySoldierSpawner spawner = enemy.GetSpawner();

        // Only the spawner that placed the enemy frees its position; the others only get a chance
        // to fill the slot now open in the shared cap.
        foreach (var sp in enemySoldierSpawners)
        {
            if (sp == spawner)
            {
                sp.OnEnemyRemoved(enemy.GetSpawnedPositionIndex(), killed);
            }
            else
            {
                sp.OnEnemyOfOtherSpawnerRemoved();
            }
        }
    }

    public void OnEnemySpawned()
    {
        enemyOnScreenCount++;
    }

    void UpdateEnemyCount()
    {
        // enemy count UI
        enemyCountText.text = remainEnemyCount.ToString();
    }

    void WinGame()
    {
        GameController.instance.WinGame();
    }

    public override void OnGameStartedMessage()
    {
        StartSpawn();
    }

    public override void OnGameEndMessage()
    {
        // hibernate all enemies
        foreach(var spawner in enemySoldierSpawners)
        {
            spawner.OnGameEnd();
        }
    }

    public override void OnGameMayEndMessage()
    {
        // Zeroed here because every spawner hibernates its enemies, while OnGameEndMessage leaves
        // the count as it is.
        enemyOnScreenCount = 0;
        // hibernate all enemies
        foreach (var spawner in enemySoldierSpawners)
        {
            spawner.OnGameMayEnd();
        }
    }

    public override void OnPlayerRevivedMessage()
    {
        foreach (var spawner in enemySoldierSpawners)
        {
            spawner.OnPlayerRevived();
        }
    }


    public override void OnGameResetMessage()
    {
        foreach (var spawner in enemySoldierSpawners)
        {
            spawner.OnGameReset();
        }

        enemyOnScreenCount = 0;
        // Restores the full kill target so CanSpawn and the UI count start over.
        remainEnemyCount = missionEnemyCount;
        UpdateEnemyCount();
    }

    public bool EnemyIsAlive()
    {
        return remainEnemyCount > 0;
    }
}
