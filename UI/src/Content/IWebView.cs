/*
 * Defines a web view that its owner sets up with a local URL, URL schemes, insets and background
 * options, then loads and shows or hides. Results come back through four events: load completion
 * with a success flag and error text, messages from the page, the result of a JavaScript
 * evaluation, and a close request that the handler answers with a bool.
 */
namespace Content
{
    public delegate void LoadCompleteDelegate(IWebView webView, bool success, string errorMessage);

    public delegate void ReceivedMessageDelegate(IWebView webView, WebViewMessage message);

    public delegate void EvalJavaScriptFinishedDelegate(IWebView webView, string result);

    public delegate bool WebViewShouldCloseDelegate(IWebView webView);

    public interface IWebView
    {
        event LoadCompleteDelegate OnLoadComplete;
        event ReceivedMessageDelegate OnReceivedMessage;
        event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
        event WebViewShouldCloseDelegate OnWebViewShouldClose;

        void Init();
        void SetLocalUrl(string url);
        void AutoShowWhenLoadComplete(bool autoShow);
        void AddUrlScheme(string scheme);
        void EvaluatingJavaScript(string javaScript, bool requiresCallback);
        void SetTransparentBackground(bool transparent);
        void SetInsets(WebViewInsets insets);
        WebViewInsets GetInsets();
        void Load();
        void Hide();
        void Show();
        bool Loaded();
    }
}
