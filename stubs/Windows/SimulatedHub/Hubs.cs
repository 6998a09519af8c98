// Stand-in for the world the Bluetooth LE API sees: this machine's adapter and the hubs in range.
// Not a Windows API. SIMULATED_HUBS hubs are in range (default 1: "Sim Hub", then "Sim Hub 2", ...);
// SIMULATED_HUB_FACTORY_NAME=1 brings the first under the name a hub has from the factory.
// SIMULATED_HUB_PAIRING says whether Windows holds a pairing for them ("paired"), holds one the hub
// has forgotten ("stale"), or none (default: "none", or "button" for a hub that, once paired, connects
// only when its button is pressed). Each hub is published over .NET Remoting in the
// process that uses it, the first as "SimulatedHub", the n-th as "SimulatedHub<n>", so its sensors
// can be changed and its state read from outside. Events of the simulation run in order on one
// thread of their own, as radio events would.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;
using System.Threading;
using Windows.Devices.Enumeration;

namespace SimulatedHub
{
    public static class Hubs
    {
        public const ulong AdapterAddress = 0x001A7DDA7113;
        public const string AdapterId = @"\\?\USB#VID_0A5C&PID_21E8#5&2b1c1d3e&0&2#{92383b0e-f90e-4ac9-8d44-8c2d0d0ebda2}";

        private static readonly List<Hub> all = new List<Hub>();
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        internal static event Action Changed;

        static Hubs()
        {
            var pairing = Environment.GetEnvironmentVariable("SIMULATED_HUB_PAIRING") ?? "none";
            var count = int.TryParse(Environment.GetEnvironmentVariable("SIMULATED_HUBS"), out var parsed) ? parsed : 1;
            for (int n = 1; n <= count; n++)
            {
                var name = n == 1 && Environment.GetEnvironmentVariable("SIMULATED_HUB_FACTORY_NAME") == "1" ? "LPF2 Smart Hub 2 I/O" : n == 1 ? "Sim Hub" : "Sim Hub " + n;
                var hub = new Hub(0x9057A1B2C3D3 + (ulong)n, name) { IsPaired = pairing == "paired" || pairing == "stale", BondLost = pairing == "stale", ConnectsOnButton = pairing == "button" };
                all.Add(hub);
                RemotingServices.Marshal(hub, n == 1 ? "SimulatedHub" : "SimulatedHub" + n);
            }
            var thread = new Thread(() => { foreach (var action in queue.GetConsumingEnumerable()) action(); }) { IsBackground = true, Name = "SimulatedHub" };
            thread.Start();
        }

        internal static void Post(Action action)
        {
            queue.Add(() =>
            {
                try { action(); }
                catch (Exception exception) { Console.WriteLine("[SimulatedHub] " + exception); }
            });
        }

        internal static void RaiseChanged() => Post(() => Changed?.Invoke());

        internal static Hub Find(ulong address) => all.FirstOrDefault(h => h.Address == address);

        /// <summary>
        /// The hub an endpoint id ("BluetoothLE#BluetoothLE&lt;adapter&gt;-&lt;hub&gt;") or a
        /// service interface id ("...#{service}_&lt;hub&gt;#...") names.
        /// </summary>
        internal static Hub FromId(string id)
        {
            var match = Regex.Match(id ?? "", @"-((?:[0-9a-f]{2}:){5}[0-9a-f]{2})$|_([0-9a-f]{12})#", RegexOptions.IgnoreCase);
            if (!match.Success) return null;
            var hex = (match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value).Replace(":", "");
            return Find(Convert.ToUInt64(hex, 16));
        }

        internal static Guid ServiceUuidFromId(string id)
        {
            var match = Regex.Match(id ?? "", @"#\{([0-9a-f-]{36})\}_", RegexOptions.IgnoreCase);
            return match.Success ? new Guid(match.Groups[1].Value) : Guid.Empty;
        }

        private static string Colons(ulong address) => string.Join(":", Enumerable.Range(0, 6).Select(i => ((address >> (40 - 8 * i)) & 0xFF).ToString("x2")));

        internal static string EndpointId(Hub hub) => "BluetoothLE#BluetoothLE" + Colons(AdapterAddress) + "-" + Colons(hub.Address);

        internal static string ServiceInterfaceId(Hub hub, Guid service) =>
            @"\\?\BTHLEDevice#{" + service + "}_" + hub.Address.ToString("x12") + "#8&1f2e3d4c&0&0001#{6e3bb679-4372-40c8-9eaa-4509df260cd8}";

        internal static DeviceInformation EndpointInfo(Hub hub)
        {
            var properties = new Dictionary<string, object>
            {
                { "System.Devices.Aep.DeviceAddress", Colons(hub.Address) },
                { "System.Devices.Aep.IsConnected", hub.IsConnected },
            };
            return new DeviceInformation(EndpointId(hub), hub.Name, DeviceInformationKind.AssociationEndpoint, properties, hub);
        }

        /// <summary>
        /// Everything Windows can enumerate: the adapter, each hub in range as an association
        /// endpoint, and each paired hub's GATT service interfaces.
        /// </summary>
        internal static List<DeviceInformation> AllInfos()
        {
            var infos = new List<DeviceInformation> { new DeviceInformation(AdapterId, "Bluetooth adapter", DeviceInformationKind.DeviceInterface, new Dictionary<string, object>(), null) };
            foreach (var hub in all.ToList())
            {
                infos.Add(EndpointInfo(hub));
                if (hub.IsPaired)
                {
                    infos.AddRange(Hub.Table.Keys.Select(uuid => new DeviceInformation(ServiceInterfaceId(hub, uuid), hub.Name, DeviceInformationKind.DeviceInterface,
                        new Dictionary<string, object> { { "System.Devices.ContainerId", new Guid((int)(hub.Address >> 16), (short)hub.Address, 0, new byte[8]) } }, hub)));
                }
            }
            return infos;
        }

        /// <summary>
        /// The part of Windows' query syntax the project's selectors use: the adapter interface
        /// class, the GATT service interface class with its service GUID, the Bluetooth LE protocol.
        /// </summary>
        internal static bool Matches(DeviceInformation device, string aqsFilter)
        {
            var filter = aqsFilter.ToLowerInvariant();
            var id = device.Id.ToLowerInvariant();
            if (filter.Contains("92383b0e-f90e-4ac9-8d44-8c2d0d0ebda2"))
            {
                return id == AdapterId.ToLowerInvariant();
            }
            if (filter.Contains("system.deviceinterface.bluetooth.serviceguid"))
            {
                var service = Regex.Match(filter, @"serviceguid:=""\{([0-9a-f-]{36})\}""");
                return service.Success && id.StartsWith(@"\\?\bthledevice#{" + service.Groups[1].Value + "}");
            }
            if (filter.Contains("bb7bb05e-5972-42b5-94fc-76eaa7084d49"))
            {
                return device.Kind == DeviceInformationKind.AssociationEndpoint;
            }
            return false;
        }
    }
}
