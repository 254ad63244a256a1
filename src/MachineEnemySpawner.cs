/*
 * Spawns enemy soldiers from a reusable object pool and can park them between rounds. SpawnNow and
 * RespawnSavedMachines both go through Spawn, which takes a pool object, sets its waypoint and
 * readies it, with saved health when restoring. OnGameMayEnd hibernates and deactivates each
 * active soldier and saves position and health for those still alive. RespawnSavedMachines replays
 * that list once and empties it, and OnGameEnd drops it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MachineEnemySpawner : MachineSpawner
{
    protected List<EnemyRespawnInfo> restoreEnemyInfos = new List<EnemyRespawnInfo>();

    protected override void SpawnNow()
    {
        Spawn(null);
    }



    private void Spawn(EnemyRespawnInfo restoreInfo)
    {
        // Outside a game nothing spawns.
        if (!GameController.instance.isInGame()) return;

        Vector3 spawnPos;
        int loadHealth = 0;

        if (restoreInfo != null)
        {
            // A saved spawn point wins over the saved raw position; infos saved by OnGameMayEnd
            // have no spawn point, so they use the position.
            spawnPos = restoreInfo.spawnInfo != null ? restoreInfo.spawnInfo.transform.position : restoreInfo.spawnPos;
            loadHealth = restoreInfo.health;
        }
        else
        {
            spawnPos = spawnInfo.transform.position;
        }

       

        // Rotation always comes from this spawner's own spawn point, even when restoring.
        GameObject machine = GetMachineObjectFromPool(spawnPos, spawnInfo.transform.rotation);


        EnemySoldier enemySolder = machine.GetComponent<EnemySoldier>();

        SetWayPointIfneed(machine);

        enemySolder.Set();
        // Zero health means no saved value, so the soldier keeps the health Set gave it.
        if (loadHealth > 0) enemySolder.RestoreHealth(loadHealth);
    }

    

    protected override GameObject GetMachineObjectFromPool(Vector3 position, Quaternion rotation)
    {
        GameObject machineObject = null;

        for (int i = 0; i < machineObjectPool.Count; i++)
        {
            // The first inactive object is reused; it is reactivated and reset before being moved
            // into place.
            if (!machineObjectPool[i].activeSelf)
            {
                machineObject = machineObjectPool[i];
                machineObject.SetActive(true);

                EnemySoldier enemy = machineObject.GetComponent<EnemySoldier>();
                enemy.Reuse(null);

                machineObject.transform.position = position;
                machineObject.transform.rotation = rotation;
                return machineObject;
            }
        }

        Debug.Log("77777 ____________ Instantiate Machine ");

        // When every pooled object is active, the pool grows by one.
        machineObject = Instantiate(spawnPrefab, position, rotation);
        machineObjectPool.Add(machineObject);

        return machineObject;
    }
    
    public override void OnGameMayEnd()
    {
        shouldRestoreMachineInfos.Clear();

        foreach (GameObject machineObject in machineObjectPool)
        {
            if (!machineObject.activeSelf) continue;

            EnemySoldier enemySolder = machineObject.GetComponent<EnemySoldier>();
            enemySolder.Hibernate();

            EnemyHealth enemyHealth = enemySolder.GetComponentInChildren<EnemyHealth>();

            // Soldiers with no EnemyHealth child or no health left are only deactivated, not
            // saved.
            if (enemyHealth == null || enemyHealth.GetCurrentHealth() <= 0)
            {
                machineObject.SetActive(false);
                continue;
            }


            EnemyRespawnInfo info = new EnemyRespawnInfo(enemySolder.gameObject.transform.position, WeaponType.Minigun, null, 0, enemyHealth.GetCurrentHealth());
            restoreEnemyInfos.Add(info);
            machineObject.SetActive(false);
        }

    }

    
    public override bool RespawnSavedMachines()
    {
        // The return value tells the caller whether anything was restored.
        if (restoreEnemyInfos.Count <= 0) return false;

        foreach (EnemyRespawnInfo restoreInfo in restoreEnemyInfos) Spawn(restoreInfo);

        restoreEnemyInfos.Clear();
        return true;
    }

    public override void OnGameEnd()
    {
        restoreEnemyInfos.Clear();
        base.OnGameEnd();
    }
}
