using UnityEngine.Advertisements;

/// <summary>
/// Receives the result of an ad shown through AdManager.ShowAd.
/// </summary>
public interface ADListener {
    void OnAdResult(ShowResult result);
}
