/*
 * Declares the three callback surfaces the app implements to hear from the SDK. The first covers
 * device manager events: discovery, the stages of connecting, interrogation and disconnection. The
 * second covers per-device events: services, button, name, battery, device info and low voltage.
 * The third covers per-service sensor and output updates. Every method takes a single JSON string,
 * which SimpleJson.DeserializeObject can turn back into JsonObject values.
 */
namespace ZenvaRio
{
    /// <summary>
    /// App-side receivers of the SDK's events, each given the event's JSON.
    /// </summary>
    public interface ILEGODeviceManagerNativeDelegate
    {
        void LEDeviceManagerDeviceDidAppear(string jsonData);
        void LEDeviceManagerDeviceDidDisappear(string jsonData);
        void LEDeviceManagerDidChangeDeviceConnectingState(string jsonData);
        void LEDeviceManagerDidDisconnectFromDevice(string jsonData);
        void LEDeviceManagerDidFailToConnectToDevice(string jsonData);
        void LEDeviceManagerDidFinishInterrogatingDevice(string jsonData);
        void LEDeviceManagerDidStartInterrogatingDevice(string jsonData);
        void LEDeviceManagerWillStartConnectingToDevice(string jsonData);
    }

    public interface ILEGODeviceNativeDelegate
    {
        void LEDeviceDidAddService(string jsonData);
        void LEDeviceDidChangeButtonState(string jsonData);
        void LEDeviceDidChangeName(string jsonData);
        void LEDeviceDidFailToAddServiceWithError(string jsonData);
        void LEDeviceDidRemoveService(string jsonData);
        void LEDeviceDidUpdateBatteryLevel(string jsonData);
        void LEDeviceDidUpdateDeviceInfo(string jsonData);
        void LEDeviceDidUpdateLowVoltageState(string jsonData);
    }

    public interface ILEGOServiceNativeDelegate
    {
        /// <summary>
        /// The name prefixes give the service kind: current, motion, RGB light, tilt or voltage.
        /// Each DidUpdate method in ServiceWrapper calls the one named after its event.
        /// </summary>
        void LECurrentSensorDidUpdateMilliAmp(string jsonData);
        void LEMotionSensorDidUpdateCount(string jsonData);
        void LEMotionSensorDidUpdateDistance(string jsonData);
        void LERGBLightDidUpdateColor(string jsonData);
        void LERGBLightDidUpdateColorIndex(string jsonData);
        void LEServiceDidUpdateInputFormat(string jsonData);
        void LEServiceDidUpdateValueData(string jsonData);
        void LEServiceUpdateServiceData(string jsonData);
        void LETiltSensorDidUpdateAngle(string jsonData);
        void LETiltSensorDidUpdateCrash(string jsonData);
        void LETiltSensorDidUpdateDirection(string jsonData);
        void LEVoltageSensorDidUpdateMilliVolts(string jsonData);
    }
}
