/*
 * Keeps pooled enemy soldiers appearing at a set of spawn positions (spawnInfos), one enemy per
 * position at most. StartSpawn schedules one delayed SpawnNextEnemy per free slot. Each spawn
 * picks a random free position and a weapon type by frequency roll, then reuses or instantiates a
 * soldier and an optional parachute before configuring and starting it. Each check passes through
 * both this spawner's limits and EnemySoldierManager.CanSpawn, and removals relayed by the manager
 * free positions and schedule replacements. The on-screen cap can grow by one after 25 seconds and
 * then every 20 up to the setting's maximum, and may-end and revive save and restore active
 * enemies.
 */
using System.Collections.Generic;
using UnityEngine;

/*
    This spawns enemies. 
    The enemy appear on his position and finish the action case by setting, and disappear again.
    It aims to keep the number of enemies who are appeared on the screen as maximum.
    So it looks like that there are multiple enemies on the realtime.
*/

public class EnemySoldierSpawner : MonoBehaviour
{
    public bool disableSpawn;

    public bool onlyRpgSoldier;
    public bool onlyGrenadeSoldier;

    public GameObject spawnPrefab;
    public GameObject cyborbPrefab;
    public GameObject parachutePrefab;

    public EnemySpawnSetting spawnSetting;
    public EnemyAttackSetting attackSetting;
    public EnemySpawnInfo[] spawnInfos;

    EnemySoldierManager enemySoldierManager;

    int enemyOnScreenCount;
    /// <summary>
    /// Counts spawns in the current session; when it reaches maxSpawnEnemyCount and the screen is
    /// empty, the session ends in OnEnemyRemoved.
    /// </summary>
    int spawnedEnemyCountForThisSession;

    System.Action onEndSpawnCallback;

    bool isEnemyVehicleSpawner;

    // will be occupied when spwan a new enemy and released when the spawned enemy disapear by shoot.
    List<int> occupiedPositionList = new List<int>();   

    /// <summary>
    /// Large default, so sessions don't end unless SetMaxSpawnCount lowers it.
    /// </summary>
    int maxSpawnEnemyCount = 10000;
    float INCREASE_MAX_COUNT_INTERVAL = 20f;
    /// <summary>
    /// First cap increase after 25 seconds of play, later ones every INCREASE_MAX_COUNT_INTERVAL.
    /// </summary>
    float increaseMaxCountTimer = 25f;

    bool startSpawnCalled;
    int maxEnemyCountFromSpawnSetting;
    int currentMaxEnemyCountOnScreen;

    bool maxCountIncreaseStepByStep;

    List<GameObject> enemyObjectPool = new List<GameObject>();
    List<GameObject> parachuteObjectPool = new List<GameObject>();

    /// <summary>
    /// Respawn data saved by OnGameMayEnd and used up by OnPlayerRevived.
    /// </summary>
    List<EnemyRespawnInfo> tempRespawnInfos = new List<EnemyRespawnInfo>();
    
    public void Start()
    {
        enemySoldierManager = GameObject.FindObjectOfType<EnemySoldierManager>();
        SetMaxEnemyCountOnScreen();
    }

    void SetMaxEnemyCountOnScreen()
    {
        maxEnemyCountFromSpawnSetting = (int)spawnSetting.max_enemy_count_on_screen;
        enemySoldierManager.SetMaxEnemyCountOnScreen(maxEnemyCountFromSpawnSetting);

        // more than 0 and less than max count
        if (spawnSetting.start_enemy_count_on_screen > 0 && spawnSetting.start_enemy_count_on_screen < spawnSetting.max_enemy_count_on_screen) 
        {
            maxCountIncreaseStepByStep = true;
            currentMaxEnemyCountOnScreen = spawnSetting.start_enemy_count_on_screen;
        }
        else 
        {
            currentMaxEnemyCountOnScreen = maxEnemyCountFromSpawnSetting;
        }
    }

