/*
 * Sets the frame-rate target when the app starts and copies values from Unity Remote Settings into
 * PrefUtil whenever they update. The six ad and revival values are read by key and stored through
 * PrefUtil's setters. Other code can then read them without waiting for the remote fetch.
 */
using UnityEngine;

public class ApplicationController : MonoBehaviour
{
    void Awake()
    {
        // Asks for 60 frames per second; the platform may still run slower.
        Application.targetFrameRate = 60;

    }

    void Start()
    {
        // The handler runs only when Remote Settings raises Updated, so PrefUtil keeps its earlier
        // values until a fetch completes.
        RemoteSettings.Updated += HandleRemoteUpadte;

    }

    /// <summary>
    /// Each key is read and then stored straight away; a key missing from the remote data gives the
    /// getter's default (empty string, 0 or false) and that default is stored.
    /// </summary>
    void HandleRemoteUpadte()
    {
        string unSkippableAdsLevelString = RemoteSettings.GetString("UnSkippableAdsLevels");
        PrefUtil.GetInstance().SetUnSkippableAdsLevelString(unSkippableAdsLevelString);

        string skippableAdsLevelString = RemoteSettings.GetString("SkippableAdsLevels");
        PrefUtil.GetInstance().SetSkippableAdsLevelString(skippableAdsLevelString);

        string bossAdsLevelString = RemoteSettings.GetString("BossAdsLevels");
        PrefUtil.GetInstance().SetBossAdsLevelString(bossAdsLevelString);

        int failCountForRevival = RemoteSettings.GetInt("FailCountForRevival");
        PrefUtil.GetInstance().SetFailCountForRevival(failCountForRevival);

        int streakRevivalCount = RemoteSettings.GetInt("StreakRevivalCount");
        PrefUtil.GetInstance().SetStreakRevivalCount(streakRevivalCount);

        bool revivalAdSkippable = RemoteSettings.GetBool("RevivalAdSkippable");
        PrefUtil.GetInstance().SetRevivalAdSkippable(revivalAdSkippable);
    }
}
