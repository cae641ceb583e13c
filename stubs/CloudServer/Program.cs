// Stands in for the cloud platform that the POS calls through EnvironmentCache.EnvUrlHead
// ("http://<current line>/{0}"): a server on 127.0.0.1 that answers the platform paths from a seed
// data file and from what the POS sends it. Each path has one handler in Paths; the files named
// *Paths.cs register them, each through its static Register(paths, data).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class Program
    {
        /// <summary>
        /// Handlers by path, written as the POS writes it without its leading slashes
        /// ("zl.bs.pos.cash.getuserdata.v5/1.0.0/action").
        /// </summary>
        /// <summary>A handler that answers a file (a download) names it under this key; it is sent and deleted.</summary>
        public const string FileAnswer = "$file";

        static readonly Dictionary<string, Func<CloudRequest, JObject>> Paths = new Dictionary<string, Func<CloudRequest, JObject>>(StringComparer.Ordinal);

        static int Main(string[] args)
        {
            int port = 0;
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") dataFile = args[i + 1];
                else if (args[i] == "--sessions") CloudData.SessionFile = args[i + 1];
                else if (args[i] == "--clock-offset") CloudData.ClockOffset = TimeSpan.FromMinutes(int.Parse(args[i + 1]));
            }
            if (port <= 0)
            {
                Console.Error.WriteLine("usage: mono CloudServer.exe --port N [--data seed.json] [--clock-offset MINUTES] [--sessions FILE] [--update-port N --update-root DIR] [--push-port N]");
                return 2;
            }

            var data = new CloudData(CloudData.LoadSeed(dataFile));
            data.LoadSessions();
            // The line check asks for "http://<line>" itself before the POS counts a line as up.
            Paths[""] = r => CloudData.Ok(null);
            var registerArgs = new[] { typeof(Dictionary<string, Func<CloudRequest, JObject>>), typeof(CloudData) };
            foreach (var type in typeof(Program).Assembly.GetTypes())
            {
                var register = type.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, null, registerArgs, null);
                register?.Invoke(null, new object[] { Paths, data });
            }
            UpdatePaths.Start(args);
            PushChannel.Start(args, Paths, data);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                var ctx = listener.GetContext();
                try
                {
                    Serve(ctx);
                }
                catch (Exception e)
                {
                    // A caller that hung up before its answer was written.
                    Console.WriteLine("{0} {1} -> not answered: {2}", ctx.Request.HttpMethod, ctx.Request.RawUrl, e.Message);
                }
            }
        }

        static void Serve(HttpListenerContext ctx)
        {
            int status = 200;
            string path = ctx.Request.RawUrl;
            JObject answer;
            try
            {
                var req = new CloudRequest(ctx.Request);
                path = req.Path;
                Func<CloudRequest, JObject> handler;
                if (Paths.TryGetValue(req.Path, out handler))
                {
                    answer = handler(req);
                }
                else
                {
                    status = 404;
                    answer = CloudData.Fail("path.not.found", "no such path: " + req.Path);
                }
            }
            catch (CloudError e)
            {
                answer = CloudData.Fail(e.Code, e.Message);
            }
            catch (Exception e)
            {
                status = 500;
                answer = CloudData.Fail("server.error", e.Message);
            }
            Console.WriteLine("{0} {1} -> {2} {3} {4}", ctx.Request.HttpMethod, path, status, answer["success"], answer["errorCode"]);

            // A file a path hands out (not an answer of the platform) comes as {"$body": content}.
            byte[] body = Encoding.UTF8.GetBytes((answer["$body"] ?? answer).ToString(Formatting.None));
            var res = ctx.Response;
            res.StatusCode = status;
            res.ContentType = "application/json;charset=UTF-8";
            string file = (string)answer[FileAnswer];
            if (file != null)
            {
                body = File.ReadAllBytes(file);
                File.Delete(file);
                res.ContentType = "application/octet-stream";
            }
            // Gzip only for callers that ask for it (HttpHelper.Get/Post, ResponseGzip); PostInfo and
            // HttpPost ask for nothing and read the body as plain text.
            if ((ctx.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
            {
                var packed = new MemoryStream();
                using (var gz = new GZipStream(packed, CompressionMode.Compress))
                {
                    gz.Write(body, 0, body.Length);
                }
                body = packed.ToArray();
                res.AddHeader("Content-Encoding", "gzip");
            }
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
            res.OutputStream.Close();
        }
    }
}
