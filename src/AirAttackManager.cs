/*
 * Keeps one air-attack coordinator per scene and passes game-state messages on to its
 * MachineSpawner. It registers itself as the spawner's observer at Start. When a machine reports
 * that it reached its end point, it hides that machine and asks the spawner for the next one, so
 * machines keep coming one after another.
 */
using UnityEngine;

public class AirAttackManager : BaseBehavior, MachineObserver
{
    public static AirAttackManager instance;
   
    public MachineSpawner machineSpawner;
    /// <summary>
    /// If a second instance wakes up, its whole GameObject is destroyed and the first one stays in
    /// the static field.
    /// </summary>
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
    }

    public override void Start()
    {
        base.Start();
        // Registers this as the observer, so the spawner reports arrivals back through
        // OnMachineArriveEndPoint.
        machineSpawner.SetMachineObserver(this);
    }


    public override void OnGameStartedMessage()
    {
        machineSpawner.StartSpawn();
    }

    public override void OnPlayerRevivedMessage()
    {
        // After a revive, spawning starts again from the beginning of the spawner's cycle.
        machineSpawner.StartSpawn();
    }

    public override void OnGameEndMessage()
    {
        machineSpawner.OnGameEnd();
    }

    public override void OnGameMayEndMessage()
    {
        machineSpawner.OnGameMayEnd();
    }


    // MachineObserver
    public void OnMachineArriveEndPoint(GameObject go)
    {

        // The machine is only deactivated, not destroyed, so the spawner may reuse it later.
        go.SetActive(false);
        machineSpawner.SpawnNextMachine();
    }

}
