// Stand-in for Unity Ads, written for this project: no ad network here; the host decides readiness and results.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        // Set by Host.SetAdReady.
        internal static bool hostReady;
        internal static ShowResult hostResult = ShowResult.Finished;

        public static bool isSupported { get { return true; } }

        // There is no ad network to connect to.
        public static void Initialize(string gameId, bool testMode)
        {
        }

        public static bool IsReady()
        {
            return hostReady;
        }

        // The result reaches options.resultCallback on a later frame: the host's chosen result when an
        // ad is ready, Failed otherwise.
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = hostReady ? hostResult : ShowResult.Failed;
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (callback == null) return;
            Engine.Later(() => callback(result));
        }

        internal static void ResetForHost()
        {
            hostReady = false;
            hostResult = ShowResult.Finished;
        }
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
