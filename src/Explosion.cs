/*
 * Plays the attached AudioSource clip once and starts the attached particle system; both must be
 * on this GameObject.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

	public void Explode() {
		AudioSource explosionSound = GetComponent<AudioSource>();
		explosionSound.PlayOneShot(explosionSound.clip);
		
		ParticleSystem explosionParticle = GetComponent<ParticleSystem>();
		explosionParticle.Play();
	}
}
