/*
 * Moves a machine along a waypoint route in FixedUpdate. The route comes from a random waypoint
 * holder, may be reversed when randomStartPosition is set, and the machine jumps to its first
 * point. Each step moves toward the current waypoint; within 0.1 units it calls OnWayPointArrived
 * and advances. Past the last point it stops, messages MachineBehavior and, if looping, waits 2 to
 * 4 seconds before running a reversed or new route. Stop and MoveAgain change speed at once or
 * over a 2 second tween.
 */
using UnityEngine;

public class MachinePatrolMovement : BaseBehavior
{
    public bool loop = true;
    public bool reverseWaypointOnEnd = true;

    public MachineWayPointHolder[] wayPointHolderList;
    public bool randomStartPosition;
    protected MachineWayPoint[] wayPoints;

    public float START_MOVE_IDLE_MIN_TIME = 0.1f;
    public float START_MOVE_IDLE_MAX_TIME = 0.2f;
    public float START_AGAIN_IDLE_MIN_TIME = 2f;
    public float START_AGAIN_IDLE_MAX_TIME = 4f;

    public float moveSpeed = 3f;
    private float currentSpeed;
    private float rotationSpeed = 2f; 

    public AudioSource movingSound;

    public bool moving;
    public int wayPointIndex;
    public bool isDead;

    public bool stopSlow;
    public bool incluledOnScreen;

    /// <summary>
    /// With no restore info, or one saved before a route was chosen, movement starts after a short
    /// random delay; restore info puts the machine straight back mid-route on the saved route with
    /// no delay.
    /// </summary>
    public void Set(RestoreMachineInfo restoreInfo)
    {
        isDead = false;

        if (restoreInfo == null || restoreInfo.restoreWayPoints == null)
        {
            CallStartMove();
        }
        else
        {
            // The saved rotation is in local Euler angles, the same form GetCurrentRotation
            // returns.
            transform.position = restoreInfo.restorePosition;
            transform.localRotation = Quaternion.Euler(restoreInfo.restoreRotation);
            wayPoints = restoreInfo.restoreWayPoints;
            wayPointIndex = restoreInfo.restoreWaypointIndex;

            moving = true;
            currentSpeed = moveSpeed;
            PlayMovingSound();
        }
    }

    void CallStartMove()
    {
        // The defaults give 0.1 to 0.2 seconds; CancelInvoke in the death and game-end handlers
        // drops this pending start.
        float  waitSec = Random.Range(START_MOVE_IDLE_MIN_TIME, START_MOVE_IDLE_MAX_TIME);
        Invoke("StartMove", waitSec);
    }

    void StartMove()
    {
        currentSpeed = moveSpeed;
        SetRandomWayPoint();

       

        if (randomStartPosition)
        {
            DesideStartPositionRandomly();
        }
        
        // Snaps to the first point so movement starts on the route.
        transform.position = wayPoints[0].transform.position;
        
        wayPointIndex = 0;

        moving = true;

        PlayMovingSound();
    }
    

    /// <summary>
    /// These getters return the same values Set reads back from a RestoreMachineInfo.
    /// </summary>
    public Vector3 GetCurrentPosition()
    {
        return transform.position;
    }

    public Vector3 GetCurrentRotation()
    {
        return transform.localRotation.eulerAngles;
    }

    public int GetCurrentWaypointIndex()
    {
        return wayPointIndex;
    }

    public MachineWayPoint[] GetCurrentWaypoints()
    {
        return wayPoints;
    }

    void SetRandomWayPoint()
    {
        int selectedIndex = 0;
        if(wayPointHolderList.Length > 1)
        {
            // The int max is exclusive, so any holder can be picked; the list needs at least one
            // holder.
            selectedIndex = UnityEngine.Random.Range(0 , wayPointHolderList.Length);
        }

        MachineWayPointHolder  holder = wayPointHolderList[selectedIndex];
        wayPoints = holder.GetWayPoints();
    }

    void DesideStartPositionRandomly()
    {
        // Gives 0 or 1, so the route is reversed half the time.
        int randomValue = Random.Range(0, 2);

        if(randomValue == 1)
        {
            Util.ReverseArray(wayPoints);
        }
    }

    public virtual void OnMachineDeadMessage()
    {
        EndMove();
        CancelInvoke();

        isDead = true;
    }


    public override void OnGameStartedMessage()
    {
        isDead = false;
        CallStartMove();
    }

    public override void OnGameEndMessage()
    {
        EndMove();

        isDead = true;

        CancelInvoke();
    }

    /// <summary>
    /// Unlike game end, isDead stays false here, so OnPlayerRevivedMessage can resume movement.
    /// </summary>
    public override void OnGameMayEndMessage()
    {
        EndMove();
        CancelInvoke();
    }

