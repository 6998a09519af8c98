/*
 * Starts the LEGO SDK in a separate child process, reaches it through .NET remoting, and routes
 * its callbacks back into Unity. Init launches the process once, gets the remote root, and
 * initialises it with an invoker that queues work for the Unity thread. It then views the same
 * remote object as IQuareNex. SetupCallbacks wraps the scene's delegate components in
 * MarshalByRefObject decorators so the child process can call them by reference. When the child
 * closes, the handler drops its SDK reference and tells its owner; DoneUsingProcess shuts the
 * child down.
 */
using QuareNex.Wrapper;
using ZenvaRio;
using RemotableLegoSdk;
using System;
using System.Diagnostics;
using System.Runtime.Remoting;
using UnityEngine;
using InterprocessUtils;

namespace ZenvaRio
{

    /// <summary>
    /// Whenever one uses the native SDK, this class handles how to start the process if not already done, and kill it if nobody is using it.
    /// </summary>



    class NativeSDKProcessLifetimeHandler
    {
        /// <summary>
        /// Remote root, used only to hand over the invoker during Init.
        /// </summary>
        RemotableLegoSdk.ILegoSdkRemotable remoteLegoSdkRoot;
        /// <summary>
        /// Created on the first Init and kept afterwards, so later Init calls reuse the running
        /// child process.
        /// </summary>
        InterprocessUtils.HostInterprocessHandle ipcHandle = null;
        IEventSinkInvoker fromRemoteSDKToUnityThreadInvoker;

        /// <summary>
        /// Cached result of a successful Init. It is null after a failure or after the child
        /// process closes, which makes the next Init query the remote object again.
        /// </summary>
        IQuareNex SDK = null;

        public delegate void InformClientProcessClosed();
        /// <summary>
        /// Counts Init attempts, used only in the log message.
        /// </summary>
        int initCount = 0;
        readonly Action<Action> threadQActionAdder;
        readonly InformClientProcessClosed informClientProcessClosed;

        public NativeSDKProcessLifetimeHandler(Action<Action> tqaa, InformClientProcessClosed onProcessClosed)
        {
            threadQActionAdder = tqaa;
            informClientProcessClosed = onProcessClosed;
        }

        /// <summary>
        /// On any failure this logs, clears SDK and rethrows, so callers must catch. A failed call
        /// can be retried because SDK stays null.
        /// </summary>
        public IQuareNex Init()
        {
            if (SDK != null) return SDK;

            try
            {
                UnityEngine.Debug.LogError("LEGO Remote Device SDK: Starting init " + (initCount++));
                if (ipcHandle == null)
                {
                    UnityEngine.Debug.LogError("LEGO Remote Device SDK: Starting remote SDK process (only once)");

                    // This is where we set everything up for starting a new bluetooth sdk process
                    ipcHandle = new InterprocessUtils.HostInterprocessHandle("LEGOSDK", Application.dataPath + "/StreamingAssets/LocalServices/WeDo 2.0_LEGO Wireless SDK 2.x.exe");
                    ipcHandle.RegisterRemoteCommChannel(36871);
                    ipcHandle.RestartChildIfCrashes = true;
                    ipcHandle.CreateNoWindow = true;
                    ipcHandle.windowsVisibility = InterprocessUtils.HostInterprocessHandle.WindowsVisibility.MinimizeChildWindow;
                    ipcHandle.StartRemotableProcess();
                    // These handlers and the invoker are set up only once, because this block runs
                    // only while ipcHandle is null.
                    ipcHandle.OnChildProcessClosed += OnProcessClosed;
                    ipcHandle.OnChildProcessRestarted += OnProcessRestarted;
                    fromRemoteSDKToUnityThreadInvoker = new FromRemoteSDKToUnityThreadInvoker(threadQActionAdder);

                }

                // Fetched on every attempt, so a retry after a failed Init asks the child process
                // again.
                remoteLegoSdkRoot = (ILegoSdkRemotable)ipcHandle.GetRemoteObject(typeof(RemotableLegoSdk.ILegoSdkRemotable), "RemotableLegoSdk");

                // The invoker is a MarshalByRefObject, so the child process holds a proxy to it,
                // and its callbacks arrive through Invoke in this process.
                if (remoteLegoSdkRoot.Init(fromRemoteSDKToUnityThreadInvoker))
                {
                    // Same remote object name as the root, but viewed through the IQuareNex
                    // interface.
                    SDK = (IQuareNex)ipcHandle.GetRemoteObject(typeof(IQuareNex), "RemotableLegoSdk");
                    // A remote object that initialised but reports a status other than Ok counts
                    // as a failure and is never cached.
                    if (SDK.Status == SDKStatus.Ok)
                    {
                        UnityEngine.Debug.LogError("LEGO Remote Device SDK: state OK");
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("LEGO Remote Device SDK: Initialization failed due to native BLE issues");
                        SDK = null;
                        throw new RemotingException("LEGO Remote Device SDK: Problems with BLE");
                    }
                }
                else
                {
                    throw new RemotingException("LEGO Remote Device SDK: Could not initialize Remote Service");
                }

            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogErrorFormat("Failed to initialize LEGO Remote Device SDK: {0}", ex.Message);
                SDK = null;
                throw;
            }

            return SDK;

        }

