/*
 * Public contracts between the app and the SDK. A manager scans for and connects to devices
 * (hubs). Each device holds services for its attached IOs. Every layer reports changes to
 * delegates it keeps. Services and wrappers are linked through these interfaces only.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuareNex.Generic;

namespace QuareNex.Interfaces
{
    public interface IDevice
    {
        string DeviceId { get; }
        /// <summary>
        /// Setting it renames the connected hub; DidChangeNameFrom follows.
        /// </summary>
        string Name { get; set; }
        DeviceInfo DeviceInfo { get; }
        bool ButtonPressed { get; }
        int BatteryLevel { get; }
        bool LowVoltage { get; }
        /// <summary>
        /// The overall connection state; ConnectingState gives the step while a connection is in
        /// progress.
        /// </summary>
        DeviceState ConnectState { get; }
        DeviceConnectingState ConnectingState { get; }
        List<IService> Services { get; }
        void AddDelegate(IDeviceDelegate deviceDelegate);
        void RemoveDelegate(IDeviceDelegate deviceDelegate);
    }

    public interface IDeviceDelegate
    {
        void DidChangeNameFrom(IDevice device, string oldName, string newName);
        void DidChangeButtonState(IDevice device, bool pressed);
        void DidUpdateBatteryLevel(IDevice device, int newLevel);
        void DidUpdateLowVoltageState(IDevice device, bool lowVoltage);
        /// <summary>
        /// Carries an error when reading the device info failed.
        /// </summary>
        void DidUpdateDeviceInfo(IDevice device, DeviceInfo deviceInfo, Exception error);
        void DidAddService(IDevice device, IService service);
        void DidRemoveService(IDevice device, IService service);
        void DidFailToAddServiceWithError(IDevice device, Exception error);
    }

    public interface IDeviceManager
    {
        List<IDevice> AllDevices { get; }
        void AddDelegate(IDeviceManagerDelegate deviceManagerDelegate);
        void RemoveDelegate(IDeviceManagerDelegate deviceManagerDelegate);
        Task ScanAsync();
        void StopScanning();
        Task ConnectToDeviceAsync(IDevice device);
        void CancelDeviceConnection(IDevice device);
        void SetUnpairApproval(IDevice device, bool approve);
    }

    public interface IDeviceManagerDelegate
    {
        void DeviceDidAppear(IDeviceManager deviceManager, IDevice device);
        void DeviceDidDisappear(IDeviceManager deviceManager, IDevice device);
        void DidChangeDeviceConnectingState(IDeviceManager deviceManager, IDevice device);
        /// <summary>
        /// autoReconnect tells delegates whether the manager will try to connect again.
        /// </summary>
        void DidDisconnectFromDevice(IDeviceManager deviceManager, IDevice device, bool autoReconnect);
        void DidFailToConnectToDevice(IDeviceManager deviceManager, IDevice device, bool autoReconnect);
        void DidFinishInterrogatingDevice(IDeviceManager deviceManager, IDevice device);
        void DidStartInterrogatingDevice(IDeviceManager deviceManager, IDevice device);
        void WillStartConnectingToDevice(IDeviceManager deviceManager, IDevice device);
    }

    /// <summary>
    /// One attached IO of a hub (a motor, a sensor, the built-in light ...).
    /// </summary>
    public interface IService
    {
        IDevice Device { get; }
        ConnectInfo ConnectInfo { get; }
        string ServiceName { get; }
        InputFormat DefaultInputFormat { get; }
        InputFormat InputFormat { get; }
        bool IsInternalService { get; }
        byte[] ValueData { get; }
        /// <summary>
        /// Sends the format to the hub; InputFormat changes when the hub confirms it.
        /// </summary>
        void UpdateInputFormat(InputFormat inputFormat);
        /// <summary>
        /// Both read the first value of data in the service's current unit and return 0 when there
        /// is none.
        /// </summary>
        int IntegerFromData(byte[] data);
        float FloatFromData(byte[] data);
        void AddDelegate(IServiceDelegate serviceDelegate);
        void RemoveDelegate(IServiceDelegate serviceDelegate);
    }
}
