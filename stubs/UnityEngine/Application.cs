// Stand-in for Unity's UnityEngine.Application, written for this project: the platform the host chose, the
// data folders, and Quit as a request the host can read (Host.QuitRequested).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static RuntimePlatform s_Platform = RuntimePlatform.Android;
        private static int s_TargetFrameRate = -1;

        /// <summary>The platform set by Host.SetPlatform (Android by default).</summary>
        public static RuntimePlatform platform { get { return s_Platform; } }

        /// <summary>Stored only; the host's frame time decides the stepping.</summary>
        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        /// <summary>The StreamingAssets folder beside the program.</summary>
        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>Asks to quit: sets Host.QuitRequested; nothing else happens.</summary>
        public static void Quit()
        {
            Host.QuitRequested = true;
        }

        internal static void ResetForHost()
        {
            s_Platform = RuntimePlatform.Android;
            s_TargetFrameRate = -1;
        }
    }
}
