/*
 * Switches the game between normal and scoped view, coordinating the camera, scope overlay,
 * crosshair, player, tagged UI and, in night mode, enemy infrared colours. ToggleZoom is the entry
 * point, and it forces a zoom-out while paused or out of game. The zoomIn flag guards both
 * directions, so repeated calls have no effect. Other components read the flag through IsZoomedIn,
 * for example to double damage or slow crosshair movement.
 */
using UnityEngine;

public class PinchZoomController : MonoBehaviour {
    public AudioSource zoomAudioSource;
    GameObject[] invisibleUIWhenZoom; // UI which should be hidden while zooming in
    private ZoomScopeOverlay zoomScopeOverlay;
    private bool zoomIn;
    private CameraController cameraController;
    private Player player;
    private GameController gameManager;
    private bool isNightMode;
    private CrosshairMovement crosshairMovement;
    private EnemySoldierSpawner[] enemySoldierSpawners;

    void Awake() {
        cameraController = GameObject.FindObjectOfType<CameraController>();
        player = GameObject.FindObjectOfType<Player>();
        gameManager = GameObject.FindObjectOfType<GameController>();
        crosshairMovement = GameObject.FindObjectOfType<CrosshairMovement>();

        // Collected once in Awake, so UI tagged later is not hidden.
        invisibleUIWhenZoom = GameObject.FindGameObjectsWithTag("InvisibleWhenZoom");

        var canvasProvider = GameObject.FindObjectOfType<CanvasProvider>();
        zoomScopeOverlay = canvasProvider.GetZoomScopeOverlay();

        enemySoldierSpawners = GameObject.FindObjectsOfType<EnemySoldierSpawner>();
    }

    // Use this for initialization
    void Start() {
        // Night mode is read once, so infrared toggling follows the setting at scene start.
        isNightMode = GameController.instance.isNightMode;
    }

    public void ToggleZoom() {
        // Zooming out here keeps the scope from staying open while paused or after the game ends.
        if (Time.timeScale <= 0 || !gameManager.isInGame()) {
            ZoomOut();
            return;
        }
        if (zoomIn) {
            ZoomOut();
        } else {
            ZoomIn();
        }
    }

    void ZoomIn() {
        if (zoomIn == false) {
            zoomIn = true;
            // Runs after the flag is set, so the tagged UI gets hidden.
            ShowHideCanvasUIWhenZoom();
            player.OnZoomIn();
            cameraController.ZoomIn();
            zoomScopeOverlay.ZoomIn();
            crosshairMovement.ShowZoomInCrosshair();
            zoomAudioSource.PlayOneShot(zoomAudioSource.clip);
            SetEnemyInfraredColorIfNight(true);
        }
    }

    private void SetEnemyInfraredColorIfNight(bool infrareded) {
        if (!isNightMode) {
            return;
        }
        foreach (var enemySoldierSpawner in enemySoldierSpawners) {
            enemySoldierSpawner.SetVisibleEnemyInFraredColor(infrareded);
        }
    }


    private void ShowHideCanvasUIWhenZoom() {
        for (int i = 0; i < invisibleUIWhenZoom.Length; i++) {
            // Objects are active only when not zoomed; this is called after each flag change.
            invisibleUIWhenZoom[i].SetActive(zoomIn ? false : true);
        }
    }

    public void ZoomOut() {
        if (zoomIn == true) {
            zoomIn = false;
            SetEnemyInfraredColorIfNight(false);
            cameraController.ZoomOut();
            zoomScopeOverlay.ZoomOut();
            crosshairMovement.ShowNormalCrosshair();
            ShowHideCanvasUIWhenZoom();
        }
    }

    public bool IsZoomedIn() {
        return zoomIn;
    }

    public void MoveZoomScopeOverlay(float xDiff, float yDiff) {
        zoomScopeOverlay.Move(xDiff, yDiff);
    }

}
