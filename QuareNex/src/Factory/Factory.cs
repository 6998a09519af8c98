/*
 * Picks one of two IFactory implementations the first time it is needed and forwards every
 * creation request to it. The choice depends on
 * BluetoothDeviceManager.IsPairlessConnectionSupportedByOS. As a result, every BluetoothDevice and
 * GattDeviceService made through Factory comes from the same family, either pairless or paired.
 * The choice is cached for the life of the process, so a later change in that flag is not seen.
 */
namespace QuareNex.Factory
{
    using QuareNex.Wrapper;
    using QuareNex.Bluetooth;
    using QuareNex.Wrapper.Paired;
    using QuareNex.Wrapper.Pairless;

    using QuareNex.Bluetooth.Paired;
    using QuareNex.Bluetooth.Pairless;

    public class Factory
    {
        // Cache of IFactory
        private static IFactory factoryImpl_ = null;
        /// <summary>
        /// Lock object that makes sure only one thread creates and stores the factory.
        /// </summary>
        private static object syncObj_ = new object();

        // We are implementing some polymorphism here -
        //  depending on is SDK connected with Device OS on Windows Desktop platform or not, factory method will return proper types of BluetoothDevice and GattDevice
        private static IFactory FactoryImpl
        {
            get
            {
                // The lock is taken on every read, not only the first one, so the check and the
                // assignment can never interleave between threads.
                lock (syncObj_)
                {
                    if (factoryImpl_ == null)
                    {
                        if (BluetoothDeviceManager.IsPairlessConnectionSupportedByOS)
                        {
                            factoryImpl_ = new FactoryCreatorsUpdate();
                        }
                        else
                        {
                            factoryImpl_ = new FactoryPreCreatorsUpdate();
                        }
                    }
                    return factoryImpl_;
                }
            }
        }

        /// <summary>
        /// The type of the returned device depends on the cached factory: BluetoothDevicePairless
        /// or BluetoothDevicePaired.
        /// </summary>
        internal static BluetoothDevice CreateBluetoothDevice(string deviceId, IDeviceInformation standartDevice, BluetoothDeviceManager deviceManager)
        {
            return FactoryImpl.CreateBluetoothDevice(deviceId, standartDevice, deviceManager);
        }

        internal static GattDeviceService CreateGattDeviceService(Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService gattDeviceService)
        {
            return FactoryImpl.CreateGattDeviceService(gattDeviceService);
        }
    }

    /// <summary>
    /// Chosen when the OS supports pairless connections; it builds the pairless device and service
    /// types.
    /// </summary>
    internal class FactoryCreatorsUpdate : IFactory
    {
        public BluetoothDevice CreateBluetoothDevice(string deviceId, IDeviceInformation standartDevice, BluetoothDeviceManager deviceManager)
        {
            return new BluetoothDevicePairless(deviceId, standartDevice, deviceManager);
        }

        public GattDeviceService CreateGattDeviceService(Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService gattDeviceService)
        {
            return new GattDeviceServicePairless(gattDeviceService);
        }
    }

    /// <summary>
    /// Chosen when pairless connection is not supported; it builds the paired device and service
    /// types.
    /// </summary>
    internal class FactoryPreCreatorsUpdate : IFactory
    {
        public BluetoothDevice CreateBluetoothDevice(string deviceId, IDeviceInformation standartDevice, BluetoothDeviceManager deviceManager)
        {
            return new BluetoothDevicePaired(deviceId, standartDevice, deviceManager);
        }

        public GattDeviceService CreateGattDeviceService(Windows.Devices.Bluetooth.GenericAttributeProfile.GattDeviceService gattDeviceService)
        {
            return new GattDeviceServicePaired(gattDeviceService);
        }
    }
}
