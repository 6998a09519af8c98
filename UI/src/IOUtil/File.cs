using System;
using System.IO;
using System.Text;

namespace IOUtil
{
/// <summary>
/// Convenience class for manipulating and creating files and directories throughout the SDK.
/// Includes static methods for creating and appending to files, working with directories, and copying files and directories.
/// </summary>
public static class File
{
    /// <summary>
    /// Shared by every static member and assigned once, in the static constructor.
    /// </summary>
    private static readonly IFileWrapper wrapper;

    static File()
    {
        // Built through the factory, so the Android jar: handling in IOFileWrapper applies to
        // every call here.
        wrapper = new FileWrapperFactory().CreateFileWrapper();
    }

    /// <summary>
    /// Moves a specified file to a new location, providing the option to specify a new file name.
    /// </summary>
    /// <param name="sourcePath">The name of the file to move. Can include a relative or absolute path.</param>
    /// <param name="destinationPath">The new path for the file.</param>
    public static void Move(string sourcePath, string destinationPath)
    {
        wrapper.FileMove (sourcePath, destinationPath);
    }

    /// <summary>
    /// Determines whether the specified file exists.
    /// </summary>
    /// <param name="path">The file to check.</param>
    /// <returns>True if the caller has the required permissions and path contains the name of an existing file; otherwise, false.
    /// This method also returns false if path is null, an invalid path, or a zero-length string.If the caller does not have
    /// sufficient permissions to read the specified file, no exception is thrown and the method returns false regardless of 
    /// the existence of path.
    /// </returns>
    public static bool Exists (string path)
    {
        // On Android, a path containing :// is checked by the Java plugin rather than by the file
        // system.
        return wrapper.FileExists (path);
    }

    /// <summary>
	/// Opens a binary file, reads the contents of the file into a byte array, and then closes the file.
    /// </summary>
    /// <param name="path">The file to open for reading.</param>
    /// <returns>A byte array containing the contents of the file.</returns>
	public static byte[] ReadAllBytes (string path)
	{
		// On Android, a jar: path whose asset cannot be read returns an empty array rather than
		// throwing.
		return wrapper.ReadAllBytes (path);
	}

    /// <summary>
    /// Reads all the text of a file and returns it as a string using the specified encoding
    /// </summary>
    /// <param name="path">The file to open for reading.</param>
    /// <param name="encoding">The encoding to apply to the string.</param>
    /// <returns>A string containing all text in the file.</returns>
    public static string ReadAllText (string path, Encoding encoding)
    {
        // A null encoding is replaced with UTF-8 only for non-empty Android jar: reads. Every
        // other path passes the null on to System.IO.
        return wrapper.ReadAllText (path, encoding);
    }

    /// <summary>
    /// Creates a new file, write bytes to that file, and then closes the file. If the target file already exists, it is overwritten.
    /// </summary>
    /// <param name="path">The file to write to.</param>
    /// <param name="bytes">The bytes to write to the file.</param>
    public static void WriteAllBytes (string path, byte[] bytes)
    {
        wrapper.WriteAllBytes (path, bytes);
    }

    /// <summary>
    /// Creates a new file, write text to that file using UTF-8 encoding, and then closes the file. If the target file already exists, it is overwritten.
    /// </summary>
    /// <param name="path">The file to write to.</param>
    /// <param name="content">The content to write to the file.</param>
    public static void WriteAllText (string path, string content)
    {
        // Replaces any existing file and writes the text as UTF-8.
        wrapper.WriteAllText (path, content);
    }

    /// <summary>
    /// Returns the date and time the specified file or directory was last written to. 
    /// </summary>
    /// <param name="path">The file or directory for which to obtain date and time information.</param>
    /// <returns>A System.DateTime structure set to the date and time that the specified file or directory was last written to.</returns>
    public static DateTime GetLastWriteTime (string path)
    {
        return wrapper.GetLastWriteTime (path);
    }

    /// <summary>
    /// Deletes the specified file.
    /// </summary>
    /// <param name="path">The path of the file to be deleted.</param>
    public static void Delete (string path)
    {
        wrapper.FileDelete (path);
    }

    /// <summary>
    /// Copies an existing file to a new file. Overwriting a file of the same name is allowed.
    /// </summary>
	/// <param name="source">The file to copy.</param>
    /// <param name="dest">The name of the destination file. This cannot be a directory.</param>
    public static void Copy (string source, string dest)
    {
        // Always overwrites dest if it already exists.
        wrapper.Copy (source, dest);
    }

   /// <summary>
   /// Creates a file, or overwrites an existing one, and opens it.
   /// </summary>
   /// <param name="filePath">Path of file to open.</param>
   /// <returns>File stream for reading and writing.</returns>
   public static Stream Open (string filePath)
   {
       // Truncates an existing file. The caller owns the returned stream and must dispose it.
       return wrapper.Open (filePath);
   }

   /// <summary>
   /// Opens an existing file for reading.
   /// </summary>
   /// <param name="filePath">Path of file to open.</param>
   /// <returns>File stream in read mode.</returns>
   public static Stream OpenRead (string filePath)
   {
       return wrapper.OpenRead (filePath);
   }

    /// <summary>
    /// Closes the file output stream.
    /// </summary>
    public static void CloseFileOutputStream(string path)
    {
        // IOFileWrapper's version does nothing, so closing the stream is left to whoever holds it.
        wrapper.CloseFileOutputStream (path);
    }
}
}
