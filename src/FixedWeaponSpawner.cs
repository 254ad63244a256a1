/*
 * Keeps a pool of fixed weapons, one per spawn transform, created on the first game start and
 * reused afterwards. When a game may end, living weapons are hibernated and their pose and health
 * saved, while every pooled weapon is deactivated. A revive puts each saved record onto an
 * inactive living pooled weapon, and a real game end discards the records.
 */
using UnityEngine;
using System.Collections.Generic;

public class FixedWeaponSpawner : BaseBehavior 
{
	// 에디터에서 설정
	public GameObject spawnPrefab;
	public Transform[] spawnInfos;

    /// <summary>
    /// Pending restore records: filled by OnGameMayEndMessage, consumed by OnPlayerRevivedMessage
    /// and cleared by OnGameEndMessage.
    /// </summary>
    public List<RestoreMachineInfo> tempRespawnInfos = new List<RestoreMachineInfo>();
    private List<GameObject> fixedWeaponObjectPool = new List<GameObject>();

    private void SpawnAllFixedWeaponIfNeed()
    {
        // A non-empty pool means the clones already exist, so later game starts reuse them instead
        // of instantiating more.
        if (fixedWeaponObjectPool.Count > 0)
        {
            return;
        }

        foreach (Transform spawnInfo in spawnInfos)
        {
            // Clones are made without a parent, so their local rotation equals their world
            // rotation, which the save in OnGameMayEndMessage and the restore in
            // OnPlayerRevivedMessage rely on.
            GameObject clone = Instantiate(spawnPrefab, spawnInfo.position, spawnInfo.rotation);
            fixedWeaponObjectPool.Add(clone);
        }
    }

    public override void OnGameStartedMessage()
    {
        SpawnAllFixedWeaponIfNeed();

        foreach (GameObject fixedWeaponObject in fixedWeaponObjectPool)
        {
            fixedWeaponObject.SetActive(true);

            FixedWeapon fixedWeapon = fixedWeaponObject.GetComponent<FixedWeapon>();
            // Set(null) restarts each weapon without restore data, including ones destroyed last
            // game, since every pooled object was reactivated just above.
            fixedWeapon.Set(null);
        }
    }

    public override void OnGameMayEndMessage()
    {
        foreach (GameObject fixedWeaponObject in fixedWeaponObjectPool)
        {
            FixedWeapon fixedWeapon = fixedWeaponObject.GetComponent<FixedWeapon>();
            MachineHealth machineHealth = fixedWeapon.GetComponentInChildren<MachineHealth>();
            
            // Destroyed weapons are left out, so only survivors get a record and come back on
            // revive.
            if (machineHealth.GetCurrentHealth() > 0)
            {
                fixedWeapon.Hibernate();

                RestoreMachineInfo respawnInfo = new RestoreMachineInfo(fixedWeaponObject.transform.position,
                                                                        fixedWeaponObject.transform.localRotation.eulerAngles,
                                                                        machineHealth.GetCurrentHealth());
                tempRespawnInfos.Add(respawnInfo);
            }

            fixedWeaponObject.SetActive(false);
        }
    }

    public override void OnGameEndMessage()
    {
        tempRespawnInfos.Clear();
    }

    public override void OnPlayerRevivedMessage()
    {
        foreach (RestoreMachineInfo respawnInfo in tempRespawnInfos)
        {
            GameObject spawnObject = GetFixedWeaponFromPool(respawnInfo.restorePosition, Quaternion.Euler(respawnInfo.restoreRotation));
            FixedWeapon spawnFixedWeapon = spawnObject.GetComponent<FixedWeapon>();
            spawnFixedWeapon.Set(respawnInfo);
        }

        tempRespawnInfos.Clear();
    }

    private GameObject GetFixedWeaponFromPool(Vector3 position, Quaternion rotation)
    {
        foreach (GameObject fixedWeaponObject in fixedWeaponObjectPool)
        {
            FixedWeapon fixedWeapon = fixedWeaponObject.GetComponent<FixedWeapon>();
            MachineHealth machineHealth = fixedWeapon.GetComponentInChildren<MachineHealth>();
            // Inactive with health above zero matches the weapons hibernated in
            // OnGameMayEndMessage, while destroyed ones fail the health check. With three
            // survivors, the three saved records find three objects, each moved to its record's
            // pose.
            if (!fixedWeaponObject.activeSelf 
                && machineHealth.GetCurrentHealth() > 0)
            {
                fixedWeaponObject.SetActive(true);
                fixedWeaponObject.transform.position = position;
                fixedWeaponObject.transform.rotation = rotation;
                return fixedWeaponObject;
            }
        }
        return null;
    }
}
