using System.Collections.Generic;
using System.Linq;



namespace ZenvaRio
{
    /// <summary>
    /// A callbacks interface to get callbacks from native/C++ functions.
    /// </summary>
    public interface ILEGODeviceDelegate
    {
        /// <summary>
        /// Called when the state of the LEGODevice changes.
        /// </summary>
        /// <param name="legoDevice">The LEGO device that changed state.</param>
        /// <param name="oldState"></param>
        /// <param name="newState"></param>
        void DidChangeState(ILEGODevice legoDevice, DeviceState oldState, DeviceState newState);
        /// <summary>
        /// Reports changes of the separate connecting sub-state. It fires independently of
        /// DidChangeState, and both the old and new values are passed so a listener can react to
        /// one specific transition.
        /// </summary>
        void DidChangeConnectingState(ILEGODevice legoDevice, DeviceConnectingState oldState, DeviceConnectingState newState);
        /// <summary>
        /// Called when a LEGO Service has been added to the LEGODevice.
        /// </summary>
        /// <param name="legoDevice">The device to which the service was added.</param>
        /// <param name="service">The service that was added.</param>
        void DidAddService(ILEGODevice legoDevice, ILEGOService service);

        /// <summary>
        /// Called when the primary button state of the LEGODevice changes.
        /// E.g. the button of the hub got pressed or got released.
        /// </summary>
        /// <param name="legoDevice">The LEGO device for which the button state changed.</param>
        void DidChangeButtonState(ILEGODevice legoDevice, bool pressed);
        
        /// <summary>
        /// Receives both the old and new name, so a listener that keyed anything on the old name
        /// can still find it.
        /// </summary>
        void DidChangeName(ILEGODevice legoDevice, string oldDeviceName, string newDeviceName);
        /// <summary>
        /// Called when the LEGODevice fails to add a LEGO Service.
        /// </summary>
        /// <param name="legoDevice">The LEGO device to which the service was added.</param>
        /// <param name="service">The service that was added.</param>
        /// <param name="error">A textual description about why the service could not be added.</param>
        void DidFailToAddServiceWithError(ILEGODevice legoDevice, ILEGOService service, string error);

        /// <summary>
        /// Called when a LEGO Service has been removed from a LEGO device.
        /// </summary>
        /// <param name="legoDevice">The LEGO device from which the service was removed.</param>
        void DidRemoveService(ILEGODevice legoDevice, ILEGOService service);

        /// <summary>
        /// Called when the battery level of the LEGODevice changes.
        /// </summary>
        /// <param name="legoDevice">The LEGO device with the changed battery level.</param>
        /// <param name="oldBatteryLevel">The previous battery level (0 - 100, or -1 if undetermined).</param>
        /// <param name="newBatteryLevel">The new battery level (0 - 100, or -1 if undetermined).</param>
        void DidUpdateBatteryLevel(ILEGODevice legoDevice, int oldBatteryLevel, int newBatteryLevel);

        /// <summary>
        /// Called when the low voltage state state of the LEGODevice changes.
        /// </summary>
        /// <param name="legoDevice">The LEGO device with the changed low voltage state.</param>
        /// <param name="lowVoltage">The new low voltage state.</param>
        void DidUpdateLowVoltageState(ILEGODevice legoDevice, bool lowVoltage);

        /// <summary>
        /// Called when the device info of the LEGODevice changes.
        /// </summary>
        /// <param name="legoDevice">The LEGO device with the updated device info.</param>
        void DidUpdateDeviceInfo(ILEGODevice legoDevice);
    }

    /// <summary>
    /// Functions that a LEGODevice can support.
    /// </summary>
    public enum DeviceFunction
    {
        /// <summary>
        /// Values run from 0 to 4 and the enum has no [Flags] attribute. SupportedFunctions
        /// therefore holds one value, and OR-ing members together does not give a usable set.
        /// </summary>
        CentralMode, /// LEGODevice can be used as central (i.e. PoweredUp device).
        PeripheralMode, /// LEGODevice can be used as a peripheral (i.e. SmartDevice).
        IOPorts, /// LEGODevice can be used as a host device with BLE IO ports.
        ActsAsRemoteController, /// LEGODevice can be used as a remote control.
        Unknown /// Unkown
    }

    /// <summary>
    /// States a LEGODevice can be in.
    /// </summary>
    public enum DeviceState
    {
        /// <summary>
        /// The members are numbered 0 to 5 in declaration order, and default(DeviceState) is
        /// DisconnectedAdvertising. Inserting a member shifts every later value wherever states
        /// travel as integers.
        /// </summary>
        DisconnectedAdvertising = 0,
        DisconnectedNotAdvertising,
        Connecting,
        Interrogating,
        InterrogationFinished,
        Error
    }

