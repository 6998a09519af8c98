/*
 * Polls for window resizes on Windows 10: a change in window size or palette-canvas size since the
 * last check is recorded and reported, without changing the resolution.
 */
using UnityEngine;

public class ResolutionManagerW10S : IResolutionManager
{
	Vector2 oldScreenSize = new Vector2 (800, 600);
	Vector2 oldResolution = new Vector2 (800, 600);

	// Add an additional canvas size changed trigger because on exit of fullscreen it only detects one of the changes
	RectTransform canvasRectTransform;
	Vector2 oldSizeDelta;

	public int Width { 
		get {
			return Screen.width;
		}
	}

	public int Height 
	{ 
		get {
			return Screen.height;
		}
	}
	#region IResolutionManager implementation

	bool IResolutionManager.ChangeDetected ()
	{
		if (!canvasRectTransform) {
			canvasRectTransform = GameObject.FindGameObjectWithTag(Managers.TagManager.PaletteCanvas).GetComponent<RectTransform> ();	
		}
		// The canvas is compared only when found, so a missing canvas leaves screen size as the
		// sole trigger.
		if (oldScreenSize.x != Screen.width 
			|| oldScreenSize.y != Screen.height 
			|| (canvasRectTransform && canvasRectTransform.sizeDelta != oldSizeDelta)) 
		{
			if(canvasRectTransform){
				oldSizeDelta = canvasRectTransform.sizeDelta;
			}
			oldScreenSize = new Vector2 (Screen.width, Screen.height);

			oldResolution = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
			return true;
		}
		return false;
	}


	void IResolutionManager.Initialize ()
	{
		// Seeded with the monitor resolution, so a window smaller than the monitor makes the first
		// check report a change.
		oldScreenSize = new Vector2 (Screen.currentResolution.width, Screen.currentResolution.height);
	}

	#endregion
}
