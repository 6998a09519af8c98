/*
 * Forwards a device's events to the app. Each handler serializes its arguments through
 * wrapperSerialization and passes the JSON with the matching UnityDeviceDelegate method to
 * InvokeUnityMethod; a null action is passed when no app delegate is set. Adding and removing
 * services also attaches and detaches the service wrapper, so service events reach the app only
 * while the service belongs to the device.
 */
using System;
using QuareNex.Generic;
using QuareNex.Interfaces;

namespace QuareNex.Wrapper
{
    public partial class DeviceWrapper
    {
        //
        //# IDeviceDelegate: each event goes to the app as JSON
        //
        public void DidChangeNameFrom(IDevice device, string oldName, string newName)
        {
            InvokeUnityMethod(UnityDeviceDelegate == null ? null : new Action<string>(UnityDeviceDelegate.LEDeviceDidChangeName), wrapperSerialization.SerializeDeviceNameChange(device, oldName, newName));
        }

        public void DidChangeButtonState(IDevice device, bool pressed)
        {
            InvokeUnityMethod(UnityDeviceDelegate == null ? null : new Action<string>(UnityDeviceDelegate.LEDeviceDidChangeButtonState), wrapperSerialization.SerializeDeviceButtonStateChange(device, pressed));
        }

        public void DidUpdateBatteryLevel(IDevice device, int newLevel)
        {
            InvokeUnityMethod(UnityDeviceDelegate == null ? null : new Action<string>(UnityDeviceDelegate.LEDeviceDidUpdateBatteryLevel), wrapperSerialization.SerializeDeviceBatteryLevel(device, newLevel));
        }

        public void DidUpdateLowVoltageState(IDevice device, bool lowVoltage)
        {
            InvokeUnityMethod(UnityDeviceDelegate == null ? null : new Action<string>(UnityDeviceDelegate.LEDeviceDidUpdateLowVoltageState), wrapperSerialization.SerializeDeviceLowVoltageState(device, lowVoltage));
        }

        public void DidUpdateDeviceInfo(IDevice device, DeviceInfo deviceInfo, Exception error)
        {
            // The error is not serialized; the app receives the whole device in its current state.
            InvokeUnityMethod(UnityDeviceDelegate == null ? null : new Action<string>(UnityDeviceDelegate.LEDeviceDidUpdateDeviceInfo), wrapperSerialization.SerializeDevice(device));
        }

        public void DidAddService(IDevice device, IService service)
        {
            // The service wrapper hears the service's own events from now on.
            service.AddDelegate(ServiceWrapper);
            InvokeUnityMethod(UnityDeviceDelegate == null ? null : new Action<string>(UnityDeviceDelegate.LEDeviceDidAddService), wrapperSerialization.SerializeServiceWithData(service));
        }

        public void DidRemoveService(IDevice device, IService service)
        {
            // The wrapper is detached before the app is told, so no further events arrive from the
            // removed service.
            service.RemoveDelegate(ServiceWrapper);
            InvokeUnityMethod(UnityDeviceDelegate == null ? null : new Action<string>(UnityDeviceDelegate.LEDeviceDidRemoveService), wrapperSerialization.SerializeService(service, true));
        }

        public void DidFailToAddServiceWithError(IDevice device, Exception error)
        {
            // The error goes to the app together with the device, serialized by
            // SerializeDeviceError.
            InvokeUnityMethod(UnityDeviceDelegate == null ? null : new Action<string>(UnityDeviceDelegate.LEDeviceDidFailToAddServiceWithError), wrapperSerialization.SerializeDeviceError(device, error));
        }
    }
}
