/*
 * Keeps the latest millivolt reading for one voltage sensor service. The initial service data can
 * fill in that reading, and native update callbacks replace it. After each update, the sensor
 * tells interested delegates both the previous and the new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenvaRio
{
    /*
     * Voltage sensor class for handling voltage events from the LEGO service.
     */
    public class LEGOVoltageSensor : LEGOService
    {
        /// <summary>
        /// Defaults to 0 until a ServiceData block or an update callback supplies a reading.
        /// </summary>
        public float MilliVolts { get; private set; }

        public LEGOVoltageSensor(JSONNode jsonData, ILEGODevice legoDevice) : base(jsonData, legoDevice)
        {
        }

        public override void UpdateServiceData(JSONNode jsonData)
        {
            base.UpdateServiceData(jsonData);

            Dictionary<string, JSONNode> jsonNodes = jsonData.GetDictionary();
            // When the ServiceData key is missing, MilliVolts keeps its previous value and only
            // the base class update applies.
            if (jsonNodes.ContainsKey("ServiceData")) {
                Dictionary<string, JSONNode> serviceDataNodes = jsonNodes["ServiceData"].GetDictionary();
                JSONNode voltsNode = JSONNodeUtil.GetNode("MilliVolts", serviceDataNodes);
                float milliVolts = voltsNode.GetFloat();
                MilliVolts = milliVolts;
            }
            
        }
        
        //
        // LEGO Service Delegate methods.
        //
        internal void DidUpdateMilliVolts(JSONNode jsonData)
        {
            // Here MilliVolts is read from the top level of the node, not from a ServiceData child
            // as in UpdateServiceData.
            Dictionary<string, JSONNode> jsonNodes = jsonData.GetDictionary();
            JSONNode voltsNode = JSONNodeUtil.GetNode("MilliVolts", jsonNodes);
            float milliVolts = voltsNode.GetFloat();
            // The old value has to be saved before the property is overwritten. Otherwise
            // delegates would get the same number twice; for example, going from 4800 to 5000
            // reports old 4800 and new 5000.
            float oldMilliVolts = MilliVolts;
            MilliVolts = milliVolts;
            
            // Delegates are called after MilliVolts is set, so any delegate that reads the
            // property during the call sees the new value.
            ListExtensions.OfType<ILEGOVoltageSensorDelegate>(_delegates).ForEach(serviceDelegate => {
                serviceDelegate.DidUpdateMilliVolts(this, oldMilliVolts, MilliVolts);
            });
        }
    }
}
