using System;
using System.Text;
using IO = System.IO;
using Utils;

namespace IOUtil
{
    /// <summary>
    /// Returns an instance of a class implementing the <see cref="IFileWrapper"/> interface.
    /// </summary>
    public class FileWrapperFactory
    {
        /// <summary>
        /// Always returns an IOFileWrapper, so callers depend only on the IFileWrapper interface.
        /// </summary>
        public IFileWrapper CreateFileWrapper ()
        {
            return new IOFileWrapper ();
        }
    }

    /// <summary>
    /// Implements the <see cref="IFileWrapper"/> interface.
    /// The methods in this class simply wrap the analogous methods in System.IO.
    /// </summary>
    public class IOFileWrapper : IFileWrapper
    {
        #region Methods from File class

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="path">The file to check.</param>
        /// <returns>True if the caller has the required permissions and path contains the name of an existing file; otherwise, false.
        /// This method also returns false if path is null, an invalid path, or a zero-length string.If the caller does not have
        /// sufficient permissions to read the specified file, no exception is thrown and the method returns false regardless of 
        /// the existence of path.
        /// </returns>
        public bool FileExists(string path)
        {
            // On Android, a path containing a URL scheme such as jar: points inside the packaged
            // app rather than at a plain file, so the Java plugin answers instead of System.IO.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                if (path.IndexOf("://") != -1)
                    return new UnityEngine.AndroidJavaClass("wedo.plugin.unity.quariro.com.pluginlib.utils.FileUtils").CallStatic<bool>("exists", path);

            // Other platforms, and Android paths without a scheme, go straight to System.IO.
            return IO.File.Exists(path);
        }

        /// <summary>
        /// Opens a binary file, reads the contents of the file into a byte array, and then closes the file.
        /// </summary>
        /// <param name="path">The file to open for reading.</param>
        /// <returns>A byte array containing the contents of the file.</returns>
        public byte[] ReadAllBytes (string path)
        {
            // Only jar: URLs on Android go through AndroidAssetHelper. That helper returns an
            // empty array on a read error instead of throwing.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                if (path.StartsWith("jar:"))
                    return Utils.AndroidAssetHelper.ReadFileBytes(path);

            return IO.File.ReadAllBytes (path);
        }

        /// <summary>
        /// Reads all the text of a file and returns it as a string using the specified encoding
        /// </summary>
        /// <param name="path">The file to open for reading.</param>
        /// <param name="encoding">The encoding to apply to the string.</param>
        /// <returns>A string containing all text in the file.</returns>
        public string ReadAllText (string path, Encoding encoding)
        {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                if (path.StartsWith("jar:"))
                {
                    // Calls ReadAllBytes so the same Android jar: branch reads the asset.
                    byte[] bytes = this.ReadAllBytes(path);
                    // An empty result, including a failed asset read, falls through to
                    // File.ReadAllText with the same jar: path.
                    if (bytes.Length > 0)
                    {
                        // A null encoding is replaced with UTF-8 only in this branch. The
                        // System.IO call below receives the encoding exactly as passed.
                        if (encoding == null)
                            encoding = Encoding.UTF8;

                        UnityEngine.Debug.Log("Read " + bytes.Length + " bytes from " + path + " - returning as string in " + encoding.EncodingName + " encoding");
                        // Encoding.GetString does not strip a byte order mark, so an asset saved
                        // with a BOM keeps a leading U+FEFF here. File.ReadAllText would drop it.
                        return encoding.GetString(bytes);
                    }
                }
            }
            
            return IO.File.ReadAllText (path, encoding);
        }

        /// <summary>
        /// Creates a new file, write bytes to that file, and then closes the file. If the target file already exists, it is overwritten.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="bytes">The bytes to write to the file.</param>
        public void WriteAllBytes (string path, byte[] bytes)
        {
            IO.File.WriteAllBytes (path, bytes);
        }

        /// <summary>
        /// Creates a new file, write text to that file using UTF-8 encoding, and then closes the file. If the target file already exists, it is overwritten.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="content">The content to write to the file.</param>
        public void WriteAllText (string path, string content)
        {
            // System.IO writes this as UTF-8 without a byte order mark.
            IO.File.WriteAllText (path, content);
        }

