/*
 * Shows or hides the console window of this process by calling the Win32 GetConsoleWindow and
 * ShowWindow functions with the SW_SHOW or SW_HIDE command value.
 */
using System;
using System.Runtime.InteropServices;

namespace ProcessHelpers
{
    internal static class ConsoleWindowHelper
    {
        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        public static void ShowWindow(bool showWindow)
        {
            // GetConsoleWindow returns a null handle when the process has no console window.
            var handle = GetConsoleWindow();

            if (showWindow)
            {
                ShowWindow(handle, SW_SHOW);
            }
            else
            {
                ShowWindow(handle, SW_HIDE);
            }
        }
    }
}
