// Stands in for the update server of the updaters (RalviLin's getNewest, SelleVan's map and version
// files, the zip packages the updater windows download, the page packages): a static HTTP server over
// a folder on 127.0.0.1, with HEAD and byte ranges (CloudPosUpdate sizes and resumes its download). RalviLin's hosts are
// fixed, so it is reached as a proxy (http_proxy=http://127.0.0.1:PORT): a request names the
// absolute URL, and only its path counts. HttpListener refuses requests for other hosts, so this one
// answers on its own socket.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CloudServer
{
    static class UpdatePaths
    {
        /// <summary>
        /// With --update-port N --update-root DIR, serves DIR: the path "mt/pos/version/entry/getNewest"
        /// is the file of that name under DIR, "pkg/x.zip" the package, "update/dev/mapconfig.json"
        /// SelleVan's map, and so on.
        /// </summary>
        public static void Start(string[] args)
        {
            int port = 0;
            string root = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--update-port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--update-root") root = args[i + 1];
            }
            if (port <= 0 || root == null)
            {
                return;
            }
            root = Path.GetFullPath(root);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("update files of {0} on http://127.0.0.1:{1}/", root, port);
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client, root)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Serve(TcpClient client, string root)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] line = (reader.ReadLine() ?? "").Split(' ');
                string range = null;
                string header;
                while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                {
                    // Only "Range: bytes=a-" or "bytes=a-b" changes the answer.
                    if (header.StartsWith("Range:", StringComparison.OrdinalIgnoreCase))
                    {
                        range = header.Substring(6).Trim();
                    }
                }
                if (line.Length < 3)
                {
                    return;
                }
                // "GET http://host/path?query HTTP/1.1" through a proxy, "GET /path?query HTTP/1.1" directly.
                string target = line[1];
                string path = Uri.UnescapeDataString(target.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    ? new Uri(target).AbsolutePath : target.Split('?')[0]).TrimStart('/');
                string file = Path.GetFullPath(Path.Combine(root, path));
                bool found = file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(file);
                byte[] body = found ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes("not found: " + path);
                string status = found ? "200 OK" : "404 Not Found";
                string extra = "";
                if (found && range != null && range.StartsWith("bytes=", StringComparison.OrdinalIgnoreCase))
                {
                    string[] bounds = range.Substring(6).Split('-');
                    long from = long.Parse(bounds[0]);
                    long to = bounds[1].Length > 0 ? Math.Min(long.Parse(bounds[1]), body.Length - 1) : body.Length - 1;
                    if (from > to)
                    {
                        status = "416 Range Not Satisfiable";
                        extra = string.Format("Content-Range: bytes */{0}\r\n", body.Length);
                        body = new byte[0];
                    }
                    else
                    {
                        status = "206 Partial Content";
                        extra = string.Format("Content-Range: bytes {0}-{1}/{2}\r\n", from, to, body.Length);
                        byte[] part = new byte[to - from + 1];
                        Array.Copy(body, from, part, 0, part.Length);
                        body = part;
                    }
                }
                string head = string.Format("HTTP/1.1 {0}\r\nContent-Type: {1}\r\nContent-Length: {2}\r\n{3}Accept-Ranges: bytes\r\nConnection: close\r\n\r\n",
                    status, found ? "application/octet-stream" : "text/plain", body.Length, extra);
                Console.WriteLine("{0} {1} {2}-> {3}", line[0], target, range == null ? "" : range + " ", status.Split(' ')[0]);
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                if (line[0] != "HEAD")
                {
                    stream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
