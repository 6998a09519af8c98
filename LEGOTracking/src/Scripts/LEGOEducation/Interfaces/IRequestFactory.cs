/*
 * Builds a request from a URL and an event, and converts events to and from strings.
 */
namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    public interface IRequestFactory {
        IAdobeRequest CreateRequest(string url, IAdobeEvent adobeEvent);
        string StringEncodeEvent(IAdobeEvent adobeEvent);
        IAdobeEvent DecodeStringEvent(string eventString);
    }
}
