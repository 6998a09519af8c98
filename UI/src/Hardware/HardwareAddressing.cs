/*
 * Builds the fixed set of HardwarePort values for an addressing mode. By port gives the left and
 * right connectors of hubs One to Three, and by hub gives one Internal port per hub. The ports are
 * made with the two-argument HardwarePort constructor, so each looks up its devices through
 * SensorPanelsController.Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hardware
{
    public class HardwareAddressing
    {
        /// <summary>
        /// Addressing mode: how ports are addressed.
        /// </summary>
        public enum Mode
        {
            Unsupported = 0,
            ByPort      = 1,   // port numbers 
            ByHub       = 2,   // by hub
        };

        /// <summary>
        /// List all ports that can be addressed in the given mode.
        /// </summary>
        public static List<HardwarePort> ListOfAllHardwarePortsForAddressingMode(Mode mode)
        {
            // A new list is created on every call, so a caller may change it without affecting
            // later calls.
            var list = new List<HardwarePort>();
            // The order is hub One to Three with left before right;
            // SensorController.FirstAttachedService returns the first match in this order.
            if (mode == Mode.ByPort)
            {
                list.Add(new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Left));
                list.Add(new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Right));
                list.Add(new HardwarePort(HardwarePort.HardwarePortHub.Two, HardwarePort.HardwarePortHubConnectorSide.Left));
                list.Add(new HardwarePort(HardwarePort.HardwarePortHub.Two, HardwarePort.HardwarePortHubConnectorSide.Right));
                list.Add(new HardwarePort(HardwarePort.HardwarePortHub.Three, HardwarePort.HardwarePortHubConnectorSide.Left));
                list.Add(new HardwarePort(HardwarePort.HardwarePortHub.Three, HardwarePort.HardwarePortHubConnectorSide.Right));
            }
            else if (mode == Mode.ByHub)
            {
                list.Add(new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Internal));
                list.Add(new HardwarePort(HardwarePort.HardwarePortHub.Two, HardwarePort.HardwarePortHubConnectorSide.Internal));
                list.Add(new HardwarePort(HardwarePort.HardwarePortHub.Three, HardwarePort.HardwarePortHubConnectorSide.Internal));
            }

            // Unsupported, or any value other than the two handled modes, leaves the list empty;
            // the empty list is still returned, not null, and a warning is logged.
            if (list.Count == 0)
            {
                Debug.LogWarning(string.Format("No HardwarePorts for mode {0}", mode));
            }

            return list;
        }
    }
}
