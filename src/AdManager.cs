/*
 * Initializes Unity Ads when supported, shows a video on request and forwards the ShowResult to
 * the listener stored by the latest ShowAd call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;


public class AdManager : MonoBehaviour {

	private ADListener adListener;
	private string gameId = "YOUR_GAME_ID";

	void Start () {
		if (Advertisement.isSupported) {
			Advertisement.Initialize (gameId, false);
		}
	}
		
	/// <summary>
	/// Returns false when no ad is ready; true means Show was called and the result arrives later
	/// through HandleAdResult. A skippable request uses the "video" placement, otherwise
	/// "rewardedVideo". The listener is replaced even when nothing is shown.
	/// </summary>
	public bool ShowAd(bool skippable, ADListener listener) {

		adListener = listener;

		if (Advertisement.IsReady()) {
			ShowOptions options;

			if (skippable) {
				var placementId = "video";
				options = new ShowOptions();
				options.resultCallback = HandleAdResult;
				Advertisement.Show (placementId, options);	
			}
			else {
				var placementId = "rewardedVideo";
				options = new ShowOptions();
				options.resultCallback = HandleAdResult;
				Advertisement.Show (placementId, options);	
			}

			return true;
		}

		return false;
	}

	private void HandleAdResult (ShowResult result)
	{
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("Watch Ad till Finished");
			break;
		case ShowResult.Skipped:
			Debug.Log ("Haven't fully watch the ad");
			break;
		case ShowResult.Failed:
			Debug.Log ("Failed to launch the ad");
			break;
		}

		if (adListener != null) {
			adListener.OnAdResult (result);
		}
	}
}
