/*
 * Base class for enemy weapons: at Awake it finds the Player, the parent Animator and an optional
 * FlashRenderer, it stores the stop-shooting callback, and it gives virtual no-op hooks that
 * subclasses such as EnemyRPG override.
 */
using System;
using UnityEngine;

public class EnemyWeapon : MonoBehaviour {

	public ParticleSystem muzzleFlash;         
	public AudioSource oneShotAudioSource; 
	public AudioSource autoShotAudioSource; 
	public Light gunLight; 

	protected Player player;
	protected Action onStopShootCallback;
	protected Animator anim;
	protected WeaponType weaponType;
	/// <summary>
	/// Damage value; subclasses reassign it in their Awake after calling base.Awake.
	/// </summary>
	protected int POWER = 10;

	protected bool autoShootStarted;

	private FlashRenderer flashRenderer;

	protected bool paused;

	public virtual void Awake() {
		player = FindObjectOfType<Player> ();
		anim = GetComponentInParent<Animator> ();
		flashRenderer = GetComponent<FlashRenderer> ();
	}

	public virtual void Start() {

	}

	public bool IsAutoShootStarted() {
		return autoShootStarted;
	}

	public virtual void StartShoot(int shootCount, Action callBack) {
		onStopShootCallback = callBack;
	}

	public virtual void StopShoot() {

	}

	protected virtual void OnShootFinished() {

	}

	/// <summary>
	/// Flash, HideWeapon and ShowWeapon do nothing when no FlashRenderer sits on the same object.
	/// </summary>
	public void Flash (int count, bool hit) {
		if (flashRenderer != null) {
			flashRenderer.Flash (count, hit);
		}
	}

	public virtual void HideWeapon() {
		if (flashRenderer != null) {
			flashRenderer.HideRenderer ();
		}
	}

	public virtual void ShowWeapon() {
		if (flashRenderer != null) {
			flashRenderer.ShowRenderer ();
		}
	}

	public virtual void SetRpgFlyingSpeed(float speed) {

	}

	public virtual void Pause() {

	}

	public virtual void Resume() {

	}
}
