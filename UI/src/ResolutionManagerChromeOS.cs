using UnityEngine;

/// <summary>
/// Tracks the window and canvas size between calls and reports any difference as a change.
/// </summary>
public class ResolutionManagerChromeOS : IResolutionManager
{
    /// <summary>
    /// 800x600 is only a starting value, so the first check likely reports a change unless
    /// Initialize has run.
    /// </summary>
    private Vector2 oldScreenSize = new Vector2(800, 600);
    private Vector2 oldResolution = new Vector2(800, 600);
    private bool oldFullScreen = true;

    public int Width
    {
        get
        {
            return Screen.width;
        }
    }

    public int Height
    {
        get
        {
            return Screen.height;
        }
    }

    RectTransform canvasRectTransform;
    Vector2 oldSizeDelta;

    // ChromeOS resolution cannot be changed from inside chrome os, we can however detect changes due to window resizing etc. This is done by comparing the old size to the new. We also care about the possible CanvasRectTransform dimensions change made by the plugin to make sure the aspect ratio is correctly corrected.
    bool IResolutionManager.ChangeDetected()
    {
        if (!canvasRectTransform)
        {
            canvasRectTransform = GameObject.FindGameObjectWithTag(Managers.TagManager.PaletteCanvas).GetComponent<RectTransform>();
        }

        if (oldScreenSize.x != Screen.width || oldScreenSize.y != Screen.height || (canvasRectTransform && canvasRectTransform.sizeDelta != oldSizeDelta))
        {
            if (canvasRectTransform)
            {
                oldSizeDelta = canvasRectTransform.sizeDelta;
            }

            // Stores the current values so the same size isn't reported again.
            oldScreenSize = new Vector2(Screen.width, Screen.height);
            oldResolution = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
            oldFullScreen = Screen.fullScreen;

            return true;
        }

        return false;
    }

	void IResolutionManager.Initialize()
	{
        oldFullScreen = Screen.fullScreen;
        // Starts from the display resolution, so a window smaller than the display gives a change
        // on the first check.
        oldScreenSize = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
	}
}
