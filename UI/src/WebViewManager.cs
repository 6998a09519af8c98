/*
 * Owns one IWebView component and mediates all traffic with it. Initialize computes reference
 * insets for a 1024×768 layout, creates the view through WebViewFactory, hooks its events and
 * builds the WebViewMessageHandler. JavaScript from this class is never sent directly:
 * EvaluatingJavaScript queues it, and Update hands at most one message per frame to a coroutine,
 * only while the view reports it is loaded. Results returned from JavaScript are dispatched by
 * prefix to save project data, to export a JPEG or a PDF to storage, or to be logged. Incoming
 * messages go to the handler, and language changes are forwarded to the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Content.Assets.Sdk.DataModels;
using Managers;
using Model;
using Model.Project;
using UI;
using UnityEngine;
using Content;
using UnityEngine.UI;
using Utils;
using Debug = UnityEngine.Debug;

public class WebViewManager : MonoBehaviour
{
    public enum WebViewSize { Half, ThreeQuater, Full }

    [SerializeField]
    private string localUrl = "index.html";

    public WebViewSize CurrentWebViewSize = WebViewSize.Full;
    public WebViewInsets NormalizedResolutionInsets
    {
        get
        {
            // Picks the 1024×768 reference insets matching CurrentWebViewSize, with Full as the
            // fallback.
            var insets = fullInsetsInPixelsFor1024ResolutionLeftAligned;
            if (CurrentWebViewSize == WebViewSize.Half)
            {
                insets = halfInsetsInPixelsFor1024ResolutionLeftAligned;
            }
            else if (CurrentWebViewSize == WebViewSize.ThreeQuater)
            {
                insets = threeQuatersInsetsInPixelsFor1024ResolutionLeftAligned;
            }
            return insets;
        }
    }

    public WebViewInsets CurrentResolutionInsets
    {
        get
        {
            // iOS uses the reference insets unscaled; every other platform rescales them to the
            // screen below.
            if (PlatformDefines.IsIosApp())
            {
                return NormalizedResolutionInsets;
            }

            var insetPixels = fullInsetsInPixelsFor1024ResolutionLeftAligned;
            if (CurrentWebViewSize == WebViewSize.Half)
            {
                insetPixels = halfInsetsInPixelsFor1024ResolutionLeftAligned;
            }
            else if (CurrentWebViewSize == WebViewSize.ThreeQuater)
            {
                insetPixels = threeQuatersInsetsInPixelsFor1024ResolutionLeftAligned;
            }
            // Top and height scale by screen height over 768, and the width by screen width over
            // 1024. Example in the editor at 1920×1080 with Half size: top = ceil(120/768 × 1080)
            // = ceil(168.75) = 169, height = floor(1080 × (1 − 0.15625 − 0.58203125)) = 282,
            // bottom = 1080 − 169 − 282 = 629, width = 1920.
            var top = Mathf.CeilToInt(insetPixels.Top / 768f * ScreenResolutionManager.Instance.Height);
            var height = Mathf.FloorToInt(ScreenResolutionManager.Instance.Height * (1 - (insetPixels.Top / 768f) - (insetPixels.Bottom / 768f)));
            var excessWidth = Mathf.FloorToInt(ScreenResolutionManager.Instance.Width * (1 - (insetPixels.Left / 1024f) - (insetPixels.Right / 1024f)));
            var bottom = ScreenResolutionManager.Instance.Height - top - height;
            // Left is scaled by the same ratio the top inset got, so with the left reference of 0
            // it stays 0.
            var left = Mathf.CeilToInt((float)insetPixels.Left / insetPixels.Top * top);
            var right = ScreenResolutionManager.Instance.Width - left - excessWidth;

            // If the scaled width plus left exceeds the screen, the width is cut to the remaining
            // space, which always leaves right at exactly 0.
            if (0 > right)
            {
                excessWidth = Math.Min(ScreenResolutionManager.Instance.Width - left, excessWidth);
                right = ScreenResolutionManager.Instance.Width - excessWidth - left;
            }
            return new WebViewInsets(top, left, bottom, right, excessWidth, height);
        }
    }

    /// <summary>
    /// One queued JavaScript call together with whether the view should report its result back.
    /// </summary>
    public struct JavascriptMessage
    {
        public string Javascript;
        public bool RequiresCallback;

        public JavascriptMessage(string javascript, bool requiresCallback)
        {
            Javascript = javascript;
            RequiresCallback = requiresCallback;
        }
    }

    public delegate void BaseWebEventDelegate();
    public BaseWebEventDelegate OnContentClicked;
    public BaseWebEventDelegate OnBackgroundResizeMessage;

    public delegate void ReturnUrlUpdatedDelegate(string message);
    public ReturnUrlUpdatedDelegate OnReturnURLUpdated;

    public delegate void ButtonUpdateWebviewDelegate(bool enable, string buttonName);
    public ButtonUpdateWebviewDelegate OnUpdateApplicationButton;

    public delegate void ViewLoadedDelegate(string viewId);
    public ViewLoadedDelegate OnViewLoaded;

    public bool IsShowing = false;

    public Image BackgroundGreyoutSolidColor;

    private WebViewInsets fullInsetsInPixelsFor1024ResolutionLeftAligned;
    private WebViewInsets halfInsetsInPixelsFor1024ResolutionLeftAligned;
    private WebViewInsets threeQuatersInsetsInPixelsFor1024ResolutionLeftAligned;

    public WebViewMessageHandler messageHandler;

    /// <summary>
    /// Forwards to the message handler, so it is usable only after Initialize has created that
    /// handler.
    /// </summary>
    public bool ActivelyRequestMessages {
        get { return messageHandler.ActivelyRequestMessages; }
        set { messageHandler.ActivelyRequestMessages = value; }
    }

    public IWebView WebView;

    private string errorMessage;
    private Queue<JavascriptMessage> messageQueue = new Queue<JavascriptMessage>();

    //The lastGotoJavascriptMessage is used to specify the starting URL when the language is changed during runtime.
    //We want it set to the index.html file by default
    private string lastGotoJavascriptMessage = "index.html";

    public void Initialize()
    {
        // The page area starts 120 reference pixels down in the editor and 61 elsewhere. Outside
        // the editor this gives heights of 707, 260 and 427 for Full, Half and ThreeQuater (768 −
        // 61 − bottom).
        var topOfWebView = PlatformDefines.IsEditor() ? 120 : 61;
        var bottom = 0;
        var left = 0;
        var right = 0;
        var halfBottomFor2X5 = 447;
        var threeQuatersBottomFor2X5 = 280;

        fullInsetsInPixelsFor1024ResolutionLeftAligned = new WebViewInsets(topOfWebView, left, bottom, right, 1024 - left - right, 768 - topOfWebView - bottom);
        halfInsetsInPixelsFor1024ResolutionLeftAligned = new WebViewInsets(topOfWebView, left, halfBottomFor2X5, right, 1024 - left - right, 768 - topOfWebView - halfBottomFor2X5);
        threeQuatersInsetsInPixelsFor1024ResolutionLeftAligned = new WebViewInsets(topOfWebView, left, threeQuatersBottomFor2X5, right, 1024 - left - right, 768 - topOfWebView - threeQuatersBottomFor2X5);

        WebView = WebViewFactory.Instance.CreateWebView(gameObject);

        WebView.OnReceivedMessage += OnReceivedMessage;
        WebView.OnLoadComplete += OnLoadComplete;
        WebView.OnWebViewShouldClose += OnWebViewShouldClose;
        WebView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
        WebView.SetTransparentBackground(true);
        LanguageManager.Instance.OnLanguageChanged += SetWebContentLanguage;

        messageHandler = new WebViewMessageHandler(this);

        // Must come after messageHandler is constructed, because the method group is bound to that
        // instance when the subscription is made.
        SensorPanelsController.Instance.OnConnectedStateChanged += messageHandler.SetConnectedState;
    }

    public void EvaluatingJavaScript(string javaScript, bool requiresCallback = false)
    {
        // Any window.goto call is remembered so SendLastGotoMessage can replay it later.
        if (javaScript.StartsWith("window.goto"))
        {
            lastGotoJavascriptMessage = javaScript;
        }

        Debug.Log("EvaluatingJavaScript: "+javaScript);

        messageQueue.Enqueue(new JavascriptMessage(javaScript, requiresCallback));
    }

    private void Update()
    {
        // Sends at most one queued message per frame, and only while a view exists and reports it
        // is loaded; until then messages wait in order.
        if (messageQueue.Count > 0 && WebView != null && WebView.Loaded())
        {
            var message = messageQueue.Dequeue();
            StartCoroutine(ExecuteMessage(message));
        }
    }

    IEnumerator ExecuteMessage(JavascriptMessage message)
    {
        // Waits one frame, so each message reaches the view on the frame after it was dequeued.
        yield return null;

        // The message-polling call is left out of the log; other scripts are logged in the editor
        // only, cut to 1024 characters.
        if (message.Javascript != "requestNextUniWebViewMessage()")
        {
            var preview = message.Javascript;
            if (preview.Length > 1024)
            {
                preview = preview.Substring(0, 1024) + " [...]";
            }

            if (PlatformDefines.IsEditor())
            {
                Debug.Log("Sending JS: " + preview);
            }
        }

        WebView.EvaluatingJavaScript(message.Javascript, message.RequiresCallback);
    }

    private void OnDestroy()
    {
        LanguageManager.Instance.OnLanguageChanged -= SetWebContentLanguage;
        (WebView as WebViewWinDesktopImpl)?.ShutDown();
    }

    public void LoadURL(string url)
    {
        Debug.Log("setting lastGotoJavascriptMessage " + url);
        // The URL itself becomes the replay value for SendLastGotoMessage.
        lastGotoJavascriptMessage = url;
        // Checks the serialized localUrl field, not the url argument, before registering the fake
        // scheme.
        if (!localUrl.Contains("http"))
        {
            WebView.AddUrlScheme("fake");
        }

        WebView.SetLocalUrl(url);
        WebView.AutoShowWhenLoadComplete(false);
        WebView.Load();
        // Clears any error recorded by an earlier failed load.
        errorMessage = null;
    }

    public void Hide(bool appWasPaused = false)
    {
        if (IsShowing)
        {
			if (!appWasPaused)
			{
				// The ghost-hand assistant is ended only when the hide is not caused by the app
				// pausing.
				AppManager.Instance.GhostHandAssistantManager.End(true);
			}

			VideoPlayerController.Instance.OnCancelAllVideoPlayback();
			// The pause message is queued, so it reaches the page on a later frame, after
			// WebView.Hide below has already run.
			EvaluatingJavaScript("window.unityEmitMessage('pauseVideo')", false);
            AdornerManager.Instance.ShowFormatAdorner(false);
            IsShowing = false;
            WebView.Hide();
		}
    }

    public void Show()
    {
        // Shows the view only in Programming mode and only when it is not already showing.
        if (!IsShowing && AppManager.Instance.ApplicationMode == ApplicationMode.Programming)
        {
            IsShowing = true;
            WebView.Show();
        }
    }

    public void HideAndLoadURLDelayed(string url)
    {
        Hide();
        // Loads after a 0.01-second wait rather than on the same frame as the hide.
        StartCoroutine(LoadURLDelayed(url, 0.01f));
    }

    private IEnumerator LoadURLDelayed(string url, float delay)
    {
        yield return new WaitForSeconds(delay);
        LoadURL(url);
    }

    private void OnReceivedMessage(IWebView view, WebViewMessage message)
    {
        messageHandler.Handle(message);
    }

    private void OnLoadComplete(IWebView view, bool success, string error)
    {
        if (!success)
        {
            Debug.Log("Something wrong in webview loading: " + error);
            errorMessage = error;
        }
    }

    public void OnEvalJavaScriptFinished(string result)
    {
        // Empty results are dropped here; others go to the overload that takes a view.
        if (result.Any())
        {
            OnEvalJavaScriptFinished(WebView, result);
        }
    }

    public void OnEvalJavaScriptFinished(IWebView view, string result)
    {
        ExtDebug.Log("'OnEvalJavaScriptFinished' triggered!");

        // Expects the form SAVEDATA_<guid>@<json>: the text before the first @ is parsed as the
        // project id, and everything after it is passed on as JSON.
        if (result.StartsWith("SAVEDATA_"))
        {
            Debug.Log("Saving SDT Project from DataLength" + result.Length);

            string parsedResult = result.Replace("SAVEDATA_", "");

            var splitString = parsedResult.IndexOf("@");
            var projectId = parsedResult.Substring(0, splitString);

            string jsonData = parsedResult.Replace(projectId + "@", "");

            AppManager.Instance.ReceiveSaveDataforProjectID(new Guid(projectId), jsonData);
        }
        else if (result.StartsWith("data:image/jpeg;base64,"))
        {
            Debug.Log("Saving SDT Image from DataLength" + result.Length);
            //Remove the data URI prefix from the string
            string parsedResult = result.Replace("data:image/jpeg;base64,", "");
            var imageBytes = Convert.FromBase64String(parsedResult);

            Debug.Log("Saving with storage path " + PersisterUtilities.GetMediaStorageLocation());
            // The file name is the current local time as a Windows file time, placed under the
            // media storage location.
            string saveLocation = PersisterUtilities.GetMediaStorageLocation() + DateTime.Now.ToFileTime() + ".jpg";

            IOUtil.Directory.CreateDirectory(Path.GetDirectoryName(saveLocation));
            IOUtil.File.WriteAllBytes(saveLocation, imageBytes);

            // Queues a notice to the page that the export finished, then hands the saved file to
            // the capture manager.
            EvaluatingJavaScript("window.ExportDone()", false);
            CaptureToolPane.Instance.CurrentCaptureManager.PresentImageToExternalApp(saveLocation);
        }
        else if (result.StartsWith("data:application/pdf;base64,"))
        {
            Debug.Log("Saving SDT PDF from DataLength" + result.Length);
            //Remove the data URI prefix from the string
            string parsedResult = result.Replace("data:application/pdf;base64,", "");
            var documentBytes = Convert.FromBase64String(parsedResult);
            // Same flow as the image branch, but saved with a .pdf extension under the document
            // storage location.
            string saveLocation = PersisterUtilities.GetDocumentStorageLocation() + DateTime.Now.ToFileTime() + ".pdf";

            IOUtil.Directory.CreateDirectory(Path.GetDirectoryName(saveLocation));
            IOUtil.File.WriteAllBytes(saveLocation, documentBytes);

            EvaluatingJavaScript("window.ExportDone()", false);
            CaptureToolPane.Instance.CurrentCaptureManager.PresentPDFToExternalApp(saveLocation);
        }
        else if (!string.IsNullOrEmpty(result))
        {
            Debug.Log("Received JS Result but couldnt parse it: " + result);
        }
        else
        {
            ExtDebug.Log("Result is present but invalid. Doing nothing.");
        }
    }

    public void SendLastGotoMessage()
    {
        EvaluatingJavaScript(lastGotoJavascriptMessage, false);
    }

    public void SetWebContentLanguage()
    {
        // Sends the selected language code to the page; for example, code en produces
        // unityEmitMessage('LanguageChange', 'en').
        var message = $"unityEmitMessage('LanguageChange', '{LanguageManager.Instance.SelectedLanguage.LanguageCode}')";
        EvaluatingJavaScript(message, false);
    }

    public void LoadURLViaInternalNavigation(string url)
    {
        Debug.Log($"LoadURLViaInternalNavigation: {url}");
        
        if (AppManager.Instance.ApplicationMode == ApplicationMode.Programming) {
            LoadScreen.Instance.ShowLoadingBackground(LoadScreen.LoadScreenMode.Content);
        }
        
        Hide();
        // Going through EvaluatingJavaScript also records this goto as the replay target, since it
        // starts with window.goto.
        EvaluatingJavaScript($"window.goto('{EscapeJavaScriptString(url)}')", false);
    }

    private static string EscapeJavaScriptString(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        // Backslashes are escaped first so the backslashes added by later replacements are not
        // doubled; for example, It's becomes It\'s, and a newline becomes \n.
        return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
    }

    private bool OnWebViewShouldClose(IWebView view)
    {
        // Clearing the reference stops Update from sending further queued messages; a view that is
        // not the managed one is left open.
        if (WebView == view)
        {
            WebView = null;
            return true;
        }

        return false;
    }
}
