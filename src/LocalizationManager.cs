using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps one instance across scenes; extra copies in later scenes destroy themselves.
/// </summary>
public class LocalizationManager : MonoBehaviour {

    public static LocalizationManager instance { get; set; }

    private Dictionary<string, string> localizedText;
    private bool isReady;

    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else if (instance != this) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Reads the English texts. It marks the manager ready even when the file is missing, so
    /// lookups then return their defaults.
    /// </summary>
    public void LoadLanguageText() {
        string fileName = "localization_en.json";

        localizedText = new Dictionary<string, string>();
        string pathString = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
        string jsonString = null;

        // On Android the streaming assets sit inside the package, so File cannot read them.
        if (Application.platform == RuntimePlatform.Android) {
            var loadingRequest = new WWW(pathString);
            while (!loadingRequest.isDone) { }
            jsonString = loadingRequest.text;

        } else if (File.Exists(pathString)) {
            jsonString = File.ReadAllText(pathString);
        }

        if (String.IsNullOrEmpty(jsonString)) {
            Debug.LogError("Cannot find localization file");
        } else {
            LocalizationData data = JsonUtility.FromJson<LocalizationData>(jsonString);
            foreach (LocalizationItem item in data.items) {
                localizedText[item.key] = item.value;
            }
        }

        isReady = true;
    }

    public bool GetIsReady() {
        return isReady;
    }

    public string GetLocalizedText(string key, string defaultText) {
        string value;
        if (localizedText != null && localizedText.TryGetValue(key, out value)) {
            return value;
        }
        return defaultText;
    }
}