    void Update()
    {
        // The increase timer only runs while the game is in play.
        if (!GameController.instance.isInGame())
        {
            return;
        }

        if (maxCountIncreaseStepByStep && currentMaxEnemyCountOnScreen < maxEnemyCountFromSpawnSetting)
        {
            increaseMaxCountTimer -= Time.deltaTime;
            if (increaseMaxCountTimer <= 0)
            {
                currentMaxEnemyCountOnScreen++;
                if (currentMaxEnemyCountOnScreen > maxEnemyCountFromSpawnSetting)
                {
                    currentMaxEnemyCountOnScreen = maxEnemyCountFromSpawnSetting;
                }

                // One extra spawn fills the slot just opened.
                InvokeSpawn(0);

                increaseMaxCountTimer = INCREASE_MAX_COUNT_INTERVAL;
            }
        }
    }


    public void StartSpawn(System.Action endSpawnCallback)
    {
        startSpawnCalled = true;

        onEndSpawnCallback = endSpawnCallback;

        // With no positions nothing is scheduled, although startSpawnCalled stays true.
        if (spawnInfos.Length <= 0)
        {
            return;
        }

        SpawnEnemy();
    }

    void SpawnEnemy()
    {
        // One scheduled spawn per free slot; each rechecks CanSpawn when it fires, because counts
        // rise only when a spawn actually happens.
        for(int i = enemyOnScreenCount; i < currentMaxEnemyCountOnScreen; i++)
        {
            InvokeSpawn(0);
        }
    }

    void InvokeSpawn(float additionalDelayTime)
    {
        if (disableSpawn)
        {
            return;
        }

        if (!CanSpawn())
        {
            return;
        }

        // Delay is a random interval between the setting's min and max, plus any extra delay.
        Invoke("SpawnNextEnemy", GetNextSpawnInterval() + additionalDelayTime);
    }

    public void SetMaxSpawnCount(int count)
    {
        maxSpawnEnemyCount = count;
    }

    float GetNextSpawnInterval()
    {
        return Random.Range(spawnSetting.min_spawn_interval, spawnSetting.max_spawn_interval);
    }

    bool CanSpawn()
    {
        if (!enemySoldierManager.CanSpawn())
        {
            return false;
        }

        // if number of count on screen is already full.
        if (enemyOnScreenCount >= currentMaxEnemyCountOnScreen)
        {
            return false;
        }

        if (spawnedEnemyCountForThisSession >= maxSpawnEnemyCount)
        {
            return false;
        }

        // Refuses spawning before StartSpawn and after a session end, game end or may-end.
        if (!startSpawnCalled)
        {
            return false;
        }

        return true;
    }

    void SpawnNextEnemy()
    {
        // Rechecked because the counts can change during the Invoke delay.
        if (!CanSpawn())
        {
            return;
        }

        if (GameController.instance.isInGame())
        {
            int spawnIndex = FindNextSpawnIndex();
            // -1 means every position is taken; no retry is scheduled here, and a later removal
            // calls InvokeSpawn again.
            if (spawnIndex > -1)
            {
                EnemySpawnInfo spawnInfo = spawnInfos[spawnIndex];

                if (spawnInfo.cyborgPositon)
                {
                    EnemySoldier enemySoldier = Spawn(true, spawnInfo, WeaponType.Minigun, attackSetting, spawnIndex);
                    if (enemySoldier == null)
                    {
                        // A failed spawn, at a point off camera, tries again after the next
                        // interval, when a moving point may be in view.
                        InvokeSpawn(0);
                        return;
                    }
                }
                else
                {
                    WeaponType type = WeaponType.Minigun;

                    // RPG is rolled first; grenade is rolled only for a non-RPG soldier, so with
                    // onlyGrenadeSoldier the RPG roll fails and the grenade roll succeeds.
                    if (!spawnInfo.noRpg && IsRPGSoldierAppearTurn())
                    {
                        type = WeaponType.RPG;
                    }

                    if (!spawnInfo.noGernade && type != WeaponType.RPG && IsGrenadeSoldierAppearTurn())
                    {
                        type = WeaponType.Grenade;
                    }

                    EnemySoldier enemySoldier = Spawn(false, spawnInfo, type, attackSetting, spawnIndex);
                    if (enemySoldier == null)
                    {
                        InvokeSpawn(0);
                        return;
                    }
                }
            }
        }
    }

