/*
 * Carries an enemy down to the ground. TakeEnemy parents the enemy and fixes the landing height,
 * and Set starts the fall. FixedUpdate then moves toward the landing point while swinging and
 * drifting. Within prepareToLandDistance it hides the canopy and tweens onto the landing spot,
 * after which OnLanded releases the enemy and messages it; Deactivate releases the enemy without
 * that message. Set can be called again to reuse the parachute.
 */
using UnityEngine;

public class Parachute : BaseBehavior
{
    float pendulumSpeed = 2.5f;
    float pendulumMinAnge = 5.0f;
    float pendulumMaxAnge = 8.0f;
    float fallingSpeed;
    Vector3 landingPosition;
    bool falling;
    float changeTimer = 1.0f;
    float landingPositionY;
    Quaternion qStart;
    Quaternion qEnd;
    float pendulumTime;
    float distanceToLanding;
    float prepareToLandDistance = 4.0f;
    float initialYPos;
    float angle1;
    float angle2;
    GameObject onBoardEnemyObject;
    bool hidden;
    Vector3 tempVec;
    Vector3 tempVec1;
    Vector3 tempVec2;

    public override void Start()
    {
        base.Start();

        Set();

        initialYPos = this.transform.position.y;
    }

    public void Set()
    {
        if(hidden)
        {
            hidden = false;

            GetComponentInChildren<ParachuteRenderer>().Show();
        }

        // Fall speed is a random 9–12 units per second, and the swing angles are redrawn on every
        // Set.
        fallingSpeed = Random.Range(9.0f, 12.0f);

        distanceToLanding = initialYPos;

        SetAngle();

        StartFalling();
    }

    public bool isHidden()
    {
        return hidden;
    }

    // Set landing position
    void SetLandingPosition(float goHeight)
    {
        // The landing point lies directly below the current x and z.
        landingPositionY = Environment.instance.groundPositionY + goHeight;
        landingPosition.Set(this.transform.position.x, landingPositionY, this.transform.position.z);
    }

    public void TakeEnemy(EnemySoldier enemySoldier)
    {
        onBoardEnemyObject = enemySoldier.gameObject;

        // set enemy as parachute's child object
        GameObject enemyHolderGameObject = Util.GetChildGameObjectByTag(gameObject, "EnemyHolder");
        enemySoldier.transform.SetParent(enemyHolderGameObject.transform);
        
        // The enemy hangs 5.5 units below the holder, and the landing height is raised by the same
        // amount.
        float enemyHeight = 5.5f;
        enemySoldier.transform.Translate(0, -enemyHeight, 0);

        SetLandingPosition(enemyHeight);

        enemySoldier.SetParachute(this);
    }

    void StartFalling()
    {
        falling = true;
    }

    void SetAngle()
    {
        // Both angles fall in 5–8 degrees and the larger is made negative, or the second when they
        // tie, so the swing crosses vertical; example 7 and 6 give -7 to 6.
        angle1 = Random.Range(pendulumMinAnge, pendulumMaxAnge);
        angle2 = Random.Range(pendulumMinAnge, pendulumMaxAnge);
        if (angle1 > angle2)
        {
            angle1 = -angle1;
        }
        else
        {
            angle2 = -angle2;
        }

        qStart = Quaternion.Euler(0, 180.0f, angle1);
        qEnd = Quaternion.Euler(0, 180.0f, angle2);
    }

    void SetRandomValue()
    {
        // The drift target moves up to 10 units on x and z at the landing height and is redrawn
        // every 4–6 seconds.
        tempVec1.Set(this.transform.position.x + Random.Range(-10.0f, 10.0f), landingPositionY, this.transform.position.z + Random.Range(-10.0f, 10.0f));
        landingPosition = tempVec1;
        changeTimer = Random.Range(4.0f, 6.0f);
    }

    void FixedUpdate()
    {
        if (falling)
        {
            // Only vertical distance counts, so sideways drift does not delay landing.
            distanceToLanding = Mathf.Abs(transform.position.y - landingPositionY);

            if (distanceToLanding <= prepareToLandDistance)
            {
                Land();
            }
            else
            {
                UpdatePendulumMovement();
            }

            // This still runs in the step where Land is called, then using the 0.2 speed that Land
            // set.
            transform.position = Vector3.MoveTowards(transform.position, landingPosition, fallingSpeed * Time.deltaTime);
        }
    }

    void UpdatePendulumMovement()
    {
        changeTimer -= Time.deltaTime;
        if (changeTimer <= 0)
        {
            SetRandomValue();
        }

        pendulumTime += Time.deltaTime;
        // (sin + 1) / 2 maps the swing to 0–1; at speed 2.5, one full swing takes about 2.5
        // seconds.
        transform.rotation = Quaternion.Lerp(qStart, qEnd, (Mathf.Sin(pendulumTime * pendulumSpeed) + 1) / 2);
    }

    void Land()
    {
        falling = false;
        fallingSpeed = 0.2f;
        Hide();

        RestorePendulumMovement();

        tempVec2.Set(transform.position.x, landingPositionY, transform.position.z);
        landingPosition = tempVec2;
        // The tween runs from the current spot to the landing height below it over 0.5 seconds,
        // overshooting slightly before OnLanded runs.
        LeanTween.move(this.gameObject, landingPosition, 0.5f).setEaseOutBack().setOnComplete(OnLanded);
    }

    void RestorePendulumMovement()
    {
        // A single partial step back toward upright: t is 2.5 / 4 = 0.625.
        transform.rotation =  Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 180.0f, 0), pendulumSpeed / 4.0f);
    }

    void Hide()
    {
        hidden = true;
        GetComponentInChildren<ParachuteRenderer>().Hide();
    }

    // Deactivate
    public void Deactivate()
    {
        falling = false;
        Hide();

        if (onBoardEnemyObject != null)
        {
            EnemySoldier enemySoldier = onBoardEnemyObject.GetComponent<EnemySoldier>();
            enemySoldier.SetParachute(null);
            onBoardEnemyObject.transform.SetParent(null);
            onBoardEnemyObject = null;
        }
    }

    public bool IsDeactivated()
    {
        // After OnLanded clears the enemy, a landed parachute also counts as deactivated.
        if(hidden && onBoardEnemyObject == null)
        {
            return true;
        }

        return false;
    }

    void OnLanded()
    {
        if (onBoardEnemyObject != null)
        {
            EnemySoldier enemySoldier = onBoardEnemyObject.GetComponent<EnemySoldier>();
            enemySoldier.SetParachute(null);
            onBoardEnemyObject.transform.SetParent(null);
            onBoardEnemyObject.SendMessage(MessageDefine.OnLandedFromAirMessage);
            onBoardEnemyObject = null;
        }
    }

    public bool isFalling()
    {
        return falling;
    }
}
