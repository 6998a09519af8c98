/*
 * Singleton that builds a resolution manager through the factory in Awake, initializes it in
 * Start, polls it every frame and passes the new width and height to OnScreenResolutionChanged
 * listeners.
 */
using UnityEngine;

public class ScreenResolutionManager : MonoBehaviour {

	public static ScreenResolutionManager Instance;
	public delegate void ScreenResolutionChanged (int newWidth, int newHeight);
	public ScreenResolutionChanged OnScreenResolutionChanged;

	private IResolutionManager currentManager;


	/// <summary>
	/// Falls back to Screen values when no manager was created.
	/// </summary>
	public int Width {
		get {
			if (currentManager != null)
				return currentManager.Width;
			return Screen.width;
		}
	}

	public int Height {
		get {
			if (currentManager != null)
				return currentManager.Height;
			return Screen.height;
		}
	}

	void Awake () {
		Instance = this;

		currentManager = new ScreenResolutionManagerFactory ().CreateResolutionManager ();
	}

	// This code will run after the Awake function has run on all other objects
	void Start () {
		if (currentManager != null)
			currentManager.Initialize ();	
	}

	void Update(){
		// ChangeDetected runs before the listener check, so the manager's recorded state still
		// updates on frames with no subscriber.
		if (currentManager != null && currentManager.ChangeDetected() && OnScreenResolutionChanged != null ) 
		{
			Debug.Log ("OnScreenResolutionChanged: " + currentManager.Width + " - " + currentManager.Height);
			OnScreenResolutionChanged (currentManager.Width, currentManager.Height);
		}
			
	}
}
