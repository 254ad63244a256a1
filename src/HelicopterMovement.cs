/*
 * Flies the helicopter with physics. Each frame it spins the propeller, clamps x to [-20, 20] and,
 * every 0.1–0.3 s, rerolls a sideways drive and hover height, while each physics step faces the
 * player and pushes the body up and sideways. StartDie stops that flying and makes Update slerp
 * toward random yaws, StartExplode freezes even that, and Set clears both flags.
 */
using UnityEngine;

public class HelicopterMovement : MonoBehaviour 
{
    public GameObject propeller;

    private Rigidbody rb;
    
	private float propellerSpinSpeed = 1000f;
	private float minX = -20f;
	private float maxX = 20f;
	private float xAxisMovementSpeed = 50f;
	private float hoverForce = 65f;
    private float hoverHeight = 3.5f;
	/// <summary>
	/// Sideways drive in [-1, 1]; the starting 0.2 is inside the dead zone, so the helicopter holds
	/// still until the first Update reroll.
	/// </summary>
	private float moveDirection = 0.2f;
	
	private float changeHorizontalDirectionChanceTime;
    
    private GameObject player;

    private Ray ray = new Ray();

    private bool isDead;
    private bool exploding;

    public bool stayStill;

    private Vector3 turnAroundAngles = new Vector3(0, 180, 0);
    private Vector3 tempVec1, tempVec2;

    void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
		rb = GetComponent<Rigidbody>();
    }

    public void Set()
    {
        isDead = false;
        exploding = false;
        changeHorizontalDirectionChanceTime = 0;
    }
	
	private void Update()
	{
        if (!isDead)
        {
            propeller.transform.Rotate(0, propellerSpinSpeed * Time.deltaTime, 0);
		
		    LimitHorizontalPosition();
		
		    changeHorizontalDirectionChanceTime -= Time.deltaTime;
		    if (changeHorizontalDirectionChanceTime <= 0)
		    {
                changeHorizontalDirectionChanceTime = Random.Range(0.1f, 0.3f);
                ChangeMovement();
            }
        }
        else
        {
            if (!exploding)
            {
                // A new random target yaw in [-90, 90] each frame, slerped with t = deltaTime
                // (about 0.017 at 60 fps), makes the dying helicopter drift erratically rather
                // than settle.
                tempVec1.Set(0, Random.Range(-90f, 90f), 0);
                Quaternion targetRotation = Quaternion.Euler(tempVec1);
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 1f); // 부드러운 회전
            }
            else
            {
                // 폭발 중..
            }
        }
	}
	
	private void ChangeMovement()
	{
		moveDirection = Random.Range(-1f, 1f);
        hoverHeight = Random.Range(3.5f, 5f);
    }

    private void FixedUpdate()
    {
        // stayStill turns off hovering, sideways drive and player-facing, but Update still spins
        // the propeller, clamps x and rerolls movement.
        if (stayStill)
        {
            return;
        }

        if (isDead)
        {
            return;
        }
        
        LookPlayer();

        ray.origin = transform.position;
        ray.direction = -transform.up;
        RaycastHit hit;

        // Lift is applied only when ground is within hoverHeight and scales linearly. With
        // hoverHeight 4 and ground 1 away, the factor is (4 - 1) / 4 = 0.75, giving 0.75 * 65 =
        // 48.75 upward acceleration in local space; farther up, no lift is added.
        if (Physics.Raycast(ray, out hit, hoverHeight))
        {
            float proportionalHeight = ((hoverHeight - hit.distance) / hoverHeight);
            Vector3 appliedHoverForce = Vector3.up * proportionalHeight * hoverForce;
            rb.AddRelativeForce(appliedHoverForce, ForceMode.Acceleration);
        }

        // Values within ±0.8 leave it still, so only about a fifth of uniform rerolls produce
        // sideways motion, at up to 50 acceleration.
        if (moveDirection < -0.8f || moveDirection > 0.8f)
        {
            rb.AddRelativeForce(Vector3.right * moveDirection * xAxisMovementSpeed, ForceMode.Acceleration);
        }
        else
        {
			// 가만히 있음
        }
    }
	
    public void LookPlayer()
    {
        transform.LookAt(player.transform);
        // LookAt points the forward axis at the player, and the 180-degree yaw then turns the back
        // toward the player.
        transform.Rotate(turnAroundAngles);
    }
	
    public void LimitHorizontalPosition()
    {
        if (transform.position.x < minX)
        {
            tempVec2.Set(minX, transform.position.y, transform.position.z);
            transform.position = tempVec2;
            ChangeMovement();
        }
        else if (transform.position.x > maxX)
        {
            tempVec2.Set(maxX, transform.position.y, transform.position.z);
            transform.position = tempVec2;
            ChangeMovement();
        }
    }
	
    public void StartDie()
    {
        isDead = true;
    }
	
    public void StartExplode()
    {
        exploding = true;
    }
}
