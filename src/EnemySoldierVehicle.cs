/*
 * Vehicle carrying a fixed number of enemy soldiers. On Start it sets its spawner's maximum to
 * enemyCountOnBoard and marks the spawner as vehicle-based. When a shooting session starts, the
 * spawner releases the soldiers. Two seconds after the spawner reports that it is done, the
 * vehicle sends the end-of-session message to its own GameObject, unless a game end or possible
 * end cancels it first.
 */
using UnityEngine;

public class EnemySoldierVehicle : MonoBehaviour {
	public EnemySoldierSpawner enemySoldierSpawner;
	public int enemyCountOnBoard;

	void Start() {
        enemySoldierSpawner.SetMaxSpawnCount(enemyCountOnBoard);
        enemySoldierSpawner.SetEnemyVehicleSpawner(true);
    }

    protected void OnStartShootingSessionMessage()
    {
        StartSpawnEnemy();
    }


    protected void OnEnterShootingAreaMessage()
    {
    }

	protected void OnExitShootingAreaMessage()
    {
    }

    // 20180209 적 출구 나옴
    public void StartSpawnEnemy()
    {
        enemySoldierSpawner.StartSpawn(OnEndSpawnOnBoardEnemy);
    }
	
	void OnEndSpawnOnBoardEnemy()
    {
        Invoke("EndShootingSession", 2f);
    }

    void EndShootingSession()
    {
        Debug.Log(" end shooting ");
        gameObject.SendMessage(MessageDefine.OnEndShootingSessionMessage);
    }

    void OnGameEndMessage()
    {
        CancelInvoke();
    }

    void OnGameResetMessage()
    {
        enemySoldierSpawner.OnGameReset();
    }

    void OnGameMayEndMessage()
    {
        CancelInvoke();
    }

    void OnPlayerRevivedMessage()
    {
    }
}
