/*
 * Widens a RectTransform to fit a localized text plus a margin, never below a minimum, after each
 * TextLocalizer update and whenever the object is enabled.
 */
using System.Collections;
using UnityEngine;

public class TextResizerRectTransform : MonoBehaviour
{
    public TextLocalizer TextLocalizer;
    public RectTransform RectTransform;

    public float MinimumRectTransformWidth = 257f;
    public float RectTransformAdditionalSizeFactor = 100f;

    private void Awake()
    {
        if (TextLocalizer)
        {
            TextLocalizer.OnUpdatedText += StartDelayedResize;
        }
    }

    void StartDelayedResize()
    {
        // Coroutines cannot start on an inactive object; OnEnable covers updates missed in the
        // meantime.
        if (gameObject.activeInHierarchy)
        {
            // We need to wait a frame to make sure the width is correctly calculated.
            StartCoroutine(ReplaceOfflineSize());
        }
    }

    IEnumerator ReplaceOfflineSize()
    {
        yield return null;
        
        UpdateTextSize();
    }

    void UpdateTextSize()
    {
        if (TextLocalizer && TextLocalizer.Text && RectTransform)
        {
            // With the defaults, width is max(257, preferredWidth + 100): 120 gives 257 and 300
            // gives 400; the height is kept.
            RectTransform.sizeDelta = new Vector2 (Mathf.Max(MinimumRectTransformWidth, TextLocalizer.Text.preferredWidth + RectTransformAdditionalSizeFactor), RectTransform.sizeDelta.y);
        }
    }

    private void OnEnable()
    {
        UpdateTextSize();
    }

    private void OnDestroy()
    {
        if (TextLocalizer)
        {
            TextLocalizer.OnUpdatedText -= StartDelayedResize;
        }
    }
}
