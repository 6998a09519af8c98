/*
 * Extends the wrapper with disposal, manager callbacks, and device and service lookup by string
 * IDs.
 */
using System;
using QuareNex.Interfaces;

namespace QuareNex.Wrapper
{
    public interface IDeviceManagerWrapperImpl : IDeviceManagerWrapper, IDisposable, IDeviceManagerDelegate
    {
        IDevice FindDevice(string deviceID);
        IService FindService(string deviceID, string connectID);
    }
}
