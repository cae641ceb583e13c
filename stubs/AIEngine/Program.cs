// Stands in for the local AI recognition engine that a vendor AI service of the POS starts and calls over
// loopback HTTP: the YouyouV2 engine (process yutooaisdk, http://127.0.0.1:48000/grpc/...) or the
// Chuangzhilian engine (process craft_cata, http://127.0.0.1:17339/...). No model: the camera is an image
// file read at each request, what is taught (marked, imported) is kept, and a recognition answers with the
// taught goods that fit what it is given (Engines.cs). The POS finds the engine by process name, so run it
// from a copy of the mono binary named as the vendor's process: `cp $(readlink -f $(which mono)) dir/yutooaisdk;
// dir/yutooaisdk AIEngine.exe --engine youyouv2 --image frame.jpg`.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AIEngine
{
    /// <summary>An answer: status code, content type and body.</summary>
    class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json;charset=UTF-8";
        public byte[] Body = new byte[0];

        public static Reply Json(JToken json) => new Reply { Body = Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None)) };

        public static Reply Empty(int status) => new Reply { Status = status };
    }

    interface IEngine
    {
        /// <summary>Answers one request: method, path without query, query, body.</summary>
        Reply Serve(string method, string path, string query, string body);
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string engine = null, image = null, data = null;
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--engine") engine = args[i + 1];
                else if (args[i] == "--image") image = args[i + 1];
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            var camera = new Camera(image);
            IEngine served;
            if (engine == "youyouv2")
            {
                served = new YouyouV2Engine(camera, data);
                port = port > 0 ? port : 48000;
            }
            else if (engine == "chuangzhilian")
            {
                served = new ChuangzhilianEngine(camera, data);
                port = port > 0 ? port : 17339;
            }
            else
            {
                Console.Error.WriteLine("usage: AIEngine.exe --engine youyouv2|chuangzhilian [--image frame.jpg] [--port N] [--data learned.json]");
                return 2;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/ as " + engine);
            while (true)
            {
                var ctx = listener.GetContext();
                try
                {
                    string body;
                    using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    Reply reply;
                    try
                    {
                        lock (served)
                            reply = served.Serve(ctx.Request.HttpMethod.ToUpperInvariant(), ctx.Request.Url.AbsolutePath, ctx.Request.Url.Query.TrimStart('?'), body);
                    }
                    catch (Exception e)
                    {
                        reply = new Reply { Status = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(e.Message) };
                    }
                    Console.WriteLine("{0} {1} {2} -> {3}", ctx.Request.HttpMethod, ctx.Request.Url.PathAndQuery, body, reply.Status);
                    ctx.Response.StatusCode = reply.Status;
                    ctx.Response.ContentType = reply.ContentType;
                    ctx.Response.ContentLength64 = reply.Body.Length;
                    ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                    ctx.Response.OutputStream.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0} {1} -> not answered: {2}", ctx.Request.HttpMethod, ctx.Request.RawUrl, e.Message);
                }
            }
        }
    }
}
