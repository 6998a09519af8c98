namespace UI
{
	using UnityEngine;
	using Utils;

	/// <summary>
	///  Android capture manager implementation
	/// </summary>
	public class CaptureManagerAndroid : ICaptureManager
	{
		/// <summary>
		/// checks whether camera is available or not
		/// </summary>
		/// <returns>true if the camera is available, false otherwise</returns>
		public bool IsCameraAvailable()
		{
			// Camera availability here means only that the camera permission is granted.
			return AndroidPlatformHelper.HasCameraPermission();
		}

		/// <summary>
		/// Starts a new camera capture session, loads the camera and
		/// creates video and image preview.
		/// To show camera preview on the screen, use
		///  <see cref="ICaptureManager.SetLivePreviewPosition(int, int, int, int)"/>
		/// Call this method before <see cref="ICaptureManager.SetLivePreviewPosition(int, int, int, int)"/>
		/// This method does not create a project folder.
		/// <param name="projectDataPath">The location of the new project.</param>
		/// </summary>
		public bool StartCaptureSession()
		{
			// The Android capture calls are stubs that always return false, so callers see every
			// capture attempt as failed.
			return false;
		}

		/// <summary>
		/// Stops the current capture session and releases the camera resources.
		/// </summary>
		public bool StopCaptureSession()
		{
			return false;
		}

		/// <summary>
		/// Toggles the camera from front to back and vice versa
		/// </summary>
		public bool ToggleFrontBackCamera()
		{
			return false;
		}

		/// <summary>
		/// Position of the live preview on the screen. 
		/// </summary>
		/// This method needs to be called right after StartCapture is called.
		/// <param name="x">x coordinate of the top left corner.</param>
		/// <param name="y">y coordinate of the top left corner.</param>
		/// <param name="width">width of the preview window.</param>
		/// <param name="height">height of the preview window.</param>
	
		public bool SetLivePreviewPosition(int x, int y, int width, int height)
		{
			return false;
		}

		/// <summary>
		/// Capture image from the current capture session, 
		/// stores it in the project folder and creates image preview on the screen.
		/// <param name="projectDataPath">The path to store the image capture.</param>
		/// </summary>
		public bool CaptureImage(string projectDataPath)
		{
			return false;
		}

		/// <summary>
		/// Starts video recording from the current capture session.
		/// Creating video preview on the screen. 
		/// <param name="projectDataPath">The path to store the video recording.</param>
		/// </summary>
		public bool StartRecording(string projectDataPath)
		{
			return false;
		}

		/// <summary>
		/// Stop video recording and saves the video file in the project folder.
		/// <param name="projectDataPath">The Path to store the video recording.</param>
		/// </summary>
		public bool StopRecording(string projectDataPath)
		{
			return false;
		}

		/// <summary>
		/// Shows image/video picker
		/// </summary>
		public void ShowVideoPicker(string projectDataPath)
		{
		}

		/// <summary>
		/// Shows image picker
		/// </summary>
		public void ShowImagePicker(string projectDataPath)
		{

		}

		/// <summary>
		/// Shows the media (image or video) picker
		/// </summary>
		/// <param name="projectDataPath">project data path.</param>
		public void ShowMediaPicker(string projectDataPath)
		{
		}

		/// <summary>
		/// Sends the image to shared location.
		/// </summary>
		/// <param name="projectDataPath">project data path.</param>
		public void SendImageToSharedLocation(string projectDataPath)
		{
		}

		/// <summary>
		/// Presents the pdf to external program.
		/// </summary>
		/// <param name="currentPDFSavePath">Current pDF save path.</param>
		public void PresentPDFToExternalApp(string currentPDFSavePath)
		{
		}

		/// <summary>
		/// Presents the image to external program.
		/// </summary>
		/// <param name="projectDataPath">project data path.</param>
		public void PresentImageToExternalApp(string projectDataPath)
		{
		}

		/// <summary>
		/// Opens the directory in external application.
		/// </summary>
		/// <param name="path">the path.</param>
		public void OpenDirectoryInExternalApp(string path)
		{
		}

		/// <summary>
		/// Opens URL in browser.
		/// </summary>
		/// <param name="url">the path to the URL to open.</param>
		public void OpenURLInBrowser(string url)
		{
			// The one Android member that acts: the URL goes straight to Application.OpenURL.
			Application.OpenURL(url);
		}
	}
}
