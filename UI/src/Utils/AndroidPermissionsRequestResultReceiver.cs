/*
 * Acts as a scene singleton that caches camera and location permission flags, taking a snapshot in
 * Awake and refreshing it whenever a permission result callback arrives.
 */
using UnityEngine;

namespace Utils
{
    public class AndroidPermissionsRequestResultReceiver : MonoBehaviour
    {
        private static AndroidPermissionsRequestResultReceiver instance;

        private bool cameraPermissionEnabled;
        /// <summary>
        /// True when either coarse or fine location permission is reported.
        /// </summary>
        private bool accessCoarseLocationPermissionEnabled;

        public static AndroidPermissionsRequestResultReceiver Instance { get { return instance; } }

        void Awake()
        {
            gameObject.name = "AndroidPermissionsRequestResultReceiver";
            // Every Awake overwrites the static field, so Instance returns the most recently
            // awakened receiver.
            instance = this;

            UpdatePermissionsState();
        }

        private void UpdatePermissionsState()
        {
            cameraPermissionEnabled = AndroidPlatformHelper.HasCameraPermission();
            accessCoarseLocationPermissionEnabled = AndroidPlatformHelper.HasLocationPermission() || AndroidPlatformHelper.HasLocationFinePermission();
        }

        /// <summary>
        /// Granted and denied both re-query all flags and ignore the data argument.
        /// </summary>
        public void OnPermissionGranted(string data)
        {
            UpdatePermissionsState();
        }

        public void OnPermissionDenied(string data)
        {
            UpdatePermissionsState();
        }

        public void OnBluetoothEnabled(string data)
        {
        }

        public void OnBluetoothNotEnabled(string data)
        {
        }
    }
}
