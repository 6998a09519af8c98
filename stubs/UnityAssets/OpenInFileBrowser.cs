// Stand-in for the outside OpenInFileBrowser script: shows a file or folder in the system's file
// browser (Explorer on Windows, the desktop's default opener elsewhere).
using System;
using System.Diagnostics;
using System.IO;

public static class OpenInFileBrowser
{
    /// <summary>
    /// A file is shown in its folder; a "file://" prefix is dropped first.
    /// </summary>
    public static void Open(string path)
    {
        if (path.StartsWith("file://"))
        {
            path = path.Substring("file://".Length);
            if (Path.DirectorySeparatorChar == '\\')
            {
                path = path.TrimStart('/');
            }
        }

        try
        {
            if (Path.DirectorySeparatorChar == '\\')
            {
                path = path.Replace('/', '\\');
                Process.Start("explorer.exe", File.Exists(path) ? "/select,\"" + path + "\"" : "\"" + path + "\"");
            }
            else
            {
                Process.Start("xdg-open", "\"" + (File.Exists(path) ? Path.GetDirectoryName(path) : path) + "\"");
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("OpenInFileBrowser: could not open " + path + ": " + e.Message);
        }
    }
}
