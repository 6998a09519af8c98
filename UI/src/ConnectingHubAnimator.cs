/*
 * Pulses the background alpha of a detected device's entry while that device is interrogating or
 * connecting.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ConnectingHubAnimator : MonoBehaviour {

    public DetectedDevice DetectedDevice;

    void Update()
    {
        if(DetectedDevice.Device != null)
        {
            if(DetectedDevice.Device.State == ZenvaRio.DeviceState.Interrogating || DetectedDevice.Device.State == ZenvaRio.DeviceState.Connecting)
            {
                // Alpha is 176 + 79·sin(5t), so it swings between 97 and 255 with a period of
                // about 1.26 seconds.
                DetectedDevice.Background.color = new Color32(255, 255, 255, (byte)(176f + 79f * Mathf.Sin(Time.realtimeSinceStartup * 5)));       
            }
        }
    }
}
