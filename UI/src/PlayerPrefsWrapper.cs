/*
 * Every static call reads the current Prefs and forwards to it, so whatever object is assigned
 * there gets all later reads and writes. The default instance maps each IPlayerPrefs member
 * straight onto UnityEngine.PlayerPrefs. The static side offers only int and string get and set;
 * deleting, floats, HasKey, Load and Save go through Prefs itself.
 */
using UnityEngine;

/// <summary>
/// Static access to the player preferences through an <see cref="IPlayerPrefs"/>. By default it is
/// Unity's PlayerPrefs; a substitute can be set in Prefs.
/// </summary>
public class PlayerPrefsWrapper : IPlayerPrefs
{
    /// <summary>
    /// Public and writable, so a replacement takes effect at once for every static method;
    /// assigning null makes them throw NullReferenceException.
    /// </summary>
    public static IPlayerPrefs Prefs = new PlayerPrefsWrapper();

    public static int GetInt(string key, int defaultValue) { return Prefs.GetInt(key, defaultValue); }
    public static void SetInt(string key, int value) { Prefs.SetInt(key, value); }
    public static string GetString(string key) { return Prefs.GetString(key); }
    public static string GetString(string key, string defaultValue) { return Prefs.GetString(key, defaultValue); }
    public static void SetString(string key, string value) { Prefs.SetString(key, value); }

    /// <summary>
    /// The interface members are implemented explicitly because the static GetInt, SetInt,
    /// GetString and SetString have the same signatures, and that is what lets both sets exist in
    /// one class.
    /// </summary>
    void IPlayerPrefs.DeleteAll() { PlayerPrefs.DeleteAll(); }
    void IPlayerPrefs.DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
    float IPlayerPrefs.GetFloat(string key) { return PlayerPrefs.GetFloat(key); }
    float IPlayerPrefs.GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
    int IPlayerPrefs.GetInt(string key) { return PlayerPrefs.GetInt(key); }
    int IPlayerPrefs.GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
    string IPlayerPrefs.GetString(string key) { return PlayerPrefs.GetString(key); }
    string IPlayerPrefs.GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
    bool IPlayerPrefs.HasKey(string key) { return PlayerPrefs.HasKey(key); }
    // Unity loads the preferences by itself at start.
    void IPlayerPrefs.Load() { }
    void IPlayerPrefs.Save() { PlayerPrefs.Save(); }
    void IPlayerPrefs.SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
    void IPlayerPrefs.SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
    void IPlayerPrefs.SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
}
