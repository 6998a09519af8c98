using System;
using System.Collections.Generic;
using System.Windows.Navigation;
using RemotableWebView;

namespace WebBrowserProcess
{
    /// <summary>
    /// The browser side of the web view. Every operation is carried out on the window's
    /// dispatcher thread against ProcessManager.Instance's WebBrowser and window; page events are
    /// reported to the callback object.
    /// </summary>
    public class WebViewControl
    {
        private IRemoteWebViewCallback CallbackObject = new DefaultCallbackObject();
        private string LocalUrl;
        private bool IsLoaded = false;
        private bool AutoShow = false;
        private bool Transparent = false;
        /// <summary>
        /// Navigations to "scheme://..." with one of these schemes are turned into messages.
        /// </summary>
        private List<string> UrlSchemes = new List<string>();
        private RemoteWebViewInsets Insets = new RemoteWebViewInsets(0, 0, 0, 0);
        /// <summary>
        /// Host canvas size in pixels. The defaults apply until SetUnityDimensions is called.
        /// </summary>
        private float UnityWidth = 1024, UnityHeight = 768;

        public WebViewControl()
        {
            InterprocessUtils.Logger.Log("Init");
            // Start hidden. Show is called by the host, or on load complete when auto show is on.
            Hide();
            Init();
        }

        private static System.Windows.Controls.WebBrowser Browser
        {
            get { return ProcessManager.Instance.Browser; }
        }

        private static System.Windows.Window RootWindow
        {
            get { return ProcessManager.Instance.RootWindow; }
        }

        public void Init()
        {
            // Remoting calls arrive on pool threads, so the browser is only touched through the
            // dispatcher. Handlers are removed first, so a second Init does not add them twice.
            RootWindow.Dispatcher.Invoke(new Action(() =>
            {
                Browser.ObjectForScripting = new BrowserScriptObject(this);
                Browser.LoadCompleted -= BrowserLoadCompleted;
                Browser.LoadCompleted += BrowserLoadCompleted;
                Browser.Navigating -= BrowserNavigating;
                Browser.Navigating += BrowserNavigating;
                RootWindow.Closing -= WindowClosing;
                RootWindow.Closing += WindowClosing;
            }));
        }

        public void SetCallbackObject(IRemoteWebViewCallback callbackObject)
        {
            CallbackObject = callbackObject;
        }

        public void OnWebViewMessage(string message)
        {
            CallbackObject.ReceivedMessageProxyDelegate(message);
        }

        public void SetLocalUrl(string url)
        {
            LocalUrl = url;
        }

        public void AutoShowWhenLoadComplete(bool autoShow)
        {
            AutoShow = autoShow;
        }

        public void AddUrlScheme(string scheme)
        {
            if (!UrlSchemes.Contains(scheme))
                UrlSchemes.Add(scheme);
        }

        public void Load()
        {
            IsLoaded = false;

            RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Browser.Navigate(LocalUrl);
                }
                catch (Exception ex)
                {
                    // A url that cannot be navigated to never raises LoadCompleted.
                    InterprocessUtils.Logger.Log("Failed to load " + LocalUrl + ": " + ex.Message);
                    CallbackObject.LoadCompleteProxyDelegate(false, ex.Message);
                }
            }));
        }

        public bool Loaded()
        {
            return IsLoaded;
        }

        private void BrowserLoadCompleted(object sender, NavigationEventArgs e)
        {
            IsLoaded = true;

            if (AutoShow)
                Show();

            CallbackObject.LoadCompleteProxyDelegate(true, "");
        }

        private void BrowserNavigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri == null || !UrlSchemes.Contains(e.Uri.Scheme))
                return;

            // "fake://unlock?x=1" is not followed; "unlock?x=1" is passed on as a message.
            e.Cancel = true;
            OnWebViewMessage(e.Uri.OriginalString.Substring(e.Uri.Scheme.Length + 3));
        }

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The host decides; false keeps the window open.
            e.Cancel = !CallbackObject.WebViewShouldCloseProxyDelegate();
        }

        public void EvaluatingJavaScript(string javaScript, bool requiresCallback)
        {
            RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    object result = Browser.InvokeScript("eval", new object[] { javaScript });

                    if (requiresCallback)
                        CallbackObject.EvalJavaScriptFinishedProxyDelegate(result == null ? "" : result.ToString());
                }
                catch (Exception ex)
                {
                    InterprocessUtils.Logger.Log("Script failed: " + ex.Message);
                    CallbackObject.OnError(ex.Message);
                }
            }));
        }

        public void SetTransparentBackground(bool transparent)
        {
            Transparent = transparent;

            RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                RootWindow.Background = Transparent ? System.Windows.Media.Brushes.Transparent : System.Windows.Media.Brushes.White;
            }));
        }

        public RemoteWebViewInsets GetInsets()
        {
            return Insets;
        }

        public void SetInsets(RemoteWebViewInsets insets)
        {
            Insets = insets;
            Place();
        }

        public void SetUnityDimensions(int width, int height)
        {
            UnityWidth = width;
            UnityHeight = height;
            Place();
        }

        /// <summary>
        /// Places the window over the host's client area at the insets, scaled from canvas pixels
        /// to window pixels. Nothing is placed before insets with a size were set.
        /// </summary>
        private void Place()
        {
            if (Insets.Width <= 0 || Insets.Height <= 0)
                return;

            RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                System.Windows.Size scale = new System.Windows.Size(1, 1);
                try
                {
                    // Device pixels to WPF units, as in the camera process.
                    scale = (System.Windows.Size)(System.Windows.PresentationSource.FromVisual(Browser).CompositionTarget.TransformFromDevice.Transform(new System.Windows.Vector(1, 1)));
                }
                catch
                {
                    // pass
                }

                InterprocessUtils.Win32APIs.RECT hostRect;
                InterprocessUtils.Win32APIs.GetClientRect(ProcessManager.Instance.HostHandle, out hostRect);

                float ratioX = (hostRect.Right - hostRect.Left) / UnityWidth;
                float ratioY = (hostRect.Bottom - hostRect.Top) / UnityHeight;

                int left = (int)(Insets.Left * ratioX);
                int top = (int)(Insets.Top * ratioY);
                int width = (int)(Insets.Width * ratioX);
                int height = (int)(Insets.Height * ratioY);

                Browser.Width = (int)(width * scale.Width);
                Browser.Height = (int)(height * scale.Height);

                InterprocessUtils.Win32APIs.SetWindowPos(ProcessManager.Instance.GuestHandle, ProcessManager.Instance.HostHandle, left, top, width, height, InterprocessUtils.Win32APIs.SWP.ASYNCWINDOWPOS | InterprocessUtils.Win32APIs.SWP.NOZORDER);
            }));
        }

        public void Hide()
        {
            InterprocessUtils.Logger.Log("> Hide");

            RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                RootWindow.Visibility = System.Windows.Visibility.Hidden;
            }));
        }

        public void Show()
        {
            InterprocessUtils.Logger.Log("> Show");

            RootWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                RootWindow.Visibility = System.Windows.Visibility.Visible;
            }));
        }
    }
}
