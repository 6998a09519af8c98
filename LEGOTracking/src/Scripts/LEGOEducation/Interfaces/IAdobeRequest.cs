using System.Collections;

namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    //Represents a HTTP(s) request to submit an event to Adobe Analytics.
    public interface IAdobeRequest {
        /// <summary>
        /// Returns an enumerator, so the send runs as a coroutine; read the status properties only
        /// after isDone is true.
        /// </summary>
        IEnumerator Send();
        bool isDone { get; }
        bool isError { get; }
        string error { get; }
        string responseText { get; }
    }
}
