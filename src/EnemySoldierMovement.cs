/*
 * Moves a spawned soldier along an EnemyWayPointHolder path and hands off to EnemySoldier for
 * shooting. The spawner calls SetMovePath and SetRunSpeed first. Set then either starts moving at
 * once or, for a parachute drop, holds an in-air pose until OnLandedFromAirMessage restarts
 * movement half a second later. FixedUpdate runs toward the current waypoint while the run flag
 * and the Animator's Speed_f agree, and keeps a hand-rolled vertical velocity for jumps until a
 * trigger contact lands the soldier. At a shoot waypoint the soldier stops and shoots;
 * CanMoveAgain and ContinueMovement let a caller resume the path from there.
 */
using UnityEngine;

public class EnemySoldierMovement : MonoBehaviour
{
    float rotationSpeed = 10;

    public float basePositionY;

    /// <summary>
    /// Any value other than Vector3.zero replaces the player as the facing target, so the world
    /// origin itself can't be used as a custom target.
    /// </summary>
    public Vector3 customLookAtPosition = Vector3.zero;

    public Animator anim;
    bool running;
    /// <summary>
    /// Index into movePath.wayPoints of the point currently run toward; reaching Length ends the
    /// run in FixedUpdate.
    /// </summary>
    int wayPointIndex;
    float runSpeed;
    EnemyWayPointHolder movePath;
    float gravity = 9;

    float jumpForce = 12;
    float jumpHeight = 4;
    /// <summary>
    /// Height offset above currentTransformY during a jump; forced to 0 while grounded.
    /// </summary>
    float verticalVelocity;
    bool isGrounded = true;
    bool moveUp;
    /// <summary>
    /// Baseline Y captured when movement starts and on landing; jump heights are added to it.
    /// </summary>
    float currentTransformY;
    /// <summary>
    /// Multiplier on the jump's rise and fall, reset to accelerationMax at each jump.
    /// </summary>
    float acceleration;
    float accelerationMax = 1.2f;

    bool fallingFromParachute;

    EnemySoldier enemySoldier;
    bool crouchableWithoutPath;

    bool paused;

    float speedMin;
    float speedMax;

    Player player;

    void Awake()
    {
        anim = GetComponent<Animator>();
        enemySoldier = GetComponent<EnemySoldier>();
        player = FindObjectOfType<Player>();
    }

    public void SetRunSpeed(float minSpeed, float maxSpeed)
    {
        speedMin = minSpeed;
        speedMax = maxSpeed;

        // Speed is rolled once here, and rolled again on landing, which also undoes the 3/4
        // slowdown applied by Jump.
        runSpeed = Random.Range(speedMin, speedMax);
    }

    public void SetMovePath(EnemyWayPointHolder[] movePathList, bool crouchableWithoutPath, bool fallFromParachute)
    {
        // With several paths, the one whose first waypoint is nearest the soldier's current
        // position is used, so the position must already be set.
        movePath = (movePathList.Length == 1) ? movePathList[0] : FindNearestMovePath(movePathList);
        this.crouchableWithoutPath = crouchableWithoutPath;
        fallingFromParachute = fallFromParachute;
    }

    public void SetMovePath(EnemyWayPointHolder movePath)
    {
        this.movePath = movePath;
    }

    EnemyWayPointHolder FindNearestMovePath(EnemyWayPointHolder[] movePathList)
    {
        // Large start value so any real distance replaces it; nearest stays null only for an empty
        // list, and StartMovement then shoots in place.
        float minDistance = 100000000;
        EnemyWayPointHolder nearest = null;
        foreach (var path in movePathList)
        {
            float distance = Vector3.Distance(transform.position, path.wayPoints[0].transform.position);
            if (distance < minDistance)
            {
                minDistance = distance;
                nearest = path;
            }
        }

        return nearest;
    }

    public void Set()
    {
        if (!fallingFromParachute)
        {
            StartMovement();
        }
        else
        {
            SetInTheAirPosture(true);
        }
    }

    public void StartMovement()
    {
        if (paused)
        {
            return;
        }

        currentTransformY = transform.position.y;

        MakeLookAtPlayer();


        // Without a path the soldier starts shooting where it stands.
        if (movePath != null)
        {
           StartRun();
        }
        else
        {
            enemySoldier.StartShootingProgress(crouchableWithoutPath);
        }
    }

