/*
 * Implements ICaptureManager for plain Windows without camera support. StartCaptureSession,
 * ToggleFrontBackCamera, CaptureImage and StartRecording return false, and the other bool members
 * return true. The picker and sharing members return without acting. Files, directories and images
 * open through OpenInFileBrowser, and URLs open through Process.Start.
 */
using System.Diagnostics;
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace UI
{
    public class CaptureManagerWindows : ICaptureManager
    {
        public bool IsCameraAvailable()
        {
            return true;
        }

        /// <summary>
        /// Returns false to signal that no capture session exists on this platform.
        /// </summary>
        public bool StartCaptureSession()
        {
            //Nothing to do for windows
            return false;
        }

        public bool StopCaptureSession()
        {
            //Nothing to do
            return true;
        }

        private void ValidateInstances()
        {

        }

        public bool ToggleFrontBackCamera()
        {
            //Not supported by the camera toolUW
            return false;
        }

        public bool SetLivePreviewPosition(int x, int y, int width, int height)
        {
            //Nothing to do for windows
            return true;
        }

        public bool CaptureImage(string projectDataPath)
        {
            //Not supported
            return false;
        }

        public bool StartRecording(string projectDataPath)
        {
            return false;
        }

        public bool StopRecording(string projectDataPath)
        {
            return true;
        }
    
        public void ShowVideoPicker(string projectDirectory)
        {
        }

        public void ShowImagePicker(string projectDirectory)
        {
          
        }

        /// <summary>
        /// Throws on every call, so callers use ShowImagePicker or ShowVideoPicker instead.
        /// </summary>
        public void ShowMediaPicker(string projectDirectory)
        {
            throw new NotImplementedException("On IOS we want to show either images or videos, so its easier for the user to select");
        }

        public void SendImageToSharedLocation(string path)
        {

        }

        public void PresentPDFToExternalApp(string path)
        {
            OpenInFileBrowser.Open(path);
        }

        public void PresentImageToExternalApp(string pathToStoredImage)
        {
            // The current file prefix from PrefixManager is prepended to the stored path before
            // the file is opened.
            OpenInFileBrowser.Open(PrefixManager.GetCurrentFilePrefix() + pathToStoredImage);
        }

        public void OpenDirectoryInExternalApp(string path)
        {
            OpenInFileBrowser.Open(path);
        }

        public void OpenURLInBrowser(string url)
        {
            // The URL goes straight to Process.Start, which starts whatever program the system
            // associates with it.
            System.Diagnostics.Process.Start(url);
        }
    }
}
