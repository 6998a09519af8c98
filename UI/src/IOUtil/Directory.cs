using System.IO;

namespace IOUtil
{
/// <summary>
/// Convenience class for working with directories as strings.
/// </summary>
public static class Directory
{
    /// <summary>
    /// Created directly rather than through FileWrapperFactory, but both classes end up with an
    /// IOFileWrapper.
    /// </summary>
    private static IFileWrapper wrapper;

    static Directory()
    {
        wrapper = new IOFileWrapper ();
    }

    /// <summary>
    /// Determines whether the given path refers to an existing directory on disk.
    /// </summary>
    /// <param name="path">The path to test.</param>
    /// <returns>True if path refers to an existing directory; false if the directory does not exist or an error occurs when trying to determine if the specified directory exists.</returns>
    public static bool Exists (string path)
    {
        // Directory calls have no Android jar: branch, so only real file-system paths are found.
        return wrapper.DirectoryExists (path);
    }

    /// <summary>
    /// Creates all directories and subdirectories in the specified path unless they already exist.
    /// </summary>
    /// <param name="path">The directory to create.</param>
    public static void CreateDirectory (string path)
    {
        wrapper.CreateDirectory (path);
    }

    /// <summary>
    /// Returns the names of files (including their paths) that match the specified search pattern in the specified directory.
    /// </summary>
    /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
    /// <param name="extension">The search string to match against the names of files in path. This parameter cannot end in two periods ("..") or contain two periods ("..") followed by System.IO.Path.DirectorySeparatorChar or System.IO.Path.AltDirectorySeparatorChar,
    /// nor can it contain any of the characters in System.IO.Path.InvalidPathChars.</param> 
    /// <returns>An array of the full names (including paths) for the files in the specified directory that match the specifed search pattern.</returns>
    public static string[] GetFiles(string path, string extension)
    {
        // extension is a search pattern such as "*.txt". The returned names start with path as it
        // was given.
        return wrapper.GetFiles (path, extension);
    }

    /// <summary>
    /// Returns the names of subdirectories (including their paths) in the specified directory.
    /// </summary>
    /// <param name="path">The relative or absolute path to the directory whose directories you want to return.</param>
    /// <returns></returns>
    public static string[] GetDirectories (string path)
    {
        return wrapper.GetDirectories (path);
    }

    /// <summary>
    /// Deletes the specified directory and any subdirectories and files in the directory.
    /// </summary>
    /// <param name="path">The name of the directory to remove.</param>
    public static void DirectoryDelete (string path)
    {
        // Recursive: removes the directory together with all of its files and subdirectories.
        wrapper.DirectoryDelete (path);
    }

    /// <summary>
    /// Moves a file or a directory and its contents to a new location.
    /// </summary>
    /// <param name="sourcePath">The path of the file or directory to move.</param>
    /// <param name="destinationPath">The path to the new location for sourceDirName. If sourceDirName is a file, then destDirName must also be a file name.</param>
    public static void Move (string sourcePath, string destinationPath)
    {
        // Also moves single files. The destination must not already exist.
        wrapper.DirectoryMove (sourcePath, destinationPath);
    }
}
}
