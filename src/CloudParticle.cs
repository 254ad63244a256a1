/*
 * Pauses the cloud particle system whenever the GameController reports it is not in game and
 * resumes it when play returns, checking every frame.
 */
using UnityEngine;

public class CloudParticle : MonoBehaviour {

    private ParticleSystem cloudParticle;
    private GameController gameManager;

    void Awake() {
        this.gameManager = FindObjectOfType<GameController>();
    }

    void Start() {
        this.cloudParticle = GetComponent<ParticleSystem>();
    }

    void Update() {
        // With no GameController in the scene, the particles are left alone.
        if (this.gameManager == null) {
            return;
        }

        // Play is called only from a paused state, so a stopped system is not started here.
        if (this.gameManager.isInGame() && this.cloudParticle.isPaused) {
            this.cloudParticle.Play();
        }
        else if (!this.gameManager.isInGame() && this.cloudParticle.isPlaying) {
            this.cloudParticle.Pause();
        }
    }
}
