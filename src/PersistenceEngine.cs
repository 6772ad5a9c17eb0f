using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Keeps the saved game in PlayerPrefs. Every read comes from the prefs and every write is saved at
/// once; stats and store items are stored as JSON strings.
/// </summary>
public class PersistenceEngine : MonoSingleton<PersistenceEngine>
{
    private const string DefaultTheme = "Default";
    private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { IncludeFields = true };

    #region Saved values
    public int HighScore
    {
        get { return PlayerPrefs.GetInt("HighScore", 0); }
        set { PlayerPrefs.SetInt("HighScore", value); PlayerPrefs.Save(); }
    }

    public int Diamonds
    {
        get { return PlayerPrefs.GetInt("Diamonds", 0); }
        set { PlayerPrefs.SetInt("Diamonds", value); PlayerPrefs.Save(); }
    }

    public float MaxSpeed
    {
        get { return PlayerPrefs.GetFloat("MaxSpeed", 0f); }
        set { PlayerPrefs.SetFloat("MaxSpeed", value); PlayerPrefs.Save(); }
    }

    /// <summary>
    /// Name of the chosen ball; "Default" until one is chosen.
    /// </summary>
    public string ChosenTheme
    {
        get { return PlayerPrefs.GetString("ChosenTheme", DefaultTheme); }
        set { PlayerPrefs.SetString("ChosenTheme", value); PlayerPrefs.Save(); }
    }

    /// <summary>
    /// DateTime.MinValue until set; stored as a round-trip ("o") string.
    /// </summary>
    public DateTime LastPlayDate
    {
        get
        {
            string saved = PlayerPrefs.GetString("LastPlayDate", string.Empty);
            return saved == string.Empty ? DateTime.MinValue : DateTime.Parse(saved, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
        set { PlayerPrefs.SetString("LastPlayDate", value.ToString("o", CultureInfo.InvariantCulture)); PlayerPrefs.Save(); }
    }

    /// <summary>
    /// Each read returns a fresh copy; changes are kept only when assigned back.
    /// </summary>
    public GameStats Stats
    {
        get { return Load<GameStats>("Stats"); }
        set { Store("Stats", value); }
    }

    /// <summary>
    /// Store item progress by achievement id. Each read returns a fresh copy; changes are kept only
    /// when assigned back.
    /// </summary>
    public Dictionary<string, StoreItemData> StoreItems
    {
        get { return Load<Dictionary<string, StoreItemData>>("StoreItems"); }
        set { Store("StoreItems", value); }
    }
    #endregion

    #region Public methods
    public void StoreItemUnlock(string id)
    {
        Dictionary<string, StoreItemData> items = StoreItems;
        items[id].Locked = false;
        StoreItems = items;
    }

    public void StoreItemAddAchievementCounter(string id, int amount)
    {
        Dictionary<string, StoreItemData> items = StoreItems;
        items[id].AchievementCounter += amount;
        StoreItems = items;
    }
    #endregion

    #region Private methods
    private static T Load<T>(string key) where T : new()
    {
        string json = PlayerPrefs.GetString(key, string.Empty);
        return json == string.Empty ? new T() : JsonSerializer.Deserialize<T>(json, _json);
    }

    private static void Store<T>(string key, T value)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(value, _json));
        PlayerPrefs.Save();
    }
    #endregion
}
