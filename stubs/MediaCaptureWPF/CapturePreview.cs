// Stand-in for MediaCaptureWPF.CapturePreview, a third-party WPF image source that shows a
// MediaCapture's preview, with the members the camera process (006) uses. No registry here serves
// it; the capture stand-in delivers no frames, so the image stays empty.
using System.Threading.Tasks;
using System.Windows.Interop;
using Windows.Media.Capture;

namespace MediaCaptureWPF
{
    public class CapturePreview : D3DImage
    {
        private readonly MediaCapture capture;

        public bool IsPreviewing { get; private set; }

        public CapturePreview(MediaCapture capture)
        {
            this.capture = capture;
        }

        public Task StartAsync()
        {
            IsPreviewing = true;
            return Task.FromResult(true);
        }

        public Task StopAsync()
        {
            IsPreviewing = false;
            return Task.FromResult(true);
        }
    }
}