        /// <summary>
        /// Looks up the scene's LEGODeviceManager, LEGODeviceCallbacks and LEGOServiceCallbacks
        /// components and installs decorated versions on the remote wrappers. Before a successful
        /// Init it does nothing.
        /// </summary>
        void SetupCallbacksImpl()
        {
            if (SDK != null)
            {
                SDK.DeviceManagerWrapper.UnityDeviceManagerDelegate = new LEGODeviceManagerNativeDelegateRemoteDecorator(
                    (ILEGODeviceManagerNativeDelegate)UnityEngine.Object.FindObjectOfType(typeof(LEGODeviceManager)));
                SDK.DeviceWrapper.UnityDeviceDelegate = new LEGODeviceNativeDelegateRemoteDecorator(
                    (ILEGODeviceNativeDelegate)UnityEngine.Object.FindObjectOfType(typeof(LEGODeviceCallbacks)));
                SDK.ServiceWrapper.UnityServiceDelegate = new LEGOServiceNativeDelegateRemoteDecorator(
                    (ILEGOServiceNativeDelegate)UnityEngine.Object.FindObjectOfType(typeof(LEGOServiceCallbacks)));
            }
        }

        /// <summary>
        /// Static, so it counts calls across all handler instances in the process.
        /// </summary>
        static int setupCallbacksCalled = 0;
        /// <summary>
        /// Only the first call in the process runs the setup at once on the calling thread. Every
        /// later call queues it through threadQActionAdder; for example, the second and third calls
        /// each enqueue SetupCallbacksImpl.
        /// </summary>
        public void SetupCallbacks()
        {
            if (setupCallbacksCalled == 0)
            {
                SetupCallbacksImpl();
            }
            else
            {
                threadQActionAdder(SetupCallbacksImpl);
            }

            ++setupCallbacksCalled;
        }

        void Reset()
        {
            SDK = null;
        }

        /// <summary>
        /// Runs when the child process closes. Clearing SDK makes the next Init fetch a new remote
        /// object, and the owner is told through the callback given to the constructor.
        /// </summary>
        void OnProcessClosed()
        {
            UnityEngine.Debug.LogError("[NativeSDKProcessLifetimeHandler] OnProcessClosed");
            Reset();
            informClientProcessClosed();
        }

        /// <summary>
        /// Only logs; the cached SDK is left as it is.
        /// </summary>
        void OnProcessRestarted()
        {
            UnityEngine.Debug.LogError("[NativeSDKProcessLifetimeHandler] OnProcessRestarted");
        }

        /// <summary>
        /// Does nothing if Init never created the handle.
        /// </summary>
        public void DoneUsingProcess()
        {
            if (ipcHandle != null)
            {
                ipcHandle.ShutDownRemotableProcess();
            }
        }
    }

