/*
 * Holds one message received from the web view: its type string and named string arguments.
 */
using System.Collections.Generic;

public class WebViewMessage
{
    public string Type { get; private set; }
    public Dictionary<string, string> Args { get; private set; }

    public WebViewMessage(string messageType, Dictionary<string,string> args)
    {
        Type = messageType;
        Args = args;
    }
}
