// Stand-in for the Unity engine API: WWW and UnityEngine.Networking.UnityWebRequest. Local paths and file:// URLs
// are read; any other URL fails at once with an error, as there is no network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    static class LocalFetch
    {
        // The file's bytes, or null with the reason in error.
        internal static byte[] Read(string url, out string error)
        {
            error = null;
            string path = url;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                path = Uri.UnescapeDataString(new Uri(url).LocalPath);
            else if (url.Contains("://"))
            {
                error = "Cannot resolve destination host";
                return null;
            }
            try
            {
                return File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                error = "Cannot connect to destination host: " + e.Message;
                return null;
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            data = LocalFetch.Read(url, out string e);
            error = e;
        }

        public string error { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        public Dictionary<string, string> responseHeaders => new Dictionary<string, string>();

        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;

        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public UnityWebRequest(string url) { this.url = url; }

        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isNetworkError => error != null;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            downloadHandler.bytes = LocalFetch.Read(url, out string e);
            error = e;
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }
}
