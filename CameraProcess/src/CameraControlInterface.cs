/*
 * Exposes camera operations through IRemoteCaptureManager. Each interface method is implemented
 * explicitly and passes its arguments unchanged to one shared CameraControl, wrapped in a logging
 * helper. The helper writes a debug entry before and after the call. If the call throws, it logs
 * the message and stack trace and rethrows, so the caller still sees the failure. Every call goes
 * to the CameraControl made in the constructor, so state such as the callback object or a started
 * session carries across calls on this object.
 */
using System;
using RemotableCaptureManager;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Windows;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage.Streams;
using InterprocessUtils;

namespace CameraProcess
{
    public class CameraControlInterface : MarshalByRefCustom, IRemoteCaptureManager
    {
        /// <summary>
        /// Created once per interface object and never replaced, so every forwarded call acts on
        /// the same camera state.
        /// </summary>
        private CameraControl camControl;
        public CameraControlInterface()
        {
            camControl = new CameraControl();
        }

        /// <summary>
        /// Wraps a call with no result. The debug END entry is written only when the action returns
        /// normally; on an exception, the message is logged at the default level and the stack
        /// trace at Error level, then the exception is rethrown.
        /// </summary>
        private void ManagedCall(Action action,
            string methodName)
        {
            try
            {
                Logger.Log("IPC CALL -> " + methodName, Logger.LogLevel.Debug);
                action.Invoke();
                Logger.Log("IPC END <- " + methodName, Logger.LogLevel.Debug);
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to IPC invoke with: " + ex.Message);
                Logger.Log(ex.StackTrace, Logger.LogLevel.Error);
                throw ex;
            }
        }

        /// <summary>
        /// Form of the same wrapper for calls that return a value. The result is stored before the
        /// END entry is logged and is then returned.
        /// </summary>
        private T ManagedCall<T>(Func<T> func,
            string methodName)
        {
            try
            {
                Logger.Log("IPC CALL -> " + methodName, Logger.LogLevel.Debug);
                var result = func.Invoke();
                Logger.Log("IPC END <- " + methodName, Logger.LogLevel.Debug);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to IPC invoke with: " + ex.Message);
                Logger.Log(ex.StackTrace, Logger.LogLevel.Error);
                throw ex;
            }
        }

        /// <summary>
        /// Implemented explicitly, so these members can be called only through an
        /// IRemoteCaptureManager reference, not through a CameraControlInterface variable.
        /// </summary>
        void IRemoteCaptureManager.CaptureImage(string projectDataPath)
        {
            ManagedCall(() =>
            {
                camControl.CaptureImage(projectDataPath);
            }, nameof(IRemoteCaptureManager.CaptureImage));
        }

        /// <summary>
        /// The receiver is handed straight to CameraControl; nothing here checks it for null.
        /// </summary>
        void IRemoteCaptureManager.SetCallbackObject(IRemoteCaptureReceiver obj)
        {
            ManagedCall(() =>
            {
                camControl.SetCallbackObject(obj);
            }, nameof(IRemoteCaptureManager.SetCallbackObject));
        }

        void IRemoteCaptureManager.SetLivePreviewPosition(int x, int y, int width, int height)
        {
            ManagedCall(() =>
            {
                camControl.SetLivePreviewPosition(x, y, width, height);
            }, nameof(IRemoteCaptureManager.SetLivePreviewPosition));
        }

        void IRemoteCaptureManager.SetUnityDimensions(int width, int height)
        {
            ManagedCall(() =>
            {
                camControl.SetUnityDimensions(width, height);
            }, nameof(IRemoteCaptureManager.SetUnityDimensions));
        }

        void IRemoteCaptureManager.StartCaptureSession()
        {
            ManagedCall(() =>
            {
                camControl.StartCaptureSession();
            }, nameof(IRemoteCaptureManager.StartCaptureSession));
        }

        void IRemoteCaptureManager.StartRecording(string projectDataPath)
        {
            ManagedCall(() =>
            {
                camControl.StartRecording(projectDataPath);
            }, nameof(IRemoteCaptureManager.StartRecording));
        }

        void IRemoteCaptureManager.StopCaptureSession()
        {
            ManagedCall(() =>
            {
                camControl.StopCaptureSession();
            }, nameof(IRemoteCaptureManager.StopCaptureSession));
        }

        /// <summary>
        /// Both paths are passed through as given; any checking of them is left to CameraControl.
        /// </summary>
        void IRemoteCaptureManager.StopRecording(string projectDataPath, string projectSavePath)
        {
            ManagedCall(() =>
            {
                camControl.StopRecording(projectDataPath, projectSavePath);
            }, nameof(IRemoteCaptureManager.StopRecording));
        }

        void IRemoteCaptureManager.ToggleFrontBackCamera()
        {
            ManagedCall(() =>
            {
                camControl.ToggleFrontBackCamera();
            }, nameof(IRemoteCaptureManager.ToggleFrontBackCamera));
        }
    }
}
