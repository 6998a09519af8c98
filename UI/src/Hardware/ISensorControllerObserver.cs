/*
 * Observer told of a new sensor value with its controller, port and type; it returns a bool.
 */
namespace Hardware
{
    public interface ISensorControllerObserver
    {
        bool DidUpdateValueData(Sensors.SensorController controller, int newValue, HardwarePort port, ZenvaRio.IOType type);
    }
}
