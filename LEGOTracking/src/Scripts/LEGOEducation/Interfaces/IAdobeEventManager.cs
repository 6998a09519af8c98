/*
 * Submits single events, and sends lifecycle events from a context-data dictionary and the current
 * page name.
 */
using System.Collections.Generic;

namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    public interface IAdobeEventManager {
        void SubmitEvent(IAdobeEvent adobeEvent);
        void SendLifeCycleEvents(Dictionary<string,object> cdata, string currentPage);
    }
}
