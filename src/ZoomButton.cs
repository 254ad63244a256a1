/*
 * Toggles the pinch-zoom controller's zoom on click and updates the button image. It shows the
 * zoom-out sprite while zoomed in, and otherwise the day or night zoom-in sprite according to
 * GameController's night mode. The sprite is refreshed only in Start and after this button's own
 * toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoomButton : MonoBehaviour {

	public Sprite dayzoomInSprite;
	public Sprite nightZoomInSprite;
	public Sprite zoomOutSprite;
    public Image buttonImage;

    private GameController gameController;
	private PinchZoomController pinchZoomController;

	void Awake () {
        gameController = FindObjectOfType<GameController>();
		pinchZoomController = FindObjectOfType<PinchZoomController>();

        Button button = GetComponent<Button>();
        button.onClick.AddListener(() => toggleZoom());
	}

    private void Start() {
        SetZoomButtonSprite();
    }

    private void SetZoomButtonSprite() {
        if (pinchZoomController.IsZoomedIn()) {
            buttonImage.sprite = zoomOutSprite;
        } else {
            buttonImage.sprite = gameController.isNightMode ? nightZoomInSprite : dayzoomInSprite;
        }
    }

	private void toggleZoom () {
        // The zoom is toggled before the sprite is refreshed, so the image matches the new zoom
        // state.
        pinchZoomController.ToggleZoom();
		SetZoomButtonSprite();
    }
}