    #region Below here could all be code-generated
    /// <summary>
    /// Lets the child process call the scene's device-manager delegate. As a MarshalByRefObject it
    /// crosses the remoting boundary as a proxy, and each method passes the JSON string unchanged
    /// to realDelegate.
    /// </summary>
    public class LEGODeviceManagerNativeDelegateRemoteDecorator : MarshalByRefObject, ILEGODeviceManagerNativeDelegate
    {
        /// <summary>
        /// The scene component found by SetupCallbacksImpl; it is null if the scene has no such
        /// component.
        /// </summary>
        ILEGODeviceManagerNativeDelegate realDelegate;

        public LEGODeviceManagerNativeDelegateRemoteDecorator(ILEGODeviceManagerNativeDelegate realDelegate)
        {
            this.realDelegate = realDelegate;
        }

        /// <summary>
        /// Returning null gives this object an infinite remoting lifetime, so it is not
        /// disconnected while the child process still holds its proxy.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void LEDeviceManagerDeviceDidAppear(string jsonData)
        {
            realDelegate.LEDeviceManagerDeviceDidAppear(jsonData);
        }

        public void LEDeviceManagerDeviceDidDisappear(string jsonData)
        {
            realDelegate.LEDeviceManagerDeviceDidDisappear(jsonData);
        }

        public void LEDeviceManagerDidChangeDeviceConnectingState(string jsonData)
        {
            realDelegate.LEDeviceManagerDidChangeDeviceConnectingState(jsonData);
        }

        public void LEDeviceManagerDidDisconnectFromDevice(string jsonData)
        {
            realDelegate.LEDeviceManagerDidDisconnectFromDevice(jsonData);
        }

        public void LEDeviceManagerDidFailToConnectToDevice(string jsonData)
        {
            realDelegate.LEDeviceManagerDidFailToConnectToDevice(jsonData);
        }

        public void LEDeviceManagerDidFinishInterrogatingDevice(string jsonData)
        {
            realDelegate.LEDeviceManagerDidFinishInterrogatingDevice(jsonData);
        }

        public void LEDeviceManagerDidStartInterrogatingDevice(string jsonData)
        {
            realDelegate.LEDeviceManagerDidStartInterrogatingDevice(jsonData);
        }

        public void LEDeviceManagerWillStartConnectingToDevice(string jsonData)
        {
            realDelegate.LEDeviceManagerWillStartConnectingToDevice(jsonData);
        }
    }

    /// <summary>
    /// Follows the same forwarding pattern as the device-manager decorator, here for per-device
    /// events.
    /// </summary>
    public class LEGODeviceNativeDelegateRemoteDecorator : MarshalByRefObject, ILEGODeviceNativeDelegate
    {
        ILEGODeviceNativeDelegate realDelegate;

        public LEGODeviceNativeDelegateRemoteDecorator(ILEGODeviceNativeDelegate realDelegate)
        {
            this.realDelegate = realDelegate;
        }

        /// <summary>
        /// Same infinite-lifetime rule as the other decorators.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void LEDeviceDidAddService(string jsonData)
        {
            realDelegate.LEDeviceDidAddService(jsonData);
        }

        public void LEDeviceDidChangeButtonState(string jsonData)
        {
            realDelegate.LEDeviceDidChangeButtonState(jsonData);
        }

        public void LEDeviceDidChangeName(string jsonData)
        {
            realDelegate.LEDeviceDidChangeName(jsonData);
        }

        public void LEDeviceDidFailToAddServiceWithError(string jsonData)
        {
            realDelegate.LEDeviceDidFailToAddServiceWithError(jsonData);
        }

        public void LEDeviceDidRemoveService(string jsonData)
        {
            realDelegate.LEDeviceDidRemoveService(jsonData);
        }

        public void LEDeviceDidUpdateBatteryLevel(string jsonData)
        {
            realDelegate.LEDeviceDidUpdateBatteryLevel(jsonData);
        }

        public void LEDeviceDidUpdateDeviceInfo(string jsonData)
        {
            realDelegate.LEDeviceDidUpdateDeviceInfo(jsonData);
        }

        public void LEDeviceDidUpdateLowVoltageState(string jsonData)
        {
            realDelegate.LEDeviceDidUpdateLowVoltageState(jsonData);
        }
    }

