/*
 * Reports a change whenever the window size differs from the monitor's current resolution, then
 * switches to fullscreen at that resolution; it keeps no state and needs no setup.
 */
using UnityEngine;


public class ResolutionManagerW7D : IResolutionManager
{
	public int Width 
	{ 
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

	RectTransform canvasRectTransform;

	bool IResolutionManager.ChangeDetected ()
	{
		if(Screen.currentResolution.width != Screen.width || Screen.currentResolution.height != Screen.height){
			Screen.SetResolution (Screen.currentResolution.width, Screen.currentResolution.height, true);
			return true;
		}

		return false;
	}

	void IResolutionManager.Initialize ()
	{

	}

	#endregion
}
