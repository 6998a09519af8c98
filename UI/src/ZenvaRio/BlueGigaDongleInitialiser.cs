/*
 * Detects the dongle's port and builds the SDK wrapper on a background thread, giving the caller a
 * bounded wait for the result. Init starts the task and polls IsDone. DoBackgroundTask calls the
 * port detector and stores the new wrapper, or null on any failure, through the locked SDK
 * property.
 */
using System;
using QuareNex.Wrapper;
using System.Diagnostics;
using UnityEngine;
using System.Threading;

namespace ZenvaRio
{
    public class BlueGigaDongleInitialiser : BackgroundTask
    {
        public delegate string DonglePortDetector();

        private IQuareNex sdk;
        private object sdkLock = new object();

        DonglePortDetector donglePortDetector;
        Action<Action> threadQActionAdder;

        public IQuareNex SDK
        {
            get
            {
                lock (sdkLock)
                {
                    return sdk;
                }
            }

            private set
            {
                lock (sdkLock)
                {
                    sdk = value;
                }
            }
        }

        public BlueGigaDongleInitialiser(DonglePortDetector dpd, Action<Action> tqaa)
        {
            donglePortDetector = dpd;
            threadQActionAdder = tqaa;
        }

        /// <summary>
        /// An existing SDK is returned at once. While a run is in progress, the current value,
        /// usually null, is returned without starting another run. Otherwise a run is started and
        /// IsDone is checked six times, 500 ms apart, so the call blocks for at most about 3 s. For
        /// example, a detection taking 1.2 s is first seen on the fourth check, at 1.5 s.
        /// </summary>
        public IQuareNex Init()
        {
            if (SDK != null) return SDK;

            if (!IsDone) return SDK;

            Start();

            UnityEngine.Debug.LogError("[BGDongleInitialiser.Init] Checking result actively for max. 3 sec, then continue");
            for (int i = 0; i < 6; ++i)
            {
                if (IsDone) return SDK;
                Thread.Sleep(500);
            }

            return SDK;
        }

        protected override void DoBackgroundTask()
        {
            try
            {
                UnityEngine.Debug.LogError("BLE: BLED112 dongle: Starting to detect COM-port port " + DateTime.Now);
                string BGPort = donglePortDetector();
                SDK = new QuareNex.Wrapper.QuareNex(BGPort, threadQActionAdder);
                UnityEngine.Debug.LogError("BLE: BLED112 dongle: SDK created " + DateTime.Now);

            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Could not initialize BLED112 dongle: " + ex.Message + ". Falling back to OS Bluetooth stack. " + DateTime.Now);
                // A failed run leaves IsDone true and SDK null, so the next Init starts a fresh
                // attempt.
                SDK = null;
            }
        }

        protected override void OnFinished()
        {

        }

    }
}
