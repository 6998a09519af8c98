namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    //Handles finding out if the device has access to the network via a check url.
    public interface INetworkTest {
        /// <summary>
        /// A true result means the check URL could be reached.
        /// </summary>
        bool IsOnline();
    }
}
