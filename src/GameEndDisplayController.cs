/*
 * Shows the end-of-level popup. The title text and colour come from the end cause. On a failure it
 * reveals retry and menu, plus a revive button when GameController allows one; that button hides
 * itself after a 5-second progress image. On a win it runs a bonus sequence chained through Invoke
 * delays and onComplete callbacks: time bonus after 1 s, then life bonus, then total, then the
 * completion buttons, each 0.5 s after the previous animation ends. HideGameEndDisplay switches
 * every element off again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/*
 * Popup to show game end information.
 */
public class GameEndDisplayController : MonoBehaviour
{
	public Text endTitleText;
	public BonusTextWithAnimation timePoint;
	public BonusTextWithAnimation lifePoint;
	public BonusTextWithAnimation totalPoint;

	public Button failRetryButton;
	public Button failMenuButton;
	public Button failReviveButton;

	public Button completeRetryButton;
	public Button completeMenuButton;
	public Button completeNextButton;
	public Button gameFinishButton;

	public ProgressImage reviveProgressImage;
	public AudioSource audioSource;
	private GamePointManager gamePointManager;
	private Color endTitleColor = new Color( 0.98f, 0.93f, 0.05f );
	/// <summary>
	/// Scratch pair filled by reference from GamePointManager for each bonus row and read by Show
	/// straight away, so time and life reuse the same two fields.
	/// </summary>
	private String record;
	private int point;
	private float interval = 0.5f; // Bonus Time, Life, Total animation interval

	void Awake()
	{
		// The first GamePointManager found in the scene; both bonus steps dereference it, so the
		// scene must contain one.
		gamePointManager = FindObjectOfType<GamePointManager>();
	}

	public void ShowGameEndDisplay( GameController.EndCause gameEndCause )
	{
		gameObject.SetActive( true );
		audioSource.PlayOneShot(audioSource.clip);
		bool gameSucceed = false;
		if( gameEndCause == GameController.EndCause.TimeOut )
		{
			endTitleText.text = "Time Out!";
			endTitleText.color = Color.red;
		}
		else if( gameEndCause == GameController.EndCause.Dead )
		{
			endTitleText.text = "You are dead!";
			endTitleText.color = Color.red;
		}
		else if( gameEndCause == GameController.EndCause.CivilianKilled )
		{
			// Falls back to the English literal when no LocalizationManager instance exists.
			endTitleText.text = ( LocalizationManager.instance != null ) ? LocalizationManager.instance.GetLocalizedText("civilian_killed", "Never kill a civilian") : "Never kill a civilian";
			endTitleText.color = Color.red;
		}
		else if( gameEndCause == GameController.EndCause.Win )
		{
			endTitleText.text = "Mission Complete!";
			endTitleText.color = endTitleColor;
			gameSucceed = true;
			// Only schedules the bonus chain; the completion buttons appear at its end, not here.
			ShowGameComplete();
		}
		endTitleText.gameObject.SetActive( true );
		failRetryButton.gameObject.SetActive( ! gameSucceed );

		// gameSucceed is tested first, so ShouldGiveRevivalChance is only asked on failure.
		if( ! gameSucceed && GameController.instance.ShouldGiveRevivalChance() )
		{
			failReviveButton.gameObject.SetActive( ! gameSucceed );
			// Gives a 5-second window; when the progress image finishes, OnReviveProgressFinished
			// hides the revive button.
			reviveProgressImage.SetDuration( 5f );
			reviveProgressImage.StartProgress( OnReviveProgressFinished );
		}
		else
		{
			failReviveButton.gameObject.SetActive( false );
		}
		failMenuButton.gameObject.SetActive( ! gameSucceed );
	}

	private void OnReviveProgressFinished()
	{
		failReviveButton.gameObject.SetActive( false );
	}

	private void ShowGameComplete()
	{
		// Invoke takes the method name as a string, so renaming ShowTimeBonusText breaks the chain
		// without a compile error.
		Invoke( "ShowTimeBonusText", 1.0f ); // start with 1 delay
	}

	private void ShowTimeBonusText()
	{
		// The callback is set before Show so the next step is in place when this row's animation
		// completes.
		timePoint.onComplete = ShowLifeBonusTextDelayed;
		gamePointManager.GetTimeRecordBonus( ref record, ref point );
		timePoint.Show( record, point );
	}

	private void ShowLifeBonusTextDelayed()
	{
		Invoke( "ShowLifeBonusText", interval ); // start with delay
	}

	private void ShowLifeBonusText()
	{
		lifePoint.onComplete = ShowTotalStarCoinTextDelayed;
		gamePointManager.GetHealthRecordBonus( ref record, ref point );
		lifePoint.Show( record, point );
	}

	private void ShowTotalStarCoinTextDelayed()
	{
		Invoke( "ShowTotalStarCoinText", interval ); // start with delay
	}

	private void ShowTotalStarCoinText()
	{
		totalPoint.onComplete = ShowNextButtonDelayed;

		// Example: stored total 120 plus bonus 30 gives 150; the total row animates from 120 to
		// 150.
		int newStarCoin = PrefUtil.GetInstance().GetTotalPoint() + gamePointManager.GetTotalBonusPoint();
		totalPoint.Show( String.Empty, PrefUtil.GetInstance().GetTotalPoint(), newStarCoin, true );
		// Saved only after Show has read the old total; reversing these lines would make the start
		// and end values equal.
		PrefUtil.GetInstance().SetTotalPoint( newStarCoin );
	}

	private void ShowNextButtonDelayed()
	{
		Invoke( "ShowNextButton", interval ); // start with delay
	}

	private void ShowNextButton()
	{
		// The last level gets only the finish button instead of retry, menu and next.
		if( GameController.instance.IsLastLevel() )
		{
			gameFinishButton.gameObject.SetActive( true );
		}
		else
		{
			completeRetryButton.gameObject.SetActive( true );
			completeMenuButton.gameObject.SetActive( true );
			completeNextButton.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Resets every element that the show paths switch on, so the next ShowGameEndDisplay starts
	/// from a blank popup.
	/// </summary>
	public void HideGameEndDisplay()
	{
		timePoint.gameObject.SetActive(false);
		lifePoint.gameObject.SetActive(false);
		totalPoint.gameObject.SetActive(false);
		endTitleText.gameObject.SetActive( false );
		failRetryButton.gameObject.SetActive( false );
		failReviveButton.gameObject.SetActive( false );
		failMenuButton.gameObject.SetActive( false );
		completeRetryButton.gameObject.SetActive( false );
		completeMenuButton.gameObject.SetActive( false );
		completeNextButton.gameObject.SetActive( false );
		gameFinishButton.gameObject.SetActive( false );
		gameObject.SetActive( false );
	}
}
