using System.Collections.Generic;

namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    //Handles the state and information regarding a unique application install.
    public interface ILifeCycle {
        /// <summary>
        /// Turns lifecycle tracking on or off.
        /// </summary>
        void SetEnabled(bool enabled);
        IDictionary<string,string> CommonAdobeContextData();
        /// <summary>
        /// Builds the launch data for the given page.
        /// </summary>
        IDictionary<string,string> GetOnLaunchEvents(string currentPage);
        /// <summary>
        /// Identifies this install of the app, not the user or the device.
        /// </summary>
        string AppInstallID();
        int TimeSinceLaunchInSeconds();
    }
}
