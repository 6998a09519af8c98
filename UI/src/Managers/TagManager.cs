/*
 * Central names for the Ignore Raycast layer and for the scene tags used by canvases and panels.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Managers
{
    public static class LayerManager
    {
        public static int RaycastIgnoreLayer;

        /// <summary>
        /// Runs once, before LayerManager is first used, and resolves the layer index by name.
        /// Unity returns -1 if no layer has that name.
        /// </summary>
        static LayerManager()
        {
         
            RaycastIgnoreLayer = LayerMask.NameToLayer("Ignore Raycast");
        }
    }

    public class TagManager
    {
        #region Canvases tags
        /// <summary>
        /// Each value must equal a tag defined in the Unity project, or tag comparisons and lookups
        /// against it will not match.
        /// </summary>
        public static string ProgrammingCanvas = "ProgrammingCanvas";
        public static string DeletionCanvas = "DeletionCanvas";
        public static string ProgrammingCanvasContent = "ProgrammingCanvasContainer";
        public static string PaletteCanvas = "PaletteCanvas";
        public static string DialogCanvas = "DialogCanvas";
        #endregion

        #region Programming tags
        public static string ProgrammingCanvasBackground = "ProgrammingCanvasBackground";
        public static string ProgrammingCanvasGhostContainer = "ProgrammingCanvasGhostContainer";
        #endregion

        #region Environment
        public static string TopPanel = "TopPanel";
        public static string BottomPanel = "BottomPanel";
        #endregion
    }
}
