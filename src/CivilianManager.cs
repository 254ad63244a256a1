/*
 * Passes game-state messages on to the CivilianSpawner and counts how many civilians have been
 * spawned. It also forwards a civilian's removal back to the spawner, so another one can be
 * scheduled.
 */
using UnityEngine;

public class CivilianManager : BaseBehavior
{

    public CivilianSpawner civilianSpawner;
    public int civilianCount = 0;

    /// <summary>
    /// Set to 0 only in Awake; StartSpawn does not reset it, so the count keeps going across
    /// revives.
    /// </summary>
    int spawnedCount;

    void Awake()
    {
        spawnedCount = 0;
    }

    public bool AllCivilianSpawned()
    {
        // With the default civilianCount of 0, this is true from the start.
        return spawnedCount >= civilianCount;
    }

    public void OnCivilianAdded()
    {
        spawnedCount++;
    }

    public void OnCivilianRemoved()
    {
        civilianSpawner.OnCivilianRemoved();
    }

    public override void OnGameStartedMessage()
    {
        civilianSpawner.StartSpawn();
    }

    public override void OnGameEndMessage()
    {
        civilianSpawner.OnGameEnd();
    }

    public override void OnGameResetMessage()
    {
    }


    public override void OnGameMayEndMessage()
    {
        civilianSpawner.OnGameMayEnd();
    }

    public override void OnPlayerRevivedMessage()
    {
        civilianSpawner.StartSpawn();
    }
}
