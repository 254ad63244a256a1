/*
 * Drives an interactive controls tutorial. Each frame it reads pointer input, tells taps from
 * drags, moves a crosshair image with drags and shows mock single and automatic fire. It calls the
 * panel's ShowGotItButton once the active stage's goal is met. At most one stage is active, chosen
 * by SetDragGuide, SetSingleShootGuide or SetAutoShootGuide, and SetEtcGuide turns all of them
 * off. Input is ignored while a UI control is held or time is paused.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GuideController : MonoBehaviour, IEventSystemHandler {

    public GameObject crosshairImage;
    public GameObject singleShootImage;
    public AutoShootImage[] autoShootImages;
    public AudioSource oneShotAudioSource;
    public AudioSource autoShotAudioSource;

    /// <summary>
    /// Static flag set outside this class; while it is true, any drag ends and input is ignored.
    /// </summary>
    public static bool uiControlIsTouchDowned;

    private ControlGuidePanel controlGuidePanel;

    private bool dragging;
    private float touchDownTime;
    /// <summary>
    /// A press shorter than 0.3 s that moves less than 20 pixels on each axis counts as a tap; a
    /// hold longer than 0.3 s starts auto fire.
    /// </summary>
    private float tapTimeThreshold = 0.3f;
    private float swipeThreshold = 20f;
    private Vector3 touchDownPosition, touchMovePosition;

    private float accCrosshariMoveDist;
    private int accSingleShootCount;

    private bool dragGuideStage;
    private bool singleShootGuideStage;
    private bool autoShootGuideStage;

    private Vector3 moveDiff;

    private float singleShootDisplayTime;

    private bool autoShootStarted;
    private float autoShootDisplayTime;
    private float accAutoShootTime;

    void Awake() {
        controlGuidePanel = GetComponent<ControlGuidePanel>();
    }

    void Update() {
        // Ending the drag here also stops any auto-fire sound and images.
        if (uiControlIsTouchDowned || Time.timeScale <= 0) {
            if (dragging) {
                dragging = false;
                EndActionDragging();
            }
            return;
        }
        bool multiTouch = Input.touchCount >= 2;
        // Two or more touches, as in a pinch, never move the crosshair and end any auto-shoot.
        if (multiTouch) {
            if (dragging) {
                dragging = false;
                EndActionDragging();
            }
        } else {
            if (Input.GetMouseButtonDown(0)) {
                dragging = true;
                touchDownTime = Time.time;
                touchMovePosition = Input.mousePosition;
                touchDownPosition = Input.mousePosition;
            } else if (Input.GetMouseButtonUp(0)) {
                if (dragging) {
                    dragging = false;
                    EndActionDragging();
                }
                Vector3 touchUpPosition = Input.mousePosition;
                // Example: a release after 0.2 s that is 15 px right and 5 px up is a tap; one 25
                // px right is not.
                bool taped = Time.time - touchDownTime < tapTimeThreshold
                    && Mathf.Abs(touchUpPosition.x - touchDownPosition.x) < swipeThreshold
                    && Mathf.Abs(touchUpPosition.y - touchDownPosition.y) < swipeThreshold;
                if (taped) {
                    ActionTapping();
                }
            }
        }
        if (dragging) {
            ActionDragging();
        }

        if (singleShootGuideStage) {
            UpdateSingleShoot();
        } else if (autoShootGuideStage) {
            UpdateAutoShoot();
        }
    }

    private void ActionDragging() {
        // Holding past the tap threshold starts auto fire, which StartAutoShoot allows only in the
        // auto-shoot stage.
        if (Time.time - touchDownTime > tapTimeThreshold) {
            StartAutoShoot();
        }
        bool moved = MoveCrosshair();
        if (moved) {
            // The reference point moves only when the crosshair moved, so slow drags under 2 px
            // per frame still add up until they pass the threshold.
            touchMovePosition = Input.mousePosition;
        }
    }

    private void EndActionDragging() {
        StopAutoShoot();
    }

    private bool MoveCrosshair() {
        float moveX = Input.mousePosition.x - touchMovePosition.x;
        float moveY = Input.mousePosition.y - touchMovePosition.y;

        // Movement under 2 px on both axes is ignored.
        if (Mathf.Abs(moveX) < 2 && Mathf.Abs(moveY) < 2) {
            return false;
        }

        moveDiff.Set(moveX, moveY, 0);
        crosshairImage.transform.Translate(moveX, moveY, 0);

        // Distance is the sum of absolute x and y moves, so a 30-by-40 px move adds 70; a total of
        // 1500 reveals the button in the drag stage.
        accCrosshariMoveDist += Mathf.Abs(moveX);
        accCrosshariMoveDist += Mathf.Abs(moveY);

        if (dragGuideStage) {
            if (accCrosshariMoveDist >= 1500) {
                controlGuidePanel.ShowGotItButton();
            }
        }
        return true;
    }

    private void ActionTapping() {
        if (singleShootGuideStage) {
            SingleShoot();
        }
    }

    private void SingleShoot() {
        accSingleShootCount++;

        // Each shot nudges the flash image by up to 10 px per axis, shows it and restarts its 0.1
        // s display timer.
        float moveX = Random.Range(-10f, 10f);
        float moveY = Random.Range(-10f, 10f);

        singleShootImage.gameObject.transform.Translate(moveX, moveY, 0);
        singleShootImage.SetActive(true);
        oneShotAudioSource.PlayOneShot(oneShotAudioSource.clip);

        singleShootDisplayTime = 0f;

        // The fifth tap and every later one show the button.
        if (accSingleShootCount >= 5) {
            controlGuidePanel.ShowGotItButton();
        }
    }

    private void UpdateSingleShoot() {
        singleShootDisplayTime += Time.deltaTime;
        if (singleShootDisplayTime >= 0.1f) {
            singleShootImage.SetActive(false);
        }
    }


    private void StartAutoShoot() {
        if (!autoShootGuideStage) {
            return;
        }
        // Sound starts only on the first call of a hold, since ActionDragging calls this every
        // frame.
        if (!autoShootStarted) {
            autoShootStarted = true;
            autoShootDisplayTime = 0f;
            autoShotAudioSource.Play();
        }
    }

    private void StopAutoShoot() {
        if (autoShootStarted) {
            autoShootDisplayTime = 0f;
            foreach (AutoShootImage autoShootImage in autoShootImages) {
                autoShootImage.Hide();
            }
            autoShootStarted = false;
            autoShotAudioSource.Stop();
        }
    }

    private void UpdateAutoShoot() {
        if (autoShootStarted) {
            autoShootDisplayTime += Time.deltaTime;
            if (autoShootDisplayTime > -0.1f) {
                foreach (AutoShootImage autoShootImage in autoShootImages) {
                    if (autoShootImage.isHidden()) {
                        autoShootImage.Show();
                    }
                }
            }
            // accAutoShootTime is not cleared on release, so two 1-second holds together reach the
            // 2-second goal.
            accAutoShootTime += Time.deltaTime;
            if (accAutoShootTime >= 2f) {
                controlGuidePanel.ShowGotItButton();
            }
        }
    }


    public void SetDragGuide() {
        this.accCrosshariMoveDist = 0;
        this.dragGuideStage = true;
        this.singleShootGuideStage = false;
        this.autoShootGuideStage = false;
    }

    public void SetSingleShootGuide() {
        this.accSingleShootCount = 0;
        this.dragGuideStage = false;
        this.singleShootGuideStage = true;
        this.autoShootGuideStage = false;
    }

    public void SetAutoShootGuide() {
        this.accAutoShootTime = 0;
        this.dragGuideStage = false;
        this.singleShootGuideStage = false;
        this.autoShootGuideStage = true;
    }

    /// <summary>
    /// Turns every stage off, so Update neither counts taps nor shows fire, and drags only move the
    /// crosshair.
    /// </summary>
    public void SetEtcGuide() {
        this.accAutoShootTime = 0;
        this.dragGuideStage = false;
        this.singleShootGuideStage = false;
        this.autoShootGuideStage = false;
    }
}