    void StartRun()
    {
        wayPointIndex = 0;
        EnemyWayPoint wayPoint = movePath.wayPoints[wayPointIndex];
        // A teleport flag on the first waypoint puts the soldier at a random path point and starts
        // shooting there instead of running.
        if (wayPoint.teleport)
        {
            TeleportToRandomPoint(true);
        }
        else
        {
            Run(true);
        }
    }

    void SetInTheAirPosture(bool inTheAir)
    {
        if (!paused)
        {
            anim.SetBool("InTheAir_b", inTheAir);
        }
    }

    void OnLandedFromAirMessage()
    {
        SetInTheAirPosture(false);
        // Half-second pause after touchdown before the soldier runs or shoots.
        Invoke("StartMovement", 0.5f);
    }

    public void Stop()
    {
        running = false;
        // Also drops a pending MakeItRun or StartMovement scheduled by Invoke.
        CancelInvoke();
    }

    void FixedUpdate()
    {
        if (paused)
        {
            return;
        }

        // Jump physics, per fixed step. Rising adds jumpForce * dt * acceleration and eases
        // acceleration down by 0.05 while it is at least 0.5. Once verticalVelocity reaches
        // jumpHeight 4 it falls, with acceleration growing 0.05 each step. Example: the first
        // rising step at dt 0.02 adds 12 * 0.02 * 1.2 = 0.288.
        if (isGrounded == true)
        {
            verticalVelocity = 0;
        }
        else
        {
            if (moveUp == true)
            {
                verticalVelocity += jumpForce * Time.deltaTime * acceleration;
                if (acceleration >= 0.5f)
                {
                    acceleration -= 0.05f;
                }

                if (verticalVelocity >= jumpHeight)
                {
                    moveUp = false;
                }
            }
            else
            {
                acceleration += 0.05f;
                verticalVelocity -= gravity * Time.deltaTime * acceleration;
            }

            // jumpForce decays at gravity per second, so the rise slows, and is held at 0 rather
            // than going negative.
            if (jumpForce > 0)
            {
                jumpForce -= gravity * Time.deltaTime;
            }
            else
            {
                jumpForce = 0;
            }
        }

        // Run movement
        if (running && IsAnimRunning())
        {
            // If the player has not reached the end of the path
            if (wayPointIndex < movePath.wayPoints.Length)
            {
                // Move the player when grounded
                if (isGrounded)
                {
                    UpdateRunningMovement();
                }
                else
                {
                    // Move the player when not grounded
                    UpdateJumpingMovement();
                }
            }
            else
            {
                // Past the last waypoint: stop and face the player.
                StopRun();
            }
        }
    }

