using System;
using UnityEngine;

/// <summary>
/// The saved state of the game, every value kept in PlayerPrefs: level progress, star coins, the
/// no-ads purchase, the ad and revival settings from Remote Settings, and the player's settings.
/// Nothing is cached here, so the values always follow PlayerPrefs.
/// </summary>
public class PrefUtil {

    private const string CURRENT_LEVEL = "CurrentLevel";
    private const string UNLOCKED_LEVEL = "UnlockedLevel";
    private const string TOTAL_POINT = "TotalPoint";
    private const string NO_ADS_PURCHASED = "NoAdsPurchased";
    private const string UNSKIPPABLE_ADS_LEVELS = "UnSkippableAdsLevels";
    private const string SKIPPABLE_ADS_LEVELS = "SkippableAdsLevels";
    private const string BOSS_ADS_LEVELS = "BossAdsLevels";
    private const string AD_WATCHED_LEVEL = "AdWatchedLevel";
    private const string FAIL_COUNT_FOR_REVIVAL = "FailCountForRevival";
    private const string STREAK_REVIVAL_COUNT = "StreakRevivalCount";
    private const string REVIVAL_AD_SKIPPABLE = "RevivalAdSkippable";
    private const string GAME_CONTROL_GUIDE_SHOWN = "GameControlGuideShown";
    private const string ONCE_LOAD_AMMUNITION = "OnceLoadAmmunition";
    private const string USER_DRAGGING_SPEED_FACTOR = "UserDraggingSpeedFactor";

    /// <summary>
    /// Defaults until Remote Settings say otherwise: the first loss offers one revival.
    /// </summary>
    private const int DEFAULT_FAIL_COUNT_FOR_REVIVAL = 1;
    private const int DEFAULT_STREAK_REVIVAL_COUNT = 1;
    private const int DEFAULT_USER_DRAGGING_SPEED_FACTOR = 3;

    /// <summary>
    /// The ad level lists are level numbers separated by commas, spaces or semicolons, e.g. "3,7, 12".
    /// </summary>
    private static readonly char[] LEVEL_SEPARATORS = { ',', ' ', ';', '\t', '\r', '\n' };

    private static PrefUtil instance;

    private PrefUtil() {
    }

    public static PrefUtil GetInstance() {
        if (instance == null) {
            instance = new PrefUtil();
        }
        return instance;
    }

    public void Save() {
        PlayerPrefs.Save();
    }

    // Levels

    /// <summary>
    /// 1 until a level is chosen or won.
    /// </summary>
    public int GetCurrentLevel() {
        return PlayerPrefs.GetInt(CURRENT_LEVEL, 1);
    }

    public void SetCurrentLevel(int level) {
        PlayerPrefs.SetInt(CURRENT_LEVEL, level);
    }

    /// <summary>
    /// Unlocks every level up to this one. Progress is never lowered: a smaller level changes nothing.
    /// </summary>
    public void SetLevelUnlocked(int level) {
        if (level > GetUnlockedLevel()) {
            PlayerPrefs.SetInt(UNLOCKED_LEVEL, level);
        }
    }

    public bool IsUnlockedLevel(int level) {
        return level >= 1 && level <= GetUnlockedLevel();
    }

    /// <summary>
    /// Sets the highest unlocked level as given, lower or higher (for testing).
    /// </summary>
    public void SetLevelUnlockedTest(int level) {
        PlayerPrefs.SetInt(UNLOCKED_LEVEL, level);
    }

    /// <summary>
    /// Progress goes back to level 1. Purchases, star coins and settings are kept.
    /// </summary>
    public void ClearForStartOver() {
        PlayerPrefs.SetInt(UNLOCKED_LEVEL, 1);
        PlayerPrefs.SetInt(CURRENT_LEVEL, 1);
    }

    private int GetUnlockedLevel() {
        return PlayerPrefs.GetInt(UNLOCKED_LEVEL, 1);
    }

    // Star coins

    public int GetTotalPoint() {
        return PlayerPrefs.GetInt(TOTAL_POINT, 0);
    }

    public void SetTotalPoint(int point) {
        PlayerPrefs.SetInt(TOTAL_POINT, point);
    }

    // Purchase: the "noads" product is both the no-ads purchase and the challenge-the-boss ticket.

    public bool IsNoAdsPurchased() {
        return PlayerPrefs.GetInt(NO_ADS_PURCHASED, 0) == 1;
    }

    /// <summary>
    /// Saved at once, so a purchase is never lost.
    /// </summary>
    public void SetNoAdsPurchased() {
        PlayerPrefs.SetInt(NO_ADS_PURCHASED, 1);
        PlayerPrefs.Save();
    }

    public bool HasPurchasedChallengeTheBossTicket() {
        return IsNoAdsPurchased();
    }

    public void SetChallengeTheBossTicketPurchased() {
        SetNoAdsPurchased();
    }

