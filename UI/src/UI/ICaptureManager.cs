/*
 * Defines camera and media operations behind a platform layer: checking availability, running a
 * capture session with a positioned live preview, capturing images and video into a project data
 * path, picking media, and handing files, folders or URLs to outside apps. Session, preview,
 * camera-switch and capture calls return a bool, while pickers and hand-offs return nothing.
 */
namespace UI 
{
	public interface ICaptureManager
	{
		bool IsCameraAvailable ();
		bool StartCaptureSession ();
		bool StopCaptureSession ();
		bool SetLivePreviewPosition (int x, int y, int width, int height);
		bool ToggleFrontBackCamera ();
		bool CaptureImage (string projectDataPath);
		bool StartRecording (string projectDataPath);
		bool StopRecording (string projectDataPath);
		void ShowVideoPicker (string projectDataPath);
		void ShowImagePicker (string projectDataPath);
		void ShowMediaPicker (string projectDataPath);
		void SendImageToSharedLocation(string path);
        void PresentPDFToExternalApp(string pdfSavePath);
        void PresentImageToExternalApp(string imageSavePath);
        void OpenDirectoryInExternalApp(string directoryPath);
        void OpenURLInBrowser(string url);
    }
}
