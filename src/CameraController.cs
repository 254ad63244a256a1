/*
 * Moves the main camera from a pre-battle pose to a battle pose and keeps it there while the game
 * runs. During play it eases toward either the battle position or a point 0.6 units above it. It
 * also gives a short field-of-view "pump", either once or repeating, and zooms in on the crosshair
 * by narrowing the FOV. The zoom state blocks pumping, so the two FOV effects don't fight over the
 * camera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Public and static, so other classes can time their actions to the 0.4-second settle tween.
    /// </summary>
    public static float CAMERA_SETTLE_DURATION_FOR_BATTLE = 0.4f;

    public Transform positionHolderBeforeBattle;
    public Transform positionHolderInBattle;
    Camera mainCamera;
    private bool moveUp = false;
    Vector3 moveUpPosition;
    GameController gameManager;
    CrosshairMovement crosshairMovement;
    float orgFov;
    float moveSpeed = 7f;
    float moveAmount = 0.6f;
    float minFov = 8f;
    float fovAnimTime = 0.2f;
    bool zoomIn = false;

    AudioSource cameraMoveAudio;
  
    float PUMP_TIME = 0.08f;
    bool startPumping = false;
    /// <summary>
    /// Fixed FOV values for pumping; the pump always returns to 26, whatever the camera's FOV was
    /// at Awake.
    /// </summary>
    float FOV_ORG = 26f;
    float FOV_PUMP_IN = 25.85f;

    bool pumpedIn = false;
    float pumpTimer = 0;

    void Awake()
    {
        mainCamera = Camera.main;
        orgFov = mainCamera.fieldOfView;
        crosshairMovement = FindObjectOfType<CrosshairMovement>();
        gameManager = FindObjectOfType<GameController>();
        cameraMoveAudio = GetComponent<AudioSource>();
    }

    void Start()
    {
        transform.position = positionHolderBeforeBattle.position;
        transform.rotation = positionHolderBeforeBattle.rotation;

        // The raised target is the battle position plus moveAmount (0.6) on y, worked out once
        // here; later changes to the holder's position don't move it.
        moveUpPosition.Set(positionHolderInBattle.position.x, positionHolderInBattle.position.y + moveAmount, positionHolderInBattle.position.z);
    }

    public void PrepareCameraToBattlePosition()
    {
        cameraMoveAudio.Play();
        LeanTween.move(gameObject, positionHolderInBattle, CAMERA_SETTLE_DURATION_FOR_BATTLE).setEase(LeanTweenType.easeOutQuad);
        LeanTween.rotateX(gameObject, positionHolderInBattle.rotation.eulerAngles.x, CAMERA_SETTLE_DURATION_FOR_BATTLE).setEase(LeanTweenType.easeOutQuad);
    }

    public void Pump()
    {
        if (zoomIn) return;
        
        mainCamera.fieldOfView = FOV_PUMP_IN;
        // Puts the FOV back after PUMP_TIME (0.08 s) through Invoke by method name, so PumpRestore
        // must keep its name.
        Invoke("PumpRestore", PUMP_TIME);
    }

    void PumpRestore()
    {
        mainCamera.fieldOfView = FOV_ORG;
    }

    public void StartPumping()
    {
        // Pumping is ignored while zoomed in, so it can't overwrite the zoom FOV.
        if (zoomIn) return;
        pumpTimer = PUMP_TIME;
        pumpedIn = false;
        startPumping = true;
    }

    public void StopPumping()
    {
        if (startPumping)
        {
            startPumping = false;
            pumpedIn = false;
            mainCamera.fieldOfView = FOV_ORG;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Outside active play the camera is not moved or pumped, so the pre-battle pose and the
        // settle tween are left alone.
        if (!gameManager.isInGame())
        {
            return;
        }

        if (moveUp)
        {
            // Lerp with a factor of moveSpeed times deltaTime: at 60 fps that is about 7 × 0.0167
            // ≈ 0.117, so the camera covers about 12% of the remaining distance each frame and
            // slows as it nears the target.
            transform.position = Vector3.Lerp(transform.position, moveUpPosition, moveSpeed * Time.deltaTime);
           
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, positionHolderInBattle.position, moveSpeed * Time.deltaTime);
            
        }

        if (startPumping)
        {
            pumpTimer -= Time.deltaTime;
            // Each time 0.08 s pass, the FOV flips between 25.85 and 26, so one full in-and-out
            // cycle takes 0.16 s.
            if (pumpTimer <= 0)
            {
                if (pumpedIn)
                {
                    mainCamera.fieldOfView = FOV_ORG;
                }
                else
                {
                    mainCamera.fieldOfView = FOV_PUMP_IN;
                }
                pumpedIn = !pumpedIn;
                pumpTimer = PUMP_TIME;
            }
        }
    }

    public void MoveUp(bool up)
    {
        moveUp = up;
    }

    public void ZoomIn()
    {
        // Aims the camera at the crosshair first, then tweens the FOV from the Awake value down to
        // 8 over 0.2 s.
        transform.LookAt(crosshairMovement.gameObject.transform);
        crosshairMovement.LookCamera();
        LeanTween.value(orgFov, minFov, fovAnimTime).setOnUpdate((float val) => {
            mainCamera.fieldOfView = val;
            }).setEase(LeanTweenType.easeOutQuad);
        zoomIn = true;
    }

    public void ZoomOut()
    {
        // Snaps the rotation back to the battle pose at once, while the FOV tweens back to the
        // Awake value.
        transform.rotation = positionHolderInBattle.rotation;
        LeanTween.value(minFov, orgFov, fovAnimTime).setOnUpdate((float val) => {
            mainCamera.fieldOfView = val;
            }).setEase(LeanTweenType.easeOutQuad);
        zoomIn = false;
    }

    public bool isZoomedIn()
    {
        return zoomIn;
    }
}
