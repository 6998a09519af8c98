// Stand-in for the web-view child process (WebBrowserProcess: a WPF window holding a
// browser), which does not run here. It joins the app through ClientInterprocessHandle like the
// real child and serves IRemoteWebView as "RemoteWebView", keeping the state the app sets (url,
// insets, dimensions, shown, loaded). It renders nothing and runs no script: a load fetches the
// document and reports load complete; a script's effects are a page message it sends through
// window.external.notify and a function of the page it defines that returns a string
// (window.f = function (...) { return '...'; }): a call of it with a result reports that string,
// any other script with a result an empty one. A close request
// (SIGINT) asks the app as the real window's Closing does, and ends the process only if it agrees.
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;
using System.Threading;

using InterprocessUtils;
using Mono.Unix;
using Mono.Unix.Native;
using RemotableWebView;

namespace WebViewProcess
{
    public static class Program
    {
        public static void Main()
        {
            // Ends the process unless started by a host.
            ClientInterprocessHandle ipcHandle = new ClientInterprocessHandle("WebView");

            RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteWebView), "RemoteWebView", WellKnownObjectMode.Singleton);
            ipcHandle.NotifyAllAdvertisingIsDone();

            // The handle ends this process when the host exits.
            UnixSignal[] closeRequest = { new UnixSignal(Signum.SIGINT) };
            while (true)
            {
                UnixSignal.WaitAny(closeRequest);
                if (RemoteWebView.Current == null || RemoteWebView.Current.ShouldClose())
                    return;
            }
        }
    }

    public class RemoteWebView : MarshalByRefCustom, IRemoteWebView
    {
        public static RemoteWebView Current { get; private set; }

        private IRemoteWebViewCallback callbackObject;
        private string url;
        private bool autoShow;
        private bool shown;
        private bool transparent;
        private volatile bool loaded;
        private List<string> urlSchemes = new List<string>();
        private Dictionary<string, string> pageFunctions = new Dictionary<string, string>();
        private RemoteWebViewInsets insets = new RemoteWebViewInsets(0, 0, 0, 0);
        private int unityWidth = 1024, unityHeight = 768;

        public RemoteWebView()
        {
            Current = this;
        }

        public bool ShouldClose()
        {
            return callbackObject == null || callbackObject.WebViewShouldCloseProxyDelegate();
        }

        public void Init()
        {
            Logger.Log("Init");
        }

        public void SetCallbackObject(IRemoteWebViewCallback callbackObject)
        {
            this.callbackObject = callbackObject;
        }

        public void SetUnityDimensions(int width, int height)
        {
            unityWidth = width;
            unityHeight = height;
            Logger.Log("Dimensions " + width + "x" + height);
        }

        public void SetTransparentBackground(bool transparent)
        {
            this.transparent = transparent;
        }

        public void SetInsets(RemoteWebViewInsets insets)
        {
            this.insets = insets;
            Logger.Log("Insets " + insets.Left + "," + insets.Top + " " + insets.Width + "x" + insets.Height);
        }

        public RemoteWebViewInsets GetInsets()
        {
            return insets;
        }

        public void SetLocalUrl(string url)
        {
            this.url = url;
        }

        public void AutoShowWhenLoadComplete(bool autoShow)
        {
            this.autoShow = autoShow;
        }

        public void AddUrlScheme(string scheme)
        {
            if (!urlSchemes.Contains(scheme))
                urlSchemes.Add(scheme);
        }

        public void Load()
        {
            loaded = false;
            string loadUrl = url;

            // Reported later, as the browser's LoadCompleted is.
            new Thread(() =>
            {
                Uri uri;
                try
                {
                    uri = new Uri(loadUrl);
                }
                catch (Exception ex)
                {
                    Report(false, ex.Message);
                    return;
                }

                // A registered scheme is not followed but passed on as a message.
                if (urlSchemes.Contains(uri.Scheme))
                {
                    Message(uri.OriginalString.Substring(uri.Scheme.Length + 3));
                    return;
                }

                try
                {
                    using (WebClient client = new WebClient())
                        client.DownloadData(uri);
                }
                catch (Exception ex)
                {
                    Report(false, ex.Message);
                    return;
                }

                loaded = true;
                if (autoShow)
                    Show();
                Report(true, "");
            }).Start();
        }

        private void Report(bool success, string errorMessage)
        {
            Logger.Log("Load " + url + ": " + (success ? "complete" : errorMessage));
            if (callbackObject != null)
                callbackObject.LoadCompleteProxyDelegate(success, errorMessage);
        }

        public bool Loaded()
        {
            return loaded;
        }

        public void Hide()
        {
            shown = false;
        }

        public void Show()
        {
            shown = true;
        }

        public void EvaluatingJavaScript(string javaScript, bool requiresCallback)
        {
            // What the page's script object does with window.external.notify(message).
            foreach (Match match in Regex.Matches(javaScript, @"external\.notify\(\s*(['""])(.*?)\1\s*\)"))
            {
                string message = match.Groups[2].Value;
                if (message.StartsWith("UnityMessage:"))
                    Message(message.Substring(13));
            }

            foreach (Match match in Regex.Matches(javaScript, @"window\.(\w+)\s*=\s*function\s*\([^)]*\)\s*\{\s*return\s*(['""])(.*?)\2"))
                pageFunctions[match.Groups[1].Value] = match.Groups[3].Value;

            if (requiresCallback && callbackObject != null)
            {
                Match call = Regex.Match(javaScript, @"^\s*window\.(\w+)\(");
                callbackObject.EvalJavaScriptFinishedProxyDelegate(call.Success && pageFunctions.TryGetValue(call.Groups[1].Value, out string result) ? result : "");
            }
        }

        private void Message(string message)
        {
            if (callbackObject != null)
                callbackObject.ReceivedMessageProxyDelegate(message);
        }
    }
}
