/// <summary>
/// Logging contract with a local, remote or all target, plus pause notifications.
/// </summary>
public enum LoggerTarget
{
    Local,
    Remote,
    All,
}

public interface ILogger
{
    LoggerTarget LoggerTarget { get; }

    void OnApplicationPause(bool isPaused);

    bool Log(string eventMessage);

    bool Log(string eventMessage, string[] keys, string[] values);
}
