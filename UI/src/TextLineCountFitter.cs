/*
 * Animates a LayoutElement's height to fit the localized text's line count after each
 * TextLocalizer update, waiting a frame so the text generator has laid out the new text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextLineCountFitter : MonoBehaviour
{
    public TextLocalizer TextLocalizer;

    float speed = 1;
    const float defaultSpeed = 10;

    void Awake()
    {
        if (TextLocalizer)
        {
            TextLocalizer.OnUpdatedText += LineCountFit;
        }
    }

    public void LineCountFit()
    {
        // A new update cancels a running fit, which then restarts from the current height.
        StopAllCoroutines();
        StartCoroutine(FitDelayed());
    }

    public void OnEnable()
    {
        speed = 100;
    }

    IEnumerator FitDelayed()
    {
        var layoutElement = GetComponent<LayoutElement>();
        if (layoutElement)
        {
            yield return null;
            var initialHeight = layoutElement.minHeight;
            // 35 units for the first line plus 15 per extra line, so three lines give 35 + 30 =
            // 65.
            var targetHeight = 35 + ((TextLocalizer.Text.cachedTextGenerator.lineCount - 1) * 15);

            float progress = 0f;
            while (progress < 1)
            {
                // With speed 100 after enabling, the first fit ends in about a hundredth of a
                // second; later fits at speed 10 take about a tenth.
                progress = Mathf.Clamp01(Time.deltaTime * speed + progress);
                var currentHeight = Mathf.Lerp(initialHeight, targetHeight, progress);
                layoutElement.preferredHeight = currentHeight;
                layoutElement.minHeight = currentHeight;
                yield return null;
            }
        }
        speed = defaultSpeed;
    }

    private void OnDestroy()
    {
        if (TextLocalizer)
        {
            TextLocalizer.OnUpdatedText -= LineCountFit;
        }
    }
}
