namespace RemotableWebView
{
    /// <summary>
    /// The web view that the child process serves as "RemoteWebView" and the app drives over
    /// remoting. Each call is carried out by the child's WebViewControl.
    /// </summary>
    public interface IRemoteWebView
    {
        void Init();
        void SetCallbackObject(IRemoteWebViewCallback callbackObject);
        /// <summary>
        /// Size of the app's canvas in pixels; insets are placed relative to it.
        /// </summary>
        void SetUnityDimensions(int width, int height);
        void SetTransparentBackground(bool transparent);
        void SetInsets(RemoteWebViewInsets insets);
        RemoteWebViewInsets GetInsets();
        void SetLocalUrl(string url);
        void AutoShowWhenLoadComplete(bool autoShow);
        /// <summary>
        /// Navigations to "scheme://message" are not followed; "message" is passed to
        /// ReceivedMessageProxyDelegate instead.
        /// </summary>
        void AddUrlScheme(string scheme);
        void Load();
        bool Loaded();
        void Hide();
        void Show();
        /// <summary>
        /// With requiresCallback set, the result is passed to EvalJavaScriptFinishedProxyDelegate.
        /// </summary>
        void EvaluatingJavaScript(string javaScript, bool requiresCallback);
    }
}
