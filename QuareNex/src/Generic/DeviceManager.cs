/*
 * Base for managers that scan for hubs and connect to them. It holds a lazily created process-wide
 * instance and the delegate list. Subclasses do the scanning and connecting and report each step
 * through NotifyDelegates, which calls every delegate from a copy of the list and keeps one
 * failing delegate from blocking the rest.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuareNex.Bluetooth;
using QuareNex.Interfaces;
using Windows.Foundation.Metadata;

namespace QuareNex.Generic
{
    /// <summary>
    /// Finds hubs and connects to them, telling its delegates of each step. The shared manager is
    /// the Bluetooth LE one.
    /// </summary>
    public abstract class DeviceManager : IDeviceManager
    {
        private const string Tag = "DeviceManager";

        private static readonly object syncRoot = new object();
        private static IDeviceManager sharedDeviceManager;

        public static IDeviceManager SharedDeviceManager
        {
            get
            {
                // The lock makes concurrent first accesses create only one instance. The shared
                // manager is always a BluetoothDeviceManager and is never replaced once created.
                lock (syncRoot)
                {
                    if (sharedDeviceManager == null)
                    {
                        sharedDeviceManager = new BluetoothDeviceManager();
                    }
                    return sharedDeviceManager;
                }
            }
        }

        /// <summary>
        /// The OS has every API the SDK uses: Bluetooth LE devices, GATT services and device
        /// watchers.
        /// </summary>
        public static bool AllFeaturesSupportedByOS =>
            ApiInformation.IsTypePresent("Windows.Devices.Bluetooth.BluetoothLEDevice")
            && ApiInformation.IsTypePresent("Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService")
            && ApiInformation.IsTypePresent("Windows.Devices.Enumeration.DeviceWatcher");

        private readonly List<IDeviceManagerDelegate> delegates = new List<IDeviceManagerDelegate>();

        public void AddDelegate(IDeviceManagerDelegate deviceManagerDelegate)
        {
            lock (delegates)
            {
                // Repeated registrations are ignored, so a delegate hears each event once.
                if (!delegates.Contains(deviceManagerDelegate)) delegates.Add(deviceManagerDelegate);
            }
        }

        public void RemoveDelegate(IDeviceManagerDelegate deviceManagerDelegate)
        {
            lock (delegates)
            {
                delegates.Remove(deviceManagerDelegate);
            }
        }

        /// <summary>
        /// A delegate that throws is logged and the others still hear the event.
        /// </summary>
        internal void NotifyDelegates(Action<IDeviceManagerDelegate> call)
        {
            IDeviceManagerDelegate[] snapshot;
            lock (delegates)
            {
                // The copy lets a delegate add or remove delegates during a call, and delegate
                // code never runs while the lock is held.
                snapshot = delegates.ToArray();
            }
            foreach (var deviceManagerDelegate in snapshot)
            {
                try
                {
                    call(deviceManagerDelegate);
                }
                catch (Exception exception)
                {
                    SdkLogger.E(Tag, "Delegate failed: " + exception);
                }
            }
        }

        public abstract List<IDevice> AllDevices { get; }
        public abstract Task ScanAsync();
        public abstract void StopScanning();
        public abstract Task ConnectToDeviceAsync(IDevice device);
        public abstract void CancelDeviceConnection(IDevice device);
        public abstract void SetUnpairApproval(IDevice device, bool approve);
    }
}
