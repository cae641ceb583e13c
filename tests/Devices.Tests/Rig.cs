using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Devices.Tests
{
    /// <summary>
    /// A driver loaded as the POS's DeviceLoadUtils loads it (Assembly.Load of the file's bytes, then
    /// CreateInstance of the full type name) and called by member name as DeviceDllServices calls it.
    /// </summary>
    public sealed class Driver
    {
        public static readonly string Bin = Path.GetDirectoryName(typeof(Driver).Assembly.Location) + "/";
        static readonly Dictionary<string, Assembly> Loaded = new Dictionary<string, Assembly>();

        /// <summary>
        /// The POS runs from the folder that holds the drivers, and drivers keep their work files under
        /// AppDomain.BaseDirectory. The runner (-noappdomain) lives elsewhere, so Mono's setup of this
        /// domain is pointed at the tests' folder.
        /// </summary>
        static Driver()
        {
            var setup = typeof(AppDomain).GetMethod("getSetup", BindingFlags.NonPublic | BindingFlags.Instance);
            ((AppDomainSetup)setup.Invoke(AppDomain.CurrentDomain, null)).ApplicationBase = Bin;
        }

        public readonly object Target;

        public Driver(string file, string type)
        {
            lock (Loaded)
            {
                if (!Loaded.TryGetValue(file, out var assembly))
                    Loaded[file] = assembly = Assembly.Load(File.ReadAllBytes(Path.Combine(Bin, file)));
                Target = assembly.CreateInstance(type) ?? throw new TypeLoadException(type + " not in " + file);
            }
        }

        /// <summary>Scales, displays and barcode scales: Device.{brand}Dll.dll, class Device.{brand}Dll.{cls}.</summary>
        public static Driver Of(string brand, string cls) => new Driver($"Device.{brand}Dll.dll", $"Device.{brand}Dll.{cls}");

        public static Driver Printer(string cls) => new Driver("Device.PrintDll.dll", "Device.PrintDll." + cls);

        public bool Has(string method) => Target.GetType().GetMethod(method) != null;

        public object Call(string method, params object[] args)
        {
            try
            {
                return Target.GetType().GetMethod(method).Invoke(Target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public T Call<T>(string method, params object[] args) => (T)Call(method, args);

        public void Set(string property, object value) => Target.GetType().GetProperty(property).SetValue(Target, value);

        /// <summary>The public _SerialPort field of the event-driven scale classes.</summary>
        public SerialPort Port => (SerialPort)Target.GetType().GetField("_SerialPort").GetValue(Target);

        /// <summary>Sets Listener and collects what the driver reports.</summary>
        public Readings Listen()
        {
            var readings = new Readings();
            Set("Listener", (Action<object>)readings.Add);
            return readings;
        }
    }

    /// <summary>What a driver reported through its Listener, as text (anonymous types print their fields).</summary>
    public sealed class Readings
    {
        readonly BlockingCollection<string> seen = new BlockingCollection<string>();
        public string Last { get; private set; }

        public void Add(object reading)
        {
            if (reading != null)
                seen.Add(Last = reading.ToString());
        }

        /// <summary>Waits (bounded) until the driver reports exactly this; returns what it last reported.</summary>
        public string WaitFor(string expected, int ms = 8000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (seen.TryTake(out var r, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
                if (r == expected)
                    return r;
            return Last;
        }
    }

    public static class Hex
    {
        public static byte[] Bytes(string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

        public static string Of(IEnumerable<byte> bytes) => string.Concat(bytes.Select(b => b.ToString("X2")));

        /// <summary>Hex with 'quoted' ASCII text in it: "1B40'Total'0A" gives "1B40546F74616C0A".</summary>
        public static string Spec(string spec) =>
            string.Concat(spec.Split('\'').Select((part, i) => i % 2 == 1 ? Of(System.Text.Encoding.ASCII.GetBytes(part)) : part));
    }

    /// <summary>
    /// A socat pty pair: the driver opens App, the test plays the device on Dev. Needs the ioctl shim
    /// (LD_PRELOAD) for Mono's SerialPort to open either end.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        static int count;
        public readonly string App, Dev;
        public readonly SerialPort Device;
        readonly Process socat;
        readonly List<byte> received = new List<byte>();
        CancellationTokenSource responder;

        /// <param name="app">The application end's link name (as /dev/ttyS48, for code that looks the port up
        /// among GetPortNames); a name under /tmp by default.</param>
        public PtyPair(string app = null)
        {
            var name = $"/tmp/devtests-{Process.GetCurrentProcess().Id}-{Interlocked.Increment(ref count)}";
            App = app ?? name + "-app";
            Dev = name + "-dev";
            var start = new ProcessStartInfo("socat", $"pty,raw,echo=0,link={Dev} pty,raw,echo=0,link={App}") { UseShellExecute = false };
            start.EnvironmentVariables.Remove("LD_PRELOAD");
            socat = Process.Start(start);
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!(File.Exists(App) && File.Exists(Dev)) && DateTime.UtcNow < end)
                Thread.Sleep(20);
            Device = new SerialPort(Dev, 9600) { WriteTimeout = 5000 };
            Device.Open();
        }

        public void Send(byte[] bytes) => Device.Write(bytes, 0, bytes.Length);

        /// <summary>Sends the frame over and over until at least this many bytes are on their way.</summary>
        public void Stream(string frameHex, int atLeast)
        {
            var frame = Hex.Bytes(frameHex);
            var all = new List<byte>();
            while (all.Count < atLeast)
                all.AddRange(frame);
            Send(all.ToArray());
        }

        /// <summary>Everything the device end has received so far, as hex; waits (bounded) until it holds the given hex.</summary>
        public string Heard(string expected = null, int ms = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (true)
            {
                string all;
                lock (received)
                {
                    if (responder == null)
                        Drain();
                    all = Hex.Of(received);
                }
                if (expected == null || all.Contains(expected) || DateTime.UtcNow > end)
                    return all;
                Thread.Sleep(20);
            }
        }

        void Drain()
        {
            while (Device.BytesToRead > 0)
            {
                var buffer = new byte[Device.BytesToRead];
                received.AddRange(buffer.Take(Device.Read(buffer, 0, buffer.Length)));
            }
        }

        /// <summary>Plays a polled scale: each time the request arrives, the reply is sent back.</summary>
        public void Answer(string requestHex, string replyHex)
        {
            responder = new CancellationTokenSource();
            var token = responder.Token;
            var request = Hex.Bytes(requestHex);
            var reply = Hex.Bytes(replyHex);
            Task.Run(() =>
            {
                var from = 0;
                while (!token.IsCancellationRequested)
                {
                    lock (received)
                    {
                        Drain();
                        for (int at; (at = IndexOf(request, from)) >= 0; from = at + request.Length)
                            Send(reply);
                    }
                    Thread.Sleep(5);
                }
            });
        }

        int IndexOf(byte[] part, int from)
        {
            for (var i = from; i + part.Length <= received.Count; i++)
                if (part.Select((b, k) => received[i + k] == b).All(x => x))
                    return i;
            return -1;
        }

        public void Dispose()
        {
            responder?.Cancel();
            lock (received)
                Device.Close();
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit(5000);
            File.Delete(App);
            File.Delete(Dev);
        }
    }

    /// <summary>
    /// Mono's SerialPort never raises DataReceived. Windows raises it once ReceivedBytesThreshold bytes
    /// are waiting; this does the same through SerialPort's own OnDataReceived, until done() or a timeout.
    /// </summary>
    public static class Pump
    {
        static readonly MethodInfo Raise = typeof(SerialPort).GetMethod("OnDataReceived",
            BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);

        static readonly object Chars = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
            BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);

        public static void Run(Func<SerialPort> port, int threshold, Func<bool> done, int ms = 8000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (!done() && DateTime.UtcNow < end)
            {
                var p = port();
                if (p != null && p.IsOpen && p.BytesToRead >= threshold)
                    Raise.Invoke(p, new[] { Chars });
                else
                    Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// The folder where the native stand-ins keep their device (stubs/native/devstub.h): what lies on the
    /// scale's pan, the drawer, the printers' output and the label scales' PLU memory.
    /// </summary>
    public sealed class DevDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "devstub-" + Guid.NewGuid().ToString("N"));

        public DevDir()
        {
            Directory.CreateDirectory(Path);
            Environment.SetEnvironmentVariable("DEVSTUB_DIR", Path);
        }

        /// <summary>Puts a load on the pan; status is what the scale reports with it.</summary>
        public void Pan(string status, int grams) => System.IO.File.WriteAllText(File("scale"), $"{status} {grams}\n");

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public string Read(string name) => System.IO.File.Exists(File(name)) ? System.IO.File.ReadAllText(File(name)) : "";

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DEVSTUB_DIR", null);
            Directory.Delete(Path, true);
        }
    }

    /// <summary>A loopback TCP listener on a free port that records what each connection sends and can answer with a line.</summary>
    public sealed class TcpSink : IDisposable
    {
        readonly TcpListener listener;
        readonly List<byte> received = new List<byte>();
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public TcpSink(string answer = null, IPAddress address = null, int port = 0)
        {
            listener = new TcpListener(address ?? IPAddress.Loopback, port);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    Task.Run(() => Serve(client, answer));
                }
            });
        }

        void Serve(TcpClient client, string answer)
        {
            using (client)
            {
                var stream = client.GetStream();
                stream.ReadTimeout = 10000;
                var buffer = new byte[4096];
                var line = new List<byte>();
                try
                {
                    for (int n; (n = stream.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        lock (received)
                            received.AddRange(buffer.Take(n));
                        line.AddRange(buffer.Take(n));
                        // A line protocol ends a task with "END"; the scale then answers.
                        if (answer != null && System.Text.Encoding.ASCII.GetString(line.ToArray()).EndsWith("END\r\n"))
                        {
                            var reply = System.Text.Encoding.ASCII.GetBytes(answer + "\r\n");
                            stream.Write(reply, 0, reply.Length);
                            line.Clear();
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        public byte[] Received
        {
            get { lock (received) return received.ToArray(); }
        }

        /// <summary>Waits (bounded) until at least this many bytes have come in.</summary>
        public byte[] WaitFor(int bytes, int ms = 8000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (Received.Length < bytes && DateTime.UtcNow < end)
                Thread.Sleep(20);
            return Received;
        }

        public void Dispose() => listener.Stop();
    }
}
