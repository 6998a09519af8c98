/*
 * Puts Windows device enumeration and pairing behind interfaces, so callers look up, pair and
 * unpair devices without using the platform DeviceInformation types directly.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using static Windows.Devices.Enumeration.DevicePairingKinds;

namespace QuareNex.Wrapper
{
    internal interface IDeviceInformation
    {
        string Id { get; }
        string Name { get; }

        IReadOnlyDictionary<string, object> Properties {  get; }

        bool IsPaired { get; }
        bool CanPair { get; }
    }

    internal interface IDeviceInformationWrapper
    {
        Task<List<IDeviceInformation>> FindAllAsync(string aqsFilter, IEnumerable<string> additionalProperties);
        /// <summary>
        /// Progress comes back through callbacks: actions for connecting and connected, plus a
        /// boolean pairing-progress action.
        /// </summary>
        Task PairAsync(IDeviceInformation nativeDevice, Action connected, Action connecting, Action<bool> pairingProgress);
        Task UnpairAsync(IDeviceInformation device);
    }
}
