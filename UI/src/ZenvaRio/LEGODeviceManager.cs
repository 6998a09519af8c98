/*
 * Keeps the registry of known LEGO devices, keyed by DeviceID, and bridges between app code and
 * the native SDK. Outgoing requests (scan, connect, disconnect, unpair approval, device listing)
 * reach the SDK only after the shared static initialized flag has been set by Initialize in Awake.
 * Incoming native events arrive as JSON, are deserialized into DeviceContainer, merged into the
 * matching LEGODevice and then fanned out to registered delegates, and some of them also queue
 * analytics actions. Update pumps queued platform work each frame, and OnSDKDisappeared notifies
 * delegates about every device before it empties the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using LEGO.Tracking.Interfaces;
using Utils;

namespace ZenvaRio
{
    using Hardware = LEGO.Tracking.Interfaces.Hardware;

    public class LEGODeviceManager : MonoBehaviour, 
        ILEGODeviceManager, 
        ILEGODeviceManagerNativeDelegate, 
        ILEGOSDKState
    {
        /// <summary>
        /// Entries are added when a device appears or is listed by UpdateAllDevices, and are
        /// removed only by UpdateAllDevices or by the clear in OnSDKDisappeared.
        /// </summary>
        Dictionary<string, LEGODevice> _legoDevicesDict = new Dictionary<string, LEGODevice>();

        List<ILEGODeviceManagerDelegate> _delegates = new List<ILEGODeviceManagerDelegate>();
        
        /// <summary>
        /// Shared with LEGODeviceCallbacks so every DeviceContainer is parsed the same way: JSON
        /// nulls do not overwrite defaults, and unknown JSON properties are ignored instead of
        /// throwing.
        /// </summary>
        public static JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore };

        private System.Action allDeviceCallbackAction;

        /// <summary>
        /// Static, so every instance shares one result; besides Initialize, only
        /// RecheckIfInitialized changes it.
        /// </summary>
        private static bool initialized = false;

        /// <summary>
        /// These static helpers forward to the current SDK's device manager wrapper; each public
        /// caller below checks initialized before reaching them.
        /// </summary>
        private static void LEGODeviceManager_scan() {
            LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.Scan();
        }

        private static void LEGODeviceManager_stopScanning() {
            LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.StopScanning();
        }

        private static void LEGODeviceManager_connectToDevice(string legoDeviceID) {
            LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.ConnectToDevice(legoDeviceID);
        }

        private static void LEGODeviceManager_disconnectDevice(string legoDeviceID) {
            LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.DisconnectDevice(legoDeviceID);
        }

        private static string LEGODeviceManager_allDevices() {
            return LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.AllDevices();
        }

        private static void LEGODeviceManager_approveUnpair(string legoDeviceID, bool approve) {
            LEGOPlatformUtils.Windows.SDK.DeviceManagerWrapper.ApproveUnpair(legoDeviceID, approve);
        }

        public ILEGODevice[] Devices
        {
            get
            {
                // Returns a fresh array copy of the values, so callers can iterate it while the
                // dictionary changes.
                var devices = new List<LEGODevice>(_legoDevicesDict.Values).ToArray();
                return devices;
            }
        }

        public static bool Initialize()
        {
            // A successful result is kept; after a failure, each call retries
            // LEGOPlatformUtils.Initialize and re-reads the status.
            if (!initialized)
            {
                LEGOPlatformUtils.Initialize();
                initialized = (LEGOPlatformUtils.SDKStatus == LEGOSDKStatus.Ok);
            }
            return initialized;
        }

        public static void RecheckIfInitialized() {
            // Reads the status cached by LEGOPlatformUtils without reinitializing, so it reflects
            // only the last UpdateSDKStatus.
            initialized = (LEGOPlatformUtils.SDKStatus == LEGOSDKStatus.Ok);
        }

        public void Awake() {
            Initialize();
        }

        // Unity Monobehaviour method, called once per frame
        public void Update() {
            if (initialized)
            {
                // Runs the actions the platform layer has queued, so they execute inside this
                // MonoBehaviour's Update.
                LEGOPlatformUtils.Update();
            }
        }

        // Unity Monobehaviour method, called when the application is about to terminate.
        public void OnApplicationQuit() {
            // Scanning is stopped before the SDK is disposed, while the wrapper still exists.
            StopScanning();
            if (initialized)
            {
                LEGOPlatformUtils.Dispose();
            }
        }

        private void OnApplicationPause(bool paused) {
            if (paused) {
                StopScanning();
            }
        }

        //  Adds a delegate to receive LEGODeviceManager notifications.
        public void RegisterDelegate(ILEGODeviceManagerDelegate legoDeviceManagerDelegate) {
            // Duplicate registrations are ignored, so a delegate is notified once per event;
            // Remove below is a no-op for an unregistered delegate.
            if (!_delegates.Contains(legoDeviceManagerDelegate)) {
                _delegates.Add(legoDeviceManagerDelegate);
            }
        }

        //  Removes a delegate from receiving LEGODeviceManager notifications.
        public void UnregisterDelegate(ILEGODeviceManagerDelegate legoDeviceManagerDelegate) {
            _delegates.Remove(legoDeviceManagerDelegate);
        }

        // Finds the LEGO device with the given ID.
        public ILEGODevice FindLegoDevice(string deviceID) {
            // Indexer lookup: an unknown ID throws KeyNotFoundException, whereas the JSONNode
            // overload below logs and returns null.
            return _legoDevicesDict[deviceID];
        }

        // Finds the LEGO device with the given ID or returns null if not found.
        internal ILEGODevice FindLegoDevice(JSONNode jsonNode) {
            if (jsonNode == null) {
                Debug.LogError("Cannot find LEGO Device, JSON was null");
                return null;
            }
            var jDictionary = jsonNode.GetDictionary();
            if (jDictionary == null) {
                Debug.LogError("Could not get dictionary from JSON; " + jsonNode);
                return null;
            }
            if (!jDictionary.ContainsKey("DeviceID")) {
                Debug.LogError("Could not find DeviceID in JSON: " + jsonNode.GetString());
                return null;
            }
            string deviceID = jDictionary["DeviceID"].GetString();
            if (!_legoDevicesDict.ContainsKey(deviceID)) {
                Debug.LogError("Could not find device with ID: " + deviceID);
                return null;
            }
            return _legoDevicesDict[deviceID];
        }

        internal ILEGOServiceExtended FindLegoService(JSONNode jsonNode) {
            var  jDictionary = jsonNode.GetDictionary();
            // The device ID must be at the top level; the ConnectID is taken from a nested
            // ConnectInfo object when present, otherwise from the top level.
            string deviceID = JSONNodeUtil.GetNode("DeviceID", jDictionary).GetString();
            string connectID = "";
            if (jDictionary.ContainsKey("ConnectInfo")) {
                connectID = JSONNodeUtil.GetNode("ConnectID", jDictionary["ConnectInfo"].GetDictionary()).GetString();
            } else {
                connectID = JSONNodeUtil.GetNode("ConnectID", jDictionary).GetString();
            }
            // The as cast yields null when the found service does not implement
            // ILEGOServiceExtended.
            return FindLegoDevice(deviceID).FindService(connectID) as ILEGOServiceExtended;
        }

        // Find all LEGO devices in the given state.
        public List<ILEGODevice> DevicesInState(DeviceState deviceState) {
            var devices = new List<ILEGODevice>();

            // Iterates the Devices snapshot, so the result order follows dictionary enumeration.
            foreach (var device in Devices) {
                if (device.State == deviceState) {
                    devices.Add(device);
                }
            }
            return devices;
        }

        //  Scans for BLE peripheral devices.
        public void Scan() {
            if (initialized) {
                // The analytics action is queued just before the scan starts; when not
                // initialized, nothing is logged or scanned.
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() => AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.RobotConnectionSearch());
                Debug.Log("LEGODeviceManager :: Starting BLE scan");
                LEGODeviceManager_scan();
            }
        }

        //  Stop device scanning.
        public void StopScanning() {
            if (initialized)
            {
                Debug.Log("LEGODeviceManager :: Stopping BLE scan");
                LEGODeviceManager_stopScanning();
            }
        }

        //  Connect to the provided device. This triggers a connection attempt until the deviceDidConnectWithError receives a success or failure.
        public void ConnectToDevice(ILEGODevice legoDevice) {
            ConnectToDevice(legoDevice.DeviceID);
        }
		
        public void ConnectToDevice(string legoDeviceID) {
            if (initialized) {
                LEGODeviceManager_connectToDevice(legoDeviceID);
            }
        }


        //  Disconnect from the provided device. This is equivalent to requesting Bluetooth unpair when the the device is connected.
        public void DisconnectDevice(ILEGODevice legoDevice) {
            DisconnectDevice(legoDevice.DeviceID);
        }
        public void DisconnectDevice(string legoDeviceID) {
            // Inside the Unity editor, disconnect requests are skipped entirely.
            if (initialized && !PlatformDefines.IsEditor())
            {
                LEGODeviceManager_disconnectDevice(legoDeviceID);
            }
        }

        //  Specific for the Chrome App toolchain. The callback action will be triggered when there is a response from Windows Service.
        public void AllDevices(System.Action action) {
            if (!initialized) { return; }

            // On the Chrome App, the action is stored and the string returned by the listing is
            // not applied here. On other platforms, the listing is merged synchronously and the
            // action runs right after.
            if (PlatformDefines.IsChromeApp()) {
                allDeviceCallbackAction = action;
            }
            string allJSON = LEGODeviceManager_allDevices();
            if (!PlatformDefines.IsChromeApp()) {
                UpdateAllDevices(allJSON);
                action();
            }
        }

        //  Approve or reject an unpair request during connection or scanning.
        public void SetUnpairApproval(string legoDeviceID, bool approve) {
            if (initialized)
            {
                LEGODeviceManager_approveUnpair(legoDeviceID, approve);
            }
        }

        private void UpdateAllDevices(string jsonData) {
            // Reconciles the registry with a full listing; when deserialization yields null, an
            // empty array is used, which marks every tracked device as deleted.
            var allDevices = JsonConvert.DeserializeObject<DeviceContainer[]>(jsonData, settings);
            if (allDevices == null) {
                allDevices = new DeviceContainer[0];
            }
            var deletedDevices = new List<string>();
            var addedDevices = new List<string>();

            // Example: registry {A, B} and listing [B, C] give this result: C is added, B keeps
            // its existing object and is updated, and A lands in deletedDevices and is removed.
            foreach (var result in allDevices) {
                // A new LEGODevice is built for every entry but is kept only when its ID is not
                // yet registered, so existing LEGODevice instances keep their identity.
                LEGODevice legoDevice = new LEGODevice(result.DeviceID);
                addedDevices.Add(legoDevice.DeviceID);

                if (!_legoDevicesDict.ContainsKey(legoDevice.DeviceID)) {
                    _legoDevicesDict.Add(legoDevice.DeviceID, legoDevice);
                } else {
                    legoDevice = _legoDevicesDict[legoDevice.DeviceID];
                }
                legoDevice.UpdateDeviceData(result);
            }

            foreach (var deviceID in _legoDevicesDict.Keys) {
                if (!addedDevices.Contains(deviceID)) {
                    deletedDevices.Add(deviceID);
                }
            }

            // Removal happens after the key loop, because changing a Dictionary while enumerating
            // its Keys throws InvalidOperationException.
            foreach (var delete in deletedDevices) {
                _legoDevicesDict.Remove(delete);
            }
        }

        public void LEDeviceManagerDeviceDidAppear(string jsonData) {
            var deviceJSON = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, settings);
            // Upsert: a device that reappears reuses its registered instance, and delegates
            // receive that instance after its data is merged.
            LEGODevice legoDevice = new LEGODevice(deviceJSON.DeviceID);

            if (!_legoDevicesDict.ContainsKey(legoDevice.DeviceID)) {
                _legoDevicesDict.Add(legoDevice.DeviceID, legoDevice);
            } else {
                legoDevice = _legoDevicesDict[legoDevice.DeviceID];
            }

            legoDevice.UpdateDeviceData(deviceJSON);
            _delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DeviceDidAppear(legoDevice));
        }

        public void LEDeviceManagerDeviceDidDisappear(string jsonData) {
            var deviceJSON = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, settings);
            // This handler and the ones below use the throwing string lookup, so the device must
            // already be registered by DeviceDidAppear or a listing.
            ILEGODevice legoDevice = FindLegoDevice(deviceJSON.DeviceID);
            legoDevice.UpdateDeviceData(deviceJSON);
            _delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DeviceDidDisappear(legoDevice));
        }

        public void LEDeviceManagerDidDisconnectFromDevice(string jsonData) {
            var deviceJSON = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, settings);
            ILEGODevice legoDevice = FindLegoDevice(deviceJSON.DeviceID);
            legoDevice.UpdateDeviceData(deviceJSON);
            _delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DidDisconnectFromDevice(legoDevice));

            AnalyticsLogger.Instance.AddAdobeLoggerAction(() => AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.RobotConnectionDisconnect());
        }

        public void LEDeviceManagerDidFailToConnectToDevice(string jsonData) {
            var deviceJSON = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, settings);
            ILEGODevice legoDevice = FindLegoDevice(deviceJSON.DeviceID);
            legoDevice.UpdateDeviceData(deviceJSON);
            _delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DidFailToConnectToDevice(legoDevice));

            AnalyticsLogger.Instance.AddAdobeLoggerAction(() => AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.RobotConnectionFailed());
        }

        public void LEDeviceManagerDidFinishInterrogatingDevice(string jsonData) {
            var deviceJSON = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, settings);
            ILEGODevice legoDevice = FindLegoDevice(deviceJSON.DeviceID);
            legoDevice.UpdateDeviceData(deviceJSON);
            // Delegates hear of the connection only once interrogation finishes.
            _delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DidConnectoToDevice(legoDevice));

            // log analytic data for finished session
            AnalyticsLogger.Instance.AddAdobeLoggerAction(() => {
                // The closure reads ExternalServices and DeviceInfo when the logger runs it, not
                // when it is queued. Services are keyed by index, and types other than tilt
                // sensor, motor and motion sensor are skipped, so keys can have gaps; for example,
                // [motor, other, tilt] gives {0: MOTOR, 2: GYRO}.
                Dictionary<int, Hardware> externalHardware = new Dictionary<int, Hardware>();
                for(int i=0; i < legoDevice.ExternalServices.Length; i++) {
                    switch(legoDevice.ExternalServices[i].ioType) {
                        case IOType.LEIOTypeTiltSensor:
                            externalHardware.Add(i, Hardware.GYRO);
                            break;

                        case IOType.LEIOTypeMotor:
                            externalHardware.Add(i, Hardware.MOTOR);
                            break;

                        case IOType.LEIOTypeMotionSensor:
                            externalHardware.Add(i, Hardware.INPUT);
                            break;
                    }
                }
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.RobotConnected(legoDevice.DeviceInfo.FirmwareRevision, externalHardware);
            });
        }

        public void LEDeviceManagerDidStartInterrogatingDevice(string jsonData) {
            var deviceJSON = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, settings);
            ILEGODevice legoDevice = FindLegoDevice(deviceJSON.DeviceID);
            legoDevice.UpdateDeviceData(deviceJSON);
        }

        public void LEDeviceManagerWillStartConnectingToDevice(string jsonData) {
            var deviceJSON = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, settings);
            ILEGODevice legoDevice = FindLegoDevice(deviceJSON.DeviceID);
            // Only the state is set here; the payload's other fields are not merged, and no
            // delegate is notified.
            legoDevice.State = DeviceState.Connecting;
        }

        public void LEDeviceManagerDidChangeDeviceConnectingState(string jsonData) {
            var deviceJSON = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, settings);
            ILEGODevice legoDevice = FindLegoDevice(deviceJSON.DeviceID);
            legoDevice.UpdateDeviceData (deviceJSON);
        }

        public void OnSDKDisappeared() {
            Debug.LogError("OnSDKDisappeared");
            // For every device, each delegate first gets DeviceDidDisappear and then
            // DidDisconnectFromDevice, before the registry is emptied.
            foreach(var legoDevice in _legoDevicesDict.Values) {
                _delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DeviceDidDisappear(legoDevice));
                _delegates.ForEach(legoDeviceManagerDelegate => legoDeviceManagerDelegate.DidDisconnectFromDevice(legoDevice));
            }

            UpdateAllDevices("");
            // After this Clear, no device stays tracked once the SDK has disappeared.
            _legoDevicesDict.Clear();
        }
    }
}
