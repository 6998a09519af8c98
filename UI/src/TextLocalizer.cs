/*
 * Puts the selected language's text for LocalizerKey into a UI Text, mirrors its alignment for
 * right-to-left strings and raises OnUpdatedText for helpers such as TextLineCountFitter,
 * TextResizerRectTransform and TextVersionAppender. It refreshes in Awake and on each
 * OnLanguageChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizer : MonoBehaviour
{
    public delegate void OnUpdatedTextDelegate();

    public string LocalizerKey;

    public Text Text;

    public OnUpdatedTextDelegate OnUpdatedText;

    TextAnchor originalTextAlignment;

    private void Awake()
    {
        // Mirroring always starts from this stored alignment, so repeated updates never flip it
        // back and forth; Text must be assigned before Awake.
        originalTextAlignment = Text.alignment;

        if (LanguageManager.Instance != null)
            LanguageManager.Instance.OnLanguageChanged += UpdateText;

        UpdateText();
    }

    public string CurrentTextString { get; private set; }

    public void UpdateText()
    {
        if (Text && !string.IsNullOrEmpty(LocalizerKey))
        {
            // Needs LanguageManager.Instance; before any language is loaded this yields a
            // placeholder, replaced on the next OnLanguageChanged if subscribed.
            var result = LanguageManager.Instance.GetSelectedLocalizedText(LocalizerKey);

            if (result.LeftToRight)
            {
                Text.alignment = originalTextAlignment;
            }
            else
            {
                // Centered anchors have no side and stay as authored.
                switch (originalTextAlignment)
                {
                    case TextAnchor.UpperRight:
                        Text.alignment = TextAnchor.UpperLeft;
                        break;
                    case TextAnchor.UpperLeft:
                        Text.alignment = TextAnchor.UpperRight;
                        break;
                    case TextAnchor.MiddleRight:
                        Text.alignment = TextAnchor.MiddleLeft;
                        break;
                    case TextAnchor.MiddleLeft:
                        Text.alignment = TextAnchor.MiddleRight;
                        break;
                    case TextAnchor.LowerRight:
                        Text.alignment = TextAnchor.LowerLeft;
                        break;
                    case TextAnchor.LowerLeft:
                        Text.alignment = TextAnchor.LowerRight;
                        break;
                    default:
                        break;
                }
            }

            Text.text = result.Value;
            CurrentTextString = result.Value;
        }


        // Fires even when no text was set, for example with an empty key.
        if (OnUpdatedText != null)
            OnUpdatedText();
    }

    private void OnDestroy()
    {
        // Assumes LanguageManager.Instance still exists when this object is destroyed.
        LanguageManager.Instance.OnLanguageChanged -= UpdateText;
    }
}
