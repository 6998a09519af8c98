/*
 * Code-behind for the preview window: on load it hands its preview image and itself to
 * ProcessManager, and its buttons drive camera switching and recording through
 * ProcessManager.cameraControl.
 */
using System;
using System.Windows;
using System.Windows.Input;

using InterprocessUtils;

namespace CameraProcess
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // A single argument is only the executable path, so a start without arguments turns
            // transparency off.
            if (Environment.GetCommandLineArgs().Length == 1)
                AllowsTransparency = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ProcessManager.Init(PreviewImage, this);
        }

        private void Switch_Click(object sender, RoutedEventArgs e)
        {
            ProcessManager.cameraControl.ToggleFrontBackCamera();
        }

        private void Record_Click(object sender, RoutedEventArgs e)
        {
            // The argument is used as a prefix, giving asdf.avi followed by a GUID and .mp4.
            ProcessManager.cameraControl.StartRecording(@"asdf.avi");
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            // The non-empty data path ends the recording with a still saved in the working
            // directory.
            ProcessManager.cameraControl.StopRecording(@".\", @".\");
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {

        }
    }
}
