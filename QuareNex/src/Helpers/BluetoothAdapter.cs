/*
 * Describes a Bluetooth radio from a device interface id. FromIdAsync loads three radio device
 * properties (address, LMP supported features, LMP version) and decodes them into fields. It then
 * picks the first Bluetooth-kind radio from the Radios API. A missing or null property leaves its
 * default of 0 or false. A separate static property asks LegacyBluetoothRadio whether BLE is
 * available. Dispose only drops the held references.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Devices.Enumeration.Pnp;
using Windows.Devices.Radios;
using QuareNex.Generic;
using System.Security.Cryptography.X509Certificates;
using Windows.Devices.Bluetooth;

namespace QuareNex.Helpers
{
    public class BluetoothAdapter : IDisposable
    {
        private const string Tag = "BluetoothAdapter";

        private PnpObject deviceObject = null;
        private Radio btRadio = null;

        private ulong btAddr = 0;
        private byte lmpVersion = 0;
        private bool isBluetoothLESupported = false;

        /// <summary>
        /// Each key is a property-set GUID plus a property id. A key must be in the request list of
        /// CreateFromIdAsync before Properties can contain it.
        /// </summary>
        private const string DEVPKEY_Bluetooth_RadioAddress = "{A92F26CA-EDA7-4B1D-9DB2-27B68AA5A2EB} 1";
        private const string DEVPKEY_Bluetooth_RadioLmpSupportedFeatures = "{A92F26CA-EDA7-4B1D-9DB2-27B68AA5A2EB} 3";
        private const string DEVPKEY_Bluetooth_RadioLmpVersion = "{A92F26CA-EDA7-4B1D-9DB2-27B68AA5A2EB} 4";

        private bool disposed = false;

        public static async Task<BluetoothAdapter> FromIdAsync(string deviceId)
        {
            var adapter = new BluetoothAdapter();

            // The three Populate calls below only read what this request returned, so they must
            // run after it.
            adapter.deviceObject = await PnpObject.CreateFromIdAsync(PnpObjectType.DeviceInterface, deviceId, new string[] { DEVPKEY_Bluetooth_RadioAddress,  DEVPKEY_Bluetooth_RadioLmpSupportedFeatures, DEVPKEY_Bluetooth_RadioLmpVersion });

            adapter.PopulateBluetoothAddress();
            adapter.PopulateLeSupport();
            adapter.PopulateRadioVersion();

            var bluetoothRadios = await Windows.Devices.Radios.Radio.GetRadiosAsync();
            SdkLogger.I(Tag, string.Format("[FromIdAsync] #radios = {0}", bluetoothRadios.Count));

            foreach (var radio in bluetoothRadios)
            {
                SdkLogger.I(Tag, string.Format("[FromIdAsync] Radio info Kind = '{0}'  Name = '{1}'  State = '{2}'", radio.Kind, radio.Name, radio.State));
            }

            // The query is deferred, so Count() and the foreach below each enumerate
            // bluetoothRadios again.
            var adapters = from Windows.Devices.Radios.Radio radio in bluetoothRadios
                           where radio.Kind.Equals(RadioKind.Bluetooth)
                           select radio;

            adapter.btRadio = null;
            SdkLogger.I(Tag, string.Format("[FromIdAsync] Populating Bluetooth Radio into adapter. # BT Adapters found = {0}", adapters.Count()));

            // The first non-null match wins; if there is none, btRadio stays null and the adapter
            // is still returned.
            foreach (var bluetoothRadio in adapters)
            {
                if (bluetoothRadio != null)
                {
                    SdkLogger.I(Tag, string.Format("[FromIdAsync] Bluetooth Radio {0} is ready. Kind = {1}", bluetoothRadio.Name, bluetoothRadio.Kind));
                    adapter.btRadio = bluetoothRadio;
                    break;
                } else
                {
                    SdkLogger.I(Tag, string.Format("[FromIdAsync] Bluetooth Radio {0} is null", ""));
                }
            }
            return adapter;
        }

        private void PopulateRadioVersion()
        {
            object val;
            if (deviceObject.Properties.TryGetValue(DEVPKEY_Bluetooth_RadioLmpVersion, out val))
            {
                if (val != null)
                {
                    // Unboxing needs the stored value to be exactly a byte; any other type throws
                    // InvalidCastException out of FromIdAsync.
                    lmpVersion = (byte)val;
                }
            }
        }

        private void PopulateLeSupport()
        {
            object val;
            if (deviceObject.Properties.TryGetValue(DEVPKEY_Bluetooth_RadioLmpSupportedFeatures, out val))
            {
                if (val != null)
                {
                    // Like the other unboxing casts, this throws if the stored value is not
                    // exactly a ulong.
                    ulong lmpFeatures = (ulong)val;
                    // Bit 38 of the feature mask is read as the LE flag; for example, a mask of
                    // 0x4000000000 yields 1 and sets isBluetoothLESupported.
                    var leSupportedBit = GetBit(lmpFeatures, 38);
                    if (leSupportedBit != 0UL)
                    {
                        isBluetoothLESupported = true;
                    }
                }
            }
        }

        private void PopulateBluetoothAddress()
        {
            object val;
            if (deviceObject.Properties.TryGetValue(DEVPKEY_Bluetooth_RadioAddress, out val))
            {
                if (val != null)
                {
                    btAddr = (ulong)val;
                }
            }
        }

        private static UInt64 GetBit(UInt64 field, int offset)
        {
            // Shifting right moves the wanted bit to position 0 and the mask keeps only it; for
            // example, field 0x4000000000 with offset 38 gives 1.
            UInt64 bit = (field >> offset) & 0x1UL;
            return bit;
        }

        public static string GetDeviceSelector()
        {
            // This is an AQS filter on a device interface class GUID, for use with device
            // enumeration whose ids are then passed to FromIdAsync.
            return "System.Devices.InterfaceClassGuid:=\"{92383b0e-f90e-4ac9-8d44-8c2d0d0ebda2}\"";
        }

        public UInt64 BluetoothAddress { get { return btAddr;  } }

        public bool IsBluetoothLESupported { get { return isBluetoothLESupported; } }

        public byte RadioVersion { get { return lmpVersion;  } }

        public Windows.Devices.Radios.Radio BluetoothRadio { get { return btRadio; } }

        /// <summary>
        /// This is static and does not use the instance fields; a null radio or any exception
        /// yields false and is logged.
        /// </summary>
        public static bool IsBLESupportedViaDongleAndTurnedOn
        {
            get
            {
				try
				{
					var radio = LegacyBluetoothRadio.BluetoothRadio.GetFirstRadio();
					if (radio != null)
					{
						SdkLogger.I(Tag, "[IsBLESupportedViaDongleAndTurnedOn] Radio is welldefined, now investigating...");
						return radio.IsBLESupportedViaDongleAndTurnedOn();
					} else
					{
						SdkLogger.I(Tag, "[IsBLESupportedViaDongleAndTurnedOn] Radio is null");
						return false;
					}
				}

				catch (Exception ex)
				{
					SdkLogger.I(Tag, string.Format("[IsBLESupportedViaDongleAndTurnedOn] Exception caught {0}", ex));

					return false;
				}
			}
        }


        /// <summary>
        /// The disposed flag makes repeated calls do nothing; no unmanaged resources are released,
        /// only references are cleared.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    deviceObject = null;
                    btRadio = null;
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
