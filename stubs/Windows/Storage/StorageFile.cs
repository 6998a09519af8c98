// Stand-in for Windows.Storage.StorageFile (WinRT): the members the camera process (CameraProcess) calls.
using System.IO;
using System.Threading.Tasks;

namespace Windows.Storage
{
    public class StorageFile
    {
        public string Path { get; private set; }

        /// <summary>
        /// The file must exist, as with the real call.
        /// </summary>
        public static Task<StorageFile> GetFileFromPathAsync(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("No such file", path);

            return Task.FromResult(new StorageFile { Path = path });
        }
    }
}
