using System.Collections.Generic;
using UnityEngine;
using Content;

namespace UI
{
    public class OSXWebViewCallbackReceiver : MonoBehaviour
    {
        public struct MessageItem
        {
            public string Message;

            public MessageItem(string message)
            {
                this.Message = message;
            }
        }
        public Queue<MessageItem> MessageQueue = new Queue<MessageItem>();

        private static OSXWebViewCallbackReceiver instance;
        public static OSXWebViewCallbackReceiver Instance
        {
            get
            {
                return instance;
            }
        }

        private void Awake()
        {
            this.gameObject.name = "OSXWebViewCallbackReceiver";
            instance = this;
        }


        private void Update()
        {
            if (MessageQueue.Count > 0)
            {
                MessageItem msg = MessageQueue.Dequeue();

                if (msg.Message.StartsWith("uniwebview://"))
                {
                    //Handle unity <- js callback
                    Dictionary<string, string> messageParameters = new Dictionary<string, string>();
                    string rawMessageWithMethod = msg.Message.Replace("uniwebview://", "");
                    int queryStart = rawMessageWithMethod.IndexOf("?");
                    if (queryStart < 0)
                    {
                        // With no "?", the whole string is the method and index becomes Length +
                        // 1, so the parameter parsing below is skipped.
                        queryStart = rawMessageWithMethod.Length;
                    }
                    string method = rawMessageWithMethod.Substring(0, queryStart);

                    int index = queryStart + 1;

                    if (index < rawMessageWithMethod.Length)
                    {
                        var parameters = rawMessageWithMethod.Substring(index, rawMessageWithMethod.Length - index)
                            .Split('&');

                        foreach (var p in parameters)
                        {
                            // Empty segments, such as those from "a=1&&b=2", are skipped.
                            if (p.Length > 0)
                            {
                                // For "a=b=c" only "b" is kept as the value. A segment with no "="
                                // is logged and skipped.
                                var pair = p.Split('=');
                                if (pair.Length < 2)
                                {
                                    Debug.LogError("Mismatch in message KVP");
                                    continue;
                                }

                                var parameter = WWW.UnEscapeURL(pair.Length > 1 ? pair[1] : "");
                                // A repeated key makes Dictionary.Add throw, which ends this
                                // frame's handling of the message.
                                messageParameters.Add(pair[0], parameter);
                            }
                        }
                    }

                    var webviewMessage = new WebViewMessage(method, messageParameters);
                    // The manager is looked up again for every message, not cached.
                    Object.FindObjectOfType<WebViewManager>().messageHandler.Handle(webviewMessage);
                }
                else if (msg.Message.StartsWith("jsCallback:"))
                {
                    string message = msg.Message.Replace("jsCallback:", "");
                    TopBar.Instance.WebViewManager.OnEvalJavaScriptFinished(TopBar.Instance.WebViewManager.WebView, message);
                }
            }
        }
    }
}
