using UnityEngine;
using Managers;


/// <summary>
/// Mac variant also watches fullscreen toggles, and oldFullScreen tracks the last applied
/// fullscreen state.
/// </summary>
public class ResolutionManagerOSX : IResolutionManager
{
	Vector2 oldScreenSize = new Vector2 (800, 600);
	Vector2 oldResolution = new Vector2 (800, 600);
	bool oldFullScreen = true;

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

		if (Screen.currentResolution.width != Screen.width 
			|| Screen.currentResolution.height != Screen.height 
			|| oldFullScreen != Screen.fullScreen 
			|| (canvasRectTransform && canvasRectTransform.sizeDelta != oldSizeDelta)) 
		{
			if(canvasRectTransform){
				oldSizeDelta = canvasRectTransform.sizeDelta;
			}
			// Forces fullscreen at the display resolution, which brings the window size back in
			// line with it.
			Screen.SetResolution (Screen.currentResolution.width, Screen.currentResolution.height, true);
			oldFullScreen = true;

			// Deselecting and then reselecting the active group makes the top bar lay itself out
			// again at the new size.
			TopBar.TopBarGroups activeGroup = TopBar.Instance.CurrentActiveSelection;
			TopBar.Instance.QueueActiveGroupSelection (TopBar.TopBarGroups.None);
			TopBar.Instance.QueueActiveGroupSelection (activeGroup);

			return true;
		}
		return false;
	}

	void IResolutionManager.Initialize ()
	{
		oldFullScreen = Screen.fullScreen;
		oldScreenSize = new Vector2 (Screen.currentResolution.width, Screen.currentResolution.height);
	}

	#endregion
}
