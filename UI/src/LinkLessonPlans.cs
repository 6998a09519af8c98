/*
 * Turns this object into a click target that opens the configured lesson-plans URL through the
 * current capture manager. Nothing happens while no OnboardingManager is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LinkLessonPlans : MonoBehaviour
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

        // The EventTrigger is added at runtime, so clicks are handled only after Start has run.
        this.gameObject.AddComponent<EventTrigger>().triggers.Add(entry);
    }

    private void OnSkip(BaseEventData data)
    {
        if (!this.OnboardingManager)
        {
            return;
        }

        UI.CaptureToolPane.Instance.CurrentCaptureManager.OpenURLInBrowser(ConfigurationManager.Instance.Configuration.AppSpecifics.LessonPlansURL);
    }
}
