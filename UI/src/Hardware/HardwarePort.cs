using Newtonsoft.Json;
using System;
using UI;
using UI.Panels;
using UnityEngine;
using Utils;

namespace Hardware
{
    /// <summary>
    /// Identifies a port by value: two instances are equal when Hub and ConnectorSide match,
    /// whatever connection center they use.
    /// </summary>
    public class HardwarePort
    {
        /// <summary>
        /// Hubs are battery-powered smart hubs, containing a processor and
        /// the sensor/motor devices, which the SDK calls 'services'.
        /// </summary>
        public enum HardwarePortHub
        {
            One = 1,
            Two = 2,
            Three = 3
        }

        /// <summary>
        /// Which of the ports on a smart hub is being considered when asking whether
        /// a device has been plugged in.
        /// </summary>
        public enum HardwarePortHubConnectorSide
        {
            /// <summary>
            /// These values are compared to the SDK's HubIndex and written to saved files, so they
            /// must not be renumbered.
            /// </summary>
            Left     = 0,
            Right    = 1,
            Internal = 2,
        };

        /// <summary>
        /// The port labels shown on the hub panel: port One is the left connector, port Two the
        /// right one.
        /// </summary>
        public static class PortLabel
        {
            public const HardwarePortHubConnectorSide One = HardwarePortHubConnectorSide.Left;
            public const HardwarePortHubConnectorSide Two = HardwarePortHubConnectorSide.Right;
        }

        /// <summary>
        /// Which part of hardware do you want to address? <see cref="HardwarePortHub"/>
        /// </summary>
        public HardwarePortHub Hub { get; set; }

        /// <summary>
        /// Which connector on this hub do you want to consider? <see cref="HardwarePortHubConnectorSide"/>
        /// </summary>
        public HardwarePortHubConnectorSide ConnectorSide { get; set; }

        IConnectionCenter connectionCenter;

        /// <summary>
        /// This object abstracts a hub connector from the actual devices (motors and sensors) attached.
        /// </summary>
        /// <param name="hub"></param>
        /// <param name="side"></param>
        public HardwarePort(HardwarePort.HardwarePortHub hub, HardwarePortHubConnectorSide side)
        {
            // Uses the sensor panel singleton as the connection center; the other constructor
            // takes one explicitly.
            Initialize(hub, side, SensorPanelsController.Instance);
        }

        public HardwarePort(HardwarePort.HardwarePortHub hub, HardwarePort.HardwarePortHubConnectorSide side, UI.Panels.IConnectionCenter connCenter)
        {
            Initialize(hub, side, connCenter);
        }

        private void Initialize(HardwarePort.HardwarePortHub hub, HardwarePort.HardwarePortHubConnectorSide side, UI.Panels.IConnectionCenter connCenter)
        {
            Hub = hub;
            ConnectorSide = side;
            connectionCenter = connCenter;
        }

        /// <summary>
        /// Has a service been connected to the port represented by this HardwarePort?
        /// </summary>
        public bool HasServiceConnected(ZenvaRio.ILEGOService service)
        {
            ZenvaRio.ILEGODevice dev = AttachedHub();
            if(dev != null)
            {
                foreach (ZenvaRio.ILEGOService s in dev.Services)
                {
                    if (s.Equals(service))
                    {
                        // HubIndex is parsed as an integer, so a non-numeric value throws
                        // FormatException here.
                        int port = int.Parse(s.ConnectInfo.HubIndex);
                        if (port == (int)ConnectorSide)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Establish which service (sensor) is attached at a 'port', or return null if there
        /// is no service at the specified port.
        /// </summary>
        public ZenvaRio.LEGOService AttachedService()
        {
            ZenvaRio.ILEGODevice dev = AttachedHub();
            if (dev != null)
            {
                foreach (ZenvaRio.LEGOService s in dev.Services)
                {
                    if(int.Parse(s.ConnectInfo.HubIndex) == (int)ConnectorSide)
                        return s;
                }
            }
            return null;
        }

        public ZenvaRio.LEGOMotor AttachedMotor()
        {
            return AttachedService() as ZenvaRio.LEGOMotor;
        }

        public ZenvaRio.ILEGODevice AttachedHub()
        {
            // Hub values map to device indices 0 to 2; any other value such as 0 from
            // ReadPortObject's default looks up index 100.
            int hi = 100;
            switch (Hub)
            {
                case HardwarePort.HardwarePortHub.One:
                    hi = 0;
                    break;
                case HardwarePortHub.Two:
                    hi = 1;
                    break;
                case HardwarePortHub.Three:
                    hi = 2;
                    break;

                default:
                    break;
            }

            if (connectionCenter == null)
            {
                return null;
            }

            return connectionCenter.GetDeviceAtHubIndex(hi);
        }

        public override int GetHashCode()
        {
            // XOR of small enum values collides, for example Hub One with Left and Hub Three with
            // Right... both hash to 1 and 1, acceptable because Equals compares both fields.
            return (int)Hub ^ (int)ConnectorSide;
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            HardwarePort hp = obj as HardwarePort;
            if ((object)hp == null)
            {
                return false;
            }

            return (Hub == hp.Hub) && (ConnectorSide == hp.ConnectorSide);
        }

        public bool Equals(HardwarePort p)
        {
            // If parameter is null, return false.
            if ((object)p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (Hub == p.Hub) && (ConnectorSide == p.ConnectorSide);
        }

        /// <summary>
        /// Uses object casts so the null checks do not call this operator again.
        /// </summary>
        public static bool operator ==(HardwarePort a, HardwarePort b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Hub == b.Hub && a.ConnectorSide == b.ConnectorSide;
        }

        //     operator!= must also be overloaded when == is overloaded
        public static bool operator !=(HardwarePort a, HardwarePort b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            string descr = string.Format("<{0}: ", GetType().Name);
            descr = descr + string.Format("this.hub = {0}", Hub.ToString());
            descr = descr + string.Format("this.connectorSide={0}", ConnectorSide.ToString());
            descr = descr + ">";
            return descr;
        }

        public void ToJson(JsonWriter writer)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("PortNumber");
            writer.WriteValue((int)Hub);

            writer.WritePropertyName("ConnectorSide");
            writer.WriteValue((int)ConnectorSide);

            writer.WriteEndObject();
        }

        public static HardwarePort ReadPortObject(JsonReader reader)
        {
            // Hub starts as 0, not a defined hub, so a port object without "PortNumber" never
            // matches a device.
            var port = new HardwarePort(0, HardwarePortHubConnectorSide.Left);
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "PortNumber")
                {
                    if (reader.Read())
                    {
                        var pn = 0;
                        if (int.TryParse(reader.Value.ToString(), out pn))
                            port.Hub = (HardwarePortHub)pn;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "ConnectorSide")
                {
                    if (reader.Read())
                    {
                        var cs = 0;
                        if (int.TryParse(reader.Value.ToString(), out cs))
                            port.ConnectorSide = (HardwarePortHubConnectorSide)cs;
                    }
                }

                // Checked outside the else-if chain, but still returns only at the end of this
                // port object since it contains no nested objects.
                if (reader.TokenType == JsonToken.EndObject)
                {
                    return port;
                }
            }

            return port;
        }
    }
}