    public EnemySoldier Spawn
        (bool isCyborg, EnemySpawnInfo spawnInfo, WeaponType weaponType, EnemyAttackSetting attackSetting, int spawnIndex)
    {
        // check if enemy is visible on the screen
        if (spawnInfo.transformParent != null)
        {
            // Only positions that have a transformParent are checked for being on camera; Spawn
            // returns null for them when they are not.
            if (!Util.IsInMainCameraView(spawnInfo.transform.position, 0.9f))
            {
                return null;
            }
        }

        GameObject soldierObj = GetEnemyObjectFromPool(isCyborg, spawnInfo.transform.position);
        EnemySoldier enemySoldier = soldierObj.GetComponent<EnemySoldier>();
        
        if (spawnInfo.fallFromParachute)
        {
            GameObject parachuteObj = GetParachuteObjectFromPool(spawnInfo.transform.position);
            Parachute parachute = parachuteObj.GetComponent<Parachute>();
            parachute.TakeEnemy(enemySoldier);
        }
        else if (spawnInfo.transformParent != null)
        {
            // Parented under the spawn point's transformParent so the soldier moves with it; in
            // the parachute case, Parachute.TakeEnemy is given the soldier instead.
            soldierObj.transform.SetParent(spawnInfo.transformParent.gameObject.transform);
        }
        else
        {
            soldierObj.transform.SetParent(gameObject.transform);
        }

        // match the scale to the spawn info's
        soldierObj.transform.localScale = spawnInfo.transform.localScale;

        // enemy setings
        enemySoldier.SetWeaponType(weaponType);
        enemySoldier.SetAttackSetting(attackSetting);
        enemySoldier.SetRpgFlyingSpeed(attackSetting.rpgFlyingSpeed);
        enemySoldier.SetOnlyGotHitByZoom(spawnInfo.onlyGotHitByZoom);

        // soldier movement
        EnemySoldierMovement soldierMoving = enemySoldier.GetComponent<EnemySoldierMovement>();
        soldierMoving.SetMovePath(spawnInfo.movePathList, spawnInfo.crouchableWithoutPath, spawnInfo.fallFromParachute);
        soldierMoving.SetRunSpeed(attackSetting.run_min_speed, attackSetting.run_max_speed);

        enemySoldier.SetRespawnInfo(spawnInfo, weaponType, attackSetting, spawnIndex, 0);
        enemySoldier.SetOnBoardVehicle(isEnemyVehicleSpawner);

        // These increments, the occupied index and the manager's OnEnemySpawned are undone in
        // OnEnemyRemoved and the manager's removal path, so the counts stay paired.
        enemyOnScreenCount++;
        spawnedEnemyCountForThisSession++;
        enemySoldier.SetSpawnedPositionIndex(spawnIndex);
        enemySoldier.SetSpawner(this);
        occupiedPositionList.Add(spawnIndex);


        enemySoldierManager.OnEnemySpawned();

        // let it start 
        enemySoldier.Set();
        return enemySoldier;
    }

