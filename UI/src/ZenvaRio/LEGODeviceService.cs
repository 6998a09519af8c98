using System.Linq;
using UnityEngine;
using ZenvaRio;

namespace ZenvaRio
{
    /// <summary>
    /// A callbacks interface to get callbacks from native/C++ functions.
    /// </summary>
    public interface ILEGOServiceDelegate
    {
        /// <summary>
        /// Called when the state of the LEGODeviceService changes.
        /// </summary>
        /// <param name="service">The service that changed state.</param>
        /// <param name="oldState">Previous service state.</param>
        /// <param name="newState">New service state.</param>
        void DidChangeState(ILEGOService service, ServiceState oldState, ServiceState newState);

        /// <summary>
        /// Called when the input format of the LEGODeviceService changes.
        /// </summary>
        /// <param name="service">The service that changed its input format.</param>
        /// <param name="oldFormat">Previous input format.</param>
        /// <param name="newFormat">New input format.</param>
        void DidUpdateInputFormat(ILEGOService service, LEGOInputFormat oldFormat, LEGOInputFormat newFormat);

        /// <summary>
        /// Called when the value data of the LEGODeviceService changes.
        /// </summary>
        /// <param name="service">The service that changed its value data.</param>
        /// <param name="oldValue">Previous value data.</param>
        /// <param name="newValue">New value data.</param>
        void DidUpdateValueData(ILEGOService service, float oldValue, float newValue);
    }

    /// <summary>
    /// States a LEGODeviceService can be in.
    /// </summary>
    public enum ServiceState
    {
        /// <summary>
        /// Connected is value 0, so default(ServiceState) is Connected. For DeviceState, by
        /// contrast, value 0 is a disconnected state.
        /// </summary>
        Connected = 0,
        Disconnected
    }

    /// <summary>
    /// Functions that a LEGODeviceService can support.
    /// </summary>
    public enum IOType
    {
        /// <summary>
        /// IO type corresponding to LEGO Motor device.
        /// </summary>
        LEIOTypeMotor = 0x01,
        /// <summary>
        /// IO type corresponding to LEGO Voltage device.
        /// </summary>
        LEIOTypeVoltage = 0x14,
        /// <summary>
        /// IO type corresponding to LEGO Current device.
        /// </summary>
        LEIOTypeCurrent = 0x15,
        /// <summary>
        /// IO type corresponding to LEGO Piezo Tone / Buzzer / Speaker device.
        /// </summary>
        LEIOTypePiezoTone = 0x16,
        /// <summary>
        /// IO type corresponding to LEGO RGB Light device.
        /// </summary>
        LEIOTypeRGBLight = 0x17,
        /// <summary>
        /// IO type corresponding to LEGO Tilt Sensor device.
        /// </summary>
        LEIOTypeTiltSensor = 0x22,
        /// <summary>
        /// IO type corresponding to LEGO Motion Sensor device.
        /// </summary>
        LEIOTypeMotionSensor = 0x23,
        /// <summary>
        /// IO type corresponding to LEGO Generic handling for app/hub specific devices.
        /// </summary>
        LEIOTypeGeneric = 0x24
    }

    /// <summary>
    /// IO sub types are used to describe subtle differences of a LEGODeviceService.
    /// For example, from which angle a TiltSensor was triggered.
    /// </summary>
    public enum IOSubType
    {
        /// <summary>
        /// LEGO Tilt Sensor service IO subtype describing any kind of hardware underlying event.
        /// </summary>
        LEGOIOTypeTiltAllSensor = 0x00,
        /// <summary>
        /// LEGO Tilt Sensor service IO subtype describing a tilt motion towards / from the front of the device.
        /// </summary>
        LEGOIOTypeTiltFWDSensor = 0x01,
        /// <summary>
        /// LEGO Tilt Sensor service IO subtype describing a tilt motion over the side of the device.
        /// </summary>
        LEGOIOTypeTiltSideSensor = 0x02
    }

    /// <summary>
    /// Represents an abstract LEGODeviceService. It can be implemented by a physical implementation dealing with real LEGO devices, or by a virtual one.
    /// </summary>
    public interface ILEGOService
    {
        /// <summary>
        /// Name of the LEGO device service (including the type of the subservice).
        /// </summary>
        string ServiceName { get; }

