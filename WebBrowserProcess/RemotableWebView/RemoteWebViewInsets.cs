using System;

namespace RemotableWebView
{
    /// <summary>
    /// Placement of the web view on the app's canvas, in canvas pixels from its top left corner.
    /// Passed by value between the processes.
    /// </summary>
    [Serializable]
    public class RemoteWebViewInsets
    {
        public int Top;
        public int Left;
        public int Width;
        public int Height;

        public RemoteWebViewInsets(int top, int left, int width, int height)
        {
            Top = top;
            Left = left;
            Width = width;
            Height = height;
        }
    }
}
