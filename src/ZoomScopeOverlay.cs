/*
 * Animates a scope overlay with LeanTween. Zooming in activates it and scales it to unit size over
 * 0.2 s. Zooming out scales it back to its starting scale and deactivates it when that tween
 * completes.
 */
using UnityEngine;

public class ZoomScopeOverlay : MonoBehaviour {
    private Vector3 orgScale;
    private Vector3 zoomInScale;
    private bool zoomIn = false;
    private float zoomSpeed = 0.2f;

    void Awake() {
        orgScale = this.transform.localScale;
        zoomInScale.Set(1, 1, 1);
    }

    // Use this for initialization
    void Start() {
    }

    public void ZoomIn() {
        this.gameObject.SetActive(true);
        LeanTween.scale(this.gameObject, zoomInScale, zoomSpeed)
            .setEase(LeanTweenType.easeOutQuad);
    }

    public void ZoomOut() {
        LeanTween.scale(this.gameObject, orgScale, zoomSpeed)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnComplete(OnZoomOutComplete);
    }

    public void OnZoomOutComplete() {
        this.gameObject.SetActive(false);
    }

    public void Move(float xDiff, float yDiff) {
        // Moves three times the crosshair offset it is given.
        this.transform.Translate(xDiff * 3, yDiff * 3, 0);
    }
}
