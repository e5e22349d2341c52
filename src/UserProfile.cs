using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's saved data, kept in PlayerPrefs.
/// </summary>
public static class UserProfile
{
    private const string COINS = "coins";
    private const string LIVES = "lives";
    private const string LIVES_DISABLED = "livesDisabled";
    private const string MAX_UNLOCKED_SPEED = "maxUnlockedSpeed";
    private const string SELECTED_SPEED = "selectedSpeed";
    private const string MAX_THRESHOLD_EVER_SET = "maxThresholdEverSet";
    private const string MAX_REACHED_SPEED = "maxReachedSpeed";
    private const string SOUND = "sound";
    private const string MUSIC = "music";
    private const string SENSITIVITY = "sensitivity";
    private const string NICK = "nick";
    private const string PLAYER_ID = "playerId";
    private const string TUTORIAL_SEEN = "tutorialSeen";
    private const string FASTER_TAPPED = "fasterTapped";
    private const string GOLDEN_FONT = "goldenFont";

    /// <summary>
    /// The full count of ships, given at first and on every refill.
    /// </summary>
    private const int FULL_LIVES = 5;

    public delegate void CoinAmountChangedHandler(int coins);
    public static event CoinAmountChangedHandler OnCoinAmountChanged;

    public delegate void LivesAmountChangedHandler(int lives);
    public static event LivesAmountChangedHandler OnLivesAmountChanged;

    public delegate void NewSpeedUnlockedHandler(int speedIndex);
    public static event NewSpeedUnlockedHandler OnNewSpeedUnlocked;

    /// <summary>
    /// Coins collected in the current run (not saved).
    /// </summary>
    private static int ingameCoinCounter;

    #region Coins
    public static int GetCoins()
    {
        return PlayerPrefs.GetInt(COINS, 0);
    }

    private static void SetCoins(int coins)
    {
        PlayerPrefs.SetInt(COINS, coins);
        if (OnCoinAmountChanged != null)
            OnCoinAmountChanged(coins);
    }

    public static void AddCoins(int amount)
    {
        SetCoins(GetCoins() + amount);
    }

    /// <summary>
    /// Takes the coins if there are enough; otherwise takes nothing and returns false.
    /// </summary>
    public static bool PayCoins(int amount)
    {
        int coins = GetCoins();
        if (coins < amount)
            return false;
        SetCoins(coins - amount);
        return true;
    }

    public static void CoinCollected()
    {
        ingameCoinCounter++;
        AddCoins(1);
    }

    public static int GetIngameCoinCounter()
    {
        return ingameCoinCounter;
    }

    public static void ResetIngameCoinCounter()
    {
        ingameCoinCounter = 0;
    }
    #endregion

    #region Lives
    public static int GetLives()
    {
        return PlayerPrefs.GetInt(LIVES, FULL_LIVES);
    }

    private static void SetLives(int lives)
    {
        PlayerPrefs.SetInt(LIVES, lives);
        if (OnLivesAmountChanged != null)
            OnLivesAmountChanged(lives);
    }

    public static void AddLives(int amount)
    {
        SetLives(GetLives() + amount);
    }

    /// <summary>
    /// False at zero ships; once lives are disabled it is always true and spends nothing.
    /// </summary>
    public static bool SpendLife()
    {
        if (GetLivesDisabled())
            return true;
        int lives = GetLives();
        if (lives <= 0)
            return false;
        SetLives(lives - 1);
        return true;
    }

    /// <summary>
    /// Refills the ships to the full count; more ships than that are kept.
    /// </summary>
    public static void ResetLives()
    {
        if (GetLives() < FULL_LIVES)
            SetLives(FULL_LIVES);
    }

    public static bool GetLivesDisabled()
    {
        return PlayerPrefs.GetInt(LIVES_DISABLED, 0) == 1;
    }

    public static void SetLivesDisabled()
    {
        PlayerPrefs.SetInt(LIVES_DISABLED, 1);
    }
    #endregion

    #region Speeds
    private static List<float> Thresholds()
    {
        return GameController.instance.thresholds;
    }

    public static int MinSpeedIndex()
    {
        return 0;
    }

    public static int MaxSpeedIndex()
    {
        return Thresholds().Count - 1;
    }

    public static int MaxUnlockedSpeedIndex()
    {
        return PlayerPrefs.GetInt(MAX_UNLOCKED_SPEED, 0);
    }

    /// <summary>
    /// Unlocks every speed up to index and selects it, so the menu shows the new speed after the
    /// run. Raises OnNewSpeedUnlocked only when more is unlocked than before.
    /// </summary>
    public static void SpeedThresholdUnlocked(int index)
    {
        if (index <= MaxUnlockedSpeedIndex())
            return;
        PlayerPrefs.SetInt(MAX_UNLOCKED_SPEED, index);
        SetSelectedSpeed(index);
        if (OnNewSpeedUnlocked != null)
            OnNewSpeedUnlocked(index);
    }

