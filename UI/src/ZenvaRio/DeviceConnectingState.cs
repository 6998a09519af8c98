/*
 * Connection states: normal, awaiting a button press, or a failed connect or pair.
 */
namespace ZenvaRio
{
    public enum DeviceConnectingState
    {
        Normal,
        PressButton,
        FailedConnect,
        FailedPair,
    }
}