    /// <summary>
    /// Follows the same forwarding pattern, here for per-service events such as sensor readings.
    /// </summary>
    public class LEGOServiceNativeDelegateRemoteDecorator : MarshalByRefObject, ILEGOServiceNativeDelegate
    {
        ILEGOServiceNativeDelegate realDelegate;

        public LEGOServiceNativeDelegateRemoteDecorator(ILEGOServiceNativeDelegate realDelegate)
        {
            this.realDelegate = realDelegate;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void LECurrentSensorDidUpdateMilliAmp(string jsonData)
        {
            realDelegate.LECurrentSensorDidUpdateMilliAmp(jsonData);
        }

        public void LEMotionSensorDidUpdateCount(string jsonData)
        {
            realDelegate.LEMotionSensorDidUpdateCount(jsonData);
        }

        public void LEMotionSensorDidUpdateDistance(string jsonData)
        {
            realDelegate.LEMotionSensorDidUpdateDistance(jsonData);
        }

        public void LERGBLightDidUpdateColor(string jsonData)
        {
            realDelegate.LERGBLightDidUpdateColor(jsonData);
        }

        public void LERGBLightDidUpdateColorIndex(string jsonData)
        {
            realDelegate.LERGBLightDidUpdateColorIndex(jsonData);
        }

        public void LEServiceDidUpdateInputFormat(string jsonData)
        {
            realDelegate.LEServiceDidUpdateInputFormat(jsonData);
        }

        public void LEServiceDidUpdateValueData(string jsonData)
        {
            realDelegate.LEServiceDidUpdateValueData(jsonData);
        }

        public void LEServiceUpdateServiceData(string jsonData)
        {
            realDelegate.LEServiceUpdateServiceData(jsonData);
        }

        public void LETiltSensorDidUpdateAngle(string jsonData)
        {
            realDelegate.LETiltSensorDidUpdateAngle(jsonData);
        }

        public void LETiltSensorDidUpdateCrash(string jsonData)
        {
            realDelegate.LETiltSensorDidUpdateCrash(jsonData);
        }

        public void LETiltSensorDidUpdateDirection(string jsonData)
        {
            realDelegate.LETiltSensorDidUpdateDirection(jsonData);
        }

        public void LEVoltageSensorDidUpdateMilliVolts(string jsonData)
        {
            realDelegate.LEVoltageSensorDidUpdateMilliVolts(jsonData);
        }
    }

    /// <summary>
    /// Given to the remote root during Init. The child process calls Invoke with a callback and its
    /// JSON data, and the pair is handed to the Unity dispatcher instead of running on the calling
    /// thread.
    /// </summary>
    public class FromRemoteSDKToUnityThreadInvoker : MarshalByRefObject, IEventSinkInvoker
    {
        /// <summary>
        /// This method provides a way of getting the code to execute on the Unity main thread from other threads.
        /// </summary>
        internal Action<Action> UnityDispatcher;

        public FromRemoteSDKToUnityThreadInvoker(Action<Action> UnityDispatcher)
        {
            this.UnityDispatcher = UnityDispatcher;
        }

        /// <summary>
        /// Infinite remoting lifetime, so the child process's proxy stays connected.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }


        /// <summary>
        /// A null callback is ignored without error. A missing dispatcher throws, and that
        /// exception is reported back to the remote caller.
        /// </summary>
        public void Invoke(Action<string> method, string data)
        {
            if (method == null) return;

            // The field is read once into a local so that the null check and the call below use
            // the same delegate, even if the field is reassigned in between.
            var safeDispatcher = UnityDispatcher;
            if (safeDispatcher == null)
            {
                throw new InvalidOperationException("Unity dispatcher has not been assigned");
            }

            // capture the method variable as a callback
            var safeCallbackMethod = method;
            // create a lambda closure over the method variable and data to 
            // function as place where the compiler will lift the variables
            Action safeClosureCaptureCallbackAndData = () =>
            {
                // Runs later, on whichever thread drains the dispatcher's queue, with the data
                // captured at the time of Invoke.
                safeCallbackMethod(data);
            };

            // pass this over the wall
            safeDispatcher(safeClosureCaptureCallbackAndData);
        }
    }
    #endregion
}
