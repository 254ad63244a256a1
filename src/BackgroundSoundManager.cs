/*
 * Plays and stops the AudioSource on this GameObject, which the RequireComponent attribute ensures
 * exists; Awake must run before either call.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BackgroundSoundManager : MonoBehaviour {
    private AudioSource backgroundSound;

    void Awake() {
        this.backgroundSound = GetComponent<AudioSource>();
    }

    public void PlaySound() {
        this.backgroundSound.Play();
    }

    public void StopSound() {
        this.backgroundSound.Stop();
    }
}
