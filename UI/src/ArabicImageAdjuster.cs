using UnityEngine;
using ArabicSupport;
using UnityEngine.UI;

/// <summary>
/// Arabic image adjuster.
/// For updating Images and their positioning for differing languages.
/// </summary>
public class ArabicImageAdjuster : MonoBehaviour 
{
    public TextLocalizer TextLocalizer;

    public RectTransform ImageTransform;

	/// <summary>
	/// The image is repositioned after every text update from the localizer, so its position
	/// follows the current alignment.
	/// </summary>
	void Awake ()
	{
        if (TextLocalizer)
        {
            TextLocalizer.OnUpdatedText += AdjustImage;
        }
	}
    /// <summary>
    /// Adjust the position of our Internal Resource button image
    /// </summary>
    public void AdjustImage()
    {
        // A left-aligned label puts the image at x = -22. Any other alignment moves it to x =
        // -223. The y position is always preserved.
        if (TextLocalizer.Text.alignment == TextAnchor.MiddleLeft)
        {
            ImageTransform.anchoredPosition = new Vector2(-22f, ImageTransform.anchoredPosition.y);
        }
        else
        {
            ImageTransform.anchoredPosition = new Vector2(-223f, ImageTransform.anchoredPosition.y);
        }
    }

    void OnDestroy()
    {
        if (TextLocalizer)
        {
            // Unsubscribes so a destroyed adjuster is not invoked by a localizer that outlives it.
            TextLocalizer.OnUpdatedText -= AdjustImage;
        }
    }
}
