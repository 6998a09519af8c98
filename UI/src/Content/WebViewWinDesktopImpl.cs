/*
 * Runs the web view in a separate child process and controls it over an interprocess channel. Init
 * starts the process, gets a remote IRemoteWebView proxy and registers a callback object; every
 * other command goes to that proxy and does nothing while the proxy is null. The child reports
 * back through WebViewCallbackObject, whose methods run on the channel's thread and mostly queue
 * the public events onto the main thread through DoOnMainThread. After a crash the child is
 * restarted, and the proxy, content state and window size are set up again. Init must run before
 * any other member.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using InterprocessUtils;
using RemotableWebView;

namespace Content
{
public class WebViewWinDesktopImpl : MonoBehaviour, IWebView
{
	[System.Runtime.InteropServices.DllImport("user32.dll")]
	private static extern IntPtr GetActiveWindow();

	[System.Runtime.InteropServices.DllImport("user32.dll")]
	private static extern IntPtr SetFocus(IntPtr hWnd);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    private IRemoteWebView webViewRemoteHandle;
	private HostInterprocessHandle ipcHandle;
	private WebViewCallbackObject callbackObject;

	private bool loaded;
	/// <summary>
	/// Last insets requested through SetInsets; the last two constructor values are kept as they
	/// are, because SetInsets copies only top, left, width and height.
	/// </summary>
	private WebViewInsets insets = new WebViewInsets(0, 0, 0, 0, -1, -1);

	/// <summary>
	/// Static, so the count spans all instances; the post-increment makes the first restart log 1.
	/// </summary>
	private static int restartCount = 1;

	private IntPtr windowHandle;

    private WinAPIProcessActiveListener wmListener;

    public void Init()
	{
		// Takes whichever window is active when Init runs; keyboard focus goes back to this handle
		// each time the application becomes active.
		windowHandle = GetActiveWindow();

        wmListener = new WinAPIProcessActiveListener(windowHandle);
        wmListener.ApplicationActive += delegate (object sender, EventArgs args)
        {
            SetKeyboardFocus();
        };

		ipcHandle = new HostInterprocessHandle("WebView", Application.dataPath + "/StreamingAssets/LocalServices/WeDo 2.0_ContentViewer.exe");
		// Crash restart and the communication channel are configured before the process starts,
		// and the restart handler is attached right after it.
		ipcHandle.RestartChildIfCrashes = true;
		ipcHandle.RegisterRemoteCommChannel(36861);
		ipcHandle.StartRemotableProcess();
		ipcHandle.OnChildProcessRestarted += OnProcessRestarted;

		// One callback object serves the whole life of this component and is registered again
		// after each restart, so event subscribers never have to resubscribe.
		callbackObject = new WebViewCallbackObject(this);

		webViewRemoteHandle = (IRemoteWebView)ipcHandle.GetRemoteObject(typeof(IRemoteWebView), "RemoteWebView");
		webViewRemoteHandle.SetCallbackObject(callbackObject);

		ScreenResolutionManager.Instance.OnScreenResolutionChanged += OnScreenResolutionChanged;
		// Pushes the current screen size at start-up instead of waiting for the first resolution
		// change.
		OnScreenResolutionChanged(Screen.width, Screen.height);
	}

	private void OnProcessRestarted()
	{
		Debug.LogError("Webview process restarted (" + (restartCount++) + ")");

		// re-aquire the iremotehandle object
		webViewRemoteHandle = (IRemoteWebView)ipcHandle.GetRemoteObject(typeof(IRemoteWebView), "RemoteWebView");
		webViewRemoteHandle.SetCallbackObject(callbackObject);

		// The content state and the screen size are sent again, this time through the new proxy to
		// the restarted process.
		TopBar.Instance.InitWebViewContentState();

		OnScreenResolutionChanged(Screen.width, Screen.height);
	}

	private void OnScreenResolutionChanged(int newWidth, int newHeight)
	{
		Debug.LogError(",,,, OnScreenResolutionChanged webview");

		// The remote call is queued onto the main thread, and the null check runs when the queued
		// action executes, not when the event fires.
		DoOnMainThread.ExecuteOnMainThread.Enqueue(()=>{
			if(webViewRemoteHandle != null) {
				Debug.LogError(",,,, OnScreenResolutionChanged webview - delayed before");
				webViewRemoteHandle.SetUnityDimensions(newWidth, newHeight);
				Debug.LogError(",,,, OnScreenResolutionChanged webview - delayed after");
			}
		});
	}

	public bool Loaded()
	{
		return loaded;
	}

    private void SetKeyboardFocus()
    {
		Debug.Log("Setting keyboard focus - windowHandle: " + windowHandle.ToString());

		SetFocus(windowHandle);
    }

    public void SetTransparentBackground(bool transparent)
    {
		if(webViewRemoteHandle == null) {return;}

        webViewRemoteHandle.SetTransparentBackground(transparent);
    }
    
    public void SetInsets(WebViewInsets insets)
    {
        if (webViewRemoteHandle == null) { return; }

		// The requested values are stored before the size check, so GetInsets reports them even
		// when they are not sent; nothing is stored while the proxy is null. Example: a width of 0
		// is recorded, but the remote call is skipped.
		this.insets.Top = insets.Top;
		this.insets.Left = insets.Left;
		this.insets.Width = insets.Width;
		this.insets.Height = insets.Height;

		if(this.insets.Width <= 0 || this.insets.Height <= 0) {return;}

        webViewRemoteHandle.SetInsets(new RemoteWebViewInsets(this.insets.Top, this.insets.Left, this.insets.Width, this.insets.Height));
    }

    public void SetLocalUrl(string url)
    {
        if (webViewRemoteHandle == null) { return; }

        webViewRemoteHandle.SetLocalUrl(url);
    }

    public void AutoShowWhenLoadComplete(bool autoShow)
    {
        if (webViewRemoteHandle == null) { return; }

        webViewRemoteHandle.AutoShowWhenLoadComplete(autoShow);
    }

    public void AddUrlScheme(string scheme)
    {
        if (webViewRemoteHandle == null) { return; }

        webViewRemoteHandle.AddUrlScheme(scheme);
    }

    public WebViewInsets GetInsets()
	{
		return insets;
	}
	
	public void Load() 
	{
		if(webViewRemoteHandle == null) {return;}

		// Cleared here and set again by the callback object when the child reports load
		// completion, whether or not the load succeeded.
		loaded = false;

        webViewRemoteHandle.Load();
	}
	
	public void Hide()
	{
        if (webViewRemoteHandle == null) { return; }

        webViewRemoteHandle.Hide();
	}
	
	public void Show()
	{
        if (webViewRemoteHandle == null) { return; }

        webViewRemoteHandle.Show();
    }
	
	public void EvaluatingJavaScript(string javaScript, bool requiresCallback = false)
	{
		if(webViewRemoteHandle == null) {return;}

		// With requiresCallback true, the result returns through
		// EvalJavaScriptFinishedProxyDelegate and is raised as OnEvalJavaScriptFinished on the
		// main thread.
		webViewRemoteHandle.EvaluatingJavaScript(javaScript, requiresCallback);
	}

	public void ShutDown()
	{
		ipcHandle.ShutDownRemotableProcess();
	}

	/// <summary>
	/// Remotable object handed to the child process. Its methods are called across the channel, so
	/// most of them queue the matching event onto the main thread instead of raising it directly.
	/// </summary>
	private class WebViewCallbackObject : MarshalByRefCustom, IRemoteWebViewCallback
	{
		private WebViewWinDesktopImpl WebView;

		public WebViewCallbackObject(WebViewWinDesktopImpl view)
		{
			WebView = view;
		}

		public void OnError(string errorMessage)
		{
		}

		public void LoadCompleteProxyDelegate(bool success, string errorMessage)
		{
			// The flag is set at once on the calling thread, so Loaded() can return true before
			// OnLoadComplete is raised on the main thread.
			WebView.loaded = true;
			DoOnMainThread.ExecuteOnMainThread.Enqueue(delegate()
			{
				if (WebView.OnLoadComplete != null)
				{
					WebView.OnLoadComplete(WebView, success, errorMessage);
				}
			});
		}

		public void ReceivedMessageProxyDelegate(string message)
		{
			// split message to get type and args
			string[] parsedMessage = message.Split("?"[0]); 
			// Messages arrive as Type?key=value&key=value. Example: UpdateWebViewSize?Size=Half
			// gives type UpdateWebViewSize with Size mapped to Half. Only the text between the
			// first and a second ? is read as arguments.
			string messageType = (string)parsedMessage[0];
			Dictionary<string, string> messageArgs = new Dictionary<string, string>();

			if (parsedMessage.Length > 1)
			{
				string[] splitArgs = parsedMessage[1].Split("&"[0]);

				foreach (string arg in splitArgs)
				{
					// Text after a second = in a pair is dropped, a pair without = is skipped, a
					// repeated key keeps its last value, and only values are URL-decoded, not
					// keys.
					string[] splitArg = arg.Split("="[0]);
					if (splitArg.Length > 1) {
						messageArgs[splitArg[0]] = WWW.UnEscapeURL(splitArg[1]);
					}
				}
			}

			// Parsing happens on the calling thread; only the event is deferred to the main
			// thread, which uses the finished dictionary.
			DoOnMainThread.ExecuteOnMainThread.Enqueue(delegate()
			{
			
				if (WebView.OnReceivedMessage != null)
				{
					WebView.OnReceivedMessage(WebView, new WebViewMessage(messageType, messageArgs));
				}

			});
		}

		public void EvalJavaScriptFinishedProxyDelegate(string result)
		{
			DoOnMainThread.ExecuteOnMainThread.Enqueue(delegate()
			{
				if (WebView.OnEvalJavaScriptFinished != null)
				{
					WebView.OnEvalJavaScriptFinished(WebView, result);
				}
			});
		}

		public bool WebViewShouldCloseProxyDelegate()
		{
			// Raised synchronously on the calling thread, unlike the other callbacks; the result
			// is false whatever the handler does.
			if (WebView.OnWebViewShouldClose != null)
			{
				WebView.OnWebViewShouldClose(WebView);
			}

			return false; // all UniWebViews in unity will stick around and aren't meant to be closed
		}
	}
}
}
