/*
 * Receives per-device events from the native SDK as JSON strings and applies them to devices held
 * by the LEGODeviceManager on the same GameObject. Service add and remove events are parsed into
 * JSONNode trees. Name, button, battery, voltage and info events are deserialized into
 * DeviceContainer with the manager's shared settings and handed to the device's UpdateDeviceData.
 * Awake must run before any callback, because every lookup goes through the cached manager.
 */
using System;
using System.Linq;
using System.Text;
using QuareNexUnityCallbacks;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenvaRio
{
    public class LEGODeviceCallbacks : MonoBehaviour, ILEGODeviceNativeDelegate
    {
        private LEGODeviceManager _deviceManager;

        private void Awake() {
            // GetComponent searches only this GameObject, so LEGODeviceManager must sit on the
            // same object; otherwise the field stays null and later lookups fail.
            _deviceManager = gameObject.GetComponent(typeof(LEGODeviceManager)) as LEGODeviceManager;
            if (_deviceManager == null)
            {
                Debug.LogError("Failed to obtain a reference to LEGODeviceManager from LEGODeviceCallbacks");
            }
        }

        public void LEDeviceDidAddService(string jsonData) {
            JSONNode node          = JSONSerializer.ParseJSON(jsonData);
            // Uses the JSONNode overload, which logs and returns null when the DeviceID key is
            // absent or unknown, rather than throwing.
            var      legoDevice    = FindLegoDevice(node);
            var      legoService   = LEGOService.CreateLEGOService(node, legoDevice);
            Debug.Log("LEDeviceDidAddService with type: " + legoService.ConnectInfo.Type);
            legoDevice.AddService(legoService);
        }

        public void LEDeviceDidChangeButtonState(string jsonData) {
            // Failures in deserialization or lookup are caught and logged, so a button or name
            // event for an unknown device is dropped; the string lookup throws
            // KeyNotFoundException for unknown IDs.
            try {
                var newData = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, LEGODeviceManager.settings);
                FindLegoDevice(newData.DeviceID).UpdateDeviceData(newData);
            }
            catch (Exception e) {
                Debug.Log(e);
            }
        }

        public void LEDeviceDidChangeName(string jsonData) {
            try {
                var newData = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, LEGODeviceManager.settings);
                FindLegoDevice(newData.DeviceID).UpdateDeviceData(newData);
            }
            catch (Exception e) {
                Debug.Log(e);
            }
        }

        public void LEDeviceDidFailToAddServiceWithError(string jsonData) {
        }

        public void LEDeviceDidRemoveService(string jsonData) {
            JSONNode node       = JSONSerializer.ParseJSON(jsonData);
            var      legoDevice = FindLegoDevice(node);
            var      jDictionary   = node.GetDictionary();
            // The ConnectID is read from the top level of the payload, not from a nested
            // ConnectInfo object, and selects the service to remove.
            string   hubId      = JSONNodeUtil.GetNode("ConnectID", jDictionary).GetString();
            legoDevice.RemoveService(hubId);
        }

        /// <summary>
        /// Unlike the button and name handlers, this and the next two updates have no try/catch, so
        /// a malformed payload or an unknown DeviceID propagates as an exception to the caller.
        /// </summary>
        public void LEDeviceDidUpdateBatteryLevel(string jsonData) {
            var newData = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, LEGODeviceManager.settings);
            FindLegoDevice(newData.DeviceID).UpdateDeviceData(newData);
        }

        public void LEDeviceDidUpdateLowVoltageState(string jsonData) {
            var newData = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, LEGODeviceManager.settings);
            FindLegoDevice(newData.DeviceID).UpdateDeviceData(newData);
        }

        public void LEDeviceDidUpdateDeviceInfo(string jsonData) {
            var newData = JsonConvert.DeserializeObject<DeviceContainer>(jsonData, LEGODeviceManager.settings);
            FindLegoDevice(newData.DeviceID).UpdateDeviceData(newData);
        }

        private ILEGODevice FindLegoDevice(JSONNode jsonNode) {
            return _deviceManager.FindLegoDevice(jsonNode);
        }

        private ILEGODevice FindLegoDevice(string deviceID) {
            return _deviceManager.FindLegoDevice(deviceID);
        }
    }

    /// <summary>
    /// The shared settings skip JSON nulls and missing members, so any field the payload omits
    /// keeps its initial value; for example, an event without BatteryLevel leaves it at -1.
    /// </summary>
    [Serializable]
    public class DeviceContainer
    {
        public LEGODeviceInfo DeviceInfo      = null;
        public string         DeviceName;
        public bool           ButtonPressed;
        public bool           ButtonState;
        public string         DeviceID;
        public bool           LowVoltageState;
        public int            SupportedFunctions      = -1;
        public int            LastConnectedNetworkId  = -1;
        public int            Category                = -1;
        public int            ConnectingState         = -1;
        public int            ConnectedState          = -1;
        public int            BatteryLevel            = -1;
    }

    [Serializable]
    public class LEGODeviceInfo {
        public string FirmwareRevision    = null;
        public string HardwareRevision    = null;
        public string SoftwareRevision    = null;
        public string ManufacturerName    = null;

        public LEGODeviceInfo() { }
        
        /// <summary>
        /// Compares all four revision strings by value; two null fields count as equal, and a null
        /// argument yields false.
        /// </summary>
        public bool IsEqual(LEGODeviceInfo deviceInfo)
        {
            if (deviceInfo == null) { return false; }
            
            return (
                FirmwareRevision == deviceInfo.FirmwareRevision &&
                HardwareRevision == deviceInfo.HardwareRevision &&
                SoftwareRevision == deviceInfo.SoftwareRevision &&
                ManufacturerName == deviceInfo.ManufacturerName
            );
        }
    }
}
