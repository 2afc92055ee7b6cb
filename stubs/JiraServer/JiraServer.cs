// Stand-in for a JIRA server, which can't be had here: answers the two REST calls that JiraConnection makes,
// GET rest/api/2/myself and GET rest/api/2/issue/{key}, for one login and a fixed list of issue keys.
// Usage: JiraServer.exe http://127.0.0.1:8089/ LOGIN:PASSWORD ISSUE-KEY...
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs
{
    public static class JiraServer
    {
        public static void Main(string[] args)
        {
            Start(args[0], args[1], args.Skip(2));
            Console.WriteLine("JIRA stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        //Answers on the prefix (such as http://127.0.0.1:8089/) until the listener is stopped.
        public static HttpListener Start(string prefix, string loginAndPassword, IEnumerable<string> issueKeys)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var basePath = new Uri(prefix).AbsolutePath;
            var authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(loginAndPassword));
            var keys = new HashSet<string>(issueKeys);
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }

                    // Every other path gets 404 here, unlike JIRA, which serves the whole REST
                    // API.
                    var path = context.Request.Url.AbsolutePath.Substring(basePath.Length);
                    var key = path.StartsWith("rest/api/2/issue/") ? path.Substring("rest/api/2/issue/".Length) : null;
                    if (context.Request.Headers["Authorization"] != authorization)
                        Answer(context, 401, "{\"errorMessages\":[\"Unauthorized\"]}");
                    else if (path == "rest/api/2/myself")
                        Answer(context, 200, "{\"name\":\"" + loginAndPassword.Split(':')[0] + "\"}");
                    else if (key != null && keys.Contains(key))
                        Answer(context, 200, "{\"key\":\"" + key + "\"}");
                    else
                        Answer(context, 404, "{\"errorMessages\":[\"Issue Does Not Exist\"]}");
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, int status, string json)
        {
            var body = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
