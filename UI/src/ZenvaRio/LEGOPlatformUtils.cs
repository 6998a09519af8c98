/*
 * Adapts the device manager to a Windows SDK instance obtained from a BlueGiga dongle or, failing
 * that, from a separate native SDK process. Initialize picks the source and wires the scene's
 * LEGODeviceManager, LEGODeviceCallbacks and LEGOServiceCallbacks objects as SDK delegates, and
 * SDKStatus maps the SDK's state to a LEGOSDKStatus cached in sdkStatus. Work handed in by either
 * source is queued and run by Update, which LEGODeviceManager calls each frame. When the native
 * process closes, a queued reset notifies the manager and reinitializes, and Dispose releases the
 * process handle and the SDK.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using QuareNex.Wrapper.BlueGigaDongle;
using UnityEngine;
using Utils;

namespace ZenvaRio
{
    // Provides mapping between calls made through LEGODeviceManager and LDSWrapperInterface
    // SDKStatus updated after :
    //   1) InitWrapper is found to be null
    //   2) UpdateSDKStatus is called explicitly
    internal static class LEGOPlatformUtils
    {
        private static LEGOSDKStatus sdkStatus;
        public static LEGOSDKStatus SDKStatus
        {
            get
            {
                return sdkStatus;
            }
        }

        public static void Initialize() {
            Windows.Initialize();
            // The cached status is refreshed right after initialization;
            // LEGODeviceManager.Initialize reads this cached value.
            UpdateSDKStatus();
        }

        public static void Update() {
            Windows.Update();
        }

        public static void Dispose() {
            Windows.Dispose();
        }

        public static void UpdateSDKStatus() {
            sdkStatus = Windows.SDKStatus();
        }

        public  static class Windows
        { 

            // =========================================================================================================================================

            public static QuareNex.Wrapper.IQuareNex SDK = null;



            /*
            ** get SDK status and trigger platform specific code to intialise the SDK if SDK variable is null
            */
            public static LEGOSDKStatus SDKStatus() {

                // When no SDK is held, the dongle initialiser's SDK is checked again; if one
                // exists now, the delegates are wired before the status is read.
                if (SDK == null) {
                    SDK = bgInit.SDK;
                    // wrap it up. continue init
                    if (SDK != null) {
                        WrapItUp();
                    }
                }

                if (SDK == null) {
                    return LEGOSDKStatus.HardwareNotSupported;
                } 

                // Bluetooth being off still maps to Ok, as does any unlisted state; only
                // unsupported Bluetooth and a missing OS feature are reported as failures.
                switch (SDK.Status) {
                case QuareNex.Wrapper.SDKStatus.BluetoothOff:
                    return LEGOSDKStatus.Ok;
                case QuareNex.Wrapper.SDKStatus.BluetoothUnsupported:
                    return LEGOSDKStatus.HardwareNotSupported;
                case QuareNex.Wrapper.SDKStatus.MissingOSFeature:
                    return LEGOSDKStatus.OutdatedOS;
                default:
                    return LEGOSDKStatus.Ok;
                }
            }

            /*
            ** initialize method invoked from LEGODeviceManager (via LEGOPlatformUtils). 
            ** Similar to Monobehavior method Awake, this is called only once - when the object(s) are loaded
            */ 
            public static void Initialize() {
                try {

                    // The dongle is tried first, with the native DetectDonglePort function and the
                    // app-thread queue; an SDK from the dongle marks the session as not using the
                    // native process.
                    if (bgInit == null) {
                        bgInit = new BlueGigaDongleInitialiser(DetectDonglePort, AddActionToAppThreadQueue);
                    }

                    if (SDK == null) {
                        SDK = bgInit.Init();
                        if (SDK != null) {
                            UWP_IsUsingNativeSDK = false;
                        }
                    }

                    // platform specific. 
                    // through this the UWP loads the native part which in turn calls back to Unity (with access to Unity objects)
                    if (sdkProcess == null) {
                        // The process handler is created whether or not the dongle succeeded, so
                        // Dispose and the close callback have it available.
                        sdkProcess = new NativeSDKProcessLifetimeHandler(AddActionToAppThreadQueue, OnSDKProcessClosed);
                    }

                    if (SDK == null) {
                        Debug.LogError("[LEGOPlatformSDK] LEGO Remote Device SDK: Starting init ");
                        try {
                            Debug.LogError("[LEGOPlatformSDK] calling sdkProcessInit.Init(); ");
                            // The flag is set before Init, so it stays true even if the native
                            // Init throws.
                            UWP_IsUsingNativeSDK = true;
                            SDK = sdkProcess.Init();
                            Debug.LogError("[LEGOPlatformSDK] .. done calling sdkProcessInit.Init(); ");

                        } catch (Exception) {
                            Debug.LogError("[LEGOPlatformSDK] exception caught from sdkProcessInit.Init();");
                            SDK = null;
                            // The rethrow reaches the outer handler, which logs it and leaves SDK
                            // null, so SDKStatus reports HardwareNotSupported unless the dongle
                            // initialiser has an SDK by then.
                            throw;
                        }
                    }


                    // On the native-process path, the process handler sets up the callbacks; on
                    // the dongle path, WrapItUp wires the scene objects directly.
                    if (UWP_IsUsingNativeSDK) {    // UWP. Force callbacks to be setup to MonoBehavior objects in scene
                        sdkProcess.SetupCallbacks();
                    } else {
                        WrapItUp();
                    }

                } catch (Exception e) {

                    Debug.LogErrorFormat("Failed to initialize QuareNex (last ex handler): {0}", e.Message);
                    SDK = null;
                }
            }

            static void WrapItUp() {
                Debug.Log("LegoPlatformUtils - WrapItUp");
                // FindObjectOfType returns an active instance from the scene or null, so each
                // component must be loaded before this runs; a missing one leaves its delegate
                // null, which the log line below reports.
                SDK.DeviceManagerWrapper.UnityDeviceManagerDelegate = (ILEGODeviceManagerNativeDelegate)UnityEngine.Object.FindObjectOfType(typeof(LEGODeviceManager));
                SDK.DeviceWrapper.UnityDeviceDelegate = (ILEGODeviceNativeDelegate)UnityEngine.Object.FindObjectOfType(typeof(LEGODeviceCallbacks));
                SDK.ServiceWrapper.UnityServiceDelegate = (ILEGOServiceNativeDelegate)UnityEngine.Object.FindObjectOfType(typeof(LEGOServiceCallbacks));
                Debug.Log("UnityDeviceManagerDelegate: " + (SDK.DeviceManagerWrapper.UnityDeviceManagerDelegate != null).ToString() +
                    "UnityDeviceDelegate: " + (SDK.DeviceWrapper.UnityDeviceDelegate != null).ToString() +
                    "UnityServiceDelegate: " + (SDK.ServiceWrapper.UnityServiceDelegate != null).ToString()
                    );
            }

            /*
            ** check for pending actions (UWP specific)
            */
            public static void Update() {
                // Actions run while the lock is held, so other threads that want to enqueue wait
                // until the drain ends; because Monitor locks are reentrant, an action that
                // enqueues on this thread is picked up by the same loop.
                lock (appThreadQueue) {
                    while (appThreadQueue.Count > 0) {
                        Action action = appThreadQueue.Dequeue();
                        action();
                    }
                }
            }

            // add an action to queue. check done in Update, which is supposed to be invoked through a Monobehavior
            static void AddActionToAppThreadQueue(Action action) {
                lock (appThreadQueue) {
                    appThreadQueue.Enqueue(action);
                }
            }




            /*
            ** UWP only. 
            */
            public static BlueGigaDongleInitialiser bgInit = null;
            public static bool UWP_IsUsingNativeSDK { get; private set; }
            private static int initCount = 1;
            public static NativeSDKProcessLifetimeHandler sdkProcess = null;
            private static readonly Queue<Action> appThreadQueue = new Queue<Action>();
            /// <summary>
            /// Runs from the queue, so the manager drops its devices and notifies delegates inside
            /// Update; only the native-process path discards the SDK and reinitializes.
            /// </summary>
            private static void ResetSDK() {
                ((ILEGOSDKState)UnityEngine.Object.FindObjectOfType(typeof(LEGODeviceManager))).OnSDKDisappeared();
                if (UWP_IsUsingNativeSDK) {
                    SDK = null;
                    Initialize();
                }
            }

            private static void OnSDKProcessClosed() {
                Debug.LogError("[Windows Initializer] OnSDKProcessClosed");
                // The reset is deferred to Update instead of running inside this callback, so the
                // Unity object lookups in ResetSDK happen on the main thread.
                AddActionToAppThreadQueue(ResetSDK);
            }

            [System.Runtime.InteropServices.DllImport("DonglePortDetector", EntryPoint="DetectDonglePort", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            static extern string DetectDonglePort();


            // =========================================================================================================================================

            // handle partial init. if this function Dispose is never invoked, then the Bluegiga driver is never properly shut down (before the next run)
            public static void Dispose() {

                // The process is released before the SDK is disposed, and SDK is nulled so a later
                // Initialize obtains a new one.
                if (sdkProcess != null) {
                    sdkProcess.DoneUsingProcess();
                }

                if (SDK != null) {
                    ((IDisposable)SDK).Dispose();
                    SDK = null;
                }
            }
        }
    }
}
