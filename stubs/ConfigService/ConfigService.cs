// Stand-in for the app's remote configuration service (the host in ConfigurationManager's URL): on
// http://127.0.0.1:<port>/ it answers GET /v1/<app>/<platform>/<version>/<locale> with the JSON file the
// user edits (config.json beside this exe, or the file named by the second argument), read again for
// each request, its "defaults" telling the app, platform, version and locale asked for. The app reaches
// it where CONFIGURATION_SERVICE_URL names it (see stubs/UnityEngine/Networking.cs).
// Usage: ConfigService.exe <port> [<file>]; it runs until it is ended.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ConfigService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("Usage: ConfigService.exe <port> [<file>]");
                return 2;
            }
            string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("ConfigService: serving " + file + " on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                int status = 404;
                string body = "";
                if (context.Request.HttpMethod == "GET" && path.Length == 5 && path[0] == "v1")
                {
                    try
                    {
                        JObject answer = JObject.Parse(File.ReadAllText(file));
                        answer["defaults"] = new JObject { ["appId"] = path[1], ["platform"] = path[2], ["version"] = path[3], ["locale"] = path[4] };
                        body = answer.ToString();
                        status = 200;
                    }
                    catch (Exception e)
                    {
                        body = e.Message;
                        status = 500;
                    }
                }
                Console.WriteLine("ConfigService: " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + status);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
