// Stands in for a serial device (a polled scale, a customer display, a drawer on a scale) on the far end of a socat
// pty pair: it answers each request it hears with a frame (a polled scale), or sends a frame over and over (a
// scale that streams), and records every byte it hears (display and drawer orders).
//   mono SerialDevice.exe --port /dev/ttyS41 [--answer 11=01024E2020312E3233356B67202004]... [--stream HEX --every MS]
//       [--record FILE]
// Each received chunk is also printed as hex on standard output.
// With --kerong it plays the Kerong (F8) payment terminal instead (KerongTerminal.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SerialDevice
{
    public static class Program
    {

        static byte[] Hex(string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

        public static int Main(string[] args)
        {
            string port = null, record = null;
            var kerong = args.Contains("--kerong");
            args = args.Where(a => a != "--kerong").ToArray();
            byte[] stream = null;
            var every = 200;
            var answers = new List<KeyValuePair<byte[], byte[]>>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = args[i + 1]; break;
                    case "--record": record = args[i + 1]; break;
                    case "--stream": stream = Hex(args[i + 1]); break;
                    case "--every": every = int.Parse(args[i + 1]); break;
                    case "--answer":
                        var pair = args[i + 1].Split('=');
                        answers.Add(new KeyValuePair<byte[], byte[]>(Hex(pair[0]), Hex(pair[1])));
                        break;
                }
            }
            if (port == null)
            {
                Console.Error.WriteLine("usage: SerialDevice.exe --port PTY [--answer REQ=REPLY]... [--stream HEX --every MS] [--record FILE]");
                return 2;
            }
            // socat made the pty raw: plain file reads and writes are the serial line.
            using (var line = new FileStream(port, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                if (kerong)
                    return KerongTerminal.Run(line, record);
                var writer = new object();
                if (stream != null)
                    new Thread(() =>
                    {
                        while (true)
                        {
                            lock (writer) { line.Write(stream, 0, stream.Length); line.Flush(); }
                            Thread.Sleep(every);
                        }
                    }) { IsBackground = true }.Start();
                var heard = new List<byte>();
                var buffer = new byte[1024];
                for (int n; (n = line.Read(buffer, 0, buffer.Length)) > 0;)
                {
                    var chunk = buffer.Take(n).ToArray();
                    Console.WriteLine(BitConverter.ToString(chunk).Replace("-", ""));
                    if (record != null)
                        using (var file = new FileStream(record, FileMode.Append))
                            file.Write(chunk, 0, n);
                    heard.AddRange(chunk);
                    // Each complete request heard is answered once, in the order heard.
                    for (var found = true; found;)
                    {
                        found = false;
                        foreach (var a in answers)
                        {
                            var at = IndexOf(heard, a.Key);
                            if (at < 0)
                                continue;
                            heard.RemoveRange(0, at + a.Key.Length);
                            lock (writer) { line.Write(a.Value, 0, a.Value.Length); line.Flush(); }
                            found = true;
                        }
                    }
                    if (heard.Count > 4096)
                        heard.RemoveRange(0, heard.Count - 64);
                }
            }
            return 0;
        }

        static int IndexOf(List<byte> all, byte[] part)
        {
            for (var i = 0; i + part.Length <= all.Count; i++)
                if (!part.Where((b, k) => all[i + k] != b).Any())
                    return i;
            return -1;
        }
    }
}
