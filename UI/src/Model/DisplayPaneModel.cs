using System;
using System.Globalization;
using Messaging;

using UnityEngine;

namespace Model
{
	/// <summary>
	/// Singleton state for the display pane. Every change raises DisplayPaneModelChangeNotification
	/// so the view can redraw.
	/// </summary>
	public class DisplayPaneModel
	{
		//The one and only one
		private static DisplayPaneModel instance;
		public const string DisplayPaneModelChangeNotification = "DisplayPaneModelChangeNotification";

		//Default properties
		private const string DefaultLabel = "";
		private const string DefaultImageId = "0";
		private const bool DefaultIsFullscreen = false;
		private const bool DefaultIsShown = false;


		public string Label { get; set; }

		public string ImageId { get; private set; }

		private bool isFullscreen;
		public bool IsFullscreen { 
			get{ 
				return isFullscreen;
			}
			private set {
				isFullscreen = value;
			}
		}

		public bool IsShown { get; private set; }
		
		private string Mode;
		private string[] Modes;
		/// <summary>
		/// Index 2 matches the starting "DisplayHide" mode, so the first toggle wraps to
		/// "DisplaySmaller".
		/// </summary>
		private int currentModeIndex = 2;
		
		
		//make the constructor inaccessible 
		//use the instance to prevent multiple initalization
		private DisplayPaneModel()
		{
			Modes = new string[]{"DisplaySmaller", "DisplayLarger", "DisplayHide"}; //cycle order
			Mode = "DisplayHide";
		}

		//Make sure there is only one instance available buy the static instance variable
		public static DisplayPaneModel Instance 
		{ 
			get
			{
				if (instance == null)
				{
					instance = new DisplayPaneModel();
					// Reset happens on creation, so the first Instance access also sends a change
					// notification.
					instance.ResetProperties ();
				}

				return instance;           
			}	
		}

		//Resets properties to default and notifications
		//clears the image, label and makes the pane hidden
		public void ResetProperties()
		{
			this.Label = DefaultLabel;
			this.ImageId = DefaultImageId;
			
			this.IsFullscreen = DefaultIsFullscreen;
			this.IsShown = DefaultIsShown;
			NotifyChangesDidHappen();
		}
		//Sets the label on the display pane, makes it visible and notifies
		public void SetLabel(string label)
		{
			Label = label;
			IsShown = true;
			NotifyChangesDidHappen();
		}
		
		//sets the background on the display pane, shows it and notifies
		public void SetBackground(string imageId)
		{
			ImageId = imageId;
			IsShown = true;
			NotifyChangesDidHappen();
		}
		
		//determines if the given parameter is a numeric value (floats,int,longints), out value is a float
		public bool IsNumeric(string param, out float value) 
		{
			// The parse uses the current culture, so in some locales "1,5" is accepted and "1.5"
			// may not be.
			return float.TryParse (param, NumberStyles.Any,NumberFormatInfo.CurrentInfo, out value);
		}

		//toggles the display modes between larger size, hide, and default size
		public void ToggleModes()
		{
			if (Modes == null)
				return;
			
			// Cycles through Smaller, then Larger, then Hide, then back to Smaller.
			if (currentModeIndex == Modes.GetUpperBound (0)) {
				currentModeIndex = 0;
				Mode = Modes[currentModeIndex];
			} else {
				Mode = Modes[++currentModeIndex];
			}
			UpdateStateBasedOnMode();
		}

		//Sets the mode for the display off of a string
		public void SetMode(string mode)
		{
			for (int i = 0; i < Modes.Length; i++) {
				if (Modes [i] == mode) {
					Mode = mode;
					currentModeIndex = i;
					UpdateStateBasedOnMode ();
					// Stops after the first match, so only one notification is sent. An unknown
					// mode leaves the state unchanged.
					return;
				}
			}
			Debug.LogError ("Setting invalid display mode");
		}
		
		//behaviors for hide, default and large mode
		private void UpdateStateBasedOnMode()
		{
			if (Mode == "DisplayLarger") 
			{
				IsFullscreen = true;
				IsShown = true;
			}
			else if (Mode == "DisplaySmaller") 
			{
				IsFullscreen = false;
				IsShown = true;
			}
			else if (Mode == "DisplayHide") 
			{
				// Hiding keeps IsFullscreen, so showing the pane again with SetLabel brings back
				// the previous size.
				IsShown = false;
			}
			NotifyChangesDidHappen();
		}
		
		//notifies the display pane to update its values
		private void NotifyChangesDidHappen()
		{
			Messaging.NotificationCenter.Instance.OnDisplayPaneModelChangeNotification(EventArgs.Empty);
		}
	}
}
