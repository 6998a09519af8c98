/*
 * On click, opens the teacher-guide URL from the app configuration through the current capture
 * manager. The click is ignored while OnboardingManager is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LinkTeacherGuides : MonoBehaviour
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

        // Start creates a fresh EventTrigger, so the object must not already rely on another one
        // for pointer clicks.
        this.gameObject.AddComponent<EventTrigger>().triggers.Add(entry);
    }

    public void OnSkip(BaseEventData data)
    {
        if (!this.OnboardingManager)
        {
            return;
        }

        UI.CaptureToolPane.Instance.CurrentCaptureManager.OpenURLInBrowser(ConfigurationManager.Instance.Configuration.AppSpecifics.TeacherResourcesGuideURL);
    }
}