        /// <summary>
        /// Returns the date and time the specified file or directory was last written to. 
        /// </summary>
        /// <param name="path">The file or directory for which to obtain date and time information.</param>
        /// <returns>A System.DateTime structure set to the date and time that the specified file or directory was last written to.</returns>
        public DateTime GetLastWriteTime (string path)
        {
            // The time is local time, and a missing path returns a fixed default time instead of
            // throwing.
            return IO.File.GetLastWriteTime (path);
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="path">The name of the file to be deleted.</param>
        public void FileDelete (string path)
        {
            IO.File.Delete (path);
        }

        /// <summary>
        /// Copies an existing file to a new file. Overwriting a file of the same name is allowed.
        /// </summary>
		/// <param name="source">The file to copy.</param>
        /// <param name="dest">The name of the destination file. This cannot be a directory.</param>
        public void Copy (string source, string dest)
        {
            // The true argument lets an existing destination file be overwritten.
            IO.File.Copy (source, dest, true);
        }

        /// <summary>
        /// Creates a file, or overwrites an existing one, and opens it.
        /// </summary>
        /// <param name="path">Path of file to open.</param>
        /// <returns>File stream for reading and writing.</returns>
        public IO.Stream Open (string path)
        {
            // FileMode.Create truncates an existing file to zero length. The stream is opened for
            // read and write, and the caller must dispose it.
            return IO.File.Open (path, IO.FileMode.Create);
        }

        /// <summary>
        /// Opens an existing file for reading.
        /// </summary>
        /// <param name="path">Path of file to open.</param>
        /// <returns>File stream in read mode.</returns>
        public IO.Stream OpenRead (string path)
        {
            return IO.File.OpenRead (path);
        }

        /// <summary>
        /// Moves a specified file to a new location, providing the option to specify a new file name.
        /// </summary>
        /// <param name="sourcePath">The name of the file to move. Can include a relative or absolute path.</param>
        /// <param name="destinationPath">The new path for the file.</param>
        public void FileMove (string sourcePath, string destinationPath)
        {
            // Unlike Copy, there is no overwrite, so an existing destination makes File.Move
            // throw.
            IO.File.Move (sourcePath, destinationPath);
        }

        /// <summary>
        /// Closes the file output stream.
        /// </summary>
        public void CloseFileOutputStream (string path)
        {
        }
        #endregion

        #region Methods from Directory class

        /// <summary>
        /// Determines whether the given path refers to an existing directory on disk.
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <returns>True if path refers to an existing directory; false if the directory does not exist or an error occurs when trying to determine if the specified directory exists.</returns>
        public bool DirectoryExists(string path)
        {
            return IO.Directory.Exists (path);
        }

        /// <summary>
        /// Creates all directories and subdirectories in the specified path unless they already exist.
        /// </summary>
        /// <param name="path">The directory to create.</param>
        public void CreateDirectory (string path)
        {
            // Does nothing and does not throw when the directory already exists.
            IO.Directory.CreateDirectory (path);
        }

        /// <summary>
        /// Returns the names of files (including their paths) that match the specified search pattern in the specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <param name="extension">The search string to match against the names of files in path. The parameter cannot end in two periods ("..") or contain two periods ("..")
        ///  followed by System.IO.Path.DirectorySeparatorChar or System.IO.Path.AltDirectorySeparatorChar,nor can it contain any of the characters
        /// in System.IO.Path.InvalidPathChars.</param>
        /// <returns>An array of the full names (including paths) for the files in the specified directory that match the specifed search pattern.</returns>
        public string[] GetFiles(string path, string extension)
        {
            // extension is used as a search pattern, so matching by extension needs a wildcard,
            // for example "*.json".
            return IO.Directory.GetFiles(path, extension);
        }

        /// <summary>
        /// Returns the names of subdirectories (including their paths) in the specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory whose directories you want to return.</param>
        /// <returns></returns>
        public string[] GetDirectories (string path)
        {
            return IO.Directory.GetDirectories (path);
        }

        /// <summary>
        /// Deletes the specified directory and any subdirectories and files in the directory.
        /// </summary>
        /// <param name="path">The name of the directory to remove.</param>
        public void DirectoryDelete (string path)
        {
            // The true argument makes the delete recursive, removing every file and subdirectory.
            IO.Directory.Delete (path, true);
        }

        /// <summary>
        /// Moves a file or a directory and its contents to a new location.
        /// </summary>
        /// <param name="sourcePath">The path of the file or directory to move.</param>
        /// <param name="destinationPath">The path to the new location for sourceDirName. If sourceDirName is a file, then destDirName must also be a file name.</param>
        public void DirectoryMove (string sourcePath, string destinationPath)
        {
            // Also moves files, and throws if the destination already exists.
            IO.Directory.Move (sourcePath, destinationPath);
        }
        #endregion
    }
}
