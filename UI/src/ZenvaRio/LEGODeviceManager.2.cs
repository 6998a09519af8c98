using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



namespace ZenvaRio
{
    /// <summary>
    /// A callbacks interface to get callbacks from native/C++ functions.
    /// </summary>
    public interface ILEGODeviceManagerDelegate
    {
        /// <summary>
        /// Called when a LEGODevice has been detected.
        /// </summary>
        /// <param name="legoDevice">The detected device.</param>
        void DeviceDidAppear(ILEGODevice legoDevice);

        /// <summary>
        /// Called when a LEGODevice has been lost.
        /// </summary>
        /// <param name="legoDevice">The lost device.</param>
        void DeviceDidDisappear(ILEGODevice legoDevice);

        /// <summary>
        /// Called when a previously connected LEGODevice has been disconnected.
        /// </summary>
        /// <param name="legoDevice">The disconnected device.</param>
        void DidDisconnectFromDevice(ILEGODevice legoDevice);

        /// <summary>
        /// Called when the connection attempt to a LEGODevice failed.
        /// </summary>
        /// <param name="legoDevice">The device the connection attempt failed.</param>
        void DidFailToConnectToDevice(ILEGODevice legoDevice);

        /// <summary>
        /// Called when the device is connected.
        /// </summary>
        /// <param name="legoDevice">The device that was connected.</param>
        void DidConnectoToDevice(ILEGODevice legoDevice);
    }

    /// <summary>
    /// Represents an abstract LEGODeviceManager. It can be implemented by a physical implementation dealing with real LEGO devices, or by a virtual one.
    /// </summary>
    public interface ILEGODeviceManager
    {
        /// <summary>
        /// A list of currently connected LEGO devices.
        /// </summary>
        ILEGODevice[] Devices { get; }

        /// <summary>
        /// Registers an callback object which gets callbacks from a C++ LEGODeviceManager.
        /// </summary>
        /// <param name="legoDeviceManagerDelegate">An object of <see cref="LEGODeviceUnity.ILEGODeviceManagerDelegate"/>.</param>
        void RegisterDelegate(ILEGODeviceManagerDelegate legoDeviceManagerDelegate);

        /// <summary>
        /// Unregisters a callback object which gets callbacks from a native/C++ LEGODeviceManager.
        /// </summary>
        /// <param name="legoDeviceManagerDelegate">An object of <see cref="LEGODeviceUnity.ILEGODeviceManagerDelegate"/>.</param>
        void UnregisterDelegate(ILEGODeviceManagerDelegate legoDeviceManagerDelegate);

        /// <summary>
        /// Searches for a LEGO device our of the detected device list by a device ID.
        /// <param name="deviceID">The ID of the device to search for.</param>
        /// <returns>A LEGO device (object of <see cref="LEGODeviceUnity.ILEGODevice"/>) or null.</returns>
        /// </summary>
        ILEGODevice FindLegoDevice(string deviceID);
        /// <summary>
        /// Returns a List, while Devices returns an array.
        /// </summary>
        List<ILEGODevice> DevicesInState(DeviceState deviceState);

        /// <summary>
        /// Triggers scanning for LEGO devices.
        /// </summary>
        void Scan();

        /// <summary>
        /// Stops the scanning for LEGO devices.
        /// </summary>
        void StopScanning();

        /// <summary>
        /// Connects to a LEGO device.
        /// </summary>
        /// <param name="deviceID">The ID of the LEGO device the connect to.</param>
        void ConnectToDevice(ILEGODevice legoDeviceID);

        /// <summary>
        /// Disconnects from a LEGO device.
        /// <param name="deviceID">The ID of the LEGO device to disconnect to.</param>
        /// </summary>
        void DisconnectDevice(ILEGODevice legoDeviceID);
        /// <summary>
        /// The Action takes no arguments, so the callback receives no device from this call.
        /// </summary>
        void AllDevices(Action action);
        /// <summary>
        /// Keyed by device ID string, whereas ConnectToDevice and DisconnectDevice take the device
        /// object.
        /// </summary>
        void SetUnpairApproval(string legoDeviceId, bool approve);
    }
}