    public static float SpeedDisplayValueForIndex(int index)
    {
        List<float> thresholds = Thresholds();
        if (thresholds.Count == 0)
            return 0f;
        return thresholds[Mathf.Clamp(index, 0, thresholds.Count - 1)];
    }

    public static float MaxUnlockedSpeedDisplayValue()
    {
        return SpeedDisplayValueForIndex(MaxUnlockedSpeedIndex());
    }

    public static int SelectedSpeedIndex()
    {
        return PlayerPrefs.GetInt(SELECTED_SPEED, 0);
    }

    public static void SetSelectedSpeed(int index)
    {
        PlayerPrefs.SetInt(SELECTED_SPEED, index);
    }

    public static int GetMaxTresholdEverSet()
    {
        return PlayerPrefs.GetInt(MAX_THRESHOLD_EVER_SET, 0);
    }

    /// <summary>
    /// Keeps the highest index ever chosen.
    /// </summary>
    public static void SetMaxTresholdEverSet(int index)
    {
        if (index > GetMaxTresholdEverSet())
            PlayerPrefs.SetInt(MAX_THRESHOLD_EVER_SET, index);
    }

    public static float MaxReachedSpeed()
    {
        return PlayerPrefs.GetFloat(MAX_REACHED_SPEED, 0f);
    }

    /// <summary>
    /// Keeps the highest speed ever reached.
    /// </summary>
    public static void SaveSpeedReached(float speed)
    {
        if (speed > MaxReachedSpeed())
            PlayerPrefs.SetFloat(MAX_REACHED_SPEED, speed);
    }
    #endregion

    #region Settings
    public static bool IsSoundEnabled()
    {
        return PlayerPrefs.GetInt(SOUND, 1) == 1;
    }

    public static void ToggleSound()
    {
        PlayerPrefs.SetInt(SOUND, IsSoundEnabled() ? 0 : 1);
    }

    public static bool IsMusicEnabled()
    {
        return PlayerPrefs.GetInt(MUSIC, 1) == 1;
    }

    public static void ToggleMusic()
    {
        PlayerPrefs.SetInt(MUSIC, IsMusicEnabled() ? 0 : 1);
    }

    /// <summary>
    /// Sensitivity in 0..1; by default Pilot's own sensitivity within its range.
    /// </summary>
    public static float GetSavedSensitivity()
    {
        if (!PlayerPrefs.HasKey(SENSITIVITY))
            return GUIController.CountDefaultSensitivity(Pilot.sensitivityRange, Pilot.sensitivity);
        return PlayerPrefs.GetFloat(SENSITIVITY);
    }

    public static void SetSensitivity(float sensitivity)
    {
        PlayerPrefs.SetFloat(SENSITIVITY, sensitivity);
    }
    #endregion

    #region Player
    public static bool IsPlayerLogged()
    {
        return GetNick() != string.Empty;
    }

    public static void SetNick(string nick)
    {
        PlayerPrefs.SetString(NICK, nick);
    }

    public static string GetNick()
    {
        return PlayerPrefs.GetString(NICK, string.Empty);
    }

    public static int GetPlayerId()
    {
        return PlayerPrefs.GetInt(PLAYER_ID, 0);
    }

    public static void SetPlayerId(int id)
    {
        PlayerPrefs.SetInt(PLAYER_ID, id);
    }

    public static bool WasTutorialSeen()
    {
        return PlayerPrefs.GetInt(TUTORIAL_SEEN, 0) == 1;
    }

    public static void TutorialSeen()
    {
        PlayerPrefs.SetInt(TUTORIAL_SEEN, 1);
    }

    public static bool GetFasterTapped()
    {
        return PlayerPrefs.GetInt(FASTER_TAPPED, 0) == 1;
    }

    public static void SetFasterTapped()
    {
        PlayerPrefs.SetInt(FASTER_TAPPED, 1);
    }

    public static bool GetGoldenFontBought()
    {
        return PlayerPrefs.GetInt(GOLDEN_FONT, 0) == 1;
    }

    public static void SetGoldenFontBought()
    {
        PlayerPrefs.SetInt(GOLDEN_FONT, 1);
    }
    #endregion

    /// <summary>
    /// Time left in the weekly tournament, which ends on Monday 00:00 UTC, e.g. "H:14 M:34 s:23";
    /// the hours are the total hours left.
    /// </summary>
    public static string StringToEndOfWeek()
    {
        DateTime now = DateTime.UtcNow;
        int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
        if (days == 0)
            days = 7;
        TimeSpan left = now.Date.AddDays(days) - now;
        return string.Format("H:{0} M:{1:00} s:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }
}
