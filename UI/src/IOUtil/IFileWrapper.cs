/*
 * Puts file and directory operations behind one interface. Reads return bytes, text in a given
 * encoding, or streams; writes take bytes or text; and files and directories can be checked,
 * copied, moved, deleted and listed.
 */
using System;
using System.IO;
using System.Text;

namespace IOUtil
{
    public interface IFileWrapper
    {
        bool FileExists(string path);
        byte[] ReadAllBytes(string path);
        string ReadAllText(string path, Encoding encoding);
        void WriteAllBytes(string path, byte[] bytes);
        void WriteAllText(string path, string content);
        DateTime GetLastWriteTime(string path);
        void FileDelete(string path);
        void Copy(string source, string dest);
        Stream Open(string path);
        Stream OpenRead(string path);
        void FileMove(string sourcePath, string destinationPath);
        void CloseFileOutputStream(string path);
        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        /// <summary>
        /// Takes the extension as a separate argument rather than a search pattern.
        /// </summary>
        string[] GetFiles(string path, string extension);
        string[] GetDirectories(string path);
        void DirectoryDelete(string path);
        void DirectoryMove(string sourcePath, string destinationPath);
    }
}
