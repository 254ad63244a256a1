/*
 * Spawns pickups from a fixed pool at random free spawn points after random delays, with at most
 * maxCountOnScreen shown at once. StartSpawn queues one delayed spawn per slot. Each spawn
 * reserves a spawn index and passes it to the PickupItem, which reports back through OnPickupHit
 * and OnPickupDisAppear. A disappearance frees the index, lowers the on-screen count and queues
 * another spawn. occupiedPositionList and pickupCountOnScreen are the shared state these callbacks
 * keep in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class PickupManager : BaseBehavior
{
    public GameObject spawnPrefab;
    public GameObject spawnParent;

    public PickupAction pickupAction;

    public float MIN_SPAWN_INTERVAL = 1.0f;
    public float MAX_SPAWN_INTERVAL = 1.5f;

    public Transform[] spawnPositions;

    public int maxCountOnScreen = 1;

    List<GameObject> pickupObjectPool = new List<GameObject>();
    
    private float waitingSpawnTime;
    private List<int> occupiedPositionList;
    private GameController gameManager;
    private int pickupCountOnScreen;

    void Awake()
    {
        occupiedPositionList = new List<int>();
        gameManager = FindObjectOfType<GameController>();

        // The pool holds exactly maxCountOnScreen objects, so no inactive object is found while
        // that many are shown.
        for (int i = 0; i < maxCountOnScreen; ++i)
        {
            GameObject item = Instantiate(spawnPrefab, Vector3.zero, Quaternion.identity);
            item.SetActive(false);
            pickupObjectPool.Add(item);
        }
    }

    public void StartSpawn()
    {
        pickupCountOnScreen = 0;

        pickupAction.OnSpawnStarted();

        for (int j = pickupCountOnScreen; j < maxCountOnScreen; ++j)
        {
            InvokeSpawn();
        }
    }

    void InvokeSpawn()
    {
        if (pickupCountOnScreen < maxCountOnScreen)
        {
            // Each queued spawn gets its own random delay; with the defaults this is between 1.0
            // and 1.5 seconds.
            SetNextSpawnInterval();
            Invoke("SpawnNextPickup", waitingSpawnTime);
        }
    }

    void SetNextSpawnInterval()
    {
        waitingSpawnTime = UnityEngine.Random.Range(MIN_SPAWN_INTERVAL, MAX_SPAWN_INTERVAL);
    }

    void SpawnNextPickup()
    {
        if (spawnPositions.Length <= 0)
        {
            return;
        }

        // Checked again when the spawn fires, since several spawns may have been queued while the
        // count was lower.
        if (pickupCountOnScreen >= maxCountOnScreen)
        {
            return;
        }

        // Once the action reports its maximum, all pickups are cleared and this call returns
        // without spawning.
        if (pickupAction.MaxCountPickedUp())
        {
            HidePickupOnScreen();
            return;
        }

        // Outside a game the spawn is dropped: no index is reserved and the count is unchanged.
        if (gameManager.isInGame())
        {
            int spawnIndex = FindNextSpawnIndex();
            if (spawnIndex > -1)
            {
                Transform targetPos = spawnPositions[spawnIndex];
                GameObject newPickup = FindNextDeactivePickupObject();
                if (newPickup != null)
                {
                    newPickup.SetActive(true);
                    newPickup.transform.position = targetPos.position;
                    newPickup.transform.rotation = targetPos.rotation;
                    newPickup.transform.localScale = targetPos.transform.localScale;

                    PickupItem pickupItem = newPickup.GetComponent<PickupItem>();
                    pickupItem.SetOccupiedIndex(spawnIndex);
                    pickupItem.SetPickupManager(this);
                    // Set runs after the index and manager are assigned, because the item's timers
                    // later report that index to the manager.
                    pickupItem.Set();

                    pickupCountOnScreen++;
                }
            }
        }
    }

    GameObject FindNextDeactivePickupObject()
    {
        for (int i = 0; i < pickupObjectPool.Count; ++i)
        {
            if (pickupObjectPool[i].activeSelf == false)
            {
                return pickupObjectPool[i];
            }
        }
        return null;
    }

    int FindNextSpawnIndex()
    {
        // The integer Range excludes its upper bound, so this draws from 0 to Length - 1. An
        // occupied index causes a new draw; with every index occupied there is none (-1).
        if (occupiedPositionList.Count >= spawnPositions.Length)
        {
            return -1;
        }
        int nextIndex = UnityEngine.Random.Range(0, spawnPositions.Length);
        if (!isOccupied(nextIndex))
        {
            return nextIndex;
        }
        else
        {
            return FindNextSpawnIndex();
        }
    }

    /// <summary>
    /// This is not a pure check: a free index is added to occupiedPositionList here, which reserves
    /// it for the spawn that asked.
    /// </summary>
    bool isOccupied(int spawnIndex)
    {
        if (occupiedPositionList.Contains(spawnIndex))
        {
            return true;
        }
        occupiedPositionList.Add(spawnIndex);
        return false;
    }

    public void OnPickupHit(int occupiedIndex)
    {
        pickupAction.OnPickupHit();
    }

    public void OnPickupDisAppear(int occupiedIndex)
    {
        // Removes one entry for the index; the count is then clamped so it never goes below zero.
        occupiedPositionList.Remove(occupiedIndex);

        pickupCountOnScreen--;

        if (pickupCountOnScreen < 0)
        {
            pickupCountOnScreen = 0;
        }

        InvokeSpawn();
    }

    public bool HasEnoughStarPoint(int point)
    {
        // Only a StarPickupAction is asked; any other action type gets false.
        if (pickupAction is StarPickupAction)
        {
           return pickupAction.HasEnoughPickupPoint(point);
        }
        return false;
    }

    public void ConsumeStarPoint(int point)
    {
        if (pickupAction is StarPickupAction)
        {
            // A successful spend queues one spawn per slot; InvokeSpawn queues nothing when the
            // screen is already full, and SpawnNextPickup rechecks the count when each spawn
            // fires.
            if (pickupAction.ConsumePickupPoint(point))
            {
                for (int j = 0; j < maxCountOnScreen; ++j)
                {
                    InvokeSpawn();
                }
            }
        }
    }

    public void HidePickupOnScreen()
    {
        // Each item that is still active reports through OnPickupDisAppear; afterwards the count
        // and the occupied list are reset outright.
        for (int i = 0; i < pickupObjectPool.Count; ++i)
        {
            PickupItem pickup = pickupObjectPool[i].GetComponent<PickupItem>();
            pickup.Remove();
        }
        pickupCountOnScreen = 0;
        occupiedPositionList.Clear();
    }

    public void Reset()
    {
        pickupAction.Reset();
        occupiedPositionList.Clear();
        HidePickupOnScreen();
    }

    public override void OnGameMayEndMessage()
    {
        OnGameEndMessage();
    }

    public override void OnGameEndMessage()
    {
        // Pending spawns are cancelled before Reset clears the pickups.
        CancelInvoke();
        Reset();
    }


    public override void OnGameStartedMessage()
    {
        
    }


    public override void OnPlayerRevivedMessage()
    {
        OnGameStartedMessage();
    }

    
}
