// Stand-in for MediaCaptureWPF.CapturePreview, a third-party WPF image source that shows a
// MediaCapture's preview, with the members the camera process (CameraProcess) uses. No registry here serves
// it; the capture stand-in delivers no frames, so the image stays empty.
using System.Threading.Tasks;
using System.Windows.Interop;
using Windows.Media.Capture;

namespace MediaCaptureWPF
{
    public class CapturePreview : D3DImage
    {
        public CapturePreview(MediaCapture capture)
        {
        }

        public Task StartAsync()
        {
            return Task.FromResult(true);
        }

        public Task StopAsync()
        {
            return Task.FromResult(true);
        }
    }
}
