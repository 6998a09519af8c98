/*
 * Serves as the single remote entry point of the SDK host. A client calls Init with its callback
 * sink, which builds the device manager, device, service and logger wrappers; the client then
 * reaches those wrappers through the properties. Status reports whether Bluetooth and the OS
 * features the SDK needs are available. The object has a null lease, so it stays alive while the
 * host runs.
 */
using QuareNex.Helpers;
using QuareNex.Interfaces;
using QuareNex.Wrapper;
using RemotableLegoSdk;
using System;

namespace WinDesktopSDKHostApp
{
    class RemotableLegoSdkRoot : MarshalByRefObject, ILegoSdkRemotable, IQuareNex, IDisposable
    {
        private IEventSinkInvoker remoteCallbackInvoker;

        private string tag = "RemotableLegoSdkRoot";
        
        public RemotableLegoSdkRoot()
        {
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
        
        //
        //# LEGO SDK wrapper root
        //

        public QuareNex.Wrapper.SDKStatus Status
        {
            get {
                try
                {
                    QuareNex.Generic.SdkLogger.I(tag, "QuareNex.Wrapper.IQuareNex.Status called");

                    // The checks run in order, so a machine without BLE reports
                    // BluetoothNotSupported even when OS features are also missing. Any exception
                    // is reported the same way.
                    if (!QuareNex.Bluetooth.BluetoothDeviceManager.IsBLESupported)
                    {
                        QuareNex.Generic.SdkLogger.I(tag, "QuareNex.Wrapper.IQuareNex.Status called: BLE not supported");
                        return QuareNex.Wrapper.SDKStatus.BluetoothNotSupported;
                    }

                    if(!QuareNex.Generic.DeviceManager.AllFeaturesSupportedByOS)
                    {
                        QuareNex.Generic.SdkLogger.I(tag, "QuareNex.Wrapper.IQuareNex.Status called: Not all feature are supported by OS");
                        return QuareNex.Wrapper.SDKStatus.NotAllFeaturesAreSupportedByOS;
                    }

                    return QuareNex.Wrapper.SDKStatus.Ready;
                }
                catch (System.Exception exception)
                {
                    QuareNex.Generic.SdkLogger.F(tag, "[Root.SDKStatus] Exception caught status retrival: " + exception.ToString());
                    return QuareNex.Wrapper.SDKStatus.BluetoothNotSupported;
                }
            }
        }
        
        //
        //# Remotable SDK wrapper interface
        //
        public IDeviceManagerWrapper DeviceManagerWrapper { get; private set; }

        public IDeviceWrapper DeviceWrapper { get; private set; }

        public IServiceWrapper ServiceWrapper { get; private set; }

        public ILoggerWrapper LoggerWrapper { get; private set; }

        //
        //# Remotable SDK setup and destructor
        //
        public bool Init(IEventSinkInvoker remoteCallbackInvoker)
        {
            try
            {
                this.remoteCallbackInvoker = remoteCallbackInvoker;

                ((IDisposable)DeviceManagerWrapper)?.Dispose();
                // Any wrapper from an earlier Init has just been disposed, which detaches it from
                // the device manager, so a repeated Init leaves only the new set receiving events.
                // The device and service wrappers take this manager wrapper for their device
                // lookups, and the cross references are set only after all four wrappers exist.
                DeviceManagerWrapper = new DeviceManagerWrapper(remoteCallbackInvoker);
                DeviceWrapper        = new DeviceWrapper(remoteCallbackInvoker, (DeviceManagerWrapper)DeviceManagerWrapper);
                ServiceWrapper       = new ServiceWrapper(remoteCallbackInvoker, (DeviceManagerWrapper)DeviceManagerWrapper);
                LoggerWrapper        = new LoggerWrapper();

                ((DeviceManagerWrapper)DeviceManagerWrapper).DeviceWrapper = (DeviceWrapper)DeviceWrapper;
                ((DeviceWrapper)      DeviceWrapper)       .ServiceWrapper = (ServiceWrapper)ServiceWrapper;

                return true;
            }
            catch (Exception exception)
            {
                // Init returns false instead of throwing, so the client must check the result;
                // after a failure the properties may hold a partly built set of wrappers.
                QuareNex.Generic.SdkLogger.F("[Root.Init] Exception caught during initialization: ", exception.ToString());
                return false;
            }
        }


        public void Dispose()
        {
        }
    }
}
