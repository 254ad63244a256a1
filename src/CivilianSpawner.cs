/*
 * Spawns civilians one at a time at random free spawn points after a random delay, reusing hidden
 * civilian objects from a pool. Each spawn takes one spawn point, and the next spawn is scheduled
 * only when a civilian is removed. At game end every pending spawn is cancelled, every pooled
 * civilian is hidden and all points are freed.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CivilianSpawnSetting
{
    /// <summary>
    /// Delay range in seconds for the next spawn, passed to Random.Range(float, float).
    /// </summary>
    public float min_spawn_interval = 1f;
    public float max_spawn_interval = 4f;
}

public class CivilianSpawner : MonoBehaviour
{

    public bool disableSpawn = false;
    public GameObject spawnPrefab;
    public CivilianSpawnSetting spawnSetting;
    public CivilianSpawnInfo[] spawnInfos;

    CivilianManager civilianManager;
    int spawnedCivilianCount;

    /// <summary>
    /// Indexes into spawnInfos that a civilian has already used; cleared only in OnGameEnd.
    /// </summary>
    List<int> occupiedPositionList = new List<int>();

    private List<GameObject> civilianObjectPool = new List<GameObject>();

    public void Start()
    {
        // The CivilianManager must be on the same GameObject as this spawner.
        civilianManager = GetComponent<CivilianManager>();
    }

    public void StartSpawn()
    {
        // With no spawn points, nothing is scheduled.
        if (spawnInfos.Length <= 0) 
        {
            return;
        }

        spawnedCivilianCount = 0;
        InvokeSpawn();
    }

    void InvokeSpawn()
    {
        if (disableSpawn)
        {
            return;
        }

        if (!CanSpawn())
        {
            return;
        }
        // Called by method name, so SpawnNextCivilian must keep its name; only this single spawn
        // is scheduled here.
        Invoke("SpawnNextCivilian", GetNextSpawnInterval());
    }

    bool CanSpawn()
    {
        if (occupiedPositionList.Count >= spawnInfos.Length)
        {
            return false;
        }
        return true;
    }

    float GetNextSpawnInterval()
    {
        return Random.Range(spawnSetting.min_spawn_interval, spawnSetting.max_spawn_interval);
    }

    void SpawnNextCivilian()
    {
        if (!CanSpawn()) return;


        // A delayed spawn that fires after play has stopped does nothing.
        if (GameController.instance.isInGame())
        {
            int index = FindNextSpawnIndex();
            if (index > -1)
            {
                CivilianSpawnInfo spawnInfo = spawnInfos[index];
                Civilian civlian = Spawn(spawnPrefab, spawnInfo);
                // Tries again at once if the prefab had no Civilian component.
                if (civlian == null) 
                {
                    SpawnNextCivilian();
                    return;
                }
                civilianManager.OnCivilianAdded();
                occupiedPositionList.Add(index);
                spawnedCivilianCount++;
            }
        }
    }

    public Civilian Spawn(GameObject spawnPrefab, CivilianSpawnInfo spawnInfo)
    {
        // A reused object is activated and Set here, then Set again below; a new one is Set only
        // below, as it is created active.
        GameObject spawnObject = GetCivilianObjectFromPool(spawnInfo.transform.position);
        spawnObject.transform.SetParent(gameObject.transform);
        spawnObject.transform.localScale = spawnInfo.transform.localScale;
        Civilian civilian = spawnObject.GetComponent<Civilian>();
        civilian.Set();
        return civilian;
    }

    private GameObject GetCivilianObjectFromPool(Vector3 position)
    {
        GameObject returnObject = null;
        for (int i = 0; i < civilianObjectPool.Count; i++)
        {
            if (!civilianObjectPool[i].activeSelf)
            {
                returnObject = civilianObjectPool[i];
                returnObject.SetActive(true);
                returnObject.transform.position = position;
                returnObject.GetComponent<Civilian>().Set();
                return returnObject;
            }
        }
        Debug.Log("555 ###______ instantiate civilian object");
        // Grows the pool when every existing civilian is in use; new objects stay in the pool for
        // later reuse.
        returnObject = Instantiate(spawnPrefab, position, Quaternion.identity);
        civilianObjectPool.Add(returnObject);
        return returnObject;
    }

    int FindNextSpawnIndex()
    {
        if (occupiedPositionList.Count >= spawnInfos.Length)
        {
            return -1;
        }

        // Tries random indexes until a free one turns up; the check above makes sure one exists.
        int index = Random.Range(0, spawnInfos.Length);
        if (occupiedPositionList.Contains(index))
        {
            return FindNextSpawnIndex();
        }
        return index;
    }

    public void OnCivilianRemoved()
    {
        InvokeSpawn();
    }

    public void OnGameMayEnd()
    {
        // A possible end is treated like a real end: spawning stops and every civilian is hidden.
        OnGameEnd();
    }

    public void OnGameEnd()
    {
        CancelInvoke();

        for (int i = 0; i < civilianObjectPool.Count; i++)
        {
            civilianObjectPool[i].gameObject.SetActive(false);
        }

        occupiedPositionList.Clear();
    }

}
