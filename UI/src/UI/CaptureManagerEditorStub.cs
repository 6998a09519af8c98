namespace UI
{
	using System.IO;
	using UnityEngine;

	/// <summary>
	/// Standalone Windows capture platform implementation
	/// </summary>
	public class CaptureManagerEditorStub : ICaptureManager
	{

		/// <summary>
		/// checks whether camera is available or not
		/// </summary>
		/// <returns>true if the camera is available, false otherwise</returns>
		public bool IsCameraAvailable()
		{
			// Logs an error but still reports the camera as available, so callers continue into
			// capture calls that then fail.
			UnityEngine.Debug.LogError ("Unimplemented IsCameraAvailable");

			return true;
		}

		/// <summary>
		/// Starts a new camera capture session, loads the camera and
		/// creates video and image preview.
		/// To show camera preview on the screen, use
		///  <see cref="ICaptureManager.SetLivePreviewPosition(int, int, int, int)"/>
		/// Call this method before <see cref="ICaptureManager.SetLivePreviewPosition(int, int, int, int)"/>
		/// This method does not create a project folder.
		/// <param name="projectDirectory">The location of the new project.</param>
		/// Note: this function API may NOT be updated as universal
		/// Its main role is for previous/old script that have not been refactored
		/// Please feel free to update this APIACCORDING TO OTHER PLATFORMS as you will
		/// </summary>
		public bool StartCaptureSession()
		{
			// Every editor capture call logs an error and returns false.
			UnityEngine.Debug.LogError ("Unimplemented StartSession");
			return false;
		}

		/// <summary>
		/// Stops the current capture session and releases the camera resources.
		/// </summary>
		public bool StopCaptureSession()
		{
			UnityEngine.Debug.LogError ("Unimplemented StopSession");
			return false;
		}

		/// <summary>
		/// Toggles the camera from front to back and vice versa
		/// </summary>
		public bool ToggleFrontBackCamera()
		{
			UnityEngine.Debug.LogError ("Unimplemented ToggleFrontBackCamera");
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
			UnityEngine.Debug.LogError ("Unimplemented SetLivePreviewPosition");
			return false;
		}
			
		/// <summary>
		/// Capture image from the current capture session, 
		/// stores it in the project folder and creates image preview on the screen.
		/// <param name="projectDirectory">The path to store the image capture.</param>
		public bool CaptureImage(string projectDataPath)
		{
			UnityEngine.Debug.LogError ("Unimplemented CaptureImage");
			return false;
		}
			
		/// <summary>
		/// Starts video recording from the current capture session.
		/// Creating video preview on the screen. 
		/// <param name="projectDirectory">The path to store the video recording.</param>
		/// </summary>
		public bool StartRecording(string projectDataPath)
		{
			UnityEngine.Debug.LogError ("Unimplemented StartRecording");
			return false;
		}

		/// <summary>
		/// Stop video recording and saves the video file in the project folder.
		/// <param name="projectDirectory">The Path to store the video recording.</param>
		/// </summary>
		public bool StopRecording(string projectDataPath)
		{
			UnityEngine.Debug.LogError ("Unimplemented StopRecording");
			return false;
		}
			
		/// <summary>
		/// Shows image/video picker
		/// </summary>
		public void ShowMediaPicker(string projectDirectory)
		{
			UnityEngine.Debug.LogError ("Unimplemented ShowMediaPicker " + projectDirectory);
		}

		/// <summary>
		/// Shows images picker
		/// <param name="projectDirectory">The Path to store the image recording.</param>
		public void ShowVideoPicker(string projectDataPath)
		{
		}
			
		/// <summary>
		/// Shows videos picker
		/// <param name="projectDirectory">The Path to store the image recording.</param>
		public void ShowImagePicker(string projectDataPath)
		{
			
		}
		
		/// <summary>
		/// Sends the image to shared location. 
		/// </summary>
		public void SendImageToSharedLocation(string pathToStoredImage)
		{
		}

		/// <summary>
		/// Presents the pdf to external program. 
		/// </summary>
		public void PresentPDFToExternalApp(string currentPDFSavePath)
		{
			// The path is prefixed with the current file prefix before opening;
			// OpenDirectoryInExternalApp passes its path without a prefix.
			OpenInFileBrowser.Open (PrefixManager.GetCurrentFilePrefix () + currentPDFSavePath);
		}

		/// <summary>
		/// Presents the image to external program. 
		/// </summary>
		public void PresentImageToExternalApp(string pathToStoredImage)
		{
			OpenInFileBrowser.Open (PrefixManager.GetCurrentFilePrefix () + pathToStoredImage);
		}
			
		/// <summary>
		/// Opens the directory in external application.
		/// </summary>
		/// <param name="path">the path.</param>
		public void OpenDirectoryInExternalApp(string path)
		{
			OpenInFileBrowser.Open (path);
		}

		/// <summary>
		/// Opens URL in browser.
		/// </summary>
		/// <param name="url">the path to the URL to open.</param>
		public void OpenURLInBrowser(string url)
		{
			// URLs go through the PDF path and gain the file prefix before OpenInFileBrowser
			// receives them.
			PresentPDFToExternalApp(url);
		}
	}
}