    GameObject GetEnemyObjectFromPool(bool isCyborg, Vector3 position)
    {
        GameObject enemySoldier = null;
        for (int i = 0; i < enemyObjectPool.Count; i++)
        {
            // Takes the first inactive object of the right kind, cyborg or not; inactive objects
            // of the other kind are skipped.
            if (!enemyObjectPool[i].activeSelf)
            {
                enemySoldier = enemyObjectPool[i];
                if (isCyborg && enemySoldier.GetComponent<EnemyCyborg>() == null)
                {
                    continue;
                }

                if (!isCyborg && enemySoldier.GetComponent<EnemyCyborg>() != null)
                {
                    continue;
                }

                enemySoldier.SetActive(true);
                enemySoldier.transform.position = position;
                enemySoldier.GetComponent<EnemySoldier>().Reuse(null);
                return enemySoldier;
            }
        }

        // The pool grows only when no inactive object of the right kind is found; new instances
        // are not passed through Reuse.
        Debug.Log("11111 ###______ instantiate enemy object");

        if (isCyborg)
        {
            enemySoldier = Instantiate(cyborbPrefab, position, Quaternion.identity);
        }
        else
        {
            enemySoldier = Instantiate(spawnPrefab, position, Quaternion.identity);
        }
        enemyObjectPool.Add(enemySoldier);

        return enemySoldier;
    }

    GameObject GetParachuteObjectFromPool(Vector3 position)
    {
        GameObject parachute = null;
        for (int i = 0; i < parachuteObjectPool.Count; i++)
        {
            Parachute chute = parachuteObjectPool[i].GetComponent<Parachute>();
            // Parachutes are reused based on IsDeactivated rather than on activeSelf.
            if (chute.IsDeactivated())
            {
                parachute = parachuteObjectPool[i];
                parachute.transform.position = position;
                chute.Set();
                return parachute;
            }
        }

        Debug.Log("2222 ************* instantiate parachute object");
        parachute = Instantiate(parachutePrefab, position, Quaternion.identity);
        parachuteObjectPool.Add(parachute);

        return parachute;
    }

    bool IsRPGSoldierAppearTurn()
    {
        if (onlyRpgSoldier)
        {
            return true;
        }
        
        if (onlyGrenadeSoldier)
        {
            return false;
        }

        if (spawnSetting.rpg_soldier_frequency <= 0)
        {
            return false;
        }

        // Random.Range(1, f + 1) gives 1 to f, so the roll succeeds with chance 1/f: f = 4 gives
        // 25%, f = 1 succeeds every time.
        int turn = Random.Range(1, spawnSetting.rpg_soldier_frequency + 1);
        return turn == spawnSetting.rpg_soldier_frequency;
    }

    bool IsGrenadeSoldierAppearTurn()
    {
        if (onlyGrenadeSoldier)
        {
            return true;
        }

        if (onlyRpgSoldier)
        {
            return false;
        }

        if (spawnSetting.grenade_soldier_frequency <= 0)
        {
            return false;
        }

        int turn = Random.Range(1, spawnSetting.grenade_soldier_frequency + 1);
        return turn == spawnSetting.grenade_soldier_frequency;
    }

    int FindNextSpawnIndex()
    {
        // all positions are occupied for spawning 
        if (occupiedPositionList.Count >= spawnInfos.Length)
        {
            return -1;
        }
        
        // Random.Range : min is inclusive in [min,max), underbound max is exclusive in [min, max)
        int randIndex = Random.Range(0, spawnInfos.Length);

        // check if position is empty 
        if (occupiedPositionList.Contains(randIndex))
        {
            // Rerolls until a free index comes up; one exists whenever the guard above lets
            // execution reach this point.
            return FindNextSpawnIndex();
        }

        return randIndex;
    }

    public void SetEnemyVehicleSpawner(bool val)
    {
        isEnemyVehicleSpawner = val;
    }

    public bool IsEnemyVehicleSpawner()
    {
        return isEnemyVehicleSpawner;
    }

    public void OnEnemyRemoved(int spawnedIndex, bool killed)
    {
        // decrease on screen count
        enemyOnScreenCount--;
        if (enemyOnScreenCount < 0)
        {
            enemyOnScreenCount = 0;
        }
        // Removes one occurrence of the index and does nothing if the index is absent.
        occupiedPositionList.Remove(spawnedIndex);

        // Example: with maxSpawnEnemyCount 5, once 5 have spawned and the last one leaves, the
        // session resets and the callback runs; otherwise a replacement is scheduled.
        if (spawnedEnemyCountForThisSession >= maxSpawnEnemyCount && enemyOnScreenCount == 0)
        {
            startSpawnCalled = false;
            spawnedEnemyCountForThisSession = 0;
            if (onEndSpawnCallback != null)
            {
                onEndSpawnCallback();
            }
        }
        else
        {
            InvokeSpawn(0);
        }
    }

