using UnityEngine;


/// <summary>
/// Windows 8 variant that compares the window to the display resolution and also watches canvas
/// size.
/// </summary>
public class ResolutionManagerW8S : IResolutionManager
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
		// A window different from the display resolution is reported on every frame, since no
		// window baseline is stored.
		if(Screen.currentResolution.width != Screen.width || Screen.currentResolution.height != Screen.height || (canvasRectTransform && canvasRectTransform.sizeDelta != oldSizeDelta)){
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
