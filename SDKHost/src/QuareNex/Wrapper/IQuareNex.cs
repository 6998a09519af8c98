/*
 * Declares the surface the app uses to drive the SDK. IQuareNex exposes the current SDKStatus and
 * four wrappers. Each wrapper holds a settable app-side delegate that receives events as JSON
 * strings, and commands go in as string arguments keyed by a device ID and, for services, a
 * connect ID. The Impl interfaces join a wrapper with the SDK's own delegate interface, so one
 * object both takes the app's calls and receives the SDK's callbacks. IDeviceWrapperImpl also
 * carries the service wrapper.
 */
using System;
using QuareNex.Interfaces;
using ZenvaRio;

namespace QuareNex.Wrapper
{
    /// <summary>
    /// Ok and Ready are one status, as are the two names of each failure.
    /// </summary>
    public enum SDKStatus
    {
        Ok,
        /// <summary>
        /// An alias shares its target's underlying value, so Ready == Ok is true, and a switch
        /// cannot list both names as separate cases.
        /// </summary>
        Ready = Ok,
        BluetoothOff,
        BluetoothUnsupported,
        BluetoothNotSupported = BluetoothUnsupported,
        MissingOSFeature,
        NotAllFeaturesAreSupportedByOS = MissingOSFeature
    }

    /// <summary>
    /// The SDK as the app reaches it: its status and the four wrappers.
    /// </summary>
    public interface IQuareNex
    {
        SDKStatus Status { get; }
        IDeviceManagerWrapper DeviceManagerWrapper { get; }
        IDeviceWrapper DeviceWrapper { get; }
        IServiceWrapper ServiceWrapper { get; }
        ILoggerWrapper LoggerWrapper { get; }
    }

    public interface IDeviceManagerWrapper
    {
        ILEGODeviceManagerNativeDelegate UnityDeviceManagerDelegate { get; set; }
        void Scan();
        void StopScanning();
        void ConnectToDevice(string deviceID);
        void DisconnectDevice(string deviceID);
        /// <summary>
        /// Returns the whole device list as a single string, in keeping with the string-only
        /// traffic of the other members.
        /// </summary>
        string AllDevices();
        void ApproveUnpair(string deviceID, bool approve);
    }

    public interface IDeviceWrapper
    {
        ILEGODeviceNativeDelegate UnityDeviceDelegate { get; set; }
        void ChangeDeviceName(string deviceID, string deviceName);
    }

    public interface IServiceWrapper
    {
        ILEGOServiceNativeDelegate UnityServiceDelegate { get; set; }
        void UpdateServiceData(string deviceID, string connectID);
        /// <summary>
        /// Every value except notificationEnabled travels as a string, so parsing and range checks
        /// fall to the implementation.
        /// </summary>
        void UpdateInputFormat(string deviceID, string connectID, string mode, string unit, string deltaInterval, bool notificationEnabled);
        void Run(string deviceID, string connectID, string motorDirection, string power);
        void Brake(string deviceID, string connectID);
        void Drift(string deviceID, string connectID);
        void SetRGBLightMode(string deviceID, string connectID, string rgbLightMode);
        void SwitchOff(string deviceID, string connectID);
        void ChangeColor(string deviceID, string connectID, string colorJSON);
        void ChangeColorIndex(string deviceID, string connectID, string colorIndex);
        void ChangeColorToDefault(string deviceID, string connectID);
        void SetTiltSensorMode(string deviceID, string connectID, string tiltSensorMode);
        void SetMotionSensorMode(string deviceID, string connectID, string motionSensorMode);
        void PlayFrequency(string deviceID, string connectID, string frequency, string milliseconds);
        void PlayNote(string deviceID, string connectID, string note, string octave, string milliseconds);
        void StopPlaying(string deviceID, string connectID);
    }

    public interface ILoggerWrapper
    {
        /// <summary>
        /// level is a ZenvaRio.LEGOLogLevel value (Verbose = 0 ... Fatal = 5).
        /// </summary>
        void SetLogLevel(int level);
    }

    public interface IDeviceWrapperImpl : IDeviceWrapper, IDeviceDelegate
    {
        /// <summary>
        /// Settable, so the two wrappers can be created separately and joined afterwards.
        /// </summary>
        IServiceWrapperImpl ServiceWrapper { get; set; }
    }

    public interface IServiceWrapperImpl : IServiceWrapper, IServiceDelegate
    {
    }
}
