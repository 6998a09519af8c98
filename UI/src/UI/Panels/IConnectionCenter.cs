/*
 * Exposes the connected hub count and the device at each hub index.
 */
using ZenvaRio;


namespace UI.Panels
{
    public interface IConnectionCenter
    {
        int NumberOfConnectedHubs();

        ILEGODevice GetDeviceAtHubIndex(int hubIndex);
    }
}
