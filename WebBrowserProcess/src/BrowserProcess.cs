/*
 * Hosts a web view in a child process and exposes it to a host process over .NET Remoting.
 * ProcessManager.Init runs once: it records the browser and window, then asks
 * ClientInterprocessHandle whether a host launched it. Under a host, the window is parented into
 * the host window and WebViewControlInterface is published as a singleton remoting service, whose
 * explicit IRemoteWebView methods forward to its own WebViewControl through a logging wrapper. Run
 * alone, it sizes the window and starts a load test on a background thread. DefaultCallbackObject
 * only logs callbacks, and BrowserScriptObject passes prefixed script messages on to a
 * WebViewControl.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Security.Policy;
using System.Windows.Interop;


using InterprocessUtils;
using RemotableWebView;


namespace WebBrowserProcess
{
    /// <summary>
    /// ComVisible exposes the public methods to COM clients, so script in a browser control can
    /// call notify once this object is handed to it.
    /// </summary>
    [ComVisible(true)]
    public class BrowserScriptObject
    {
        private WebViewControl Control;
        public BrowserScriptObject( WebViewControl control )
        {
            Control = control;
        }

        /// <summary>
        /// Only strings starting with the 13-character prefix are passed on; anything else is
        /// dropped without notice.
        /// </summary>
        public void notify( string message )
        {
            if ( message.StartsWith( "UnityMessage:" ) )
            {
                // Substring(13) removes exactly the prefix, so a message of the prefix followed by
                // "ready" reaches OnWebViewMessage as "ready".
                Control.OnWebViewMessage( message.Substring( 13 ) );
            }
        }
    }

    public class ProcessManager
    {
        public System.Windows.Controls.WebBrowser Browser { get; private set; }
        public System.Windows.Window RootWindow { get; private set; }

        public IntPtr GuestHandle { get; private set; }         //Gets the window handle of the browser
        public IntPtr HostHandle { get; private set; }          //Host's window handle
        /// <summary>
        /// Set once by Init and never reset, so the process holds a single manager for its
        /// lifetime.
        /// </summary>
        public static ProcessManager Instance { get; private set; }

        /// <summary>
        /// Also used to learn whether the process was started by a host or runs standalone.
        /// </summary>
        public ClientInterprocessHandle ipcHandle { get; private set; }

        public static void Init (System.Windows.Controls.WebBrowser browser, System.Windows.Window window)
        {
            // A second call returns at once, leaving the first browser and window in place.
            if (Instance != null)
                return;

            Instance = new ProcessManager();
            Instance.LocalInit( browser, window );
        }

        /// <summary>
        /// Target of the load-test methods; it is only set by the standalone path or by LoadTest.
        /// </summary>
        private WebViewControl wc;

        private ProcessManager()
        {
        }


        private void LocalInit( System.Windows.Controls.WebBrowser browser, System.Windows.Window window )
        {

            Browser = browser;
            RootWindow = window;


            //Obtain arguments which the host had passed
            string[] args = Environment.GetCommandLineArgs();

            // Reads the window active on the calling thread at this moment, which is expected to
            // be this process's WPF window; the handle is later reparented and positioned.
            GuestHandle = Win32APIs.GetActiveWindow();
            // Stays zero when standalone, so the test methods' SetWindowPos calls then use a zero
            // insert-after handle.
            HostHandle = new IntPtr( 0 );

            ipcHandle = new ClientInterprocessHandle( "WebView", true );
            if ( ipcHandle.IsStandaloneExecution == false )
            {
                HostHandle = ipcHandle.HostWindowHandle;
                // The host handle from the IPC channel becomes the parent of this process's
                // window, embedding it in the host.
                Win32APIs.SetWin32ParentingAndStyle( HostHandle, GuestHandle );

                // Singleton mode means remoting creates one WebViewControlInterface on the first
                // client call and shares it with every later call.
                RemotingConfiguration.RegisterWellKnownServiceType( typeof( WebViewControlInterface ), "RemoteWebView", WellKnownObjectMode.Singleton );
                // Sent only after the service type is registered, so the host does not try to
                // connect before "RemoteWebView" exists.
                ipcHandle.NotifyAllAdvertisingIsDone();
            }
            else
            {
                // With no host to embed in, the window gets a normal border and a fixed 800 by 600
                // browser so it can be used alone.
                RootWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                Browser.Width = 800;
                Browser.Height = 600;

                {
                    // Debug Test
                    wc = new WebViewControl();

                    LoadTest( wc );
                }
            }
        }

        /// <summary>
        /// A null argument keeps the current wc, so the thread must not start before wc has been
        /// set.
        /// </summary>
        public void LoadTest( WebViewControl w )
        {
			if ( w != null )
			{
				wc = w;
			}

            // Runs on a new thread so the fixed sleeps in the test method do not block the UI
            // thread that called this.
            Thread thread = new Thread( DoLoadTestMiniWebServer );
            thread.Start();
        }

        // Installation Folder
        // file:///C:/Program%20Files%20%28x86%29/WeDo%202.0/WeDo%202.0_Data/StreamingAssets/C/
        public void DoLoadTestSTD()
        {
            // Places the guest window at (100, 100) with size 800 by 680, leaves the Z order
            // alone, and posts the request asynchronously.
            Win32APIs.SetWindowPos( GuestHandle, HostHandle, 100, 100, 800, 680, Win32APIs.SWP.ASYNCWINDOWPOS | Win32APIs.SWP.NOZORDER );
            // Fixed waits stand in for completion signals: about 1 s before showing, 1 s before
            // loading, and 2 s for the page before scripts run.
            Thread.Sleep( 1000 );
            wc.Show();

            string baseUrl = "file:///C:/Program Files (x86)/WeDo 2.0/WeDo 2.0_Data/StreamingAssets/C/";

            Thread.Sleep( 1000 );

            wc.SetLocalUrl( baseUrl + "index.html#/" );
            wc.Load();

            Thread.Sleep( 2000 );

            // These scripts run in order on the loaded page: set the language, give the page its
            // base path, then navigate inside it.
            wc.EvaluatingJavaScript( "unityEmitMessage('LanguageChange', 'ENUS')", false );
            wc.EvaluatingJavaScript( @"window.setProjectPath('" + baseUrl + @"')", false );
            wc.EvaluatingJavaScript( @"window.goto('index.html#/documentation')", false );

            Thread.Sleep( 100 );
            // After 100 ms, the page is unlocked, given an inline project description, set
            // unlocked, and given a project path and id to fetch.
            wc.EvaluatingJavaScript( "window.unityEmitMessage('unlock')", false );
            wc.EvaluatingJavaScript( @"window.loadProject({""sections"":[{""type"":"""",""position"":0,""pages"":[{""GUID"":""e29f9d32-acbd-4e3a-1426-75dd38c4f531"",""template_id"":4,""elements"":{""1"":{""id"":""3d93c86e-200a-4675-75e3-b355d67996b6"",""type"":""TEXT"",""html"":""<p><font color=\""#ff0000\"">asdfhadsgbaidfbgjkadfgsdf</font></p><p><font color=\""#ff0000\"">gsdf</font></p><p><font color=\""#ff0000\"">g</font></p><p align=\""center\""><font color=\""#ff0000\"">sdfgs</font></p><p align=\""center\""><font color=\""#ff0000\"">dfgasdfasdf</font></p><p align=\""center\""><font color=\""#008000\"">s</font></p><p align=\""center\""><font color=\""#008000\"">df</font></p><p>g</p><p>sdf</p><p>gd</p>""},""2"":{""id"":""23573180-6c77-4089-78f7-9c92b8ba36ee"",""type"":""TEXT"",""html"":""<br>""},""3"":{""id"":""73567e61-f2ed-4bd1-6287-985e14dfff09"",""type"":""TEXT"",""html"":""dsfgsdfg""}}},{""GUID"":""cb81dfb4-f07e-461f-d37d-8cc7af73f7be"",""template_id"":0,""elements"":{""1"":{""id"":""12c31db6-7997-4310-5aca-c1dfac24b9c3"",""type"":""TEXT"",""html"":""<br>""}}},{""GUID"":""0a1abe86-05da-4f03-7dee-a58dd25ddcbe"",""template_id"":0,""elements"":{""1"":{""id"":""1d2f9ad6-772c-4010-c2cf-e0bb578c247f"",""type"":""TEXT"",""html"":""<br>""}}},{""GUID"":""9ef7c16a-62d0-405f-5700-4a05b704c853"",""template_id"":0,""elements"":{""1"":{""id"":""f521ec89-ace4-44f1-869e-50d52379a657"",""type"":""TEXT"",""html"":""asdfg""}}},{""GUID"":""ff1eedcd-8d54-4429-a07f-e1b6831ea6a2"",""template_id"":0,""elements"":{""1"":{""id"":""a46f07c4-1ac6-4cdb-584c-eb92c7af7e16"",""type"":""TEXT"",""html"":""<font size=\""3\"">asdfdfsdf</font>""}}}],""pageLimit"":10}],""currentPageIndex"":0})", false );
            wc.EvaluatingJavaScript( @"window.setLockedStatus(false)", false );
            wc.EvaluatingJavaScript( @"window.setSDTPath('file:///C:/Users/tester/Documents/WeDo/Projects/42b185fb-615f-4db3-81af-c49a0c12b338/')", false );
            wc.EvaluatingJavaScript( @"window.getProject('42b185fb-615f-4db3-81af-c49a0c12b338')", false );
        }

        public void DoLoadTestMiniWebServer()
        {
            Win32APIs.SetWindowPos( GuestHandle, HostHandle, 100, 100, 800, 680, Win32APIs.SWP.ASYNCWINDOWPOS | Win32APIs.SWP.NOZORDER );
            Thread.Sleep( 1000 );
            wc.Show();

            // The base URL comes from the TestServerUrl app setting; if it is absent the value is
            // null and the concatenation yields only the relative page name.
            string baseUrl = System.Configuration.ConfigurationManager.AppSettings[ "TestServerUrl" ];

            Thread.Sleep( 1000 );

            wc.SetLocalUrl( baseUrl + "developerindex.html#/" );
            wc.Load();

            Thread.Sleep( 2000 );
        }

        public void DoLoadTestLibrary()
        {
            Win32APIs.SetWindowPos( GuestHandle, HostHandle, 100, 100, 800, 680, Win32APIs.SWP.ASYNCWINDOWPOS | Win32APIs.SWP.NOZORDER );
            Thread.Sleep( 1000 );
            wc.Show();

            string baseUrl = "file:///C:/Program Files (x86)/WeDo 2.0/WeDo 2.0_Data/StreamingAssets/C/";

            Thread.Sleep( 1000 );

            wc.SetLocalUrl( baseUrl + "index.html#/" );
            wc.Load();

            Thread.Sleep( 2000 );

            // Same load sequence as DoLoadTestSTD, but it navigates to the library view instead of
            // loading a project.
            wc.EvaluatingJavaScript( "unityEmitMessage('LanguageChange', 'ENUS')", false );
            wc.EvaluatingJavaScript( @"window.setProjectPath('" + baseUrl + @"')", false );
            wc.EvaluatingJavaScript( @"window.goto('index.html#/library')", false );

            Thread.Sleep( 200 );
            // After 200 ms, an alert shows the document mode the embedded browser uses to render
            // the page.
            wc.EvaluatingJavaScript( "alert(document.documentMode);", false );
        }

    }


    //No real callback support yet
    public class DefaultCallbackObject : IRemoteWebViewCallback
    {
        /// <summary>
        /// Each method of this callback only logs what the web view reported and takes no further
        /// action.
        /// </summary>
        public void EvalJavaScriptFinishedProxyDelegate( string result )
        {
            Logger.Log( "eval result: " + result );
        }

        public void LoadCompleteProxyDelegate( bool success, string errorMessage )
        {
            Logger.Log( "OnLoadComplete(" + success.ToString() + ") " + errorMessage );
        }

        public void OnError( string errorMessage )
        {
            Logger.Log( "WEB VIEW ERROR: " + errorMessage );
        }

        public void ReceivedMessageProxyDelegate( string message )
        {
            Logger.Log( "Web view message: " + message );
        }

        public bool WebViewShouldCloseProxyDelegate()
        {
            // Must return false to block closure until we receive the OnWebViewClosing() call
            return false;
        }
    }

    /// <summary>
    /// Instances are created by remoting, not by ProcessManager, so wbControl is separate from
    /// ProcessManager's wc.
    /// </summary>
    public class WebViewControlInterface : MarshalByRefCustom, IRemoteWebView
    {

        private WebViewControl wbControl;

        public WebViewControlInterface()
        {
            wbControl = new WebViewControl();
        }

        /// <summary>
        /// Wraps every forwarded call with debug log lines before and after it, and on failure logs
        /// the message and stack trace before rethrowing to the remote caller.
        /// </summary>
        private void ManagedCall( Action action, string methodName )
        {
            try
            {
                Logger.Log( "IPC CALL -> " + methodName, Logger.LogLevel.Debug );
                action.Invoke();
                Logger.Log( "IPC END <- " + methodName, Logger.LogLevel.Debug );
            }
            catch ( Exception exception )
            {
                Logger.Log( "Failed to IPC invoke with: " + exception.Message );
                Logger.Log( exception.StackTrace, Logger.LogLevel.Error );
                throw exception;
            }
        }

        /// <summary>
        /// Same wrapping as the void version, but returns the result of func after logging the end
        /// of the call.
        /// </summary>
        private T ManagedCall<T>( Func<T> func, string methodName )
        {
            try
            {
                Logger.Log( "IPC CALL -> " + methodName, Logger.LogLevel.Debug );
                T retVal = func.Invoke();
                Logger.Log( "IPC END <- " + methodName, Logger.LogLevel.Debug );
                return retVal;
            }
            catch ( Exception exception )
            {
                Logger.Log( "Failed to IPC invoke with: " + exception.Message );
                Logger.Log( exception.StackTrace, Logger.LogLevel.Error );
                throw exception;
            }
        }

        /// <summary>
        /// Each IRemoteWebView member is implemented explicitly, so callers reach it only through
        /// the interface, as remoting clients do.
        /// </summary>
        void IRemoteWebView.AddUrlScheme( string scheme )
        {
            ManagedCall( () =>
            {
                wbControl.AddUrlScheme( scheme );
            }, "AddUrlScheme" );
        }

        void IRemoteWebView.AutoShowWhenLoadComplete( bool autoShow )
        {
            ManagedCall( () =>
            {
                wbControl.AutoShowWhenLoadComplete( autoShow );
            }, "AutoShowWhenLoadComplete" );
        }

        void IRemoteWebView.EvaluatingJavaScript( string javaScript, bool requiresCallback )
        {
            ManagedCall( () =>
            {
                wbControl.EvaluatingJavaScript( javaScript, requiresCallback );
            }, "EvaluatingJavaScript" );
        }

        /// <summary>
        /// The insets come back from wbControl through the generic ManagedCall, so the value is
        /// returned only after the end-of-call log line.
        /// </summary>
        RemoteWebViewInsets IRemoteWebView.GetInsets()
        {
            return ManagedCall( () =>
            {
                return wbControl.GetInsets();
            }, "GetInsets" );
        }

        void IRemoteWebView.Hide()
        {
            ManagedCall( () =>
            {
                wbControl.Hide();
            }, "Hide" );
        }

        void IRemoteWebView.Init()
        {
            ManagedCall( () =>
            {
                wbControl.Init();
            }, "Init" );
        }

        void IRemoteWebView.Load()
        {
            ManagedCall( () =>
            {
                wbControl.Load();
            }, "Load" );
        }

        bool IRemoteWebView.Loaded()
        {
            return ManagedCall( () =>
            {
                return wbControl.Loaded();
            }, "Loaded" );
        }

        void IRemoteWebView.SetCallbackObject( IRemoteWebViewCallback callbackObject )
        {
            ManagedCall( () =>
            {
                wbControl.SetCallbackObject( callbackObject );
            }, "SetCallbackObject" );
        }

        /// <summary>
        /// Unlike the other members, this calls wbControl directly, so it writes no IPC log lines
        /// and any exception goes out without being logged here.
        /// </summary>
        void IRemoteWebView.SetInsets( RemoteWebViewInsets insets )
        {
            wbControl.SetInsets( insets );
        }

        void IRemoteWebView.SetLocalUrl( string url )
        {
            ManagedCall( () =>
            {
                wbControl.SetLocalUrl( url );
            }, "SetLocalUrl" );
        }

        void IRemoteWebView.SetTransparentBackground( bool transparent )
        {
            ManagedCall( () =>
            {
                wbControl.SetTransparentBackground( transparent );
            }, "SetTransparentBackground" );
        }

        /// <summary>
        /// Passes the host's width and height through unchanged to the control.
        /// </summary>
        void IRemoteWebView.SetUnityDimensions( int width, int height )
        {
            ManagedCall( () =>
            {
                wbControl.SetUnityDimensions( width, height );
            }, "SetUnityDimensions" );
        }

        void IRemoteWebView.Show()
        {
            ManagedCall( () =>
            {
                wbControl.Show();
            }, "Show" );
        }

    }
}
