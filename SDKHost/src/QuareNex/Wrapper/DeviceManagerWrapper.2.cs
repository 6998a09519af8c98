/*
 * Forwards the device manager's events to the app. Each handler picks the matching method of
 * UnityDeviceManagerDelegate and hands it with the device to InvokeUnityMethod, which turns the
 * device into JSON. When no app delegate is set, a null action is passed instead.
 */
using System;
using QuareNex.Interfaces;

namespace QuareNex.Wrapper
{
    public partial class DeviceManagerWrapper
    {
        //
        //# IDeviceManagerDelegate: each event goes to the app with the device's JSON
        //
        public void DeviceDidAppear(IDeviceManager deviceManager, IDevice device)
        {
            // The device wrapper hears the device's own events from now on.
            device.RemoveDelegate(DeviceWrapper);
            // Removing first keeps the wrapper from being registered twice when the same device
            // appears again.
            device.AddDelegate(DeviceWrapper);
            InvokeUnityMethod(UnityDeviceManagerDelegate == null ? null : new Action<string>(UnityDeviceManagerDelegate.LEDeviceManagerDeviceDidAppear), device);
        }

        public void DeviceDidDisappear(IDeviceManager deviceManager, IDevice device)
        {
            InvokeUnityMethod(UnityDeviceManagerDelegate == null ? null : new Action<string>(UnityDeviceManagerDelegate.LEDeviceManagerDeviceDidDisappear), device);
        }

        public void DidChangeDeviceConnectingState(IDeviceManager deviceManager, IDevice device)
        {
            InvokeUnityMethod(UnityDeviceManagerDelegate == null ? null : new Action<string>(UnityDeviceManagerDelegate.LEDeviceManagerDidChangeDeviceConnectingState), device);
        }

        public void DidDisconnectFromDevice(IDeviceManager deviceManager, IDevice device, bool autoReconnect)
        {
            // The autoReconnect flag is not passed on; the app gets only the device.
            InvokeUnityMethod(UnityDeviceManagerDelegate == null ? null : new Action<string>(UnityDeviceManagerDelegate.LEDeviceManagerDidDisconnectFromDevice), device);
        }

        public void DidFailToConnectToDevice(IDeviceManager deviceManager, IDevice device, bool autoReconnect)
        {
            InvokeUnityMethod(UnityDeviceManagerDelegate == null ? null : new Action<string>(UnityDeviceManagerDelegate.LEDeviceManagerDidFailToConnectToDevice), device);
        }

        public void DidFinishInterrogatingDevice(IDeviceManager deviceManager, IDevice device)
        {
            InvokeUnityMethod(UnityDeviceManagerDelegate == null ? null : new Action<string>(UnityDeviceManagerDelegate.LEDeviceManagerDidFinishInterrogatingDevice), device);
        }

        public void DidStartInterrogatingDevice(IDeviceManager deviceManager, IDevice device)
        {
            InvokeUnityMethod(UnityDeviceManagerDelegate == null ? null : new Action<string>(UnityDeviceManagerDelegate.LEDeviceManagerDidStartInterrogatingDevice), device);
        }

        public void WillStartConnectingToDevice(IDeviceManager deviceManager, IDevice device)
        {
            InvokeUnityMethod(UnityDeviceManagerDelegate == null ? null : new Action<string>(UnityDeviceManagerDelegate.LEDeviceManagerWillStartConnectingToDevice), device);
        }
    }
}
