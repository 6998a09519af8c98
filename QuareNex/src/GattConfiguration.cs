/*
 * Holds the process-wide GATT service wrapper and device-information wrapper, both starting as the
 * platform implementations. The two can be swapped together through ChangeConfiguration and put
 * back with ResetConfiguration. No synchronization is done, and setting null is not rejected.
 */
namespace QuareNex
{
    using QuareNex.Wrapper;

    internal static class GattConfiguration
    {
        private static IGattDeviceServiceWrapper _gattDeviceServiceWrapper = new QuareNex.Wrapper.GattDeviceServiceWrapper();

        public static IGattDeviceServiceWrapper GattDeviceServiceWrapper { get => _gattDeviceServiceWrapper; set => _gattDeviceServiceWrapper = value; }

        private static IDeviceInformationWrapper _deviceInformationWrapper = new DalriNia.Wrapper.DeviceInformationWrapper();

        public static IDeviceInformationWrapper DeviceInformationWrapper { get => _deviceInformationWrapper; set => _deviceInformationWrapper = value; }

        /// <summary>
        /// Both wrappers are replaced in one call. A null argument is stored as is and only fails
        /// later, when the wrapper is used.
        /// </summary>
        public static void ChangeConfiguration(IGattDeviceServiceWrapper gattDeviceServiceWrapper, IDeviceInformationWrapper deviceInformationWrapper)
        {
            GattDeviceServiceWrapper = gattDeviceServiceWrapper;
            DeviceInformationWrapper = deviceInformationWrapper;
        }

        /// <summary>
        /// Fresh default instances are created, so wrappers set before a ChangeConfiguration call
        /// are not brought back.
        /// </summary>
        public static void ResetConfiguration()
        {
            GattDeviceServiceWrapper = new QuareNex.Wrapper.GattDeviceServiceWrapper();
            DeviceInformationWrapper = new DalriNia.Wrapper.DeviceInformationWrapper();
        }
    }
}
