// Stand-in for Unity Remote Settings, written for this project: no server here; the values are the
// ones the host sets, and Updated is raised when the host says so. An absent key reads as ""/0/false.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        internal static Dictionary<string, object> hostValues = new Dictionary<string, object>();

        public static event Action Updated;

        public static string GetString(string key)
        {
            object value;
            if (key == null || !hostValues.TryGetValue(key, out value) || value == null) return "";
            return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key)
        {
            object value;
            if (key == null || !hostValues.TryGetValue(key, out value) || value == null) return 0;
            if (value is int) return (int)value;
            try { return Convert.ToInt32(value, CultureInfo.InvariantCulture); }
            catch (Exception) { return 0; }
        }

        public static bool GetBool(string key)
        {
            object value;
            if (key == null || !hostValues.TryGetValue(key, out value) || value == null) return false;
            if (value is bool) return (bool)value;
            try { return Convert.ToBoolean(value, CultureInfo.InvariantCulture); }
            catch (Exception) { return false; }
        }

        internal static void RaiseUpdatedForHost()
        {
            Action handlers = Updated;
            if (handlers != null) handlers();
        }

        internal static void ResetForHost()
        {
            hostValues.Clear();
            Updated = null;
        }
    }
}
