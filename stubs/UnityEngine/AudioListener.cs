// Stand-in for Unity's UnityEngine.AudioListener, written for this project: the global volume only;
// nothing is heard.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        /// <summary>The global volume, 0..1 (default 1).</summary>
        public static float volume
        {
            get { return s_Volume; }
            set { s_Volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }
    }
}