    public override void OnPlayerRevivedMessage()
    {
        // Resumes from the current waypoint index with no start delay.
        if (incluledOnScreen && !isDead)
        {
            moving = true;
            currentSpeed = moveSpeed;
            PlayMovingSound();
        }
    }

    public override void OnGameResetMessage()
    {
        // Picks a fresh route and places the machine at its start without setting it moving.
        SetRandomWayPoint();

        if (wayPoints != null && wayPoints.Length > 0)
        {
            transform.position = wayPoints[0].gameObject.transform.position;
        }

    }

    private void FixedUpdate()
    {
        if (isDead) return;

        if (moving)
        {
            // An index past the last point means the route is done.
            if (wayPointIndex < wayPoints.Length)
            {
                UpdateMovement();
            }
            else
            {
                OnArriveEndPoint();
            }
        }
    }

    void UpdateMovement()
    {
        // A speed of 0 after Stop halts movement, even on a waypoint that has its own speed.
        if (currentSpeed > 0)
        {
            Vector3 targetPosition = wayPoints[wayPointIndex].gameObject.transform.position;

            // A positive waypoint speed overrides currentSpeed, so a slowdown tween only shows on
            // waypoints whose speed is 0.
            float actualSpeed = (wayPoints[wayPointIndex].speed > 0) ? wayPoints[wayPointIndex].speed : currentSpeed;

            // Inside FixedUpdate, Time.deltaTime is the fixed step; with speed 3 and a 0.02 s
            // step, that is 0.06 units per call.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, actualSpeed * Time.deltaTime);

            transform.localRotation = Util.SmoothlyLook(transform, targetPosition, rotationSpeed);


            Vector3 rotaitonValue = wayPoints[wayPointIndex].rotation;

            if (Mathf.Abs(rotaitonValue.z) > 0)
            {
                // A nonzero z in the waypoint's rotation overrides the look rotation just set.
                transform.localRotation = Util.LocalRotateSmoothly(transform, rotaitonValue, 1);
            }

            if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
            {
                // Subclasses get the index just reached, before it advances.
                OnWayPointArrived(wayPointIndex);
                wayPointIndex++;
            }
        } 
    }

   

    protected void Stop()
    {
        if(stopSlow)
        {
            SlowDownToStop();
        }
        else
        {
            currentSpeed = 0;
            OnStop();
        }
      

    }

    protected void SlowDownToStop()
    {
        // Speed falls to 0 over 2 seconds, and OnStop runs only when the tween ends.
        LeanTween.value(currentSpeed, 0, 2f)
                  .setOnUpdate((float value) =>
                  {
                      currentSpeed = value;
                  }).setOnComplete(OnStop);
    }

    public virtual void OnStop()
    {
        if (!isDead)
        {
            StopMovingSound();
        }
    }

    protected void MoveAgain()
    {

        PlayMovingSound();

        if (stopSlow)
        {
            SpeedUpToStart();
        }
        else
        {
            currentSpeed = moveSpeed;
        }
    }

    protected void SpeedUpToStart()
    {
        if (stopSlow)
        {
            LeanTween.value(currentSpeed, moveSpeed, 2f)
                .setOnUpdate((float value) =>
                {
                    currentSpeed = value;
                })
                .setOnComplete(() =>
                {
                });
        }
    }

   
    public virtual void OnWayPointArrived(int wayPointIndex)
    {
       
        
    }


    void OnArriveEndPoint()
    {
        EndMove();

        if (gameObject.GetComponent<MachineBehavior>() != null)
        {
            gameObject.SendMessage("OnMachineArriveEndPoint");
        }


        if (loop)
        {
            if (reverseWaypointOnEnd)
            {
                // Reversing puts the point the machine stands on at index 0, so the next run
                // arrives there at once and then heads back.
                Util.ReverseArray(wayPoints);
            }
            else
            {
                SetRandomWayPoint();
                transform.position = wayPoints[0].transform.position;
            }

            // The defaults give 2 to 4 seconds; without loop the machine stays stopped.
            float waitSec = Random.Range(START_AGAIN_IDLE_MIN_TIME, START_AGAIN_IDLE_MAX_TIME);

            Invoke("StartMoveAgain", waitSec);
            
        }
    }

    public void EndMove()
    {
        moving = false;
        StopMovingSound();
    }

    void StartMoveAgain()
    {
        currentSpeed = moveSpeed;
       
        moving = true;
        wayPointIndex = 0;

        PlayMovingSound();
    }

    void PlayMovingSound()
    {
        if (movingSound != null) movingSound.Play();
    }

    void StopMovingSound()
    {
        if (movingSound != null) movingSound.Stop();
    }

}
