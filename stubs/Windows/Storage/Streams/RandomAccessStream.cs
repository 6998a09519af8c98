// Stand-in for the WinRT streams the camera process (CameraProcess) uses: an in-memory stream copied into a
// file's stream (Windows.Storage.Streams), and System.IO's AsOutputStream that wraps a .NET stream.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Windows.Storage.Streams
{
    public interface IInputStream : IDisposable
    {
    }

    public interface IOutputStream : IDisposable
    {
    }

    public interface IRandomAccessStream : IInputStream, IOutputStream
    {
    }

    /// <summary>
    /// The .NET stream behind each of these streams.
    /// </summary>
    internal interface IStreamBacked
    {
        Stream Stream { get; }
    }

    public class InMemoryRandomAccessStream : IRandomAccessStream, IStreamBacked
    {
        public Stream Stream { get; } = new MemoryStream();

        public void Seek(ulong position)
        {
            Stream.Position = (long)position;
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }

    internal class StreamOutputStream : IOutputStream, IStreamBacked
    {
        public Stream Stream { get; private set; }

        public StreamOutputStream(Stream stream)
        {
            Stream = stream;
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }

    public static class RandomAccessStream
    {
        /// <summary>
        /// Copies the rest of source into destination, closes both and returns the bytes copied.
        /// </summary>
        public static async Task<ulong> CopyAndCloseAsync(IInputStream source, IOutputStream destination)
        {
            Stream from = ((IStreamBacked)source).Stream;
            long start = from.Position;
            await from.CopyToAsync(((IStreamBacked)destination).Stream);
            ulong copied = (ulong)(from.Position - start);

            source.Dispose();
            destination.Dispose();
            return copied;
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static global::Windows.Storage.Streams.IOutputStream AsOutputStream(this Stream stream)
        {
            return new global::Windows.Storage.Streams.StreamOutputStream(stream);
        }
    }
}
