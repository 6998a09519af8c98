/*
 * Builds one dot toggle per onboarding page and keeps the dots in sync with an OnboardingManager.
 * Clicking a dot calls SelectPage with that dot's index. OnSelectedPageChanged then repaints every
 * dot, with the active sprite on the selected page and the passive sprite elsewhere. Three
 * dictionaries keyed by each created GameObject hold its index, Toggle and Image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class PagePositionIndicator : MonoBehaviour
{
    /// <summary>
    /// Contains the indexing infomation of the Toggle gameobjects, needs to be done like this because the event handler doesnt contain that information directly
    /// </summary>
    private Dictionary<GameObject, int> gameObjectToIndexMap = new Dictionary<GameObject, int>();

    private Dictionary<GameObject, Toggle> gameObjectToToggleMap = new Dictionary<GameObject, Toggle>();

    private Dictionary<GameObject, Image> gameObjectToImageMap = new Dictionary<GameObject, Image>();

    private const string ButtonActive = "teacherOnboardingToggleActive";
    private const string ButtonInactive = "onboardingpassive";

    public UnityEngine.UI.GridLayoutGroup GridLayoutGroup;

    public OnboardingManager OnboardingManager;

    void Start()
    {
        // When the language reads right to left, the grid fills from the upper right, so dot order
        // mirrors page order.
        if(LanguageManager.Instance != null)
        {
            if (!LanguageManager.Instance.SelectedLanguage.LeftToRightAsDefault)
            {
                GridLayoutGroup.startCorner = GridLayoutGroup.Corner.UpperRight;
            }
        }

        // Subscribes before the dots are built. If Start runs before the manager's Initialize,
        // SelectedPageIndex is still -1 and no dot starts active until the first page change.
        this.OnboardingManager.OnSelectedPageChanged += OnSelectedIndexChanged;
        for (int i = 0; i < this.OnboardingManager.pageTitleTranslationKeys.Length; i++)
        {
            GameObject tempGameObject = new GameObject("Toggle#" + (i + 1));
            tempGameObject.transform.SetParent(this.transform, false);
            Toggle tempToggle = tempGameObject.AddComponent<Toggle>();
            // With Transition None, a dot's look comes only from the sprite swap.
            tempToggle.transition = UnityEngine.UI.Selectable.Transition.None;
            EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
            trigger.AddListener((eventData) =>
            {
                this.OnPointerClick(eventData);
            });

            EventTrigger.Entry entry = new EventTrigger.Entry
            {
                callback = trigger,
                eventID = EventTriggerType.PointerClick
            };

            tempGameObject.AddComponent<EventTrigger>().triggers.Add(entry);

            Image tempImage = tempGameObject.AddComponent<Image>();
            tempToggle.targetGraphic = tempImage;
			// Each dot starts in the state matching the page already selected, if any.
			tempToggle.isOn = i == this.OnboardingManager.SelectedPageIndex;
            tempImage.sprite = tempToggle.isOn ? ApplicationSpriteManager.Instance.Load(ButtonActive) : ApplicationSpriteManager.Instance.Load(ButtonInactive);

            this.gameObjectToIndexMap.Add(tempGameObject, i);
            this.gameObjectToToggleMap.Add(tempGameObject, tempToggle);
            this.gameObjectToImageMap.Add(tempGameObject, tempImage);
        }
    }

    public void OnPointerClick(BaseEventData eventData)
    {
        // The index is looked up by eventData.selectedObject. If that object is not one of the
        // created dots, the dictionary lookup throws KeyNotFoundException.
        this.OnboardingManager.SelectPage(this.gameObjectToIndexMap[eventData.selectedObject]);
    }

    private void OnSelectedIndexChanged()
    {
        // Every dot is reassigned on each change, so only the dot for SelectedPageIndex shows the
        // active sprite.
        foreach (KeyValuePair<GameObject, int> pair in this.gameObjectToIndexMap)
        {
            this.gameObjectToToggleMap[pair.Key].isOn = pair.Value == this.OnboardingManager.SelectedPageIndex;
            this.gameObjectToImageMap[pair.Key].sprite = this.gameObjectToToggleMap[pair.Key].isOn ? ApplicationSpriteManager.Instance.Load(ButtonActive) : ApplicationSpriteManager.Instance.Load(ButtonInactive);
        }
    }
}
