using System;
using System.Runtime.InteropServices;
using Managers;
using Model.Project;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI.CodeInteraction;

class ProjectFilePicker
{
#if (UNITY_STANDALONE_WIN && !UNITY_EDITOR)
    [DllImport("OpenFileWin", CharSet = CharSet.Unicode)]
    public static extern IntPtr SelectProjectToImport(string projectDirectory);

    [DllImport("OpenFileWin", CharSet = CharSet.Unicode)]
    public static extern IntPtr SelectProjectToExport(string projectDirectory, string projectName);
#endif

    public static void ShowOpenProjectPicker(string projectDirectory, Action<string> callback)
    {
        string fileName = "";

#if (UNITY_STANDALONE_WIN && !UNITY_EDITOR)
        fileName = Marshal.PtrToStringBSTR(SelectProjectToImport(PersisterUtilities.GetDefaultExportDir()));
#endif

        if (!string.IsNullOrEmpty(fileName))
        {            
            callback(fileName);
        }
    }

    public static void ShowSaveProjectPicker(string defaultProject, string projectDirectory, Action<string> callback)
    {
        string fileName = "";

#if (UNITY_STANDALONE_WIN && !UNITY_EDITOR)
        fileName = Marshal.PtrToStringBSTR(SelectProjectToExport(PersisterUtilities.GetDefaultExportDir(), defaultProject));
#endif

        if (!string.IsNullOrEmpty(fileName))
        {            
            callback(fileName);
        }
    }
}
