/*
 * Loads per-level tuning values from game_level_data.json in streaming assets into a
 * level-to-items map and serves single values by level and key. LoadGameLevelData must run before
 * GetLevelItem, which reads the map without a null check. GetIsReady reports that loading has
 * finished even when the file was missing. Like the game controller, it keeps only the first
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class GameLevelDataList {
    /// <summary>
    /// Root object that JsonUtility parses; the JSON needs a top-level list field.
    /// </summary>
    public GameLevelData[] list;
}

[Serializable]
public class GameLevelData {
    public int level;
    public GameLevelItem[] items;
}

[Serializable]
public class GameLevelItem {
    public string key;
    public float value;
}

public class GameLevelDataManager : MonoBehaviour {
    public static GameLevelDataManager instance;

    private Dictionary<int, GameLevelItem[]> gameLevelDataList;
    private Dictionary<string, float> currentLevelItemDic;
    private int currentLevel;

    private bool isReady;

    void Awake() {
        if (instance == null) {
            instance = this;
        } else if (instance != this) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// On Android the streaming assets path is read through WWW in a busy loop until the request is
    /// done, because the path there points inside the package; other platforms read the file
    /// directly. Missing or empty text logs an error and leaves the map empty.
    /// </summary>
    public void LoadGameLevelData() {
        string fileName = "game_level_data.json";

        gameLevelDataList = new Dictionary<int, GameLevelItem[]>();
        string pathString = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
        string jsonString = null;

        if (Application.platform == RuntimePlatform.Android) {
            var loadingRequest = new WWW(pathString);
            while (!loadingRequest.isDone) { }
            jsonString = loadingRequest.text;

        } else if (File.Exists(pathString)) {
            jsonString = File.ReadAllText(pathString);
        } else {
            Debug.LogError("Cannot find GameLevelData file");
        }

        if (String.IsNullOrEmpty(jsonString)) {
            Debug.LogError("Cannot find GameLevelData file");
        } else {
            var data = JsonUtility.FromJson<GameLevelDataList>(jsonString);
            for (var i = 0; i < data.list.Length; i++) {
                int level = data.list[i].level;
                GameLevelItem[] items = data.list[i].items;
                // Dictionary.Add throws on a level listed twice.
                gameLevelDataList.Add(level, items);
            }
        }

        // Set even when nothing was loaded.
        isReady = true;
    }

    public bool GetIsReady() {
        return isReady;
    }

    /// <summary>
    /// Only one level's items are cached. Asking for a different level rebuilds the cache. For an
    /// unknown level the cache is dropped and the default is returned.
    /// </summary>
    public float GetLevelItem(int level, string key, float defaultValue) {
        float value = defaultValue;
        // Rebuilds the cache when the level changes; the null check also covers the first call for
        // level 0, which matches currentLevel's default.
        if (currentLevel != level || currentLevelItemDic == null) {

            if (currentLevelItemDic != null) {
                currentLevelItemDic = null;
            }
            if (!gameLevelDataList.ContainsKey(level)) {
                return defaultValue;
            }
            currentLevelItemDic = new Dictionary<string, float>();
            GameLevelItem[] items = gameLevelDataList[level];
            for (int i = 0; i < items.Length; i++) {
                // A key repeated within one level throws here; a key absent from the cache returns
                // the default.
                currentLevelItemDic.Add(items[i].key, items[i].value);
            }
            currentLevel = level;
        }
        if (currentLevelItemDic.ContainsKey(key)) {
            value = currentLevelItemDic[key];
        }
        return value;
    }

}
