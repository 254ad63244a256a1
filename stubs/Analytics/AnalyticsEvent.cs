// Stand-in for Unity Analytics' AnalyticsEvent, written for this project: nothing is sent anywhere;
// each event is recorded (name and a copy of its data) where the host and tests can read it.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        internal static List<KeyValuePair<string, IDictionary<string, object>>> recorded =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        /// <summary>
        /// Returns nothing, whereas each AnalyticsEvent method in Unity returns an AnalyticsResult
        /// that reports whether the event was accepted.
        /// </summary>
        public static void LevelStart(int levelIndex, IDictionary<string, object> eventData)
        {
            RecordLevel("LevelStart", levelIndex, eventData);
        }

        public static void LevelComplete(int levelIndex, IDictionary<string, object> eventData)
        {
            RecordLevel("LevelComplete", levelIndex, eventData);
        }

        public static void LevelFail(int levelIndex, IDictionary<string, object> eventData)
        {
            RecordLevel("LevelFail", levelIndex, eventData);
        }

        public static void Custom(string customEventName, IDictionary<string, object> eventData)
        {
            recorded.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, Copy(eventData)));
        }

        private static void RecordLevel(string name, int levelIndex, IDictionary<string, object> eventData)
        {
            IDictionary<string, object> data = Copy(eventData);
            data["level_index"] = levelIndex;
            recorded.Add(new KeyValuePair<string, IDictionary<string, object>>(name, data));
        }

        private static IDictionary<string, object> Copy(IDictionary<string, object> eventData)
        {
            Dictionary<string, object> copy = new Dictionary<string, object>();
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData) copy[pair.Key] = pair.Value;
            }
            return copy;
        }

        internal static void ResetForHost()
        {
            recorded.Clear();
        }
    }
}
