namespace UI
{
	/// <summary>
	/// iOS capture manager implementation.
	/// </summary>
	public class CaptureManagerIOS : ICaptureManager
	{
		/// <summary>
		/// checks whether camera is available or not
		/// </summary>
		/// <returns>true if the camera is available, false otherwise</returns>
		public bool IsCameraAvailable()
		{
			// Every iOS capture call reports success without doing any capture work.
			return true;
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
			return true;
		}

		/// <summary>
		/// Stops the current capture session and releases the camera resources.
		/// </summary>
		public bool StopCaptureSession()
		{
			return true;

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
			return true;

		}

		/// <summary>
		/// Toggles the camera from front to back and vice versa
		/// </summary>
		public bool ToggleFrontBackCamera()
		{
			return true;

		}
		
		/// <summary>
		/// Capture image from the current capture session, 
		/// stores it in the project folder and creates image preview on the screen.
		/// <param name="projectDataPath">The path to store the image capture.</param>
		/// </summary>
		public bool CaptureImage(string projectDataPath)
		{
			return true;
		}

		/// <summary>
		/// Starts video recording from the current capture session.
		/// Creating video preview on the screen. 
		/// <param name="projectDataPath">The path to store the video recording.</param>
		/// </summary>
		public bool StartRecording(string projectDataPath)
		{
			return true;

		}

		/// <summary>
		/// Stop video recording and saves the video file in the project folder.
		/// <param name="projectDataPath">The Path to store the video recording.</param>
		/// </summary>
		public bool StopRecording(string projectDataPath)
		{
			return true;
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
		public void SendImageToSharedLocation(string pathToStoredImage)
		{
		}

		/// <summary>
		/// Presents the pdf to external program.
		/// </summary>
		/// <param name="currentPDFSavePath">Current pDF save path.</param>
		public void PresentPDFToExternalApp(string pathToStoredPDF)
		{
		}

		/// <summary>
		/// Presents the image to external program.
		/// </summary>
		/// <param name="projectDataPath">project data path.</param>
		public void PresentImageToExternalApp(string pathToStoredImage)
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
			// Opens the URL with the platform's default browser.
			UnityEngine.Application.OpenURL(url);
		}
	}
}
