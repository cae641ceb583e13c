// Stands in for a network device the POS sends to on loopback: a barcode (label) scale that takes PLU records over TCP
// or UDP, or the KDS kitchen/call-number display (TCP; it answers "pong" to each "ping"). It records every byte
// received, in order, to the record file, and prints each chunk (text as received, with its hex).
//   mono NetDevice.exe (--tcp PORT | --udp PORT) [--bind 127.0.0.1] [--answer TEXT=REPLY]... [--record FILE]
// An answer is sent on the connection each time a received chunk ends with TEXT (\r and \n stand for CR and LF).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NetDevice
{
    public static class Program
    {
        static readonly object Lock = new object();
        static string record;
        static readonly List<KeyValuePair<string, string>> Answers = new List<KeyValuePair<string, string>>();

        public static int Main(string[] args)
        {
            int tcp = 0, udp = 0;
            var bind = IPAddress.Loopback;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--tcp": tcp = int.Parse(args[i + 1]); break;
                    case "--udp": udp = int.Parse(args[i + 1]); break;
                    case "--bind": bind = IPAddress.Parse(args[i + 1]); break;
                    case "--record": record = args[i + 1]; break;
                    case "--answer":
                        var at = args[i + 1].IndexOf('=');
                        Answers.Add(new KeyValuePair<string, string>(Unescape(args[i + 1].Substring(0, at)), Unescape(args[i + 1].Substring(at + 1))));
                        break;
                }
            }
            if (tcp == 0 && udp == 0)
            {
                Console.Error.WriteLine("usage: NetDevice.exe (--tcp PORT | --udp PORT) [--bind IP] [--answer TEXT=REPLY]... [--record FILE]");
                return 2;
            }
            if (udp != 0)
            {
                using (var client = new UdpClient(new IPEndPoint(bind, udp)))
                {
                    Console.WriteLine($"listening on udp {bind}:{udp}");
                    while (true)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        var chunk = client.Receive(ref from);
                        var reply = Heard(chunk);
                        if (reply != null)
                            client.Send(reply, reply.Length, from);
                    }
                }
            }
            var listener = new TcpListener(bind, tcp);
            listener.Start();
            Console.WriteLine($"listening on tcp {bind}:{tcp}");
            while (true)
            {
                var connection = listener.AcceptTcpClient();
                new Thread(() => Serve(connection)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient connection)
        {
            using (connection)
            {
                var stream = connection.GetStream();
                var buffer = new byte[8192];
                try
                {
                    for (int n; (n = stream.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        var reply = Heard(buffer.Take(n).ToArray());
                        if (reply != null)
                            stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>\r and \n in an answer's text stand for CR and LF.</summary>
        static string Unescape(string text) => text.Replace("\\r", "\r").Replace("\\n", "\n");

        /// <summary>Records a chunk; returns the answer it calls for, if any.</summary>
        static byte[] Heard(byte[] chunk)
        {
            lock (Lock)
            {
                Console.WriteLine(Encoding.UTF8.GetString(chunk).Replace("\0", "\\0") + "  [" + BitConverter.ToString(chunk).Replace("-", "") + "]");
                if (record != null)
                    using (var file = new FileStream(record, FileMode.Append))
                        file.Write(chunk, 0, chunk.Length);
            }
            var text = Encoding.UTF8.GetString(chunk);
            var answer = Answers.FirstOrDefault(a => text.EndsWith(a.Key, StringComparison.Ordinal));
            return answer.Key == null ? null : Encoding.UTF8.GetBytes(answer.Value);
        }
    }
}
