using System;
using System.Collections.Generic;
using LEGO.Tracking;
using LEGO.Tracking.Interfaces;
using UnityEngine;

/// <summary>
/// Hands application events to the loggers whose target they name, and runs usage-tracking actions
/// against the tracker of the Adobe logger. While the configuration has analytics off, nothing is
/// sent to the remote side.
/// </summary>
public class AnalyticsLogger
{
    private static AnalyticsLogger instance;

    public static AnalyticsLogger Instance
    {
        get { return instance ?? (instance = new AnalyticsLogger()); }
    }

    public AdobeLogger AdobeLogger { get; private set; }

    private readonly List<ILogger> loggers = new List<ILogger>();

    private AnalyticsLogger()
    {
        // No analytics server or report suite is configured in this build.
        AdobeLogger = new AdobeLogger(LEGORestWrapper.CreateTrackerAPI(Application.productName, Application.version, null, null, 100, 5,
            false, 300, null, SystemInfo.operatingSystem, SystemInfo.deviceModel));
        loggers.Add(new LocalLogger());
        loggers.Add(AdobeLogger);
    }

    private static bool RemoteAllowed
    {
        get { return ConfigurationManager.Instance == null || ConfigurationManager.Instance.AnalyticsShowModeOn; }
    }

    /// <summary>
    /// Runs a tracking action now. A failing action is logged and never reaches the caller.
    /// </summary>
    public void AddAdobeLoggerAction(Action action)
    {
        if (!RemoteAllowed)
        {
            return;
        }

        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// All reaches every logger; Local and Remote only the loggers of that target.
    /// </summary>
    public void LogApplicationEvent(string eventMessage, LoggerTarget target)
    {
        ForLoggers(target, logger => logger.Log(eventMessage));
    }

    /// <summary>
    /// The event with its keys and values, paired by index.
    /// </summary>
    public void LogApplicationEvent(string eventMessage, string[] keys, string[] values, LoggerTarget target)
    {
        ForLoggers(target, logger => logger.Log(eventMessage, keys, values));
    }

    private void ForLoggers(LoggerTarget target, Func<ILogger, bool> log)
    {
        foreach (var logger in loggers)
        {
            if ((target == LoggerTarget.All || logger.LoggerTarget == target) && (logger.LoggerTarget != LoggerTarget.Remote || RemoteAllowed))
            {
                log(logger);
            }
        }
    }
}

/// <summary>
/// Writes events to the Unity log.
/// </summary>
public class LocalLogger : ILogger
{
    public LoggerTarget LoggerTarget { get { return LoggerTarget.Local; } }

    // Nothing is buffered, so a pause has nothing to flush.
    public void OnApplicationPause(bool isPaused) { }

    public bool Log(string eventMessage)
    {
        Debug.Log("[AnalyticsLogger] " + eventMessage);
        return true;
    }

    public bool Log(string eventMessage, string[] keys, string[] values)
    {
        var pairs = new List<string>();
        for (int i = 0; i < keys.Length && i < values.Length; i++)
        {
            pairs.Add(keys[i] + "=" + values[i]);
        }
        return Log(eventMessage + " " + string.Join(", ", pairs.ToArray()));
    }
}

/// <summary>
/// Sends events as custom events through the usage tracker.
/// </summary>
public class AdobeLogger : ILogger
{
    public readonly ITracker tracker;

    public AdobeLogger(ITracker tracker)
    {
        this.tracker = tracker;
    }

    public LoggerTarget LoggerTarget { get { return LoggerTarget.Remote; } }

    // The tracker keeps its own lifecycle.
    public void OnApplicationPause(bool isPaused) { }

    public bool Log(string eventMessage)
    {
        tracker.TrackCustom(eventMessage, new Dictionary<string, object>());
        return true;
    }

    public bool Log(string eventMessage, string[] keys, string[] values)
    {
        var data = new Dictionary<string, object>();
        for (int i = 0; i < keys.Length && i < values.Length; i++)
        {
            data[keys[i]] = values[i];
        }
        tracker.TrackCustom(eventMessage, data);
        return true;
    }
}
