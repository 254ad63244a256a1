/*
 * During play, strikes lightning at random 10–20 s intervals: each strike moves the particle
 * effect to a random spot, plays it with thunder, then briefly brightens the directional light.
 * BaseBehavior game messages start and stop the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightningEffect : BaseBehavior {

	public Light directionalLight;
	public ParticleSystem lightning;
	public AudioSource thunderSound;

	private float MIN_X_POS = -35;
	private float MAX_X_POS = 20;
	private float MIN_Z_POS = 39;
	private float MAX_Z_POS = 54;
	private float MIN_LIGHTNING_INTERVAL = 10f;	
	private float MAX_LIGHTNING_INTERVAL = 20f;	
	private WaitForSeconds wait = new WaitForSeconds (0.3f);

	private float lightningTimer;
	private bool inGame;

	/// <summary>
	/// Captured in Awake so StopLightning can restore the light after each flash.
	/// </summary>
	private float orgLightIntensity;

	void Awake() {
		orgLightIntensity = directionalLight.intensity;
	}

	void Update() {
		if (inGame) {
			lightningTimer -= Time.deltaTime;
			if (lightningTimer <= 0) {
				// The next interval is drawn right after starting, so it counts from this strike's
				// start.
				StartCoroutine ("ThrowLightning");
				SetNextLightning ();
			}
		}
	}

	private void SetNextLightning() {
		lightningTimer = UnityEngine.Random.Range(MIN_LIGHTNING_INTERVAL, MAX_LIGHTNING_INTERVAL);
	}

	#region BaseBehavior

	public override void OnGameStartedMessage() {
		SetNextLightning ();
		inGame = true;
	}

	public override void OnGameEndMessage() {
		inGame = false;
	}

	public override void OnGameMayEndMessage() {
		inGame = false;
	}

	public override void OnPlayerRevivedMessage() {
		SetNextLightning ();
		inGame = true;
	}

	#endregion

	/// <summary>
	/// Per strike: particles and thunder at 0 s, light intensity 3 at 0.3 s, particles stopped and
	/// light restored at 0.6 s; the height stays as placed in the scene.
	/// </summary>
	IEnumerator ThrowLightning() {
		
		lightning.gameObject.transform.position = new Vector3 (UnityEngine.Random.Range (MIN_X_POS, MAX_X_POS), lightning.gameObject.transform.position.y, 
			UnityEngine.Random.Range (MIN_Z_POS, MAX_Z_POS));

		lightning.gameObject.SetActive (true);
		lightning.Play ();

		thunderSound.PlayOneShot (thunderSound.clip);
		yield return wait;
		directionalLight.intensity = 3;
		Invoke ("StopLightning", 0.3f);
	}

	void StopLightning() {
		lightning.Stop ();
		directionalLight.intensity = orgLightIntensity;
	}
}
