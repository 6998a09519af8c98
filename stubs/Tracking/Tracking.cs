// Stand-in for the outside usage-analytics library (TrackMan and its wrappers) that the app's
// LEGORestWrapper builds its tracker from. Analytics is an outside service: this tracker takes
// every call the app makes and sends nothing, so nothing leaves the machine; the page's usage
// events (states, help, teacher assistant, videos, custom events) are written to standard output. File wrappers are
// taken as object: their interface (LEGOTracking's IFileWrapper) is compiled into the app's own assembly.
using System.Collections.Generic;
using LEGO.Tracking.Interfaces;

namespace LEGO.Tracking.Interfaces
{
    public enum Language { DK, DE, EN, EN_AU, EN_GB, ES, FR, JA, Kr, No, PT, RU, SV, ZH, NL, AR }

    public enum Hardware { GYRO, MOTOR, INPUT }

    /// <summary>Writes a usage event and its data, as the tracker would record it.</summary>
    static class Tracked
    {
        public static void Log<T>(string usageEvent, Dictionary<string, T> data = null)
        {
            System.Console.WriteLine("[Tracking] " + usageEvent + (data == null ? "" : " " + string.Join(",", data)));
        }

        public static void Log(string usageEvent) { Log<object>(usageEvent); }
    }

    /// <summary>The usage events the app reports.</summary>
    public interface ITracker
    {
        ProgrammingEvents Programming { get; }
        NavigationEvents Navigation { get; }
        void TrackCustom(string name, Dictionary<string, object> data);
    }

    /// <summary>Sends events to the analytics service.</summary>
    public interface IAdobeWrapper
    {
    }

    public class NavigationEvents
    {
        public void TrackState(string state) { Tracked.Log("state " + state); }
        public void TrackState(string state, Dictionary<string, int> data) { Tracked.Log("state " + state, data); }
    }

    public class ProgrammingNavigationEvents
    {
        public void OpenCanvas() { }
        public void OpenLanguage() { }
        public void OpenLobby() { }
        public void OpenMicrophone() { }
        public void OpenSettings() { }
    }

    public class ProgrammingEvents
    {
        public ProgrammingNavigationEvents Navigation { get; } = new ProgrammingNavigationEvents();
        public void BlockAdd(string block) { }
        public void BlockRemove(string block) { }
        public void BlockModeChange(string block, string mode) { }
        public void BlockParameterChange(string block, string value) { }
        public void ChangeLanguage(Language language) { }
        public void HelpPressed(string section) { Tracked.Log("help " + section); }
        public void MicrophonePlayRecording() { }
        public void MicrophoneStartRecording() { }
        public void MicrophoneStopRecording() { }
        public void NewProject() { }
        public void OpenExistingUserProject() { }
        public void OpenTeacherAssistant() { Tracked.Log("teacher assistant"); }
        public void ProgramExecute(int blockCount) { }
        public void ProgramStop() { }
        public void RenameProject() { }
        public void RobotConnected(string firmwareRevision, Dictionary<int, Hardware> externalHardware) { }
        public void RobotConnectionDisconnect() { }
        public void RobotConnectionFailed() { }
        public void RobotConnectionSearch() { }
        public void RobotRename() { }
        public void VideoPlay(string videoId) { Tracked.Log("video " + videoId); }
    }
}

namespace LEGO.Tracking.Domain
{
    public class ApplicationConfiguration
    {
        public ApplicationConfiguration(string appVersion, string appName)
        {
        }
    }
}

namespace LEGO.Tracking
{
    /// <summary>Runs the tracker's lifecycle (launches, sessions).</summary>
    public class LifecycleRunner
    {
    }

    /// <summary>The tracker; it sends nothing.</summary>
    public class TrackMan : ITracker
    {
        public TrackMan(LifecycleRunner runner, IAdobeWrapper adobeWrapper, Domain.ApplicationConfiguration configuration, string version, object fileWrapper, bool logging)
        {
        }

        public ProgrammingEvents Programming { get; } = new ProgrammingEvents();
        public NavigationEvents Navigation { get; } = new NavigationEvents();
        public void TrackCustom(string name, Dictionary<string, object> data) { Tracked.Log("custom " + name, data); }
    }
}

namespace LEGO.Tracking.Scripts.LEGOEducation.UnityCompatibility
{
    /// <summary>The managed wrapper that would send events over HTTP; here it sends nothing.</summary>
    public class UnityCSharpAdobeWrapper : IAdobeWrapper
    {
        public UnityCSharpAdobeWrapper(LifecycleRunner runner, string onlineCheckURL, string serverName, string reportingSuiteId, string appDescription,
            string operatingSystemDescription, string deviceModelDescription, int maxCachedEvents, int secondsToWaitForOnlineCheck, bool logging,
            int lifeCycleTimeoutInSeconds, object fileWrapper, string debugUrl)
        {
        }
    }
}

/// <summary>The native wrapper of tablet builds; here it sends nothing.</summary>
public class AdobeWrapper : IAdobeWrapper
{
}