        /// <summary>
        /// Represents the state of the LEGO device service.
        /// </summary>
        ServiceState State { get; set; }

        /// <summary>
        /// Connection details of this service. ILEGODevice.FindService(string) looks services up by
        /// connect ID.
        /// </summary>
        LEGOConnectInfo ConnectInfo { get; }

        /// <summary>
        /// Back-reference to the device that owns this service.
        /// </summary>
        ILEGODevice Device { get; }

        /// <summary>
        /// Flags internal services; ILEGODevice lists internal and external services separately.
        /// </summary>
        bool IsInternalService { get; }

        /// <summary>
        /// The format the service starts with. InputFormat may later differ from it.
        /// </summary>
        LEGOInputFormat DefaultInputFormat { get; }

        /// <summary>
        /// Changes to this are reported through ILEGOServiceDelegate.DidUpdateInputFormat with both
        /// the old and new format.
        /// </summary>
        LEGOInputFormat InputFormat { get; }

        /// <summary>
        /// Lower-case name kept as declared. This is the IOType value that
        /// ILEGODevice.FindService(IOType) searches by.
        /// </summary>
        IOType ioType { get; }

        /// <summary>
        /// Changes are reported through DidUpdateValueData as a pair of old and new floats.
        /// </summary>
        float Value { get; }
        /// <summary>
        /// Registers an callback object which gets callbacks from a native/C++ LEGODeviceService implementation.
        /// </summary>
        /// <param name="legoServiceDelegate">An object of <see cref="ZenvaRio.ILEGOServiceDelegate"/>.</param>
        void RegisterDelegate(ILEGOServiceDelegate legoServiceDelegate);

        /// <summary>
        /// Unregisters a callback object which gets callbacks from a native/C++ LEGODeviceService implementation.
        /// </summary>
        /// <param name="legoServiceDelegate">An object of <see cref="ZenvaRio.ILEGOServiceDelegate"/>.</param>
        void UnregisterDelegate(ILEGOServiceDelegate legoServiceDelegate);
    }

    /// <summary>
    /// Internal, so only code in this assembly can push format and value updates. Outside callers
    /// get the read-only ILEGOService.
    /// </summary>
    internal interface ILEGOServiceExtended : ILEGOService
    {
        /// <summary>
        /// Takes an already typed format, while the methods below take raw JSON payloads.
        /// </summary>
        void UpdateInputFormat(LEGOInputFormat inputFormat);
        void DidUpdateInputFormat(JSONNode jsonData);
        /// <summary>
        /// Applies a full service data payload. The other JSON methods below carry only the format
        /// or the value.
        /// </summary>
        void UpdateServiceData(JSONNode jsonData);
        void DidUpdateValueData(JSONNode jsonData);
    }

    /// <summary>
    /// Sensor-specific delegates extend ILEGOServiceDelegate, so implementers must also handle the
    /// generic state, format and value callbacks.
    /// </summary>
    public interface ILEGOVoltageSensorDelegate : ILEGOServiceDelegate
    {
        void DidUpdateMilliVolts(LEGOVoltageSensor voltageSensor, float oldMilliVolts, float newMilliVolts);
    }

    public interface ILEGOCurrentSensorDelegate : ILEGOServiceDelegate
    {
        void DidUpdateMilliAmp(LEGOCurrentSensor currentSensor, float oldMilliAmp, float newMilliAmp);
    }

    public interface ILEGOMotionSensorDelegate : ILEGOServiceDelegate
    {
        /// <summary>
        /// The count is an int and the distance is a float.
        /// </summary>
        void DidUpdateCount(LEGOMotionSensor motionSensor, int oldCount, int newCount);
        void DidUpdateDistance(LEGOMotionSensor motionSensor, float oldDistance, float newDistance);
    }

    public interface ILEGORGBLightDelegate : ILEGOServiceDelegate
    {
        /// <summary>
        /// Color here is UnityEngine.Color. Index changes are reported separately as ints through
        /// DidUpdateColorIndex.
        /// </summary>
        void DidUpdateColor(LEGORGBLight rgbLight, Color oldColor, Color newColor);
        void DidUpdateColorIndex(LEGORGBLight rgbLight, int oldColorIndex, int newColorIndex);
    }
}
