/*
 * Implements ICaptureManager for macOS. Every bool member returns true and the capture, picker and
 * sharing members return without acting, so callers always see success. Only
 * OpenDirectoryInExternalApp and OpenURLInBrowser do any work: the first hands the path to
 * OpenInFileBrowser and the second hands the URL to Application.OpenURL.
 */
using AOT;
using UnityEngine;

namespace UI
{
    public class CaptureManagerOSX : ICaptureManager
    {
        /// <summary>
        /// Signature that native code uses to call back into managed code with a receiver name, a
        /// method name and a string parameter.
        /// </summary>
        public delegate void CaptureControllerOSXCallback(string receiverName, string method, string parameter);

        public bool IsCameraAvailable()
        {
            return true;
        }

        /// <summary>
        /// The MonoPInvokeCallback attribute, given the delegate type, lets this method be handed
        /// to native code under ahead-of-time compilation, and the method must stay static for that
        /// to work.
        /// </summary>
        [MonoPInvokeCallback(typeof(CaptureControllerOSXCallback))]
        public static void PassCallbackToMessageReceiver(string receiverName, string method, string parameter)
        {
        }

        public bool StartCaptureSession()
        {
            return true;
        }

        public bool StopCaptureSession()
        {
            return true;
        }

        public bool SetLivePreviewPosition(int x, int y, int width, int height)
        {
            return true;
        }

        public bool CaptureImage(string projectDataPath)
        {
            return true;
        }

        public bool StartRecording(string projectDataPath)
        {
            return true;
        }

        public bool StopRecording(string projectDataPath)
        {
            return true;
        }

        public bool ToggleFrontBackCamera()
        {
            return true;
        }

        public void ShowVideoPicker(string projectDirectory)
        {
        }

        public void ShowImagePicker(string projectDirectory)
        {
        }

        public void ShowMediaPicker(string projectDataPath)
        {
        }

        public void SendImageToSharedLocation(string path)
        {
        }

        public void PresentPDFToExternalApp(string projectDataPath)
        {
        }

        public void PresentImageToExternalApp(string pathToStoredImage)
        {
        }

        public void OpenDirectoryInExternalApp(string path)
        {
            OpenInFileBrowser.Open(path);
        }

        /// <summary>
        /// Opens the URL with the platform's default browser.
        /// </summary>
        public void OpenURLInBrowser(string url)
        {
            Application.OpenURL(url);
        }
    }
}
