using UnityEngine;

namespace UI
{
	/// <summary>
	/// Chrome OS capture platform implementation
	/// </summary>
	public class CaptureManagerChromeOS : ICaptureManager
	{
		/// <summary>
		/// Returns the Preview File Path
		/// </summary>
		private string PreviewFilePath
		{
			get
			{
				// Unity's persistent data path with "/preview" appended; not read anywhere else in
				// this class.
				return Application.persistentDataPath + "/preview";
			}
		}

		/// <summary>
		/// checks whether camera is available or not
		/// </summary>
		/// <returns>true if the camera is available, false otherwise</returns>
		public bool IsCameraAvailable()
		{
			// Standalone Windows captures use the native windows pop-up resource.
			// This resource will prompt the user for permission to the camera as required.
			// This method therefore always returns true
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
			// Every capture call on Chrome OS reports success without doing any capture work.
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
		/// Toggles the camera from front to back and vice versa
		/// </summary>
		public bool ToggleFrontBackCamera()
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
		/// Sets the image preview to the image captured  
		/// </summary>
		public void SetCapturedPreviewImage(string imageFilePath)
		{
			// Results are forwarded to CaptureToolPluginCallbackReceiver, which must already
			// exist; its Instance is dereferenced without a check.
			CaptureToolPluginCallbackReceiver.Instance.OnImageRecorded(imageFilePath);
		}

		/// <summary>
		/// Capture image from the current capture session was cancelled.
		/// </summary>
		public void CaptureImageCancelled()
		{
			CaptureToolPluginCallbackReceiver.Instance.OnImageCancelled();
		}

		/// <summary>
		/// Video recording was cancelled. 
		/// </summary>
		public void VideoRecordingCancelled()
		{
			CaptureToolPluginCallbackReceiver.Instance.OnVideoCancelled();
		}

		/// <summary>
		/// Saves the byte array of a screen shot
		/// </summary>
		/// <param name="imageData">Image data.</param>
		public void CaptureCanvasImage(byte[] imageData)
		{
		}

		/// <summary>
		/// Sets the video preview
		/// </summary>
		public void SetVideoPreview(string videoFilePath)
		{
			CaptureToolPluginCallbackReceiver.Instance.OnVideoRecordingEnd(videoFilePath);
		}

		/// <summary>
		/// Images the selected from picker. 
		/// </summary>
		public void ImageSelectedFromPicker(string imageFilePath)
		{
			CaptureToolPluginCallbackReceiver.Instance.OnImageSelectedFromPicker(imageFilePath);
		}

		/// <summary>
		/// Videos the selected from picker. 
		/// </summary>
		public void VideoSelectedFromPicker(string videoFilePath)
		{
			CaptureToolPluginCallbackReceiver.Instance.OnVideoSelectedFromPicker(videoFilePath);
		}

		/// <summary>
		/// Shows images picker
		/// <param name="projectDirectory">The Path to store the image recording.</param>
		/// </summary>
		public void ShowVideoPicker(string projectDirectory)
		{
		}

		/// <summary>
		/// Shows videos picker
		/// <param name="projectDirectory">The Path to store the image recording.</param>
		/// </summary>
		public void ShowImagePicker(string projectDirectory)
		{
		}

		/// <summary>
		/// Shows image/video picker
		/// </summary>
		public void ShowMediaPicker(string path)
		{
		}

		/// <summary>
		/// Sends the image to shared location. 
		/// </summary>
		public void SendImageToSharedLocation(string path)
		{
		}

		/// <summary>
		/// Presents the PDF to external application. 
		/// </summary>
		public void PresentPDFToExternalApp(string path)
		{
		}

		/// <summary>
		/// Presents the image to external program. 
		/// </summary>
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
			Application.OpenURL(url);
		}
	}
}
