/*
 * Keeps a tilt sensor's Direction, Angle and Crash. UpdateServiceData fills all three from a full
 * ServiceData snapshot. Each DidUpdate method handles one host event, replaces just its own value,
 * then passes the old and new values to every registered ILEGOTiltSensorDelegate. Angle and Crash
 * are read-only objects built from a node of axis values, and every update builds a fresh one, so
 * the old object handed to delegates still holds the earlier readings.
 */
using System.Collections.Generic;

namespace ZenvaRio
{
    /// <summary>
    /// Tilt sensor: the direction it leans to, its angle and its crash (bump) counts, each
    /// reported by its own host event.
    /// </summary>
    public class LEGOTiltSensor : LEGOService
    {
        /// <summary>
        /// Until the first snapshot or event, Direction reads LETiltSensorDirectionNeutral (0), and
        /// Angle and Crash are null.
        /// </summary>
        public LETiltSensorDirection Direction { get; private set; }

        public LEGOTiltSensorAngle Angle { get; private set; }

        public LEGOTiltSensorCrash Crash { get; private set; }

        public LEGOTiltSensor(JSONNode jsonData, ILEGODevice legoDevice) : base(jsonData, legoDevice)
        {
        }

        public override void UpdateServiceData(JSONNode jsonData)
        {
            base.UpdateServiceData(jsonData);

            Dictionary<string, JSONNode> jsonDictionary = jsonData.GetDictionary();
            // A node without ServiceData leaves all three values as they were.
            if (jsonDictionary.ContainsKey("ServiceData"))
            {
                Dictionary<string, JSONNode> serviceData = jsonDictionary["ServiceData"].GetDictionary();
                // The cast accepts any integer: 4 gives LETiltSensorDirectionForward, while a
                // number above 5 becomes an unnamed enum value.
                Direction = (LETiltSensorDirection)JSONNodeUtil.GetNode("TiltSensorDirection", serviceData).GetInt();
                Angle = new LEGOTiltSensorAngle(JSONNodeUtil.GetNode("Angle", serviceData));
                Crash = new LEGOTiltSensorCrash(JSONNodeUtil.GetNode("Crash", serviceData));
            }
        }

        internal void DidUpdateDirection(JSONNode jsonData)
        {
            var newDirection = (LETiltSensorDirection)JSONNodeUtil.GetNode("NewDirection", jsonData.GetDictionary()).GetInt();
            var oldDirection = Direction;
            Direction = newDirection;

            // Only delegates that implement ILEGOTiltSensorDelegate are called; other delegates on
            // the service are skipped.
            _delegates.OfType<ILEGOTiltSensorDelegate>().ForEach(serviceDelegate => {
                serviceDelegate.DidUpdateDirection(this, oldDirection, newDirection);
            });
        }

        internal void DidUpdateAngle(JSONNode jsonData)
        {
            // The event carries a whole NewAngle node with X and Y, which becomes a new object
            // instead of changing the stored one.
            var newAngle = new LEGOTiltSensorAngle(JSONNodeUtil.GetNode("NewAngle", jsonData.GetDictionary()));
            var oldAngle = Angle;
            Angle = newAngle;

            _delegates.OfType<ILEGOTiltSensorDelegate>().ForEach(serviceDelegate => {
                serviceDelegate.DidUpdateAngle(this, oldAngle, newAngle);
            });
        }

        internal void DidUpdateCrash(JSONNode jsonData)
        {
            // The crash event follows the same pattern, reading from NewCrash with X, Y and Z.
            var newCrash = new LEGOTiltSensorCrash(JSONNodeUtil.GetNode("NewCrash", jsonData.GetDictionary()));
            var oldCrash = Crash;
            Crash = newCrash;

            _delegates.OfType<ILEGOTiltSensorDelegate>().ForEach(serviceDelegate => {
                serviceDelegate.DidUpdateCrash(this, oldCrash, newCrash);
            });
        }

        /// <summary>
        /// In the order of the SDK's TiltSensorDirection, which the host sends as its number.
        /// </summary>
        public enum LETiltSensorDirection
        {
            LETiltSensorDirectionNeutral,
            LETiltSensorDirectionBackward,
            LETiltSensorDirectionRight,
            LETiltSensorDirectionLeft,
            LETiltSensorDirectionForward,
            LETiltSensorDirectionUnknown
        }

        /// <summary>
        /// Holds two tilt axes. The values are fixed once built, since the setters are private, and
        /// only code in this assembly can construct one.
        /// </summary>
        public class LEGOTiltSensorAngle
        {
            public float X { get; private set; }
            public float Y { get; private set; }

            internal LEGOTiltSensorAngle(JSONNode jsonData)
            {
                Dictionary<string, JSONNode> axes = jsonData.GetDictionary();
                X = JSONNodeUtil.GetNode("X", axes).GetFloat();
                Y = JSONNodeUtil.GetNode("Y", axes).GetFloat();
            }
        }

        /// <summary>
        /// Holds per-axis crash values for X, Y and Z, read once from the node and fixed
        /// afterwards.
        /// </summary>
        public class LEGOTiltSensorCrash
        {
            public float X { get; private set; }
            public float Y { get; private set; }
            public float Z { get; private set; }

            internal LEGOTiltSensorCrash(JSONNode jsonData)
            {
                Dictionary<string, JSONNode> axes = jsonData.GetDictionary();
                X = JSONNodeUtil.GetNode("X", axes).GetFloat();
                Y = JSONNodeUtil.GetNode("Y", axes).GetFloat();
                Z = JSONNodeUtil.GetNode("Z", axes).GetFloat();
            }
        }
    }

    /// <summary>
    /// An implementer must supply all three callbacks. Each receives the sensor and the values
    /// before and after the change, and runs after the sensor's property already holds the new
    /// value.
    /// </summary>
    public interface ILEGOTiltSensorDelegate : ILEGOServiceDelegate
    {
        void DidUpdateDirection(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LETiltSensorDirection oldDirection, LEGOTiltSensor.LETiltSensorDirection newDirection);
        void DidUpdateAngle(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LEGOTiltSensorAngle oldAngle, LEGOTiltSensor.LEGOTiltSensorAngle newAngle);
        void DidUpdateCrash(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LEGOTiltSensorCrash oldCrash, LEGOTiltSensor.LEGOTiltSensorCrash newCrash);
    }
}
