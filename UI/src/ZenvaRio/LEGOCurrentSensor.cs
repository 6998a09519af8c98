/*
 * Keeps a current sensor's latest milliamp reading. The reading is filled from full service
 * snapshots and from single-value updates, and the single-value updates are also forwarded to
 * registered current-sensor delegates.
 */
using System.Collections.Generic;

namespace ZenvaRio {
    public class LEGOCurrentSensor : LEGOService {

        public float MilliAmp { get; private set; }

        public LEGOCurrentSensor(JSONNode jsonData, ILEGODevice legoDevice)
            : base(jsonData, legoDevice) {
        }

        public override void UpdateServiceData(JSONNode jsonData) {
            base.UpdateServiceData(jsonData);

            Dictionary<string, JSONNode> jsonDictionary = jsonData.GetDictionary();

            // Sensor values
            if (jsonDictionary.ContainsKey("ServiceData")) {
                Dictionary<string, JSONNode> serviceData = jsonDictionary["ServiceData"].GetDictionary();
                
                // Only snapshots that contain a ServiceData entry change MilliAmp; other snapshots
                // keep the previous value.
                MilliAmp = JSONNodeUtil.GetNode("MilliAmp", serviceData).GetFloat();
            }
        }

        /// <summary>
        /// Here MilliAmp is read from the top level of the payload, and delegates receive the value
        /// from before and after the update, e.g. 120 then 135.
        /// </summary>
        internal void DidUpdateMilliAmp(JSONNode jsonData) {
            Dictionary<string, JSONNode> jsonDictionary = jsonData.GetDictionary();
            float mAmp = JSONNodeUtil.GetNode("MilliAmp", jsonDictionary).GetFloat();
            float oldValue = MilliAmp;
            MilliAmp = mAmp;

            _delegates.OfType<ILEGOCurrentSensorDelegate>().ForEach(serviceDelegate => {
                serviceDelegate.DidUpdateMilliAmp(this, oldValue, MilliAmp);
            });
        }
    }
}
