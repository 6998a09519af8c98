using UnityEngine;

public class ResolutionManagerIOS : IResolutionManager
{
	public int Width{ 
		get {
			return Screen.width;
		}
	}

	public int Height { 
		get {
			return Screen.height;
		}
	}
	#region IResolutionManager implementation

	// Add an additional canvas size changed trigger because on exit of fullscreen it only detects one of the changes
	RectTransform canvasRectTransform;
	Vector2 oldSizeDelta;

	bool IResolutionManager.ChangeDetected ()
	{
		if (!canvasRectTransform) {
			canvasRectTransform = GameObject.FindGameObjectWithTag(Managers.TagManager.PaletteCanvas).GetComponent<RectTransform> ();	
		}

		// Reports a change on every frame while the window differs from the display resolution,
		// since no baseline is stored.
		if(Screen.currentResolution.width != Screen.width 
			|| Screen.currentResolution.height != Screen.height  
			|| (canvasRectTransform && canvasRectTransform.sizeDelta != oldSizeDelta))
		{
		// Only the canvas size is remembered, so a canvas change is reported once.
		if(canvasRectTransform){
				oldSizeDelta = canvasRectTransform.sizeDelta;
			}
			return true;
		}
		return false;
	}

	void IResolutionManager.Initialize ()
	{

	}

	#endregion
}
