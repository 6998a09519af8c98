namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    //Represents an aggregator of device information to avoid calling Unity's API directly in components that need this information.
    public interface IDeviceInfoAggregator
    {
        /// <summary>
        /// Each method returns a string, so callers never touch Unity's device API.
        /// </summary>
        string GetResolution();
        string GetDeviceModel();
        string OSDescription();
    }
}
