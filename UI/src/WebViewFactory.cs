/*
 * A lazily created singleton factory that attaches a web view component to a GameObject, reusing
 * the existing one when present and calling Init only on a newly added component.
 */
using UnityEngine;
using Content;

public class WebViewFactory
{
    private static WebViewFactory instance;

    public static WebViewFactory Instance {
        get {

            if(instance == null)
            {
                instance = new WebViewFactory();
            }
            return instance;
        }
    }

    public IWebView CreateWebView(GameObject gameObject)
    {
        IWebView obj = gameObject.GetComponent<WebViewWinDesktopImpl>();
        // Casting to UnityEngine.Object uses Unity's overloaded equality, so a missing or
        // destroyed component counts as null.
        if ((obj as UnityEngine.Object) == null)
        {
            obj = gameObject.AddComponent<WebViewWinDesktopImpl>();
            obj.Init();
        }
        return obj;

    }

    private IWebView CreateEditorStub(GameObject gameObject)
    {
        IWebView obj = gameObject.GetComponent<WebViewEditorStubImpl>();
        if ((obj as UnityEngine.Object) == null)
        {
            obj = gameObject.AddComponent<WebViewEditorStubImpl>();
            obj.Init();
        }
        return obj;

    }
}
