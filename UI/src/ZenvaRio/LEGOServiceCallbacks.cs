/*
 * Receives callbacks from the native LEGO service as JSON strings and routes each one to the
 * service object it concerns. Each callback parses the string, asks the LEGODeviceManager on the
 * same GameObject to find the matching service, and passes the parsed node to that service's
 * handler. The general service callbacks reach any LEGOService, while the light- and
 * sensor-specific ones reach only services of the matching subclass. Awake must run before any
 * callback arrives, because every lookup goes through the manager reference it stores.
 */
using UnityEngine;

namespace ZenvaRio
{
    /*
     * A class containing all the callbacks from the native LEGO service.
     */
    public class LEGOServiceCallbacks : MonoBehaviour, ILEGOServiceNativeDelegate
    {
        /// <summary>
        /// Set once in Awake and used by every lookup; it stays null if the GameObject has no
        /// LEGODeviceManager.
        /// </summary>
        LEGODeviceManager _deviceManager;

        /// <summary>
        /// Requires a LEGODeviceManager on the same GameObject. If there is none, this only logs an
        /// error and does not stop later callbacks from reaching the null reference in
        /// FindLegoService.
        /// </summary>
        void Awake()
        {
            _deviceManager = gameObject.GetComponent(typeof(LEGODeviceManager)) as LEGODeviceManager;
            if (_deviceManager == null) {
                Debug.LogError("Failed to obtain a reference to LEGODeviceManager from LEGOServiceCallbacks");
            }
        }

        /// <summary>
        /// Callers pass the same parsed node both to the lookup and to the handler, so the JSON has
        /// to carry both the service identity and the payload.
        /// </summary>
        public void LEServiceUpdateServiceData(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            // This is an explicit cast, unlike the `as` casts further down. A null lookup result
            // stays null, but a found service that is not a LEGOService throws instead of being
            // skipped.
            LEGOService legoService = (LEGOService)FindLegoService(jsonNode);
            if (legoService != null) {
                legoService.UpdateServiceData(jsonNode);
            }
        }

        public void LEServiceDidUpdateInputFormat(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGOService legoService = (LEGOService)FindLegoService(jsonNode);
            if (legoService != null) {
                legoService.DidUpdateInputFormat(jsonNode);
            }
        }

        public void LEServiceDidUpdateValueData(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGOService legoService = (LEGOService)FindLegoService(jsonNode);
            if (legoService != null) {
                legoService.DidUpdateValueData(jsonNode);
            }
        }

        public void LERGBLightDidUpdateColor(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            // With `as`, a lookup that finds a service of another type gives null. The callback is
            // then dropped silently, just as when no service is found.
            LEGORGBLight legoService = FindLegoService(jsonNode) as LEGORGBLight;
            if (legoService != null) {
                legoService.DidUpdateColor(jsonNode);
            }
        }  

        public void LERGBLightDidUpdateColorIndex(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGORGBLight legoService = FindLegoService(jsonNode) as LEGORGBLight;
            if (legoService != null) {
                legoService.DidUpdateColorIndex(jsonNode);
            }
        } 


        /// <summary>
        /// The sensor callbacks below follow the same pattern: parse the JSON, look up the service,
        /// narrow it with `as`, then call one handler.
        /// </summary>
        public void LEMotionSensorDidUpdateCount(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGOMotionSensor legoService = FindLegoService(jsonNode) as LEGOMotionSensor;
            if (legoService != null) {
                legoService.DidUpdateCount(jsonNode);
            }
        }

        public void LEMotionSensorDidUpdateDistance(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGOMotionSensor legoService = FindLegoService(jsonNode) as LEGOMotionSensor;
            if (legoService != null) {
                legoService.DidUpdateDistance(jsonNode);
            }
        }

        public void LECurrentSensorDidUpdateMilliAmp(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGOCurrentSensor legoService = FindLegoService(jsonNode) as LEGOCurrentSensor;
            if (legoService != null) {
                legoService.DidUpdateMilliAmp(jsonNode);
            }
        }


        public void LETiltSensorDidUpdateDirection(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGOTiltSensor legoService = FindLegoService(jsonNode) as LEGOTiltSensor;
            if (legoService != null) {
                legoService.DidUpdateDirection(jsonNode);
            }
        }

        public void LETiltSensorDidUpdateCrash(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGOTiltSensor legoService = FindLegoService(jsonNode) as LEGOTiltSensor;
            if (legoService != null) {
                legoService.DidUpdateCrash(jsonNode);
            }
        }
        
        public void LETiltSensorDidUpdateAngle(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGOTiltSensor legoService = FindLegoService(jsonNode) as LEGOTiltSensor;
            if (legoService != null) {
                legoService.DidUpdateAngle(jsonNode);
            }
        }
        
        /// <summary>
        /// Forwards to LEGOVoltageSensor.DidUpdateMilliVolts, which stores the reading and then
        /// notifies that sensor's delegates.
        /// </summary>
        public void LEVoltageSensorDidUpdateMilliVolts(string jsonData)
        {
            JSONNode jsonNode = JSONSerializer.ParseJSON(jsonData);
            LEGOVoltageSensor legoService = FindLegoService(jsonNode) as LEGOVoltageSensor;
            if (legoService != null) {
                legoService.DidUpdateMilliVolts(jsonNode);
            }
        }      
    
        // Private methods.

        
        ILEGOService FindLegoService(JSONNode jsonNode) {
            // Goes straight to the manager with no null check on _deviceManager, so Awake must
            // already have found the component.
            return _deviceManager.FindLegoService(jsonNode);
        }
    }
}
