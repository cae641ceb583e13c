using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Devices.Tests
{
    /// <summary>
    /// Label (barcode) scales as BarcodeScaleController drives them: SetDevice(ip, department, style,
    /// port), ProcessListener, ClearCommodity, SyncCommodity(goods as a JArray, token, fail). The scale is
    /// a loopback listener, or the PLU memory of a vendor library's stand-in (stubs/native).
    /// A record the driver cannot take comes back through fail.
    /// </summary>
    public class BarcodeScaleTests
    {
        static readonly JArray Goods = JArray.Parse(
            "[{plu:'x',barcode:'x',price:'x',commodityName:'Bad',type:'0'}," +
            " {plu:'12',barcode:'1234567',price:'12.5',commodityName:'Apple',indate:'7',tare:'0',type:'0'}," +
            " {plu:'13',barcode:'42',price:'3',commodityName:'Pear',indate:'0',tare:'50',type:'1'}]");

        sealed class Sync
        {
            public readonly List<string> Progress = new List<string>();
            public int Failed = -1;
            public readonly Action<object> Fail;
            public Sync(Driver dll)
            {
                dll.Set("ProcessListener", (Action<object>)(p => Progress.Add(p.ToString())));
                Fail = f => Failed = ((IList)f).Count;
            }
        }

        [Fact]
        public void ZalrivanSendsPluDatagrams()
        {
            using (var scale = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                scale.Client.ReceiveTimeout = 5000;
                var dll = Driver.Of("ACS_TM_zalrivan", "ACS_TM_zalrivan");
                Assert.True(dll.Call<bool>("SetDevice", "127.0.0.1", "29", "W500E520C100", ((IPEndPoint)scale.Client.LocalEndPoint).Port.ToString()));
                var sync = new Sync(dll);
                dll.Call("ClearCommodity", CancellationToken.None);
                Assert.True(dll.Call<bool>("SyncCommodity", Goods, CancellationToken.None, sync.Fail));
                var from = new IPEndPoint(IPAddress.Any, 0);
                var got = Enumerable.Range(0, 4).Select(_ => Hex.Of(scale.Receive(ref from))).ToArray();

                const string Clear = "03FF30FF0000000000003300";
                var apple = Hex.Spec("'Apple'") + Zeros(38) + "000001234567" + "0000" + "E2040000" + Zeros(16) +
                    "000012" + "00" + "0070" + "0000" + "00" + Zeros(22);
                var pear = Hex.Spec("'Pear'") + Zeros(40) + "000000000042" + "0000" + "2C010000" + Zeros(16) +
                    "000013" + "00" + "0000" + "0032" + "01" + Zeros(22);
                Assert.Equal(new[]
                {
                    Clear, "03FF42FF010000000000000100004100",
                    Clear, "03FF43FF" + "01000000" + "00000001" + "8000" + apple + pear + Xor(apple + pear) + "00",
                }, got);
                Assert.Equal(new[] { "{ current = 0, total = 1 }" }, sync.Progress);
                Assert.Equal(1, sync.Failed);
            }
        }

        static string Zeros(int n) => new string('0', n);

        static string Xor(string hex) => Hex.Of(new[] { Hex.Bytes(hex).Aggregate((byte)0, (x, b) => (byte)(x ^ b)) });

        [Fact]
        public void RlsTransfersPluClustersThroughItsLibrary()
        {
            var dll = Driver.Of("ACS_TM_RLSscale", "ACS_TM_RLSscale");
            using (var dev = new DevDir())
            {
                File.WriteAllText(dev.File("rls.plu"), "99,1,Old,2,100,4,20,0,0\n");
                Assert.True(dll.Call<bool>("SetDevice", "127.0.0.1", "20", "W500E520C100", null));
                var sync = new Sync(dll);
                dll.Call("ClearCommodity", CancellationToken.None);
                Assert.True(dll.Call<bool>("SyncCommodity", Goods, CancellationToken.None, sync.Fail));
                Assert.Equal("12,1234567,Apple,2,1250,4,20,0,7\n13,42,Pear,2,300,9,20,50,0\n", dev.Read("rls.plu"));
                Assert.Equal(new[] { "{ success = 3, total = 3 }" }, sync.Progress);
                Assert.Equal(1, sync.Failed);
            }
        }

        [Fact]
        public void WeltedorSendsTmcRecordsAndClearsOverTcp()
        {
            using (var scale = new TcpSink())
            {
                var dll = Driver.Of("ACS_TM_weltedor", "ACS_TM_weltedor");
                Assert.True(dll.Call<bool>("SetDevice", "127.0.0.1", "22", "W500E520C100", scale.Port.ToString(), null));
                var sync = new Sync(dll);
                Assert.True(dll.Call<bool>("SyncCommodity", Goods, CancellationToken.None, sync.Fail));
                Func<string, string> tmc = name => "B" + name + "C" + name + "D" + name + "E\r\n\0";
                Assert.Equal(
                    "!0V0012A1234567" + "001250" + "0" + "000000" + "007" + "2222" + Zeros(13) + "00000" + "0000" + Zeros(24) +
                    tmc("03330380038003760369") +
                    "!0V0013A0000042" + "000300" + "1" + "000000" + "000" + "2222" + Zeros(13) + "00050" + "0000" + Zeros(24) +
                    tmc("0348036903650382"),
                    Encoding.ASCII.GetString(scale.WaitFor(148 + 136)));
                Assert.Equal(new[] { "{ msg = 0, data = 2 }", "{ msg = 1, data = 2 }" }, sync.Progress);
                Assert.Equal(1, sync.Failed);

                // Clear holds the connection 20 s for the scale; the POS's token ends the wait.
                var cancel = new CancellationTokenSource();
                var clear = Task.Run(() => dll.Call("ClearCommodity", cancel.Token));
                var before = scale.Received.Length;
                Assert.Equal("0300000000000A900A000000000000A404", Hex.Of(scale.WaitFor(before + 17).Skip(before)));
                cancel.Cancel();
                Assert.Throws<OperationCanceledException>(() => clear.GetAwaiter().GetResult());
            }
        }

        /// <summary>typeName other than TBS-15/30: the vendor library MBLSDRV (SetDevice still test-connects over TCP).</summary>
        [Fact]
        public void WeltedorLibraryPathStoresPlus()
        {
            using (var scale = new TcpSink())
            using (var dev = new DevDir())
            {
                var dll = Driver.Of("ACS_TM_weltedor", "ACS_TM_weltedor");
                Assert.True(dll.Call<bool>("SetDevice", "127.0.0.1", "22", "W500N530C100", scale.Port.ToString(), "TM-A"));
                var sync = new Sync(dll);
                File.WriteAllText(dev.File("weltedor.plu"), "99,1,Old,2,100,0,22,0,0\n");
                dll.Call("ClearCommodity", CancellationToken.None);
                Assert.True(dll.Call<bool>("SyncCommodity", Goods, CancellationToken.None, sync.Fail));
                Assert.Equal("12,1234567,Apple,7,1250,0,22,0,7\n13,42,Pear,7,300,1,22,50,0\n", dev.Read("weltedor.plu"));
                Assert.Equal(new[] { "{ msg = 0, data = 3 }", "{ msg = 1, data = 3 }" }, sync.Progress);
                Assert.Equal(1, sync.Failed);
            }
        }

        [Fact]
        public void TaihangDownloadsPluFileThroughItsLibrary()
        {
            var dll = Driver.Of("ACS_TM_Taihang", "ACS_TM_Taihang");
            using (var dev = new DevDir())
            {
                File.WriteAllText(dev.File("taihang.plu"), "99,2400001,Old,1,0,0,0,0,0,0,0,0,0,0,1,0,0,0\n");
                Assert.True(dll.Call<bool>("SetDevice", "127.0.0.1", "24", "W500E520C100", null));
                var sync = new Sync(dll);
                dll.Call("ClearCommodity", CancellationToken.None);
                Assert.True(dll.Call<bool>("SyncCommodity", Goods, CancellationToken.None, sync.Fail));
                Assert.Equal("12,2434567,Apple,12.5,0,0,7,0,0,0,0,0,0,0,1,0,0,0\n13,2400042,Pear,3,0,0,0,1,50,0,0,0,0,0,1,0,0,0\n",
                    dev.Read("taihang.plu"));
                Assert.Equal(1, sync.Failed);
                Directory.Delete(Path.Combine(Driver.Bin, "temp"), true);
            }
        }

        /// <summary>Through ToledoUtils: task lines over TCP ending in END; the scale's "OK" is success.</summary>
        [Theory]
        [InlineData("OK", true)]
        [InlineData("NG", false)]
        public void ToledoSendsTaskFileLines(string answer, bool synced)
        {
            var temp = Directory.GetDirectories(Path.GetTempPath());
            using (var scale = new TcpSink(answer))
            {
                var dll = Driver.Of("ACS_TM_TOLEDO", "ACS_TM_TOLEDO");
                Assert.True(dll.Call<bool>("SetDevice", "127.0.0.1", "21", "W500E520C100", scale.Port.ToString(), "bPlus"));
                var sync = new Sync(dll);
                dll.Call("ClearCommodity", CancellationToken.None);
                Assert.Equal(synced, dll.Call<bool>("SyncCommodity", Goods, CancellationToken.None, sync.Fail));
                Assert.Equal("TYPE,bPlus\r\nSTYLE,21AAAAABBBBBC,0,0,0\r\nEND\r\n" +
                    "TYPE,bPlus\r\nCLEAR\r\nPLU,12,1234567,12.5,0,Apple,7,0\r\nPLU,13,42,3,1,Pear,0,50\r\nEND\r\n",
                    Encoding.ASCII.GetString(scale.Received));
                Assert.Equal(1, sync.Failed);
            }
            // The driver's task folders (%TEMP%/<guid>) keep their result files.
            foreach (var dir in Directory.GetDirectories(Path.GetTempPath()).Except(temp))
                if (File.Exists(Path.Combine(dir, Path.GetFileName(dir) + ".result")))
                    Directory.Delete(dir, true);
        }

        /// <summary>
        /// Through the transfer program (stubs/WelbezoScale) and the kernel32 INI functions: the driver
        /// writes the job's file and ScaleAddress.ini, starts the program and waits for RESULT.
        /// SyncCommodity clears RESULT before it starts the program, but the ClearCommodity run may still
        /// be writing its own RESULT then, so SyncCommodity may return early: what the scale holds is awaited.
        /// </summary>
        [Fact]
        public void WelbezoHandsFilesToItsTransferProgram()
        {
            var dll = Driver.Of("ACS_TM_Welbezo", "ACS_TM_Welbezo");
            using (var dev = new DevDir())
            {
                Directory.CreateDirectory(dev.File("welbezo.plu"));
                Assert.True(Bounded(() => dll.Call<bool>("SetDevice", "127.0.0.1", "20", "W500E520C100", "3001")));
                Assert.Equal("1,1,0,0,0,0,0,20AAAAABBBBBC", dev.Read("welbezo.style"));
                // A program that ends without writing RESULT (here the scale's memory cannot be written) ends the wait.
                Assert.False(Bounded(() => dll.Call<bool>("SyncCommodity", Goods, CancellationToken.None, null)));
                Directory.Delete(dev.File("welbezo.plu"));
                File.WriteAllText(dev.File("welbezo.plu"), "99,1,0,0,Old\n");
                dll.Call("ClearCommodity", CancellationToken.None);
                Assert.True(SpinWait.SpinUntil(() => dev.Read("welbezo.plu") == "", 30000));
                Assert.True(Bounded(() => dll.Call<bool>("SyncCommodity", Goods, CancellationToken.None, null)));
                var fields = ",0,0,0,0,0,0,0,{0},0,1,0,0,1,0,0,,{1},0,0,,1,0,0,,0,0,,,0,0,0,0,0,0,\n";
                var expected = "x,x,0,0,Bad,x" + string.Format(fields, 0, 0) +
                    "12,1234567,0,0,Apple,12.5" + string.Format(fields, 0, 1) + "13,42,0,0,Pear,3" + string.Format(fields, 1, 0);
                SpinWait.SpinUntil(() => dev.Read("welbezo.plu") == expected, 30000);
                Assert.Equal(expected, dev.Read("welbezo.plu"));
                // The program may still be writing RESULT after the scale's memory is complete.
                SpinWait.SpinUntil(() =>
                {
                    try { Directory.Delete(Path.Combine(Driver.Bin, "Library/Welbezo/127.0.0.1"), true); return true; }
                    catch (IOException) { return false; }
                }, 10000);
            }
        }

        /// <summary>Runs a driver call that waits on its device with no timeout of its own, within a bound.</summary>
        static T Bounded<T>(Func<T> call)
        {
            var task = Task.Run(call);
            Assert.True(task.Wait(TimeSpan.FromSeconds(30)), "no answer from the device");
            return task.Result;
        }

        /// <summary>The port is 2000 plus the last octet of the address: a free 127.0.0.n is picked.</summary>
        [Fact]
        public void SigangSendsBinaryRecordsOverTcp()
        {
            var n = Enumerable.Range(1, 254).First(i =>
            {
                try
                {
                    var probe = new TcpListener(IPAddress.Parse("127.0.0." + i), 2000 + i);
                    probe.Start();
                    probe.Stop();
                    return true;
                }
                catch (SocketException) { return false; }
            });
            using (var scale = new TcpSink(null, IPAddress.Parse("127.0.0." + n), 2000 + n))
            {
                var dll = Driver.Of("ACS_TM_sigang", "ACS_TM_sigang");
                Assert.True(dll.Call<bool>("SetDevice", "127.0.0." + n, "22", "W500E520C100", null));
                var sync = new Sync(dll);
                dll.Call("ClearCommodity", CancellationToken.None);
                Assert.True(dll.Call<bool>("SyncCommodity", Goods, CancellationToken.None, sync.Fail));
                // The clear order and the records come on separate connections, in either order.
                var records =
                    Hex.Spec("F125" + "00000012" + "0037" + "08005D2096" + "00001250" + "11" + "05" + "22" + "34567" + "00000" + "00" +
                        "0181" + "0000" + "0007" + "0000" + "0000" + Zeros(24) + "0605'Apple'0C" + "00") +
                    Hex.Spec("F125" + "00000013" + "0036" + "09005D2096" + "00000300" + "11" + "05" + "22" + "00042" + "00000" + "00" +
                        "0181" + "0000" + "0000" + "0000" + "0050" + Zeros(24) + "0604'Pear'0C" + "00");
                var sent = Hex.Of(scale.WaitFor(2 + 57 + 56));
                Assert.Contains(records, sent);
                Assert.Equal("F225", sent.Replace(records, ""));
                Assert.Equal(new[] { "{ CurrentIndex = 0, TotalNum = 2 }", "{ CurrentIndex = 1, TotalNum = 2 }" }, sync.Progress);
                Assert.Equal(1, sync.Failed);
            }
        }
    }
}
