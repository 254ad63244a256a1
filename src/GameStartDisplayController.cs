/*
 * Reveals the level's start information one line at a time and runs the revival countdown. Awake
 * marks boss mode when a BossManager exists, which decides which enemy-count text is used.
 * ShowGameStartDisplay fills the texts, then a coroutine activates them every 0.7 s with a sound
 * tick; HideElementForStart hides them beforehand. The revival countdown shows 3 to 0 at 1 s steps
 * and then starts play through the StartEndPanel on this same GameObject.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameStartDisplayController : MonoBehaviour
{
	public Text titleText;
	public Text enemyCountText;
	public Text enemyCountWithBossText;
	public Text bossCountText;
	public Text timeText;
	public Button startButton;
	public Text revivalCountdownText;

	public AudioSource audioSource;
	private bool isBossLevel;
	/// <summary>
	/// Cached WaitForSeconds objects, reused at every yield.
	/// </summary>
	private WaitForSeconds wait = new WaitForSeconds( 0.7f );
	private WaitForSeconds waitRevival = new WaitForSeconds( 1f );

	void Awake()
	{
		// Boss mode depends only on whether any BossManager exists in the scene.
		isBossLevel = FindObjectOfType<BossManager>() != null;
	}
	
	public void HideElementForStart()
	{
		titleText.gameObject.SetActive(false);
		enemyCountText.gameObject.SetActive(false);
		enemyCountWithBossText.gameObject.SetActive(false);
		bossCountText.gameObject.SetActive(false);
		timeText.gameObject.SetActive(false);
		startButton.gameObject.SetActive(false);
	}

	public void ShowGameStartDisplay(string levelTitle, int enemySoldierCount, float battleTimeInSeconds)
	{
		titleText.text = levelTitle;
		string enemyCountMessage = "Enemy Count : " + enemySoldierCount.ToString();
		if( isBossLevel )
		{
			enemyCountWithBossText.text = enemyCountMessage;
			// Uses BossManager.instance, which boss mode assumes is set.
			bossCountText.text = "Boss Count : " + BossManager.instance.GetBossCount().ToString();
		}
		else
			enemyCountText.text = enemyCountMessage;
		timeText.text = "Time : " + Util.ConverToMinSec( battleTimeInSeconds );

		StartCoroutine( ShowStartInfoStepByStep() );
	}

	IEnumerator ShowStartInfoStepByStep()
	{
		yield return wait;
		audioSource.Play();
		titleText.gameObject.SetActive(true);
		if( isBossLevel )
		{
			yield return wait;
			// Stop then Play restarts the clip from its beginning, so every reveal gets its own
			// tick even if the previous one is still sounding.
			audioSource.Stop();
			audioSource.Play();
			enemyCountWithBossText.gameObject.SetActive(true);
			yield return wait;
			audioSource.Stop();
			audioSource.Play();
			bossCountText.gameObject.SetActive(true);
		}
		else
		{
			yield return wait;
			audioSource.Stop();
			audioSource.Play();
			enemyCountText.gameObject.SetActive(true);
		}
		yield return wait;
		audioSource.Stop();
		audioSource.Play();
		timeText.gameObject.SetActive(true);
		yield return wait;
		audioSource.Stop();
		audioSource.Play();
		startButton.gameObject.SetActive(true);
	}

	public void ShowPlayerReviveDisplay()
	{
		revivalCountdownText.gameObject.SetActive( true );
		// "3" shows at once; the coroutine then shows 2, 1 and 0 a second apart and starts play
		// one second after 0, about 4 s in all.
		UpdateRevivalTimeText( "3" );
		StartCoroutine( ShowRevivalTimer() );
	}

	IEnumerator ShowRevivalTimer()
	{
		yield return waitRevival;
		audioSource.Play();
		UpdateRevivalTimeText( "2" );
		yield return waitRevival;
		audioSource.Stop();
		audioSource.Play();
		UpdateRevivalTimeText( "1" );
		yield return waitRevival;
		audioSource.Stop();
		audioSource.Play();
		UpdateRevivalTimeText( "0" );
		yield return waitRevival;

		// close this popup & start the game
		revivalCountdownText.gameObject.SetActive( false );
		// Requires a StartEndPanel component on this GameObject.
		GetComponent<StartEndPanel>().OnStartButtonClicked();
	}

	private void UpdateRevivalTimeText( String text )
	{
		revivalCountdownText.text = text;
	}
}
