/*
 * Adds shooting areas to patrol movement. On each waypoint arrival, the shootingArea flags of the
 * previous, current and next points decide entry and exit. Entry sends OnEnterShootingAreaMessage
 * and, if stopOnEnterShootingArea is set, stops the machine; OnStop then starts a shooting
 * session. When the session ends, the machine moves again and after 3 to 6 seconds stops for
 * another session if still inside. Exit sends OnExitShootingAreaMessage.
 */
using UnityEngine;

public class MachineShootingSectionMovement : MachinePatrolMovement {

    public bool inShootingArea;
    public bool stopOnEnterShootingArea = true;

    public float SHOOT_SESSION_MIN_INTERVAL = 3;
    public float SHOOT_SESSION_MAX_INTERVAL = 6;
    

    public override void OnGameResetMessage()
    {
        EndMove();

        base.OnGameResetMessage();
    }

    public override void OnPlayerRevivedMessage()
    {
        // Cleared so the all-three check below can re-enter mid-area on the next arrival.
        inShootingArea = false;

        base.OnPlayerRevivedMessage();
    }

   
    public override void OnWayPointArrived(int wayPointIndex)
    {
        bool before = false;
        if(wayPointIndex > 0)
        {
            before = wayPoints[wayPointIndex - 1].shootingArea;
        }

        bool current = wayPoints[wayPointIndex].shootingArea;

        bool after = false;
        if(wayPointIndex + 1 < wayPoints.Length)
        {
            after = wayPoints[wayPointIndex + 1].shootingArea;
        }


        // With flags F,T,T,F, arriving at index 1 enters and arriving at index 2 exits; a single
        // flagged point both enters and exits on one arrival.
        if(current && !before)
        {
            inShootingArea = true;

            TryStartShootAction();
        }

        if(current && !after)
        {
            inShootingArea = false;
            base.gameObject.SendMessage(MessageDefine.OnExitShootingAreaMessage);
        }

        //  3개가 모두 참이라면 세번째 구간 중간에서 Stop 되었다가 다시 움직일 수 있기 때문에
        if(!inShootingArea && before && current && after)
        {
            inShootingArea = true;
            TryStartShootAction();
        }
    }

    private void TryStartShootAction()
    {
        base.gameObject.SendMessage(MessageDefine.OnEnterShootingAreaMessage);

        if (stopOnEnterShootingArea) Stop();
    }

    public override void OnStop()
    {
        if (!isDead)
        {
            base.OnStop();

            // Starting the session on stop links movement to shooting; the session's end message
            // later calls MoveAgain.
            if (base.gameObject.activeSelf) base.gameObject.SendMessage(MessageDefine.OnStartShootingSessionMessage);
        }

       
    }

    void OnEndShootingSessionMessage()
    {
        Debug.Log(" 22 ");
        if (stopOnEnterShootingArea)
        {
            Debug.Log(" 111 ");
            MoveAgain();

            float sessionTimer = Random.Range(SHOOT_SESSION_MIN_INTERVAL, SHOOT_SESSION_MAX_INTERVAL);
            Invoke("CallStop", sessionTimer);
        }
    }

    private void CallStop()
    {
        // Skips the stop if the machine left the area or died during the wait.
        if (IsInStillShootingArea()) Stop();
    }

    private bool IsInStillShootingArea()
    {
        return !isDead && inShootingArea;
    }
}
