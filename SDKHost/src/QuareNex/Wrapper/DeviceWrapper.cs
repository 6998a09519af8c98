/*
 * Exposes per-device commands to a remote client. It resolves device IDs through the device
 * manager wrapper it was built with and runs each change on its invoker's queue. Data sent back to
 * the client is serialized to JSON first. The internal constructor creates a separate Invoker, so
 * this queue runs independently of the manager wrapper's queue.
 */
using QuareNex.Wrapper.Helpers;
using QuareNex.Interfaces;
using System;
using ZenvaRio;
using System.Collections.Generic;

namespace QuareNex.Wrapper
{
    public partial class DeviceWrapper : MarshalByRefObject, IDeviceWrapperImpl, IDeviceWrapper, IDeviceDelegate
    {
        public IServiceWrapperImpl ServiceWrapper { get; set; }

        public ILEGODeviceNativeDelegate UnityDeviceDelegate { get; set; }

        private readonly IDeviceManagerWrapperImpl deviceManagerWrapper;

        private readonly IWrapperSerialization wrapperSerialization;

        private readonly IInvoker invoker;

        public DeviceWrapper(IDeviceManagerWrapperImpl managerWrapper, IWrapperSerialization serialization, IInvoker invoker)
        {
            deviceManagerWrapper = managerWrapper;
            wrapperSerialization = serialization;
            this.invoker = invoker;
        }

        //
        //# Remote (native scripts) facing
        //
        internal DeviceWrapper(RemotableLegoSdk.IEventSinkInvoker remoteCallbackInvoker, DeviceManagerWrapper managerWrapper) : this(managerWrapper, new WrapperSerialization(), new Invoker(remoteCallbackInvoker))
        {
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps this remoted object alive for the lifetime of the process.
            return null;
        }

        //
        //# Remote (native scripts) side
        //
        public void ChangeDeviceName(string deviceID, string deviceName)
        {
            invoker.InvokeOnUIThread(() =>
            {
                // The lookup and the rename both happen when the queued action runs. An unknown ID
                // changes nothing beyond the warning that FindDevice logs.
                IDevice device = deviceManagerWrapper.FindDevice(deviceID);
                if (device != null)
                {
                    device.Name = deviceName;
                }
            });
        }

        private void InvokeUnityMethod(Action<string> method, Dictionary<string, object> dataDictionary)
        {
            invoker.InvokeUnityMethod(method, wrapperSerialization.ConvertToJSONString(dataDictionary));
        }
    }
}
