using UnityEngine;

/// <summary>
/// Width and height always report the current Screen size.
/// </summary>
public class ResolutionManagerAndroid : IResolutionManager
{ 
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

    // Changes in Android resolution are detected by comparing currentResolution with Screen.width/height and by checking if canvasRectTransform has changed.
    bool IResolutionManager.ChangeDetected()
    {
        if (!canvasRectTransform)
        {
            // Throws if no object carries the palette canvas tag.
            canvasRectTransform = GameObject.FindGameObjectWithTag(Managers.TagManager.PaletteCanvas).GetComponent<RectTransform>();
        }

        // We do not want to do anything with fullscreen or whatnot in Android. Res is nice. And we can't actually change it.
        if (Screen.currentResolution.width != Screen.width || Screen.currentResolution.height != Screen.height || (canvasRectTransform && canvasRectTransform.sizeDelta != oldSizeDelta))
        {
            if (canvasRectTransform)
            {
                // Stores the canvas size so that a canvas change is reported only once.
                oldSizeDelta = canvasRectTransform.sizeDelta;
            }
            return true;
        }

        return false; // No change in resolution detected.
    }

	void IResolutionManager.Initialize() {}
}
