/*
 * Holds the fixed description of one GATT characteristic: its name, the service definition that
 * owns it, its UUID, whether it is mandatory, and bit masks for required properties, recommended
 * properties and permissions. Service definitions build these in their Init methods and look them
 * up by UUID. The two comparison methods differ in how strict they are.
 */
using QuareNex.Generic;
using QuareNex.Wrapper;
using System;
using System.Text;

namespace QuareNex.Bluetooth.Definitions
{
    internal class BluetoothCharacteristicDefinition
    {
        const string Tag = "BluetoothCharacteristicDefinition";
        internal BluetoothServiceDefinition ServiceDefinition { get; set; }
        internal string Name { get; private set; }
        internal Guid Uuid { get; private set; }
        internal Boolean Mandatory { get; private set; }
        /// <summary>
        /// The masks are GattProperty or GattPermission values cast to int and may combine several
        /// flags, as in WriteWithoutResponse | Write. A value of 0 means no flags are set.
        /// </summary>
        internal Int32 MandatoryProperties { get; private set; }
        internal Int32 RecommendedProperties { get; private set; }
        internal Int32 Permissions { get; private set; }

        public BluetoothCharacteristicDefinition(string name, BluetoothServiceDefinition serviceDefinition, Guid uuid, bool mandatory, Int32 mandatoryProperties, Int32 recommendedProperties, Int32 permissions)
        {
            this.Name = name;
            this.ServiceDefinition = serviceDefinition;
            this.Uuid = uuid;
            this.Mandatory = mandatory;
            this.MandatoryProperties = mandatoryProperties;
            this.RecommendedProperties = recommendedProperties;
            this.Permissions = permissions;
        }

        /// <summary>
        /// Matches on UUID alone, so two definitions with different names or masks still match when
        /// their UUIDs agree.
        /// </summary>
        internal Boolean MatchesCharacteristic(BluetoothCharacteristicDefinition characteristic)
        {
            return this.Uuid.Equals(characteristic.Uuid);
        }

        public override String ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(String.Format("<{0}: ", GetType()));
            // ServiceDefinition must not be null here, since its ServiceName is read.
            builder.Append(String.Format(", serviceName={0}", ServiceDefinition.ServiceName));
            builder.Append(String.Format(", UUID={0}", Uuid.ToString()));
            builder.Append(String.Format(", isMandatory={0}", Mandatory));
            builder.Append(">");
            return builder.ToString();
        }


        /// <summary>
        /// Stricter than MatchesCharacteristic. The same instance is equal at once and null is
        /// never equal. Otherwise the name, UUID, mandatory flag and both property masks must all
        /// agree.
        /// </summary>
        public Boolean Equals(BluetoothCharacteristicDefinition characteristic)
        {
            if (this == characteristic)
            {
                return true;
            }

            if (characteristic == null)
            {
                return false;
            }

            if (Name != characteristic.Name && !Name.Equals(characteristic.Name))
            {
                return false;
            }

            if (!Uuid.Equals(characteristic.Uuid))
            {
                return false;
            }

            if (!Mandatory.Equals(characteristic.Mandatory))
            {
                return false;
            }

            if (!MandatoryProperties.Equals(characteristic.MandatoryProperties))
            {
                return false;
            }

            if (!RecommendedProperties.Equals(characteristic.RecommendedProperties))
            {
                return false;
            }

            return true;
        }
    }
}
