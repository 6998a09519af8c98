// Stand-in for the serial-dongle SDK: QuareNex.Wrapper.QuareNex built on a serial BLE dongle
// (namespace QuareNex.Wrapper.BlueGigaDongle). The dongle is a device this machine lacks, so no
// SDK can be built on it: the constructor reports that, and the app falls back to the SDK host
// process as its own code does when the dongle cannot be used.
using System;

namespace QuareNex.Wrapper.BlueGigaDongle
{
    /// <summary>
    /// Thrown when no SDK can be built on the serial dongle.
    /// </summary>
    public class DongleNotAvailableException : Exception
    {
        public DongleNotAvailableException(string comPort)
            : base("No serial BLE dongle can be used on port '" + comPort + "' on this machine")
        {
        }
    }
}

namespace QuareNex.Wrapper
{
    /// <summary>
    /// The SDK over the serial dongle. It is never built here, so its members are never reached.
    /// </summary>
    public class QuareNex : IQuareNex, IDisposable
    {
        public QuareNex(string comPort, Action<Action> threadQActionAdder)
        {
            throw new BlueGigaDongle.DongleNotAvailableException(comPort);
        }

        public SDKStatus Status { get { throw new NotSupportedException(); } }

        public IDeviceManagerWrapper DeviceManagerWrapper { get { throw new NotSupportedException(); } }

        public IDeviceWrapper DeviceWrapper { get { throw new NotSupportedException(); } }

        public IServiceWrapper ServiceWrapper { get { throw new NotSupportedException(); } }

        public ILoggerWrapper LoggerWrapper { get { throw new NotSupportedException(); } }

        public void Dispose()
        {
        }
    }
}
