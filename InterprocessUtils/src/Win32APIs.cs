/*
 * Wraps the user32 calls used to embed and style windows. It holds style flag tables,
 * pointer-size-aware wrappers for reading and writing window longs, and SetWin32ParentingAndStyle.
 * That method turns a top-level window into a borderless child of another window.
 * HostInterprocessHandle uses GetActiveWindow and the style wrappers to give the host window
 * WS_CLIPCHILDREN, and the handle base class captures its own window with GetActiveWindow.
 */
using System;

using System.Runtime.InteropServices;

namespace InterprocessUtils
{
    public static class Win32APIs
    {
        #region HWND
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private static readonly IntPtr HWND_TOP = new IntPtr(0);
        private static readonly IntPtr HWND_BOTTOM = new IntPtr(1);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a call failed.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        /// <summary>
        /// Returns the active window attached to the calling thread's message queue, or zero when
        /// that thread has none.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();
        /// <summary>
        /// Takes a flag set built from the SWP constants below.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        
        #endregion

        #region STYLE
        public static IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex)
        {
            // A 64-bit process uses the Ptr entry point, which returns the full pointer-sized
            // value. A 32-bit process uses GetWindowLong, since 32-bit user32 does not export
            // GetWindowLongPtr.
            if (IntPtr.Size == 8)
                return GetWindowLongPtr64(hWnd, nIndex);
            else
                return GetWindowLongPtr32(hWnd, nIndex);
        }
        public static IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            if (IntPtr.Size == 8)
                return SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            else
                return new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
        }
        /// <summary>
        /// Negative indexes select the style words instead of extra window bytes.
        /// </summary>
        public const int GWL_STYLE = (-16);
        public const int GWL_EXSTYLE = (-20);

        /// <summary>
        /// Window style bits for the GWL_STYLE word.
        /// </summary>
        public static class WS
        {
            public static readonly uint WS_BORDER = 0x00800000;
            public static readonly uint WS_CAPTION = 0x00C00000;
            public static readonly uint WS_CHILD = 0x40000000;
            public static readonly uint WS_CLIPCHILDREN = 0x02000000;
            public static readonly uint WS_CLIPSIBLINGS = 0x04000000;
            public static readonly uint WS_DISABLED = 0x08000000;
            public static readonly uint WS_DLGFRAME = 0x00400000;
            public static readonly uint WS_GROUP = 0x00020000;
            public static readonly uint WS_HSCROLL = 0x00100000;
            public static readonly uint WS_MAXIMIZE = 0x01000000;
            public static readonly uint WS_MAXIMIZEBOX = 0x00010000;
            public static readonly uint WS_MINIMIZE = 0x20000000;
            public static readonly uint WS_MINIMIZEBOX = 0x00020000;
            public static readonly uint WS_OVERLAPPED = 0x00000000;

            public static readonly uint WS_OVERLAPPEDWINDOW = (WS_OVERLAPPED |
                                         WS_CAPTION |
                                         WS_SYSMENU |
                                         WS_SIZEFRAME |
                                         WS_MINIMIZEBOX |
                                         WS_MAXIMIZEBOX);

            public static readonly uint WS_POPUP = 0x80000000;
            public static readonly uint WS_POPUPWINDOW = (WS_POPUP |
                                         WS_BORDER |
                                         WS_SYSMENU);
            public static readonly uint WS_SIZEFRAME = 0x00040000;
            public static readonly uint WS_SYSMENU = 0x00080000;
            public static readonly uint WS_TABSTOP = 0x00010000;
            public static readonly uint WS_VISIBLE = 0x10000000;
            public static readonly uint WS_VSCROLL = 0x00200000;
        }

        /// <summary>
        /// Extended style bits for the GWL_EXSTYLE word.
        /// </summary>
        public static class WS_EX
        {
            public static readonly uint WS_EX_ACCEPTFILES = 0x00000010;
            public static readonly uint WS_EX_APPWINDOW = 0x00040000;
            public static readonly uint WS_EX_CLIENTEDGE = 0x00000200;
            public static readonly uint WS_EX_COMPOSITED = 0x02000000;
            public static readonly uint WS_EX_CONTEXTHELP = 0x00000400;
            public static readonly uint WS_EX_CONTROLPARENT = 0x00010000;
            public static readonly uint WS_EX_DLGMODALFRAME = 0x00000001;
            public static readonly uint WS_EX_LAYERED = 0x00080000;
            public static readonly uint WS_EX_LAYOUTRTL = 0x00400000;
            public static readonly uint WS_EX_LEFT = 0x00000000;
            public static readonly uint WS_EX_LEFTSCROLLBAR = 0x00004000;
            public static readonly uint WS_EX_LTRREADING = 0x00000000;
            public static readonly uint WS_EX_MDICHILD = 0x00000040;
            public static readonly uint WS_EX_NOACTIVATE = 0x08000000;
            public static readonly uint WS_EX_NOINHERITLAYOUT = 0x00100000;
            public static readonly uint WS_EX_NOPARENTNOTIFY = 0x00000004;

            public static readonly uint WS_EX_OVERLAPPEDWINDOW = (WS_EX_WINDOWEDGE | WS_EX_CLIENTEDGE);
            public static readonly uint WS_EX_PALETTEWINDOW = (WS_EX_WINDOWEDGE | WS_EX_TOOLWINDOW | WS_EX_TOPMOST);
            public static readonly uint WS_EX_RIGHT = 0x00001000;
            public static readonly uint WS_EX_RIGHTSCROLLBAR = 0x00000000;
            public static readonly uint WS_EX_RTLREADING = 0x00002000;
            public static readonly uint WS_EX_STATICEDGE = 0x00020000;
            public static readonly uint WS_EX_TOOLWINDOW = 0x00000080;
            public static readonly uint WS_EX_TOPMOST = 0x00000008;
            public static readonly uint WS_EX_TRANSPARENT = 0x00000020;
            public static readonly uint WS_EX_WINDOWEDGE = 0x00000100;
        }

        /// <summary>
        /// Flags for SetWindowPos. DRAWFRAME and FRAMECHANGED are aliases with equal values, and so
        /// are NOOWNERZORDER and NOREPOSITION.
        /// </summary>
        public static class SWP
        {
            public static readonly uint NOSIZE = 0x0001;
            public static readonly uint NOMOVE = 0x0002;
            public static readonly uint NOZORDER = 0x0004;
            public static readonly uint NOREDRAW = 0x0008;
            public static readonly uint NOACTIVATE = 0x0010;
            public static readonly uint DRAWFRAME = 0x0020;
            public static readonly uint FRAMECHANGED = 0x0020;
            public static readonly uint SHOWWINDOW = 0x0040;
            public static readonly uint HIDEWINDOW = 0x0080;
            public static readonly uint NOCOPYBITS = 0x0100;
            public static readonly uint NOOWNERZORDER = 0x0200;
            public static readonly uint NOREPOSITION = 0x0200;
            public static readonly uint NOSENDCHANGING = 0x0400;
            public static readonly uint DEFERERASE = 0x2000;
            public static readonly uint ASYNCWINDOWPOS = 0x4000;
        }

        /// <summary>
        /// Private entry points bound by EntryPoint. Callers use the public wrappers above, which
        /// pick one by pointer size.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        static extern IntPtr GetWindowLongPtr32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        #endregion

        #region CLIENT_RECT
        /// <summary>
        /// Sequential layout matches the native RECT, so GetClientRect can fill it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;        // x position of upper-left corner
            public int Top;         // y position of upper-left corner
            public int Right;       // x position of lower-right corner
            public int Bottom;      // y position of lower-right corner
        }
        /// <summary>
        /// Client coordinates are relative to the window's client area, so Left and Top come back
        /// as 0, and Right and Bottom give the width and height.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);
        #endregion

        #region WND_RELATIONS
        /// <summary>
        /// Joins the input state of two threads, so focus and keyboard handling behave as one queue
        /// for the embedded window.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        /// <summary>
        /// With a zero process id pointer, only the id of the thread that created the window is
        /// returned.
        /// </summary>
        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

        /// <summary>
        /// Call order: strip the frame styles, reparent, turn the window into a child, then join
        /// the input threads.
        /// </summary>
        public static void SetWin32ParentingAndStyle(IntPtr HostHandle, IntPtr GuestHandle)
        {
            // Clears the maximized, minimized, caption, sizing frame and system menu bits, so the
            // guest shows no frame of its own inside the host.
            uint nStyle = (uint)Win32APIs.GetWindowLongPtr(GuestHandle, Win32APIs.GWL_STYLE);
            nStyle &= ~Win32APIs.WS.WS_MAXIMIZE;
            nStyle &= ~Win32APIs.WS.WS_MINIMIZE;
            nStyle &= ~Win32APIs.WS.WS_CAPTION;
            nStyle &= ~Win32APIs.WS.WS_SIZEFRAME;
            nStyle &= ~Win32APIs.WS.WS_SYSMENU;
            // The unchecked cast keeps bit 31, for example WS_POPUP, which would not fit a
            // positive int.
            Win32APIs.SetWindowLongPtr(GuestHandle, Win32APIs.GWL_STYLE, new IntPtr(unchecked((int)nStyle)));

            uint nStyleEx = (uint)Win32APIs.GetWindowLongPtr(GuestHandle, Win32APIs.GWL_EXSTYLE);
            // Removes the dialog, client edge and static edge frames from the extended style.
            nStyleEx &= ~(Win32APIs.WS_EX.WS_EX_DLGMODALFRAME | Win32APIs.WS_EX.WS_EX_CLIENTEDGE | Win32APIs.WS_EX.WS_EX_STATICEDGE);
            Win32APIs.SetWindowLongPtr(GuestHandle, Win32APIs.GWL_EXSTYLE, new IntPtr(nStyleEx));

            Win32APIs.SetParent(GuestHandle, HostHandle);

            // Re-read after SetParent, so the child conversion starts from the style as it now
            // stands.
            nStyle = (uint)Win32APIs.GetWindowLongPtr(GuestHandle, Win32APIs.GWL_STYLE);
            // WS_CHILD replaces WS_POPUP, and WS_CLIPCHILDREN keeps the window from drawing over
            // its own children. With bit 31 cleared, the value fits a positive int, so the plain
            // IntPtr constructor takes it.
            nStyle = (nStyle & ~Win32APIs.WS.WS_POPUP) | Win32APIs.WS.WS_CHILD | Win32APIs.WS.WS_CLIPCHILDREN;
            Win32APIs.SetWindowLongPtr(GuestHandle, Win32APIs.GWL_STYLE, new IntPtr(nStyle));

            // Each window's creating thread; input is joined from the guest's thread to the
            // host's.
            uint guestThreadId = Win32APIs.GetWindowThreadProcessId(GuestHandle, IntPtr.Zero);

            uint hostThreadId = Win32APIs.GetWindowThreadProcessId(HostHandle, IntPtr.Zero);

            Win32APIs.AttachThreadInput(guestThreadId, hostThreadId, true);
        }
        #endregion
    }
}
