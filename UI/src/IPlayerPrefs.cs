/// <summary>
/// Key-value preference store with float, int and string getters and setters, optional defaults,
/// explicit Load and Save, and per-key or full deletion.
/// </summary>
public interface IPlayerPrefs
{
    void DeleteAll();
    void DeleteKey(string key);
    float GetFloat(string key);
    float GetFloat(string key, float defaultValue);
    int GetInt(string key);
    int GetInt(string key, int defaultValue);
    string GetString(string key);
    string GetString(string key, string defaultValue);
    bool HasKey(string key);
    void Load();
    void Save();
    void SetFloat(string key, float value);
    void SetInt(string key, int value);
    void SetString(string key, string value);
}
