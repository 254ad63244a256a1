// Stand-in for Unity's UnityEngine.PlayerPrefs, written for this project: ints and strings by key in
// memory; Save() writes them to PlayerPrefs.json under Host.DataPath, read back on first
// use after a start (or Host.Reset(keepSavedData: true)). Changes not saved are lost, as when an app is
// killed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class SavedPrefs
        {
            public Dictionary<string, int> ints { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            WriteIndented = true
        };

        // key -> int or string (a key holds one type, as in Unity)
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        private static bool s_Loaded;

        internal static string FilePath { get { return Path.Combine(Host.DataPath, "PlayerPrefs.json"); } }

        public static int GetInt(string key, int defaultValue)
        {
            object v = Get(key);
            return v is int ? (int)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            object v = Get(key);
            return v is string ? (string)v : defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        /// <summary>Writes every value to the file.</summary>
        public static void Save()
        {
            Load();
            SavedPrefs saved = new SavedPrefs
            {
                ints = new Dictionary<string, int>(),
                strings = new Dictionary<string, string>()
            };
            foreach (KeyValuePair<string, object> pair in s_Values)
            {
                if (pair.Value is int)
                    saved.ints[pair.Key] = (int)pair.Value;
                else
                    saved.strings[pair.Key] = (string)pair.Value;
            }
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(saved, s_Options));
            File.Move(temp, path, true);
        }

        private static object Get(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            Load();
            object v;
            return s_Values.TryGetValue(key, out v) ? v : null;
        }

        private static void Set(string key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            Load();
            s_Values[key] = value;
        }

        private static void Load()
        {
            if (s_Loaded)
                return;
            s_Loaded = true;
            s_Values.Clear();
            string path = FilePath;
            if (!File.Exists(path))
                return;
            try
            {
                SavedPrefs saved = JsonSerializer.Deserialize<SavedPrefs>(File.ReadAllText(path), s_Options);
                if (saved == null)
                    return;
                if (saved.ints != null)
                    foreach (KeyValuePair<string, int> p in saved.ints) s_Values[p.Key] = p.Value;
                if (saved.strings != null)
                    foreach (KeyValuePair<string, string> p in saved.strings) s_Values[p.Key] = p.Value;
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
            {
                Debug.LogWarning("PlayerPrefs: cannot read '" + path + "': " + e.Message);
            }
        }

        /// <summary>Host.DataPath changed: values are read from the new folder on next use.</summary>
        internal static void OnDataPathChanged()
        {
            s_Values.Clear();
            s_Loaded = false;
        }

        /// <summary>Host.Reset: forgets the values in memory; deletes the saved file unless keepSavedData (then
        /// it is read back on next use).</summary>
        internal static void ResetForHost(bool keepSavedData)
        {
            s_Values.Clear();
            s_Loaded = false;
            if (!keepSavedData)
            {
                try
                {
                    string path = FilePath;
                    if (File.Exists(path))
                        File.Delete(path);
                }
                catch (IOException e)
                {
                    Debug.LogWarning("PlayerPrefs: cannot delete the saved file: " + e.Message);
                }
            }
        }
    }
}
