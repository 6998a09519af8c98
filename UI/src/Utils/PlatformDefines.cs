/*
 * Reports platform and build flavour through fixed return values rather than runtime detection. Of
 * the direct checks, only IsWindows10DesktopApp, IsStandalone, IsStandaloneWinApp, IsStoreBuild
 * and IsWindows10StoreOrDesktop return true; IsWindows and IsTabletApp combine the others.
 */
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Utility class for looking up the name of the platform (or architecture)
    /// FX. IsIosApp() returns true if the app is running on iOs.
    /// </summary>
    public static class PlatformDefines
    {
        public static bool IsEditor ()
        {
			return false;
        }

        public static bool IsAndroidApp ()
        {
			return false;
        }

        /// <summary>
        /// Currently true only through IsWindows10DesktopApp, since the other five terms return
        /// false.
        /// </summary>
        public static bool IsWindows ()
        {
            // UWP is also windows
            return IsWindowsStore() || IsWindowsStoreApp() || IsWindows10StoreApp() || IsWindows7DesktopApp() || IsWindows10DesktopApp() || IsWindowsUWP();
        }

        public static bool IsWindows7DesktopApp ()
        {
			return false;
        }

        public static bool IsWindows10DesktopApp ()
        {
			return true;
        }

        public static bool IsIosApp ()
        {
			return false;
        }

        public static bool IsTabletApp ()
        {
            // False with the current values, because both the Android and the iOS check return
            // false.
            return IsAndroidApp () || IsIosApp ();
        }

        public static bool IsStandalone ()
        {
			return true;
        }

        public static bool IsStandaloneOSXApp ()
        {
			return false;
        }

        public static bool IsStandaloneWinApp ()
        {
			return true;
        }

        public static bool IsChromeApp ()
        {
			return false;
        }

        public static bool IsDebugBuild ()
        {
			return false;
        }

        public static bool IsStoreBuild ()
        {
			return true;
        }

        public static bool IsWindowsStore ()
        {
			return false;
        }

        public static bool IsWindowsStoreApp ()
        {
			return false;
        }

        /// <summary>
        /// LEGODevice.UpdateDeviceData applies connecting-state updates only while this is true, so
        /// returning false would leave ConnectingState at its default.
        /// </summary>
        public static bool IsWindows10StoreOrDesktop()
		{
			return true;
        }

        public static bool IsWindows10StoreApp ()
        {
			return false;
        }

        public static bool IsWindowsUWP ()
        {
			return false;
        }

        public static bool IsChinaBuild ()
        {
			return false;
        }
    }
}
