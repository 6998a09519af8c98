using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;



/// <summary>
/// Opens the support page in the browser when this object is clicked.
/// </summary>
public class LinkSupport : MonoBehaviour
{
    public TeacherResourcesManager OnboardingManager;

    // Use this for initialization
    void Start()
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        trigger.AddListener((eventData) =>
        {
            this.OnSkip(eventData);
        });

        EventTrigger.Entry entry = new EventTrigger.Entry
        {
            callback = trigger,
            eventID = EventTriggerType.PointerClick
        };

        // Adds a new EventTrigger component and registers the click entry on it.
        this.gameObject.AddComponent<EventTrigger>().triggers.Add(entry);
    }

    /// <summary>
    /// This need to open the default browser and load the HTML page.
    /// </summary>
    /// <param name="data"></param>
    public void OnSkip(BaseEventData data)
    {
        // Clicks are ignored until OnboardingManager is assigned, even though the manager is not
        // used to open the page.
        if (!this.OnboardingManager)
        {
            return;
        }
        
        UI.CaptureToolPane.Instance.CurrentCaptureManager.OpenURLInBrowser(ConfigurationManager.Instance.Configuration.AppSpecifics.SupportURL);
    }

}
