// Stand-in for Windows.Devices.Enumeration.Pnp (WinRT): the Bluetooth adapter's PnP properties
// (radio address, LMP features with the LE bit, LMP version 4.0).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.Devices.Enumeration.Pnp
{
    public enum PnpObjectType { Unknown, DeviceInterface, DeviceContainer, Device, DeviceInterfaceClass }

    public partial class PnpObject
    {
        public IReadOnlyDictionary<string, object> Properties { get; private set; }

        public static Task<PnpObject> CreateFromIdAsync(PnpObjectType type, string id, IEnumerable<string> requestedProperties)
        {
            var all = new Dictionary<string, object>();
            if (id == SimulatedHub.Hubs.AdapterId)
            {
                all["{A92F26CA-EDA7-4B1D-9DB2-27B68AA5A2EB} 1"] = SimulatedHub.Hubs.AdapterAddress;
                all["{A92F26CA-EDA7-4B1D-9DB2-27B68AA5A2EB} 3"] = 1UL << 38;
                all["{A92F26CA-EDA7-4B1D-9DB2-27B68AA5A2EB} 4"] = (byte)6;
            }
            var properties = new Dictionary<string, object>();
            foreach (var key in requestedProperties)
            {
                if (all.ContainsKey(key)) properties[key] = all[key];
            }
            return Task.FromResult(new PnpObject { Properties = properties });
        }
    }
}
