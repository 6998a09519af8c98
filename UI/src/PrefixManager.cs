using System.IO;

/// <summary>
/// Turns local paths into the file URIs that the web view and the video player load, and back.
/// </summary>
public static class PrefixManager
{
    /// <summary>
    /// The prefix that makes a file URI of an absolute path of this machine: "file:///" before a
    /// drive letter, "file://" before a path that starts with '/'.
    /// </summary>
    public static string GetCurrentFilePrefix()
    {
        return Path.DirectorySeparatorChar == '/' ? "file://" : "file:///";
    }

    /// <summary>
    /// User content (projects and their media) lies in plain files on a desktop.
    /// </summary>
    public static string GetUserContentPrefix()
    {
        return GetCurrentFilePrefix();
    }

    /// <summary>
    /// Gives a file URI forward slashes only.
    /// </summary>
    public static string NormalizeFileURI(string uri)
    {
        return uri.Replace('\\', '/');
    }

    /// <summary>
    /// A plain path becomes a file URI; a URI is kept as it is.
    /// </summary>
    public static string TransformURI(string path)
    {
        if (path.Contains("://"))
        {
            return path;
        }
        return NormalizeFileURI(GetCurrentFilePrefix() + path);
    }

    /// <summary>
    /// True for a UNC path (\\server\share\...), with or without the file prefix.
    /// </summary>
    public static bool IsNetworkPath(string path)
    {
        string prefix = GetCurrentFilePrefix();
        if (path.StartsWith(prefix))
        {
            path = path.Substring(prefix.Length);
        }
        return path.StartsWith(@"\\") || path.StartsWith("//");
    }
}
