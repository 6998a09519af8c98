/*
 * Shows only the teacher guide buttons that match the selected language and current platform, then
 * fits their text. Awake collects every TeacherGuideButton, inactive ones included. Each time the
 * object is enabled, every button's visibility and thumbnail are set again, and a coroutine lays
 * out its title and size labels one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings for one guide entry: which language mode and platforms it serves, plus the image and
/// labels that TeacherGuideManager adjusts.
/// </summary>
public class TeacherGuideButton : MonoBehaviour
{
    public bool IsComputationalThinking = true;
    public List<AppManager.WeDoPlatform> SupportedPlatfoms;
    public Image PreviewThumbnailImage;
    public RectTransform TitleTextRectTransform;
    public RectTransform SizeTextRectTransform;
}

public class TeacherGuideManager : MonoBehaviour
{
    TeacherGuideButton[] TeacherGuideButtons;

    void Awake()
    {
        // Inactive buttons are included so that hidden ones can be shown again on a later
        // OnEnable.
        TeacherGuideButtons = gameObject.GetComponentsInChildren<TeacherGuideButton>(true);
    }

    void OnEnable()
    {
        foreach (TeacherGuideButton item in TeacherGuideButtons)
        {
            // An empty platform list means every platform.
            item.gameObject.SetActive(item.IsComputationalThinking == LanguageManager.Instance.SelectedLanguage.SupportsComputationalThinking
                                      && (item.SupportedPlatfoms.Count == 0 || item.SupportedPlatfoms.Contains(AppManager.CurrentWeDoPlatform)));

            // The thumbnail sprite is looked up by the button's object name.
            item.PreviewThumbnailImage.sprite = ApplicationSpriteManager.Instance.Load(item.name);
            
            StartCoroutine(FitDelayed(item));
        }
    }

    private IEnumerator FitDelayed(TeacherGuideButton button)
    {
        yield return null; // Wait _1_ frame for the title size's to be calculated correctly

        int lineCount = button.TitleTextRectTransform.GetComponent<Text>().cachedTextGenerator.lineCount;

        // One-line titles sit at −21 with height 30; longer titles sit at −11 with height 52.
        button.TitleTextRectTransform.anchoredPosition = new Vector2(button.SizeTextRectTransform.anchoredPosition.x, lineCount > 1 ? -11 : -21);
        button.TitleTextRectTransform.sizeDelta = new Vector2(button.TitleTextRectTransform.sizeDelta.x, 30 + (lineCount > 1 ? 22 : 0));

        // The size label moves up 8 per extra title line, for at most two extra: y is 17, 9 or 1.
        button.SizeTextRectTransform.anchoredPosition = new Vector2(button.SizeTextRectTransform.anchoredPosition.x, 17 - Mathf.Min(lineCount-1, 2) * 8);
    }
}
