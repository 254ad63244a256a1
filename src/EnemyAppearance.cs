/*
 * Wraps an enemy's visibility and forwards flash, infrared-colour and renderer requests to a
 * FlashRenderer on the same object, doing nothing (or returning null) when none is attached.
 */
using UnityEngine;

public class EnemyAppearance : MonoBehaviour {
    FlashRenderer flashRenderer;

    void Awake() {
        // Looked up once and may stay null, which every forwarding method below checks.
        flashRenderer = GetComponent<FlashRenderer>();
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Flash(int count, bool hit) {
        if (flashRenderer != null) {
            flashRenderer.Flash(count, hit);
        }
    }

    public void SetInFraredColor(bool infrared) {
        if (flashRenderer != null) {
            flashRenderer.SetInFraredColor(infrared);
        }
    }

    public Renderer GetFirstRenderer() {
        if (flashRenderer != null) {
            return flashRenderer.GetFirstRenderer();
        }
        return null;
    }

}
