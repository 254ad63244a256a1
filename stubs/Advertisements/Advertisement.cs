// Stand-in for Unity Ads, written for this project: no ad network here; the host decides readiness and results.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        // Set by Host.SetAdReady.
        internal static bool hostReady;
        internal static ShowResult hostResult = ShowResult.Finished;

        // What the game asked for (kept for inspection from inside the stand-ins).
        internal static string initializedGameId;
        internal static bool initializedTestMode;
        internal static readonly List<string> shownPlacements = new List<string>();

        public static bool isSupported { get { return true; } }

        public static void Initialize(string gameId, bool testMode)
        {
            initializedGameId = gameId;
            initializedTestMode = testMode;
        }

        public static bool IsReady()
        {
            return hostReady;
        }

        // The result reaches options.resultCallback on a later frame: the host's chosen result when an
        // ad is ready, Failed otherwise.
        public static void Show(string placementId, ShowOptions showOptions)
        {
            shownPlacements.Add(placementId);
            ShowResult result = hostReady ? hostResult : ShowResult.Failed;
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (callback == null) return;
            AdsRunner.Later(() => callback(result));
        }

        internal static void ResetForHost()
        {
            hostReady = false;
            hostResult = ShowResult.Finished;
            initializedGameId = null;
            initializedTestMode = false;
            shownPlacements.Clear();
            AdsRunner.ResetForHost();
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

    // Runs queued answers on a later frame of the engine's frame loop, from a hidden object kept
    // across scene loads (recreated when it was destroyed).
    internal class AdsRunner : MonoBehaviour
    {
        private static AdsRunner runner;
        private static List<Action> waiting = new List<Action>(); // queued since the runner's last Update
        private static List<Action> due = new List<Action>();     // run at the runner's next Update

        internal static void Later(Action action)
        {
            if (runner == null)
            {
                GameObject go = Host.Create("Advertisement (stand-in runner)");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<AdsRunner>();
            }
            waiting.Add(action);
        }

        internal static void ResetForHost()
        {
            waiting.Clear();
            due.Clear();
            runner = null;
        }

        void Update()
        {
            List<Action> now = due;
            due = waiting;
            waiting = new List<Action>();
            foreach (Action action in now) action();
        }
    }
}
