/*
 * Resizes this rect whenever ScreenResolutionManager reports a new resolution. It subscribes in
 * Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullscreenImageManager : MonoBehaviour
{
    private RectTransform rectTransform;

    void Start ()
    {
        this.rectTransform = this.GetComponent<RectTransform>();
        ScreenResolutionManager.Instance.OnScreenResolutionChanged += this.Instance_OnScreenResolutionChanged;
    }

	private void OnDestroy()
    {
        ScreenResolutionManager.Instance.OnScreenResolutionChanged -= this.Instance_OnScreenResolutionChanged;
    }

    private void Instance_OnScreenResolutionChanged(int newWidth, int newHeight)
    {
        // Aspect is floored at 1, so square or portrait screens keep 1024x768. A 1920x1080 screen
        // gives about 1.78, which makes roughly 1820x1365.
        var aspect = Mathf.Max(1, (float)newWidth / newHeight);
        this.rectTransform.sizeDelta = new Vector2(1024 * aspect, 768 * aspect);
    }
}
