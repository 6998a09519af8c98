namespace RemotableWebView
{
    /// <summary>
    /// The app's side of the web view: the child process reports page events through it.
    /// </summary>
    public interface IRemoteWebViewCallback
    {
        void LoadCompleteProxyDelegate(bool success, string errorMessage);
        void ReceivedMessageProxyDelegate(string message);
        void EvalJavaScriptFinishedProxyDelegate(string result);
        /// <summary>
        /// Asked when the web view's window is about to close; false keeps it open.
        /// </summary>
        bool WebViewShouldCloseProxyDelegate();
        void OnError(string errorMessage);
    }
}
