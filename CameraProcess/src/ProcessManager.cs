/*
 * Sets up the camera process once, keeping the preview image, window and window handles in static
 * properties. With an interprocess host, it parents the active window under the host window,
 * publishes CameraControlInterface as a remoting singleton, then notifies that advertising is
 * done. Standalone, it shows a CameraControl and starts capture.
 */
using InterprocessUtils;
using System;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Controls;

namespace CameraProcess
{
    public static class ProcessManager
    {
        public static Image PreviewImage { get; private set; }
        public static Window RootWindow { get; private set; }

        public static IntPtr GuestHandle { get; private set; }
        public static IntPtr HostHandle { get; private set; }

        public static ClientInterprocessHandle ipcHandle { get; private set; }

        private static volatile bool isInit = false;
        public static CameraControl cameraControl = null;

        public static void Init(Image previewImage, Window window)
        {
            // The flag is set before setup, so later calls return at once and keep the first image
            // and window.
            if (isInit) return;

            isInit = true;
            LocalInit(previewImage, window);
        }

        private static void LocalInit(Image previewImage, Window window)
        {
            PreviewImage = previewImage;
            RootWindow = window;

            Environment.GetCommandLineArgs();

            // Read now so the handle can be parented under the host below.
            GuestHandle = Win32APIs.GetActiveWindow();
            // Stays zero when running standalone.
            HostHandle = new IntPtr(0);

            ipcHandle = new ClientInterprocessHandle("Camera", true);

            if (!ipcHandle.IsStandaloneExecution)
            {
                HostHandle = ipcHandle.HostWindowHandle;

                Win32APIs.SetWin32ParentingAndStyle(HostHandle, GuestHandle);
                // Registered before the notification, so the service exists when the host is told.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(CameraControlInterface), "RemoteCaptureManager", WellKnownObjectMode.Singleton);
                ipcHandle.NotifyAllAdvertisingIsDone();
            }
            else
            {
                RootWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                cameraControl = new CameraControl();
                cameraControl.Show();
                cameraControl.StartCaptureSession();
            }
        }
    }
}
