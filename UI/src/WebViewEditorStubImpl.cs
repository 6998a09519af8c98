/*
 * A no-op IWebView for use without a real browser view. It reports itself as always loaded and
 * accepts every call without effect, except that it stores and returns insets. None of its four
 * events is raised by this class.
 */
using UnityEngine;
using Content;

public class WebViewEditorStubImpl : MonoBehaviour, IWebView
{
    private WebViewInsets insets = new WebViewInsets(0, 0, 0, 0);

    public event LoadCompleteDelegate OnLoadComplete;
    public event ReceivedMessageDelegate OnReceivedMessage;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public void Init()
    {

    }
    public bool Loaded()
    {
        return true;
    }

    public void SetTransparentBackground(bool transparent)
    {

    }

    public void SetInsets(WebViewInsets insets)
    {
        // Copies only the four margins; Width and Height keep the −1 given to them by the
        // constructor's defaults on the field.
        this.insets.Top = insets.Top;
        this.insets.Left = insets.Left;
        this.insets.Bottom = insets.Bottom;
        this.insets.Right = insets.Right;
    }

    public void SetLocalUrl(string url)
    {

    }

    public void AutoShowWhenLoadComplete(bool autoShow)
    {

    }

    public void AddUrlScheme(string scheme)
    {

    }

    public WebViewInsets GetInsets()
    {
        return insets;
    }

    public void Load()
    {

    }

    public void Hide()
    {

    }

    public void Show()
    {

    }

    public void EvaluatingJavaScript(string javaScript, bool requiresCallback=false)
    {

    }
}