    /// <summary>
    /// Represents an abstract LEGODevice (LEGO Device). Besides physical LEGO devices, this could also target a virtual one.
    /// </summary>
    public interface ILEGODevice
    {
        /// <summary>
        /// Name of the LEGO device (including the type of the device).
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Unique ID of the LEGO device.
        /// </summary>
        string DeviceID { get; }

        /// <summary>
        /// Extra device details. DidUpdateDeviceInfo on the delegate signals when this changes.
        /// </summary>
        LEGODeviceInfo DeviceInfo { get; }

        /// <summary>
        /// Reflects the pressed state of the LEGO device button (if existing).
        /// </summary>
        bool ButtonPressed { get; }

        /// <summary>
        /// Reflects the battery level of the LEGO device.
        /// </summary>
        int BatteryLevel { get; }

        /// <summary>
        /// True if low voltage was detected, false otherwise.
        /// </summary>
        bool LowVoltageState { get; }

        /// <summary>
        /// Represents the state of the LEGO device.
        /// </summary>
        DeviceState State { get; set; }
        /// <summary>
        /// Unlike State, this has no setter on the interface. Changes arrive through
        /// DidChangeConnectingState.
        /// </summary>
        DeviceConnectingState ConnectingState { get; }
        /// <summary>
        /// Reflects the device category e.g if a device is a Hub a Sensor.
        /// </summary>
        DeviceCategory Category { get; }

        /// <summary>
        /// Describes the supported features of the LEGODevice.
        /// </summary>
        /// <see cref="ZenvaRio.DeviceFunction"/>
        DeviceFunction SupportedFunctions { get; }

        /// <summary>
        /// Describes the last connected Network Id.
        /// </summary>
        int LastConnectedNetworkId { get; }
        /// <summary>
        /// List of services that the LEGODevice implements.
        /// </summary>
        /// <see cref="ZenvaRio.ILEGOService"/>
        ILEGOService[] Services { get; }
        /// <summary>
        /// Named exactly as spelled. Implementers and callers must use this spelling or they will
        /// not compile against the interface.
        /// </summary>
        ILEGOService[] InterternalServices { get; }
        ILEGOService[] ExternalServices { get; }
        /// <summary>
        /// Registers an callback object which gets callbacks from a native/C++ LEGODevice implementation.
        /// </summary>
        /// <param name="legoDeviceDelegate">An object of <see cref="ZenvaRio.ILEGODeviceDelegate"/>.</param>
        void RegisterDelegate(ILEGODeviceDelegate legoDeviceDelegate);

        /// <summary>
        /// Unregisters a callback object which gets callbacks from a native/C++ LEGODevice implementation.
        /// </summary>
        /// <param name="legoDeviceDelegate">An object of <see cref="ZenvaRio.ILEGODeviceDelegate"/>.</param>
        void UnregisterDelegate(ILEGODeviceDelegate legoDeviceDelegate);

        /// <summary>
        /// Finds and returns a <see cref="ZenvaRio.ILEGOService"/> by IO type.
        /// </summary>
        /// <param name="type">The IO type of the service to be retrieved.</param>
        /// <returns>The ILEGOService or null if no service of the given type is implemented by the LEGODevice.</returns>
        ILEGOService FindService(IOType type);

        /// <summary>
        /// Finds and returns a <see cref="ZenvaRio.ILEGOService"/> by a connect identifier.
        /// </summary>
        /// <param name="connectID">The connect identifier of the service to be retrieved.</param>
        /// <returns>The ILEGOService or null if no service with the given connect identifier is implemented by the LEGODevice.</returns>
        ILEGOService FindService(string connectID);
        /// <summary>
        /// Applies a DeviceContainer snapshot to this device.
        /// </summary>
        void UpdateDeviceData(DeviceContainer deviceContainer);
        /// <summary>
        /// Add and remove are exposed so services can change after the device appears. Delegates
        /// learn of this through DidAddService and DidRemoveService.
        /// </summary>
        void AddService(ILEGOService service);
        void RemoveService(ILEGOService service);
        /// <summary>
        /// Removal by connect ID mirrors FindService(string), so a caller holding only the ID needs
        /// no service object.
        /// </summary>
        void RemoveService(string connectID);

        /// <summary>
        /// DeviceName has no set accessor, so renaming goes through this method.
        /// </summary>
        void UpdateDeviceName(string name);
    }
}
