/*
 * Sets the native SDK's log verbosity by passing the LEGOLogLevel's underlying integer value to
 * the current SDK's logger wrapper.
 */
using UnityEngine;
using QuareNexUnityCallbacks;
using Newtonsoft.Json;

namespace ZenvaRio
{
    public class LEGOLogger : ILEGOLogger 
    {
        private static void LEGOLogger_setLogLevel(int level) {
            LEGOPlatformUtils.Windows.SDK.LoggerWrapper.SetLogLevel(level);
        }

        public void SetLogLevel(LEGOLogLevel level) {
            LEGOLogger_setLogLevel((int) level);
        }
    }
}
