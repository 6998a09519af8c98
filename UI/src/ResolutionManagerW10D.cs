/*
 * Polls for display changes on Windows 10 desktop, comparing window size, orientation, fullscreen
 * flag, the last listed resolution and palette-canvas size with values recorded at the previous
 * change. On a change it may switch to the last listed resolution or restore an earlier one, then
 * records the new baseline.
 */
using System;
using UnityEngine;

public class ResolutionManagerW10D : IResolutionManager
{
	Vector2 oldScreenSize = new Vector2 (800, 600);
	Vector2 oldResolution = new Vector2 (800, 600);
	bool oldFullScreen = true;
	ScreenOrientation oldOrientation = ScreenOrientation.Portrait;

	// Add an additional canvas size changed trigger because on exit of fullscreen it only detects one of the changes
	RectTransform canvasRectTransform;
	Vector2 oldSizeDelta;
	Resolution oldMaxResolution;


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

		// Indexing with Length - 1 needs Screen.resolutions to be non-empty; a change in this
		// entry alone also counts as a change.
		var lastRes = Screen.resolutions[Screen.resolutions.Length - 1];

		if (oldScreenSize.x != Screen.width 
			|| oldScreenSize.y != Screen.height 
			|| oldOrientation != Screen.orientation
			|| oldFullScreen != Screen.fullScreen 
			|| !oldMaxResolution.Equals(lastRes)
			|| (canvasRectTransform && canvasRectTransform.sizeDelta != oldSizeDelta)) 
		{
			if(canvasRectTransform){
				oldSizeDelta = canvasRectTransform.sizeDelta;
			}

			SetMaxResolutionIfNecessary();

			// Only on entering fullscreen (windowed before, fullscreen now) is the resolution
			// recorded at the previous change reapplied, 800x600 before any change.
			if (!oldFullScreen && Screen.fullScreen) {
				Screen.SetResolution ((int)oldResolution.x, (int)oldResolution.y, true);
			}

			UpdateResolutions(lastRes);

			// Set after UpdateResolutions, so it holds the monitor resolution for the next
			// change's square check and fullscreen restore.
			oldResolution = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Acts only in fullscreen when both the previously recorded and the current resolution are
	/// square, e.g. 1080x1080 then 1200x1200, and then applies the last listed resolution.
	/// </summary>
	void SetMaxResolutionIfNecessary() {

		if (Screen.fullScreen) {
			var currentRes = Screen.currentResolution;
			var maxRes = Screen.resolutions[Screen.resolutions.Length - 1];

			if (oldResolution.x == oldResolution.y) {
				if (currentRes.width == currentRes.height) {
					Debug.Log("Setting max resolution after orientation change: " + maxRes.width + " - " + maxRes.height);
					Screen.SetResolution (maxRes.width, maxRes.height, true);
				}
			}

		}
	}

	/// <summary>
	/// Records the values ChangeDetected compares against, both at setup and after each change, so
	/// the next poll starts from the current state.
	/// </summary>
	void UpdateResolutions(Resolution maxResolution) {

		oldScreenSize = new Vector2 (Screen.width, Screen.height);
		oldMaxResolution = maxResolution;
		oldFullScreen = Screen.fullScreen;
		oldOrientation = Screen.orientation;
	}


	void IResolutionManager.Initialize ()
	{
		var lastRes = Screen.resolutions[Screen.resolutions.Length - 1];
		UpdateResolutions(lastRes);
	}

	#endregion
}
