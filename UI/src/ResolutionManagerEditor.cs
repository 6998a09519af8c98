/*
 * Polls for window resizes in the editor: each check compares the last recorded screen size and
 * palette-canvas size with the current values, records the new ones and reports whether anything
 * changed.
 */
using UnityEngine;


public class ResolutionManagerEditor : IResolutionManager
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

		if (oldScreenSize.x != Screen.width || oldScreenSize.y != Screen.height  || (canvasRectTransform && canvasRectTransform.sizeDelta != oldSizeDelta)) 
		{
			if(canvasRectTransform){
				oldSizeDelta = canvasRectTransform.sizeDelta;
			}
			oldScreenSize = new Vector2 (Screen.width, Screen.height);
			// Every detected change also forces fullscreen at the monitor's current resolution.
			Screen.SetResolution (Screen.currentResolution.width, Screen.currentResolution.height, true);
			return true;
		}
		return false;
	}

	void IResolutionManager.Initialize ()
	{
		// Seeded with the monitor resolution rather than the window size, so a smaller window
		// makes the first check report a change.
		oldScreenSize = new Vector2 (Screen.currentResolution.width, Screen.currentResolution.height);
	}

	#endregion
}
