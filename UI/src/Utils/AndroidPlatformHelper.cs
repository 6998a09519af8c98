/*
 * Answers Android packaging and permission queries with fixed values: each Has...Permission method
 * returns true, IsSideloaded and IsObbBuild return false, and the CheckOrRequest methods have
 * empty bodies.
 */
using UnityEngine;

namespace Utils
{
	public static class AndroidPlatformHelper
	{
		const string AndroidPluginClass = "wedo.plugin.unity.quariro.com.pluginlib.utils.AndroidUtils";
        
        public static bool IsSideloaded()
        {
            return false;
        }

        public static bool IsObbBuild()
        {
			return false;
        }

        /// <summary>
        /// Since IsObbBuild returns false, this returns null; the Application.dataPath branch runs
        /// only once IsObbBuild can return true.
        /// </summary>
        public static string GetObbPath()
        {
            if (IsObbBuild())
            {
                return Application.dataPath;
            }

            return null;
        }

		public static string GetApkPath()
		{
			return "";
		}

		public static void CheckOrRequestCameraPermission()
		{
		}

		public static void CheckOrRequestBluetoothPermission()
		{
		}

		public static void CheckOrRequestStoragePermission()
		{
		}

		public static void CheckOrRequestMicrophonePermission()
		{
		}

		/// <summary>
		/// AndroidPermissionsRequestResultReceiver reads this and the location checks, so its
		/// cached flags stay true while these return constants.
		/// </summary>
		public static bool HasCameraPermission()
		{
			return true;
		}

		public static bool HasMicPermission()
		{
			return true;
		}

		public static bool HasStoragePermission()
		{
			return true;
		}

		public static bool HasLocationPermission()
		{
			return true;
		}

		public static bool HasLocationBACKGROUNDPermission()
		{
			return true;
		}

		public static bool HasLocationFinePermission()
		{
			return true;
		}

        private static bool HasPermission(string permission)
		{
			return true;
        }
    }
}
