/*
 * Keeps a motion sensor's latest Count and Distance. A full service snapshot refreshes both
 * through UpdateServiceData. DidUpdateCount and DidUpdateDistance each handle one host event: each
 * stores its new value, then tells every registered ILEGOMotionSensorDelegate the old and new
 * value.
 */
using System.Collections.Generic;

namespace ZenvaRio
{
    /// <summary>
    /// Motion (distance) sensor: the distance it sees and its count of detections.
    /// </summary>
    public class LEGOMotionSensor : LEGOService
    {
        public float Distance { get; private set; }

        public int Count { get; private set; }

        public LEGOMotionSensor(JSONNode jsonData, ILEGODevice legoDevice) : base(jsonData, legoDevice)
        {
        }

        public override void UpdateServiceData(JSONNode jsonData)
        {
            base.UpdateServiceData(jsonData);

            Dictionary<string, JSONNode> jsonDictionary = jsonData.GetDictionary();
            // Without a ServiceData entry, both properties keep what they held, which is 0 before
            // any data arrives.
            if (jsonDictionary.ContainsKey("ServiceData"))
            {
                Dictionary<string, JSONNode> serviceData = jsonDictionary["ServiceData"].GetDictionary();
                Count = JSONNodeUtil.GetNode("Count", serviceData).GetInt();
                Distance = JSONNodeUtil.GetNode("Distance", serviceData).GetFloat();
            }
        }

        /// <summary>
        /// The count event carries only the new count; the stored one is passed as the old.
        /// </summary>
        internal void DidUpdateCount(JSONNode jsonData)
        {
            int newCount = JSONNodeUtil.GetNode("Count", jsonData.GetDictionary()).GetInt();
            // The old value is captured before the overwrite. For example, a stored 3 and an event
            // Count of 5 give delegates (3, 5), and Count already reads 5 while they run.
            int oldCount = Count;
            Count = newCount;

            _delegates.OfType<ILEGOMotionSensorDelegate>().ForEach(serviceDelegate => {
                serviceDelegate.DidUpdateCount(this, oldCount, newCount);
            });
        }

        internal void DidUpdateDistance(JSONNode jsonData)
        {
            // The distance event carries its value under NewDistance, not Distance.
            float newDistance = JSONNodeUtil.GetNode("NewDistance", jsonData.GetDictionary()).GetFloat();
            float oldDistance = Distance;
            Distance = newDistance;

            _delegates.OfType<ILEGOMotionSensorDelegate>().ForEach(serviceDelegate => {
                serviceDelegate.DidUpdateDistance(this, oldDistance, newDistance);
            });
        }
    }
}