    public void OnEnemyOfOtherSpawnerRemoved()
    {
        // A removal elsewhere frees room in the manager's shared cap, so this spawner retries with
        // one extra second of delay.
        if (startSpawnCalled && spawnedEnemyCountForThisSession < maxSpawnEnemyCount)
        {
            InvokeSpawn(1);
        }
    }

    public void OnGameEnd()
    {
        startSpawnCalled = false;

        // Cancels pending SpawnNextEnemy calls; occupiedPositionList stays as it is here and is
        // cleared by OnGameReset.
        CancelInvoke();
        tempRespawnInfos.Clear(); // enemies are all removed

        // hibernate relevent enemy soldiers
        foreach (var enemyObj in enemyObjectPool)
        {
            EnemySoldier enemy = enemyObj.GetComponent<EnemySoldier>();
            if (enemy != null && enemy.gameObject != null)
            {
                enemy.Hibernate();
            }
        }

        spawnedEnemyCountForThisSession = 0;
        enemyOnScreenCount = 0;
    }

    public void OnGameMayEnd()
    {
        startSpawnCalled = false;
        occupiedPositionList.Clear();
        tempRespawnInfos.Clear();

        // hibernate relevent enemy soldiers
        foreach (var enemyObj in enemyObjectPool)
        {
            EnemySoldier enemy = enemyObj.GetComponent<EnemySoldier>();
            // Only active enemies are hibernated; those on board a vehicle are not saved for
            // respawn.
            if (enemy.gameObject.activeSelf)
            {
                if (!enemy.IsOnBoardVehicle())
                {
                    tempRespawnInfos.Add(enemy.GetRespawnInfo());
                }
                enemy.Hibernate();
            }
        }

        spawnedEnemyCountForThisSession = 0;
        enemyOnScreenCount = 0;

        for (int i = 0; i < parachuteObjectPool.Count; i++)
        {
            Parachute chute = parachuteObjectPool[i].GetComponent<Parachute>();
            chute.Deactivate();
        }
    }

    public void OnPlayerRevived()
    {
        // Vehicle spawners don't refill on revive.
        if (isEnemyVehicleSpawner)
        {
            return;
        }

        startSpawnCalled = true; // spawn again

        int spawnCount = 0;
        foreach (var info in tempRespawnInfos) 
        {
            // Respawns each saved enemy at its old position with its weapon and settings;
            // spawnCount counts attempts, including a Spawn that returns null.
            Spawn(info.spawnInfo.cyborgPositon, info.spawnInfo, info.weaponType, info.attackSetting, info.spawnIndex);

            spawnCount++;
        }
        tempRespawnInfos.Clear();

        // spawn remaining
        for (int i = spawnCount; i < currentMaxEnemyCountOnScreen; i++)
        {
            InvokeSpawn(0);
        }
    }

    public void OnGameReset()
    {
        enemyOnScreenCount = 0;
        spawnedEnemyCountForThisSession = 0;
        occupiedPositionList.Clear();
        tempRespawnInfos.Clear();

        // Puts the cap back to its start value so the step-by-step increase runs again; the
        // manager keeps its first value.
        SetMaxEnemyCountOnScreen();

        increaseMaxCountTimer = INCREASE_MAX_COUNT_INTERVAL;  // reset time to make one more enemy appeared
    }

    public void SetVisibleEnemyInFraredColor(bool infrared)
    {
        foreach (var enemyObj in enemyObjectPool)
        {
            EnemySoldier enemy = enemyObj.GetComponent<EnemySoldier>();
 
            // Applied to every pooled enemy, active or not.
            enemy.SetInFraredColor(infrared);
        }
    }
}
