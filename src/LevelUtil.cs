/*
 * A scene-loading and level-start helper. A static instance is kept, and a later duplicate
 * destroys its own GameObject. The focused level is stored statically, and level scenes are named
 * "Level" plus the number. Scenes load asynchronously while an optional image shows progress.
 * CheckAndStartBattleLevel picks, in order, the challenge-the-boss menu, a skippable ad, an
 * unskippable ad, or a direct start. The ad paths store the loading objects, and OnAdResult
 * records the outcome and starts the battle. PlayerPrefs are saved on pause and on quit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class LevelUtil : MonoBehaviour, ADListener
{
	/// <summary>
	/// 0 means nothing is focused; GetStartedLevel then falls back to the saved current level.
	/// </summary>
	private static int focusedLevel = 0;
	private AsyncOperation async;

	private Image loadingProgressImage;

	private AdManager adManager;

	private GameObject loadingObject;

	void Awake()
	{
		if( instance == null )
		{
			instance = this;
		}
		else if( instance != this )
		{
			Destroy( gameObject );
		}
		adManager = GetComponent<AdManager>();
	}

	public AdManager GetAdManager()
	{
		return adManager;
	}

	public void LoadScene( string name, Image loadingProgressImage = null )
	{
        // Frees memory before the next scene loads.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
		this.loadingProgressImage = loadingProgressImage;
		StartCoroutine( LoadLevelWithBar( name ) );
	}

	IEnumerator LoadLevelWithBar( string name )
	{
	    async = SceneManager.LoadSceneAsync( name );

		while( !async.isDone )
		{
			if( loadingProgressImage != null )
			{
				loadingProgressImage.fillAmount = async.progress;
				// Unity's async progress stops at 0.9 until activation, so the bar is shown full
				// from that point.
				if( async.progress >= 0.9f )
				{
					loadingProgressImage.fillAmount = 1.0f;
				}
			}
			yield return null;
		}
	}

	public static LevelUtil instance { get; set; }

	public static string GetLevelName( int level )
	{
		return GetLevelName( level.ToString() );
	}

	public static string GetLevelName( string level )
	{
		// For example, level 12 gives "Level12".
		return "Level" + level;
	}

	public static void SetFocusLevel( int levelNum )
	{
		focusedLevel = levelNum;
	}

	public static string GetFocusedLevelName()
	{
		return GetLevelName( focusedLevel );
	}

	/// <summary>
	/// Unlike GetCurrentLevel, this prefers the focused level.
	/// </summary>
	public static int GetStartedLevel()
	{
		if( focusedLevel == 0 )
		{
			return PrefUtil.GetInstance().GetCurrentLevel();
		}
		return focusedLevel;
	}

	public static int GetCurrentLevel()
	{
		return PrefUtil.GetInstance().GetCurrentLevel();
	}

	void OnApplicationPause()
	{
		PlayerPrefs.Save();
	}

	void OnApplicationQuit()
	{
		PlayerPrefs.Save();
	}

	public void CheckAndStartBattleLevel(GameObject loading, Image progressImage)
	{
		// The boss menu takes precedence over ads, and either ad is shown only when Advertisement
		// reports ready.
		if( PrefUtil.GetInstance().ShouldShowChallengeTheBossMenu(GetStartedLevel()) )
		{
			StartIntermediateMenu(loading, progressImage);
		}
		else if( Advertisement.IsReady() && PrefUtil.GetInstance().ShouldShowSkipabbleAds( GetStartedLevel() ) )
		{
			// Kept for OnAdResult, which starts the battle after the ad returns through the
			// callback.
			loadingObject = loading;
			loadingProgressImage = progressImage;
			adManager.ShowAd( true, this );
		}
		else if( Advertisement.IsReady() && PrefUtil.GetInstance().ShouldUnSkipabbleAds( GetStartedLevel() ) )
		{
			loadingObject = loading;
			loadingProgressImage = progressImage;
			adManager.ShowAd( false, this );
		}
		else
		{
			StartBattleLevel(loading, progressImage);
		}
	}

	private void StartIntermediateMenu(GameObject loading, Image progressImage)
	{
		loading.SetActive(true);
		LoadScene("A3_IntermediateMenu", progressImage);
	}

	private void StartBattleLevel( GameObject loading, Image progressImage )
	{
		string levelName = GetFocusedLevelName();
		if( !string.IsNullOrEmpty( levelName ) )
		{
			// Stores the focused level as the saved current level before loading it.
			PrefUtil.GetInstance().SetCurrentLevel( focusedLevel );
			if (loading != null)
			{
				loading.SetActive(true);
			}
			LoadScene( levelName, progressImage );
		}
	}

	public void OnAdResult( ShowResult result )
	{
		int currentLevel = GetStartedLevel();
		switch( result )
		{
			case ShowResult.Finished:
				PrefUtil.GetInstance().SetAdWatched( currentLevel );
				break;
			case ShowResult.Skipped:
				PrefUtil.GetInstance().SetAdWatchedIfSkippable( currentLevel );
				break;
			case ShowResult.Failed:
				// do nothing.. start game
				break;
		}
		// Every result, including Failed, goes on to start the battle.
		StartBattleLevel( loadingObject, loadingProgressImage );
	}
}
