// Stand-in for Windows.Devices.Radios (WinRT): this machine has one Bluetooth radio, switched on;
// SIMULATED_BLUETOOTH=off switches it off, SIMULATED_BLUETOOTH=none takes it away.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.Devices.Radios
{
    public enum RadioKind { Other, WiFi, MobileBroadband, Bluetooth, FM }

    public enum RadioState { Unknown, On, Off, Disabled }

    public partial class Radio
    {
        public RadioKind Kind { get; private set; }
        public string Name { get; private set; }
        public RadioState State { get; private set; }

        public static Task<IReadOnlyList<Radio>> GetRadiosAsync()
        {
            var setting = System.Environment.GetEnvironmentVariable("SIMULATED_BLUETOOTH");
            IReadOnlyList<Radio> radios = setting == "none" ? new List<Radio>()
                : new List<Radio> { new Radio { Kind = RadioKind.Bluetooth, Name = "Bluetooth", State = setting == "off" ? RadioState.Off : RadioState.On } };
            return Task.FromResult(radios);
        }
    }
}