    public bool CanMoveAgain()
    {
        if (movePath == null)
        {
            return false;
        }
        
        // Resuming needs a next waypoint, and one not flagged as a teleport.
        if (wayPointIndex + 1 >= movePath.wayPoints.Length)
        {
            return false;
        }

        EnemyWayPoint nextPoint = movePath.wayPoints[wayPointIndex + 1];
        if (nextPoint.teleport)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Requires CanMoveAgain to be true, since wayPointIndex + 1 must be a valid index.
    /// </summary>
    public bool ContinueMovement()
    {
        EnemyWayPoint currentPoint = movePath.wayPoints[wayPointIndex];
        EnemyWayPoint nextPoint = movePath.wayPoints[wayPointIndex + 1];
        MakeLookAtTargetPoint(nextPoint.transform);
        wayPointIndex++;
        // The jump flag comes from the waypoint being left: leaving a jump point at index 2 makes
        // the soldier jump toward index 3.
        if (currentPoint.jump)
        {
            Jump();
        }
        else
        {
            Run(true);
        }

        return true;
    }

    public void TeleportToRandomPoint(bool startShoot)
    {
        if (movePath == null)
        {
            return;
        }

        // picke one point between first(0) and last
        int pointIndex = Random.Range(0, movePath.wayPoints.Length - 1);
        TeleportToPoint(startShoot, pointIndex);
    }

    void TeleportToPoint(bool startShoot, int pointIndex)
    {
        // The guard uses the current wayPointIndex, not pointIndex, so no teleport happens once
        // the soldier is at the last waypoint.
        if (movePath == null || wayPointIndex + 1 >= movePath.wayPoints.Length)
        {
            return;
        }

        EnemyWayPoint telePoint = movePath.wayPoints[pointIndex];
        transform.position = telePoint.transform.position;
        MakeLookAtPlayer();

        if (startShoot)
        {
            enemySoldier.StartShootingProgress(crouchableWithoutPath);
        }
    }

    void Jump()
    {
        if (isGrounded)
        {
            moveUp = true;
            running = true;
            isGrounded = false;
            jumpForce = 12;
            // Float arithmetic: a speed of 10 becomes 7.5 for the jump.
            runSpeed = runSpeed * 3/4;     // decrease running speed for jumping
            acceleration = accelerationMax;
            anim.SetFloat("Speed_f", 0.0f);
            anim.SetTrigger("JumpStart_t");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only a contact while falling, not while rising, counts as a landing.
        if (!isGrounded && !moveUp)
        {
            OnLandFromJump(other.gameObject);
        }
    }

    void OnLandFromJump(GameObject landedOnObject)
    {
        if (isGrounded)
            return;


        currentTransformY = transform.position.y;

        isGrounded = true;
        anim.SetTrigger("JumpLand_t");
        anim.SetTrigger("JumpEnd_t");

        SetRunSpeed(speedMin, speedMax);

        running = false;
        // Clears running first, then resumes 0.5 s later through Invoke.
        Run(false);
    }

    void Run(bool rightNow)
    {
        if (rightNow)
        {
            MakeItRun();
        }
        else
        {
            Invoke("MakeItRun", 0.5f);
        }
    }

    void MakeItRun()
    {
        running = true;
        anim.SetFloat("Speed_f", 1);
    }

    bool IsAnimRunning()
    {
        return anim.GetFloat("Speed_f") >= 1;
    }

    void StopRun()
    {
        MakeLookAtPlayer();
        anim.SetFloat("Speed_f", 0);
        running = false;
    }

    void UpdateRunningMovement()
    {
        // Move the player in the direction of the target without reaching the target
        EnemyWayPoint usePoint = movePath.wayPoints[wayPointIndex];

        Vector3 targetPosition = usePoint.transform.position;
        // MoveTowards never overshoots: at speed 8 and dt 0.02 the soldier covers at most 0.16 per
        // step.
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, runSpeed * Time.deltaTime);

        transform.localRotation = Util.SmoothlyLook(transform, targetPosition, rotationSpeed);

        // Change waypoint after the player come close to the target.
        if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
        {
            ShootOnPositionOrMoveToNextPoint(usePoint);
        }
    }

    void UpdateJumpingMovement()
    {
        // Move the player in the direction of the target without reaching the target
        EnemyWayPoint useWayPoint = movePath.wayPoints[wayPointIndex];

        Vector3 newPosition = Vector3.MoveTowards(transform.position, useWayPoint.transform.position, runSpeed * Time.deltaTime);
        // Horizontal motion still approaches the waypoint, while Y is replaced by the baseline
        // plus the jump offset.
        newPosition.y = currentTransformY + verticalVelocity;
        transform.position = newPosition;
    }

    void ShootOnPositionOrMoveToNextPoint(EnemyWayPoint wayPoint)
    {
        if (wayPoint.shoot)
        {
            StopRun();

            // Random.Range(1, 3) returns 1 or 2.
            if (wayPoint.gernadeThrow && Random.Range(1, 3) == 1)   // 1/2 probability to throw grenade
            {
                enemySoldier.SaveCurrentWeaponForThrowGrenade();
            }
            enemySoldier.StartShootingProgress(wayPoint.crouchable);
        }
        else
        {    
            if (wayPoint.jump)
            {
                Jump();
            }

            if (wayPoint.hide)
            {
                enemySoldier.HideImmediately();
            }

            // Waypoints that aren't shoot points are passed through even when they trigger a jump
            // or a hide.
            wayPointIndex++;
        }

    }

    public void MakeLookAtPlayer()
    {
        if (customLookAtPosition != Vector3.zero)
        {
            gameObject.transform.LookAt(customLookAtPosition);
        }
        else
        {
            Transform playerTrans = player.GetPositionForEmeny();
            gameObject.transform.LookAt(playerTrans);
        }
    }


    void MakeLookAtTargetPoint(Transform tansform)
    {
        gameObject.transform.LookAt(tansform);
    }
    
    public void Pause()
    {
        // Blocks StartMovement, FixedUpdate and air-posture changes.
        paused = true;
    }
    
    public void Resume()
    {
    }
}
