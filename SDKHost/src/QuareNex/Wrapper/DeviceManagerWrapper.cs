/*
 * Exposes a device manager to a remote client through .NET remoting and turns calls that name
 * devices by string ID into calls on the wrapped manager. Commands that change state are queued on
 * the invoker, so they run one after another off the caller's thread. AllDevices and the Find
 * methods query the manager directly. The wrapper subscribes to the manager's delegate callbacks
 * when it is built, unsubscribes in Dispose, and sends device data back to the client as JSON
 * through the invoker.
 */
using QuareNex.Wrapper.Helpers;
using System;
using System.Xml.Serialization;
using QuareNex.Interfaces;
using QuareNex.Generic;
using ZenvaRio;

namespace QuareNex.Wrapper
{
    public partial class DeviceManagerWrapper : MarshalByRefObject, IDeviceManagerWrapperImpl, IDeviceManagerWrapper, IDisposable, IDeviceManagerDelegate
    {
        public IDeviceWrapperImpl DeviceWrapper { get; set; }

        public ILEGODeviceManagerNativeDelegate UnityDeviceManagerDelegate { get; set; }

        private readonly IDeviceManager wrappedManager;

        private readonly IWrapperSerialization wrapperSerialization;

        private readonly IInvoker invoker;

        private const string Tag = "DeviceManagerWrapper";

        /// <summary>
        /// The constructor registers this wrapper as a delegate of the manager straight away.
        /// Dispose removes that registration; until Dispose is called, the manager keeps a
        /// reference to this wrapper.
        /// </summary>
        public DeviceManagerWrapper(IDeviceManager manager, IWrapperSerialization serialization, IInvoker invoker)
        {
            wrappedManager = manager;
            wrapperSerialization = serialization;
            this.invoker = invoker;
            manager.AddDelegate(this);
        }

        public override object InitializeLifetimeService()
        {
            // A null lease makes the remoting infrastructure keep this object alive for as long as
            // the host runs, rather than disconnecting it once the default lease expires.
            return null;
        }

        //
        //# Remote (native scripts) facing
        //
        internal DeviceManagerWrapper(RemotableLegoSdk.IEventSinkInvoker remoteCallbackInvoker) : this(DeviceManager.SharedDeviceManager, new WrapperSerialization(), new Invoker(remoteCallbackInvoker))
        {
        }

        public void Dispose()
        {
            wrappedManager.RemoveDelegate(this);
        }

        public void Scan()
        {
            // The lambda runs later on the invoker's queue, so Scan returns before scanning
            // starts, and any error is only printed by the invoker.
            invoker.InvokeOnUIThread(() =>
            {
                wrappedManager.ScanAsync();
            });
        }

        public void StopScanning()
        {
            invoker.InvokeOnUIThread(() =>
            {
                wrappedManager.StopScanning();
            });
        }

        public void ConnectToDevice(string deviceID)
        {
            invoker.InvokeOnUIThread(() =>
            {
                // The device is looked up inside the queued action, when that action runs, so a
                // device that has disappeared by then is skipped with only a warning.
                IDevice device = FindDevice(deviceID);
                if (device != null)
                {
                    wrappedManager.ConnectToDeviceAsync(device);
                }
            });
        }

        public void DisconnectDevice(string deviceID)
        {
            invoker.InvokeOnUIThread(() =>
            {
                IDevice device = FindDevice(deviceID);
                if (device != null)
                {
                    wrappedManager.CancelDeviceConnection(device);
                }
            });
        }

        public string AllDevices()
        {
            // This runs on the caller's thread instead of the invoker's queue and returns the
            // whole device list as one JSON string.
            return wrapperSerialization.ConvertToJSONString(wrapperSerialization.SerializeDevices(wrappedManager.AllDevices));
        }

        public void ApproveUnpair(string deviceID, bool approve)
        {
            invoker.InvokeOnUIThread(() =>
            {
                IDevice device = FindDevice(deviceID);
                if (device != null)
                {
                    wrappedManager.SetUnpairApproval(device, approve);
                }
            });
        }

        //
        //# Remote (native scripts) side
        //
        public IDevice FindDevice(string deviceID)
        {
            // Returns the first device whose DeviceId equals the given string exactly, or null
            // with a logged warning when no device matches.
            IDevice device = wrappedManager.AllDevices.Find(d => d.DeviceId == deviceID);
            if (device == null)
            {
                SdkLogger.W(Tag, string.Format("Device not found: {0}", deviceID));
            }
            return device;
        }

        public IService FindService(string deviceID, string connectID)
        {
            IDevice device = FindDevice(deviceID);
            if (device == null)
            {
                return null;
            }

            int serviceConnectID;
            // A missing device returns null before the ID is parsed. A device that exists but is
            // paired with a non-numeric connectID such as "abc" throws ArgumentException.
            if (!int.TryParse(connectID, out serviceConnectID))
            {
                throw new ArgumentException(string.Format("Invalid service connect ID: {0}", connectID));
            }

            IService service = device.Services.Find(s => s.ConnectInfo.ConnectId == serviceConnectID);
            if (service == null)
            {
                SdkLogger.W(Tag, string.Format("Service not found for device {0}: {1}", deviceID, connectID));
            }
            return service;
        }

        private void InvokeUnityMethod(Action<string> method, IDevice device)
        {
            invoker.InvokeUnityMethod(method, wrapperSerialization.ConvertToJSONString(wrapperSerialization.SerializeDevice(device)));
        }
    }
}
