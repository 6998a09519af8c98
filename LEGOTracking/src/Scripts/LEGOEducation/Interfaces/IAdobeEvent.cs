using System.Collections.Generic;

namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    //Represents a single event that can be submitted to Adobe Analytics.
    public interface IAdobeEvent {
        /// <summary>
        /// Context properties are kept apart from the plain properties so the two sets can be sent
        /// as separate groups.
        /// </summary>
        IDictionary<string,string> GetContextProperties();
        IDictionary<string,string> GetProperties();
        string GetActionName();
    }
}
