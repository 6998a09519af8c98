/*
 * Implements ICaptureManager for Windows Store apps. Capture, preview and recording calls return
 * true without acting, and the pickers and sharing members return without acting. ShowMediaPicker
 * throws, so callers must use the separate image and video pickers. StopCaptureSession goes
 * through StopRecording when a recorded video path is held, and URLs go to Application.OpenURL.
 */
using System;
using UnityEngine;
using Managers;
using System.Threading;
using Debug = UnityEngine.Debug;

namespace UI
{
    public class CaptureManagerWSA : ICaptureManager
    {
        private Rect livePreviewRect = new Rect(0, 0, 0, 0);
        private Mutex cameraBusy = new Mutex();
        private bool initializedMediaCapture = false;
        private string recordedVideoPath = null;

        public bool IsCameraAvailable()
        {
            return true;
        }

        /// <summary>
        /// Returns true so that callers treat the session as started; no setup is needed before the
        /// other calls.
        /// </summary>
        public bool StartCaptureSession()
        {
            //Nothing to do for WSA
            return true;
        }

        public bool StopCaptureSession()
        {
            // StopRecording is called only when a path is held. When the field is null, stopping
            // the session just returns true.
            if (recordedVideoPath != null)
            {
                StopRecording(recordedVideoPath);
            }

            return true;
        }

        public bool ToggleFrontBackCamera()
        {
            //Not supported by the camera toolUW
            return true;
        }

        public bool SetLivePreviewPosition(int x, int y, int width, int height)
        {
            //Nothing to do for WSA
            return true;
        }

        public bool CaptureImage(string projectDataPath)
        {
            //Not supported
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

        public void ShowVideoPicker(string projectDirectory)
        {
           
        }

        public void ShowImagePicker(string projectDirectory)
        {
            
        }

        /// <summary>
        /// Throws NotImplementedException on every call, so callers on this platform must pick
        /// images and videos separately through ShowImagePicker and ShowVideoPicker.
        /// </summary>
        public void ShowMediaPicker(string path)
        {
            throw new NotImplementedException("On IOS we want to show either images or videos, so its easier for the user to select");
        }

        public void SendImageToSharedLocation(string path)
        {
            
        }

        public void PresentPDFToExternalApp(string path)
        {
            
        }

        public void PresentImageToExternalApp(string pathToStoredImage)
        {
        }

        public void OpenDirectoryInExternalApp(string path)
        {
           
        }

        /// <summary>
        /// Opens the URL with the platform's default browser.
        /// </summary>
        public void OpenURLInBrowser(string url)
        {
            Application.OpenURL(url);
        }

        public void HandleBackgrouding()
        {
            
        }

        private void UpdateLivePreviewRect(Rect rect)
        {
            
        }
    }
}
