using System;
using System.Runtime.InteropServices;
using InterprocessUtils;

namespace Content
{
    /// <summary>
    /// Raises ApplicationActive when the app becomes the active application again. It subclasses
    /// the window's procedure to see WM_ACTIVATEAPP and hands every message on to the old one.
    /// </summary>
    public class WinAPIProcessActiveListener
    {
        private const int GWL_WNDPROC = -4;
        private const uint WM_ACTIVATEAPP = 0x001C;

        private delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public event EventHandler ApplicationActive;

        // Kept in a field so the collector leaves the procedure that the window calls.
        private readonly WndProc wndProc;
        private readonly IntPtr oldWndProc;

        public WinAPIProcessActiveListener(IntPtr windowHandle)
        {
            wndProc = OnWindowMessage;
            oldWndProc = Win32APIs.SetWindowLongPtr(windowHandle, GWL_WNDPROC, Marshal.GetFunctionPointerForDelegate(wndProc));
        }

        private IntPtr OnWindowMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg == WM_ACTIVATEAPP && wParam != IntPtr.Zero && ApplicationActive != null)
            {
                ApplicationActive(this, EventArgs.Empty);
            }
            return CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
        }
    }
}
