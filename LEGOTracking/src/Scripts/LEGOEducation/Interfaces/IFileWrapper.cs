/*
 * Puts file checks, text reads with an explicit encoding, text writes and file deletion behind one
 * interface.
 */
using System.Text;

namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    public interface IFileWrapper {
        bool FileExists(string path);
        string ReadAllText(string path, Encoding encoding);
        void WriteAllText(string path, string content);
        void FileDelete(string path);
    }
}
