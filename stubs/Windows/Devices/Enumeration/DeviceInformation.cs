// Stand-in for Windows.Devices.Enumeration (WinRT): device lookup, watchers and pairing over the
// simulated world of SimulatedHub.Hubs (one Bluetooth adapter, the hubs in range, and for paired
// hubs the GATT service interfaces Windows lists for them).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Hub = SimulatedHub.Hub;
using Hubs = SimulatedHub.Hubs;

namespace Windows.Devices.Enumeration
{
    public enum DeviceInformationKind { Unknown, DeviceInterface, DeviceContainer, Device, DeviceInterfaceClass, AssociationEndpoint, AssociationEndpointContainer, AssociationEndpointService }

    [Flags]
    public enum DevicePairingKinds { None = 0, ConfirmOnly = 1, DisplayPin = 2, ProvidePin = 4, ConfirmPinMatch = 8 }

    public enum DevicePairingProtectionLevel { Default, None, Encryption, EncryptionAndAuthentication }

    public enum DevicePairingResultStatus { Paired, NotReadyToPair, NotPaired, AlreadyPaired, ConnectionRejected, Failed = 19 }

    public enum DeviceUnpairingResultStatus { Unpaired, AlreadyUnpaired, OperationAlreadyInProgress, AccessDenied, Failed }

    public partial class DeviceInformation
    {
        private readonly Dictionary<string, object> properties;

        public string Id { get; private set; }
        public string Name { get; private set; }
        public DeviceInformationKind Kind { get; private set; }
        public IReadOnlyDictionary<string, object> Properties => properties;
        public DeviceInformationPairing Pairing { get; private set; }

        internal DeviceInformation(string id, string name, DeviceInformationKind kind, Dictionary<string, object> properties, Hub hub)
        {
            Id = id;
            Name = name;
            Kind = kind;
            this.properties = properties;
            Pairing = new DeviceInformationPairing(hub);
        }

        public void Update(DeviceInformationUpdate update)
        {
            foreach (var pair in update.Properties)
            {
                properties[pair.Key] = pair.Value;
            }
            if (update.Properties.ContainsKey("System.ItemNameDisplay"))
            {
                Name = (string)update.Properties["System.ItemNameDisplay"];
            }
        }

        public static Task<IReadOnlyList<DeviceInformation>> FindAllAsync(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            return Task.FromResult(Matching(aqsFilter));
        }

        public static Task<DeviceInformation> CreateFromIdAsync(string deviceId)
        {
            return Task.FromResult(Hubs.AllInfos().FirstOrDefault(d => d.Id == deviceId));
        }

        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            return new DeviceWatcher(aqsFilter);
        }

        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties, DeviceInformationKind kind)
        {
            return new DeviceWatcher(aqsFilter);
        }

        internal static IReadOnlyList<DeviceInformation> Matching(string aqsFilter)
        {
            return Hubs.AllInfos().Where(d => Hubs.Matches(d, aqsFilter)).ToList();
        }
    }

    public partial class DeviceInformationUpdate
    {
        public string Id { get; internal set; }
        public IReadOnlyDictionary<string, object> Properties { get; internal set; }
    }

    public partial class DeviceInformationPairing
    {
        private readonly Hub hub;

        internal DeviceInformationPairing(Hub hub)
        {
            this.hub = hub;
        }

        public bool IsPaired => hub != null && hub.IsPaired;

        public bool CanPair => hub != null;

        public Task<DevicePairingResult> PairAsync(DevicePairingProtectionLevel minProtectionLevel)
        {
            hub.Pair();
            return Task.FromResult(new DevicePairingResult { Status = DevicePairingResultStatus.Paired, ProtectionLevelUsed = minProtectionLevel });
        }

        public Task<DeviceUnpairingResult> UnpairAsync()
        {
            var status = hub.IsPaired ? DeviceUnpairingResultStatus.Unpaired : DeviceUnpairingResultStatus.AlreadyUnpaired;
            hub.Unpair();
            return Task.FromResult(new DeviceUnpairingResult { Status = status });
        }
    }

    public partial class DevicePairingResult
    {
        public DevicePairingResultStatus Status { get; internal set; }
        public DevicePairingProtectionLevel ProtectionLevelUsed { get; internal set; }
    }

    public partial class DeviceUnpairingResult
    {
        public DeviceUnpairingResultStatus Status { get; internal set; }
    }

    /// <summary>
    /// Reports the devices matching its filter (Added) and, while started, every later change of
    /// the simulated world: Added, Updated (a new name) or Removed.
    /// </summary>
    public partial class DeviceWatcher
    {
        private readonly string aqsFilter;
        private readonly Dictionary<string, string> known = new Dictionary<string, string>();

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;

        private bool stopped;

        internal DeviceWatcher(string aqsFilter)
        {
            this.aqsFilter = aqsFilter;
        }

        public void Start()
        {
            stopped = false;
            Hubs.Changed += Refresh;
            Hubs.Post(Refresh);
        }

        public void Stop()
        {
            Hubs.Changed -= Refresh;
            stopped = true;
        }

        // Runs on the simulation's thread.
        private void Refresh()
        {
            if (stopped) return;
            var now = DeviceInformation.Matching(aqsFilter);
            foreach (var device in now)
            {
                string name;
                if (!known.TryGetValue(device.Id, out name))
                {
                    known[device.Id] = device.Name;
                    Added?.Invoke(this, device);
                }
                else if (name != device.Name)
                {
                    known[device.Id] = device.Name;
                    Updated?.Invoke(this, new DeviceInformationUpdate { Id = device.Id, Properties = new Dictionary<string, object> { { "System.ItemNameDisplay", device.Name } } });
                }
            }
            foreach (var id in known.Keys.Where(id => now.All(d => d.Id != id)).ToList())
            {
                known.Remove(id);
                Removed?.Invoke(this, new DeviceInformationUpdate { Id = id, Properties = new Dictionary<string, object>() });
            }
        }
    }
}
