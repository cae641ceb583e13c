// Stands in for the cloud platform's push channel, the websocket the POS keeps open (Bizlogic.WebSocketHost,
// opened by "isready"): with --push-port N it listens on ws://127.0.0.1:N/websocket/, and a till connects as
// .../PLATFROM-002/<app code>/<app sign>/<shopcode>/<branchcode>/<userid>/01/<device no>. It answers "ping" with
// "pong" and takes the till's acknowledgements (the message id, or {messageid, messagepid, messagestatu}).
// It pushes to every till of a shop (or of one branch) the messages its data changes cause: a change through
// standin/admin/data of the goods (spus, skus) sends MSGCODE-102, of the stock (stocks: its records are the
// message's messageextras) MSGCODE-154, of the sale activities MSGCODE-169; a table a till changes (a table
// order saved, a bill cancelled, a table turned, a table's status set) sends its branch MSGCODE-206 with
// {"tableno"} as messageextras, after which a main till reads the table's detail. standin/push sends any message:
// code (the msgtype: MSGCODE-…, changeduty, act, …), shopcode, branchcode (empty: every branch), title,
// extras (messageextras, text) and content (messageecontent); it answers how many tills it reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class PushChannel
    {
        class Till
        {
            public Stream Stream;
            public string Shopcode, Branchcode, DeviceNo;
        }

        static readonly List<Till> Tills = new List<Till>();

        /// <summary>The push a change of a list of the shop's data causes.</summary>
        static readonly Dictionary<string, string> ListCodes = new Dictionary<string, string>
        {
            ["spus"] = "MSGCODE-102", ["skus"] = "MSGCODE-102", ["stocks"] = "MSGCODE-154", ["saleactivities"] = "MSGCODE-169"
        };

        /// <summary>The restaurant paths that change tables.</summary>
        static readonly string[] TablePaths =
        {
            "zl.bs.pos.chashe.saveTableOrder.v5/1.0.0/action", "zl.bs.pos.chashe.service.cancelBilling.v5/1.0.0/action",
            "zl.bs.pos.com.updatePosAdvanceTurnTable.v5/1.0.0/action", "zl.bs.pos.com.updatePosTableConfigByNo.v5/1.0.0/action"
        };

        /// <summary>Called once every path is registered: the admin path's and the table paths' changes push.</summary>
        public static void Start(string[] args, Dictionary<string, Func<CloudRequest, JObject>> paths, CloudData data)
        {
            int i = Array.IndexOf(args, "--push-port");
            paths["standin/push"] = r => CloudData.Ok(new JObject
            {
                ["count"] = Push(r.Value("code"), r.Value("shopcode"), r["branchcode"], r["title"], r["extras"], r["content"])
            });
            Func<CloudRequest, JObject> admin;
            if (paths.TryGetValue("standin/admin/data", out admin))
            {
                paths["standin/admin/data"] = r =>
                {
                    var answer = admin(r);
                    var body = (JObject)r.Json;
                    string code;
                    if ((string)answer["success"] == "1" && ListCodes.TryGetValue((string)body["list"] ?? "", out code))
                    {
                        Push(code, (string)body["shopcode"], null, "数据变更:" + body["list"],
                            code == "MSGCODE-154" ? (body["upsert"] ?? new JArray()).ToString(Formatting.None) : "", "");
                    }
                    return answer;
                };
            }
            foreach (var path in TablePaths)
            {
                Func<CloudRequest, JObject> change;
                if (!paths.TryGetValue(path, out change))
                    continue;
                paths[path] = r =>
                {
                    var answer = change(r);
                    if ((string)answer["success"] == "1")
                    {
                        var session = data.SessionOf(r, "access_code", "mt_shop_id");
                        foreach (var tableno in Tables(r))
                        {
                            Push("MSGCODE-206", (string)session.Shop["shopcode"], (string)session.Branch["branchcode"], "桌台变更:" + tableno,
                                new JObject { ["tableno"] = tableno }.ToString(Formatting.None), tableno);
                        }
                    }
                    return answer;
                };
            }
            if (i < 0 || i + 1 >= args.Length)
            {
                return;
            }
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[i + 1]));
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The tables a request names (a table order's own in its billInfo).</summary>
        static IEnumerable<string> Tables(CloudRequest r)
        {
            string bill = r["billInfo"];
            string ordered = string.IsNullOrEmpty(bill) ? null : (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(bill)))["tableno"];
            return new[] { r["tableno"], r["fromtableno"], r["totableno"], ordered }.Where(t => !string.IsNullOrEmpty(t))
                .SelectMany(t => t.Split(',')).Distinct();
        }

        /// <summary>Sends a message to the shop's tills (of the branch, if one is given): how many got it.</summary>
        public static int Push(string code, string shopcode, string branchcode, string title, string extras, string content)
        {
            List<Till> tills;
            lock (Tills)
            {
                tills = Tills.Where(t => t.Shopcode == shopcode && (string.IsNullOrEmpty(branchcode) || t.Branchcode == branchcode)).ToList();
            }
            int count = 0;
            foreach (var till in tills)
            {
                var message = new JObject
                {
                    ["messageid"] = Guid.NewGuid().ToString("N"),
                    ["messagepid"] = "",
                    ["msgtype"] = code,
                    ["messageservicecode"] = code,
                    ["messageservicename"] = code,
                    ["platformtype"] = "PLATFROM-002",
                    ["messagetitle"] = title ?? code,
                    ["deviceno"] = till.DeviceNo,
                    ["messageextras"] = extras ?? "",
                    ["messageecontent"] = content ?? ""
                };
                try
                {
                    Send(till, 1, Encoding.UTF8.GetBytes(message.ToString(Formatting.None)));
                    Console.WriteLine("push {0} -> {1}", code, till.DeviceNo);
                    count++;
                }
                catch (IOException)
                {
                }
            }
            return count;
        }

        static void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            Till till = null;
            try
            {
                // The opening handshake (RFC 6455 §4.2).
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                        return;
                    head.Append((char)b);
                }
                var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                string path = lines[0].Split(' ')[1];
                string key = lines.Skip(1).Select(l => l.Split(new[] { ':' }, 2)).Where(kv => kv[0].Trim().Equals("Sec-WebSocket-Key", StringComparison.OrdinalIgnoreCase)).Select(kv => kv[1].Trim()).FirstOrDefault();
                var parts = path.Split('/');
                // "", "websocket", platform, app code, app sign, shop, branch, user, device type, device no
                if (key == null || parts.Length != 10 || parts[1] != "websocket" || parts[2] != "PLATFROM-002")
                {
                    var refusal = Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    stream.Write(refusal, 0, refusal.Length);
                    return;
                }
                string accept;
                using (var sha1 = SHA1.Create())
                {
                    accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                }
                var answer = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                stream.Write(answer, 0, answer.Length);
                till = new Till { Stream = stream, Shopcode = parts[5], Branchcode = parts[6], DeviceNo = parts[9] };
                lock (Tills)
                {
                    Tills.Add(till);
                }
                Console.WriteLine("push channel: {0} connected", till.DeviceNo);

                var message = new MemoryStream();
                while (true)
                {
                    int opcode;
                    bool fin;
                    byte[] payload = Read(stream, out opcode, out fin);
                    if (payload == null || opcode == 8)
                    {
                        Send(till, 8, new byte[0]);
                        return;
                    }
                    if (opcode == 9)
                    {
                        Send(till, 10, payload);
                        continue;
                    }
                    if (opcode == 10)
                    {
                        continue;
                    }
                    message.Write(payload, 0, payload.Length);
                    if (!fin)
                    {
                        continue;
                    }
                    string text = Encoding.UTF8.GetString(message.ToArray());
                    message.SetLength(0);
                    if (text == "ping")
                    {
                        Send(till, 1, Encoding.UTF8.GetBytes("pong"));
                    }
                    else
                    {
                        Console.WriteLine("push channel: {0} acknowledged {1}", till.DeviceNo, text);
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (till != null)
                {
                    lock (Tills)
                    {
                        Tills.Remove(till);
                    }
                    Console.WriteLine("push channel: {0} gone", till.DeviceNo);
                }
                client.Close();
            }
        }

        /// <summary>One frame from the till (masked, RFC 6455 §5.2); null when the connection ended.</summary>
        static byte[] Read(Stream stream, out int opcode, out bool fin)
        {
            opcode = 0;
            fin = true;
            var head = ReadFully(stream, 2);
            if (head == null)
                return null;
            fin = (head[0] & 0x80) != 0;
            opcode = head[0] & 0x0F;
            long length = head[1] & 0x7F;
            if (length >= 126)
            {
                var ext = ReadFully(stream, length == 126 ? 2 : 8);
                if (ext == null)
                    return null;
                length = ext.Aggregate(0L, (n, b) => (n << 8) | b);
            }
            var mask = (head[1] & 0x80) != 0 ? ReadFully(stream, 4) : new byte[4];
            var payload = ReadFully(stream, (int)length);
            if (mask == null || payload == null)
                return null;
            for (int i = 0; i < payload.Length; i++)
                payload[i] ^= mask[i % 4];
            return payload;
        }

        static byte[] ReadFully(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
            }
            return buffer;
        }

        /// <summary>One unmasked frame to the till.</summary>
        static void Send(Till till, int opcode, byte[] payload)
        {
            var frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            frame.Write(payload, 0, payload.Length);
            lock (till)
            {
                till.Stream.Write(frame.GetBuffer(), 0, (int)frame.Length);
            }
        }
    }
}