    // Ads

    public void SetUnSkippableAdsLevelString(string levels) {
        PlayerPrefs.SetString(UNSKIPPABLE_ADS_LEVELS, levels ?? String.Empty);
    }

    public void SetSkippableAdsLevelString(string levels) {
        PlayerPrefs.SetString(SKIPPABLE_ADS_LEVELS, levels ?? String.Empty);
    }

    public void SetBossAdsLevelString(string levels) {
        PlayerPrefs.SetString(BOSS_ADS_LEVELS, levels ?? String.Empty);
    }

    public bool ShouldShowChallengeTheBossMenu(int level) {
        return !IsNoAdsPurchased() && IsLevelInList(BOSS_ADS_LEVELS, level);
    }

    public bool ShouldShowSkipabbleAds(int level) {
        return !IsNoAdsPurchased() && !IsAdWatched(level) && IsLevelInList(SKIPPABLE_ADS_LEVELS, level);
    }

    public bool ShouldUnSkipabbleAds(int level) {
        return !IsNoAdsPurchased() && !IsAdWatched(level) && IsLevelInList(UNSKIPPABLE_ADS_LEVELS, level);
    }

    /// <summary>
    /// The level's ad was watched: neither ad rule offers it again.
    /// </summary>
    public void SetAdWatched(int level) {
        PlayerPrefs.SetInt(AD_WATCHED_LEVEL + level, 1);
    }

    /// <summary>
    /// A skipped ad counts as watched only when the level's ad is a skippable one.
    /// </summary>
    public void SetAdWatchedIfSkippable(int level) {
        if (IsLevelInList(SKIPPABLE_ADS_LEVELS, level)) {
            SetAdWatched(level);
        }
    }

    private bool IsAdWatched(int level) {
        return PlayerPrefs.GetInt(AD_WATCHED_LEVEL + level, 0) == 1;
    }

    private bool IsLevelInList(string key, int level) {
        foreach (string item in PlayerPrefs.GetString(key).Split(LEVEL_SEPARATORS, StringSplitOptions.RemoveEmptyEntries)) {
            int listedLevel;
            if (int.TryParse(item, out listedLevel) && listedLevel == level) {
                return true;
            }
        }
        return false;
    }

    // Revival

    public void SetFailCountForRevival(int count) {
        PlayerPrefs.SetInt(FAIL_COUNT_FOR_REVIVAL, count);
    }

    public void SetStreakRevivalCount(int count) {
        PlayerPrefs.SetInt(STREAK_REVIVAL_COUNT, count);
    }

    public int GetStreakRevivalCount() {
        return PlayerPrefs.GetInt(STREAK_REVIVAL_COUNT, DEFAULT_STREAK_REVIVAL_COUNT);
    }

    public void SetRevivalAdSkippable(bool skippable) {
        PlayerPrefs.SetInt(REVIVAL_AD_SKIPPABLE, skippable ? 1 : 0);
    }

    public bool IsRevivalAdSkippable() {
        return PlayerPrefs.GetInt(REVIVAL_AD_SKIPPABLE, 0) == 1;
    }

    /// <summary>
    /// A revival is offered after enough losses in a row, while the revivals of this streak are
    /// not used up.
    /// </summary>
    public bool ShouldSupportRevivalChance(int streakFailCount, int streakRevivalCount) {
        return streakFailCount >= PlayerPrefs.GetInt(FAIL_COUNT_FOR_REVIVAL, DEFAULT_FAIL_COUNT_FOR_REVIVAL)
            && streakRevivalCount < GetStreakRevivalCount();
    }

    // Flags and settings

    public bool IsGameControlGuideShown() {
        return PlayerPrefs.GetInt(GAME_CONTROL_GUIDE_SHOWN, 0) == 1;
    }

    public void SetGameControlGuideShown() {
        PlayerPrefs.SetInt(GAME_CONTROL_GUIDE_SHOWN, 1);
    }

    /// <summary>
    /// True once ammunition has been loaded with star coins.
    /// </summary>
    public bool OnceLoadAmmunition() {
        return PlayerPrefs.GetInt(ONCE_LOAD_AMMUNITION, 0) == 1;
    }

    public void SetOnceLoadAmmunition() {
        PlayerPrefs.SetInt(ONCE_LOAD_AMMUNITION, 1);
    }

    /// <summary>
    /// The drag speed chosen in the touch setting menu, 1 (slowest) to 5.
    /// </summary>
    public int GetUserDraggingSpeedFactor() {
        return PlayerPrefs.GetInt(USER_DRAGGING_SPEED_FACTOR, DEFAULT_USER_DRAGGING_SPEED_FACTOR);
    }

    public void SetUserDraggingSpeedFactor(int speedFactor) {
        PlayerPrefs.SetInt(USER_DRAGGING_SPEED_FACTOR, speedFactor);
    }
}
