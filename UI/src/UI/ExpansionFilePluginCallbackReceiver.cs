using UnityEngine;

namespace UI
{
    /// <summary>
    /// 
    /// Receives Callbacks from the native expansion file loading android plugin
    /// 
    /// </summary>
    public class ExpansionFilePluginCallbackReceiver : MonoBehaviour
    {

        private static ExpansionFilePluginCallbackReceiver instance;
        public static ExpansionFilePluginCallbackReceiver Instance
        {
            get
            {
                return instance;
            }
        }

        private void Awake()
        {
            this.gameObject.name = "ExpansionFilePluginCallbackReceiver";
            // The last receiver to run Awake becomes Instance. The renamed object can then be
            // found by this exact name.
            instance = this;
        }

        /// <summary>
        /// Called by the android plugin to inform about the obb (expansionfiles) mount path
        /// </summary>
        /// <param name="path"></param>
        public void OnMountedOBB(string path)
        {
            // The trailing "/" makes the mount path act as a folder base, so relative project
            // paths can be appended directly.
            WebViewConfigurationController.ChangeConfigurationAbsoluteProjectFolderURL(path + "/");
        }
    }
}
