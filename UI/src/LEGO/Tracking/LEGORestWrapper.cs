/*
 * Builds the tracking API object. A factory supplies the file wrapper and version, a lifecycle
 * runner is created, one of two tracking wrappers is chosen by platform, and all of these go to
 * TrackMan together with an application configuration.
 */
using Model.Integration.Content;
using LEGO.Tracking.Interfaces;

namespace LEGO.Tracking
{
    public class LEGORestWrapper
    {
		public static ITracker CreateTrackerAPI(string appName, string appVersion, string serverName, string reportingSuiteId, int maxCachedEvents, int secondsToWaitForOnlineCheck, 
												bool logging, int lifeCycleTimeoutInSeconds, string onlineCheckURL, string operatingSystemDescription,
                                                string deviceModelDescription, string debugUrl = null)
        {

            var wrapperFactory = new LegoFileWrapperFactory();
            var fileWrapper = wrapperFactory.GetFileWrapper();
            var version = wrapperFactory.GetVersionNumber();
            // The same runner instance is given to the C# wrapper and to TrackMan.
            var runner = new LifecycleRunner();
            IAdobeWrapper adobeWrapper;

            // The native wrapper is used only in a tablet build outside the editor; every other
            // case, including the editor, gets the C# wrapper built from the parameters.
            if ((Utils.PlatformDefines.IsTabletApp()) && (!Utils.PlatformDefines.IsEditor()))
            {
                adobeWrapper = new global::AdobeWrapper();
            }
            else
            {
                // The suffix is appended with no separator, so a version of "1.2.3" reaches
                // TrackMan as "1.2.3c#-wrapper".
                version += "c#-wrapper";
                var appDescription = appName + " (" + appVersion + ")";
                // An empty debugUrl is passed on as null, so the wrapper receives either a
                // non-empty URL or null.
                adobeWrapper = new LEGO.Tracking.Scripts.LEGOEducation.UnityCompatibility.UnityCSharpAdobeWrapper(
                        runner,
                        onlineCheckURL,
                        serverName,
                        reportingSuiteId,
                        appDescription,
                        operatingSystemDescription,
                        deviceModelDescription,
                        maxCachedEvents,
                        secondsToWaitForOnlineCheck,
                        logging,
                        lifeCycleTimeoutInSeconds,
                        fileWrapper,
                        string.IsNullOrEmpty(debugUrl) ? null : debugUrl
                        );
            }

            var applicationConfiguration = new LEGO.Tracking.Domain.ApplicationConfiguration(appVersion, appName);
            return new TrackMan(runner, adobeWrapper, applicationConfiguration, version, fileWrapper, logging);
        }

    }
}
