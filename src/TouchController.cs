/*
 * Turns single-pointer input into aiming and shooting. A press starts a drag that moves the
 * crosshair each frame and starts auto-fire once held past the tap threshold. A short, nearly
 * still press and release counts as a tap and fires one shot. Two or more touches, a pressed UI
 * control, a paused game or leaving play end any drag and stop auto-fire. Crosshair moves are
 * divided more while zoomed in and scaled by the user's speed setting. While zoomed, the scope
 * overlay and main camera follow the crosshair.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchController : MonoBehaviour, IEventSystemHandler {
    private Player player;
    private CrosshairMovement crosshairMovement;
    private PinchZoomController pinchZoom;

    /// <summary>
    /// Static so UI controls can set it; while true, any drag ends and no input is handled.
    /// </summary>
    public static bool uiControlIsTouchDowned;

    private bool dragging;
    private float touchDownTime;

    private Vector3 crossHairPositionWhenTouchDown;
    private Vector3 touchDownPosition;
    private Vector3 touchMovePosition;

    private float crossHairMoveSpeedFactorNormal = 50;
    private float crossHairMoveSpeedFactorZoomIn = 100;
    private float userSelectedSpeedFactor = 1;

    private float tapTimeThreshold = 0.3f;
    private float swipeThreshold = 20.0f;

    private GameController gameManager;

    void Awake() {
        player = GameObject.FindObjectOfType<Player>();
        crosshairMovement = GameObject.FindObjectOfType<CrosshairMovement>();
        pinchZoom = this.GetComponent<PinchZoomController>();
        gameManager = GameObject.FindObjectOfType<GameController>();
    }

    // Use this for initialization
    void Start() {
        // Maps the stored setting 1 to 5 onto a multiplier from 0.5 to 2; any other value means 1.
        switch (PrefUtil.GetInstance().GetUserDraggingSpeedFactor()) {
            case 1:
                userSelectedSpeedFactor = 0.5f;
                break;
            case 2:
                userSelectedSpeedFactor = 0.75f;
                break;
            case 3:
                userSelectedSpeedFactor = 1.0f;
                break;
            case 4:
                userSelectedSpeedFactor = 1.5f;
                break;
            case 5:
                userSelectedSpeedFactor = 2.0f;
                break;
            default:
                userSelectedSpeedFactor = 1.0f;
                break;
        }
    }

    // Update is called once per frame
    void Update() {
        if (uiControlIsTouchDowned || Time.timeScale <= 0 || !gameManager.isInGame()) {
            if (dragging) {
                dragging = false;
                EndActionDragging();
            }
            return;
        }

        // Two or more touches end drag tracking and its auto fire.
        if (Input.touchCount >= 2) { // Multiple Touch
            if (dragging) {
                dragging = false;
                EndActionDragging();
            }
        } else if (Input.GetMouseButtonDown(0)) {
            dragging = true;
            touchDownTime = Time.time;
            touchMovePosition = Input.mousePosition;
            touchDownPosition = Input.mousePosition;
            // The crosshair position is saved so a tap can undo any small drag movement before
            // shooting.
            crosshairMovement.SavePosition();
        } else if (Input.GetMouseButtonUp(0)) {
            if (dragging) {
                dragging = false;
                EndActionDragging();
            }

            Vector3 touchUpPosition = Input.mousePosition;
            var elapsedTimeSincePush = Time.time - touchDownTime;
            // Example: a release after 0.2 s and 10 pixels away counts as a tap; 0.4 s or 25
            // pixels does not.
            if (elapsedTimeSincePush < tapTimeThreshold) {
                float xDiff = Mathf.Abs(touchUpPosition.x - touchDownPosition.x);
                float yDiff = Mathf.Abs(touchUpPosition.y - touchDownPosition.y);
                if (xDiff < swipeThreshold && yDiff < swipeThreshold) {
                    crosshairMovement.RestorePosition();
                    ActionTapping();
                }
            }
        }

        if (dragging) {
            ActionDragging();
        }
    }

    void ActionDragging() {
        // Auto-fire starts only after the press outlasts the tap threshold, so quick taps fire
        // just the single shot.
        if (Time.time - touchDownTime > tapTimeThreshold) {
            player.StartAutoShootIfNeed();
        }
        // The reference point advances only when a move happened, so tiny jitters accumulate until
        // they pass the 2-pixel dead zone.
        if (MoveCrosshair()) {
            touchMovePosition = Input.mousePosition;
        }
    }

    void EndActionDragging() {
        player.StopAutoShoot();
    }

    private bool MoveCrosshair() {
        float xOffset = (Input.mousePosition.x - touchMovePosition.x);
        float yOffset = (Input.mousePosition.y - touchMovePosition.y);
        if (Mathf.Abs(xOffset) < 2 && Mathf.Abs(yOffset) < 2) {
            return false;
        }

        float crossHairMoveSpeedFactor;
        if (pinchZoom.IsZoomedIn()) {
            crossHairMoveSpeedFactor = crossHairMoveSpeedFactorZoomIn;
        } else {
            crossHairMoveSpeedFactor = crossHairMoveSpeedFactorNormal;
        }

        // Example: a 100-pixel drag at normal view and factor 1 moves 2 units; zoomed in, 1 unit.
        xOffset = xOffset / crossHairMoveSpeedFactor * userSelectedSpeedFactor;
        yOffset = yOffset / crossHairMoveSpeedFactor * userSelectedSpeedFactor;

        var moved = crosshairMovement.Move(xOffset, yOffset);
        if (moved) {
            if (pinchZoom.IsZoomedIn()) {
                pinchZoom.MoveZoomScopeOverlay(xOffset, yOffset);
                Camera.main.transform.LookAt(crosshairMovement.gameObject.transform);
            }
        }
        return true;
    }

    void ActionTapping() {
        player.SingleShoot();
    }
}
