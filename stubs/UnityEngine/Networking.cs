// Stand-in for the Unity engine API: WWW and UnityEngine.Networking.UnityWebRequest. Local paths and file:// URLs
// are read; any other URL fails at once with an error, as there is no network. The one exception: where the
// environment variable CONFIGURATION_SERVICE_URL names an address on this machine (e.g. http://127.0.0.1:8400),
// WWW requests to the app's configuration host go there over real HTTP (stubs/ConfigService stands in for it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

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

        const string ConfigurationHost = "config.api.education.vendor.example";

        // The URL on this machine that the configuration setting maps url to, or null.
        internal static Uri MapToLocal(string url)
        {
            string local = Environment.GetEnvironmentVariable("CONFIGURATION_SERVICE_URL");
            if (string.IsNullOrEmpty(local) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || uri.Host != ConfigurationHost
                || !Uri.TryCreate(local, UriKind.Absolute, out Uri target) || !target.IsLoopback)
                return null;
            return new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        byte[] data;
        readonly Task request;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Uri local = LocalFetch.MapToLocal(url);
            if (local == null)
            {
                data = LocalFetch.Read(url, out string e);
                error = e;
            }
            else
            {
                request = Task.Run(() => Fetch(local, headers));
            }
        }

        // A GET to this machine, as the engine makes it; an HTTP error status is the error, with the body.
        void Fetch(Uri url, Dictionary<string, string> headers)
        {
            var web = (HttpWebRequest)WebRequest.Create(url);
            web.Proxy = null;
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                if (header.Key == "Accept") web.Accept = header.Value;
                else web.Headers[header.Key] = header.Value;
            }
            try
            {
                using (var response = (HttpWebResponse)web.GetResponse())
                    data = Read(response);
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                data = Read(response);
                error = (int)response.StatusCode + " " + response.StatusDescription;
            }
            catch (Exception e)
            {
                error = "Cannot connect to destination host: " + e.Message;
            }
        }

        byte[] Read(HttpWebResponse response)
        {
            foreach (string key in response.Headers.AllKeys) responseHeaders[key.ToUpperInvariant()] = response.Headers[key];
            using (var copy = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(copy);
                return copy.ToArray();
            }
        }

        public string error { get; private set; }
        public bool isDone => request == null || request.IsCompleted;
        public override bool keepWaiting => !isDone;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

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
