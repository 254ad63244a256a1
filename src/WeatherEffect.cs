/*
 * Turns on and plays every child particle system when a game starts, and stops and hides them when
 * it ends.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WeatherEffect : BaseBehavior {

	private ParticleSystem[] particles; 

	private void Awake() {
		// Collected once; the parameterless call skips inactive children.
		particles = GetComponentsInChildren<ParticleSystem> ();
	}

	#region BaseBehavior

	public override void OnGameStartedMessage() {
		foreach (ParticleSystem p in particles) {
			p.gameObject.SetActive (true);
			p.Play ();
		}
	}

	public override void OnGameEndMessage() {
		foreach (ParticleSystem p in particles) {
			p.gameObject.SetActive (false);
			p.Stop ();
		}
	}

	#endregion
}
