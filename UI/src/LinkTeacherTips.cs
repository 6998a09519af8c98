/*
 * On click, instantiates the teacher-resources slide prefab from Resources and parents it under
 * this object's grandparent. It then starts the prefab's OnboardingManager with the close event
 * name "closeTeacherResources".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;



public class LinkTeacherTips : MonoBehaviour
{
    public TeacherResourcesManager OnboardingManager;
    GameObject teacherResourcesGameObject;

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

        this.gameObject.AddComponent<EventTrigger>().triggers.Add(entry);
    }

    private void OnSkip(BaseEventData data)
    {
        // A second click does nothing while the earlier slides still exist. Unity's bool check
        // treats a destroyed object as false, so a click after it is gone opens new slides.
        if (!this.OnboardingManager || this.teacherResourcesGameObject)
        {
            return;
        }

        this.teacherResourcesGameObject = Instantiate(Resources.Load("Onboarding/TeacherResourcesSlides")) as GameObject;
        // With worldPositionStays false, the prefab keeps its own layout values relative to its
        // new parent.
        this.teacherResourcesGameObject.transform.SetParent(this.transform.parent.parent, false);
        var onboardingManager = this.teacherResourcesGameObject.GetComponentInChildren<OnboardingManager>();
        onboardingManager.Initialize("closeTeacherResources");
    }
}
