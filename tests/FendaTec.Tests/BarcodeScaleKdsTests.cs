using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Devices.Tests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// Goods sent to a barcode (label) scale from the page, and the kitchen display's orders: after sign-in, through
    /// the drivers in the POS's Device folder, to loopback listeners that play the scale and the display.
    /// </summary>
    public class BarcodeScaleKdsTests : IClassFixture<SignInFixture>, IDisposable
    {
        const string Style = "F222W500E520C100";
        static int task;

        public BarcodeScaleKdsTests(SignInFixture fixture)
        {
            LoginTests.SignIn();
            DeleteAll();
        }

        static void DeleteAll()
        {
            foreach (var d in LoginTests.Call("getDeviceList", new { })["data"]["list"])
                LoginTests.Call("delDevice", new { guid = (string)d["guid"] });
        }

        public void Dispose() => DeleteAll();

        static string Next(string name) => "bsk" + name + Interlocked.Increment(ref task);

        /// <summary>A weltedor label scale (TCP, the TMC records of TBS-15/30) at its own loopback address and port.</summary>
        static string AddWeltedor(TcpSink scale, string ip) =>
            (string)LoginTests.Call("saveBarCodeDevice", new { devicetype = "4", brand = "ACS_TM_weltedor", brandtype = "TBS-15/30", ipaddress = ip, portnum = scale.Port.ToString(), barcodestyle = Style, name = "weltedor" })["data"]["guid"];

        /// <summary>
        /// The shop's goods loaded from the cloud stand-in, then all fruit (five weighed goods) sent to the scale: each
        /// goes out as a record with its PLU, item code, price per kg, and the department of the scale's barcode style;
        /// the scale's progress and the end of the job reach the page.
        /// </summary>
        [Fact]
        public void SeedGoodsReachTheScaleWithProgress()
        {
            var load = Next("load");
            PageCalls.Main("loadCommodityData", load, "{\"isAll\":1,\"isLoadUserInfo\":\"0\",\"msg\":\"\"}");
            Assert.NotNull(PageCalls.Answer(load, 90000, l => !l.Contains("\"progress\"")));
            using (var scale = new TcpSink(null, IPAddress.Parse("127.0.4.21")))
            {
                var guid = AddWeltedor(scale, "127.0.4.21");
                var sync = Next("sync");
                var started = PageCalls.Main("syncToBarcodeScaleSelectAll", sync, JsonConvert.SerializeObject(new
                {
                    guid = new[] { new { guid } }, clean = "0", level = "1", categorycode = "02", keyword = "", checkplu = "1"
                }));
                Assert.Contains("\"success\":\"1\"", started);
                Assert.NotNull(PageCalls.Answer(sync, 20000, l => l.Contains("\"index\":4,\"total\":5,\"status\":\"0\"")));
                Assert.NotNull(PageCalls.Answer(sync, 20000, l => l.Contains("\"index\":5,\"total\":5,\"status\":\"1\",\"msg\":\"下发成功\"")));
                var records = Encoding.ASCII.GetString(scale.Received).Split(new[] { "\r\n\0" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(5, records.Length);
                Assert.Equal(new[] { "!0V0001A0010001001280100000000022", "!0V0002A0010002000680100000000022" },
                    records.Take(2).Select(r => r.Substring(0, 33)).ToArray());
            }
        }

        /// <summary>cancelsynccommidity stops the page's sync between records: the job ends as cancelled, short of the list.</summary>
        [Fact]
        public void CancelledSyncStopsSending()
        {
            using (var scale = new TcpSink(null, IPAddress.Parse("127.0.4.22")))
            {
                var guid = AddWeltedor(scale, "127.0.4.22");
                var goods = Enumerable.Range(1, 30).Select(i => new { plu = i.ToString(), barcode = (1000 + i).ToString(), price = "1.5", commodityName = "G" + i, type = "1", indate = "0", tare = "0" });
                var sync = Next("sync");
                PageCalls.Main("syncToBarcodeScale", sync, JsonConvert.SerializeObject(new { guid = new[] { new { guid } }, clean = "0", checkplu = "1", pluMessageEntityList = goods }));
                Assert.NotNull(PageCalls.Answer(sync, 10000, l => l.Contains("\"index\":1,\"total\":30")));
                Assert.Equal("1", (string)LoginTests.Call("cancelsynccommidity", new { })["success"]);
                Assert.NotNull(PageCalls.Answer(sync, 10000, l => l.Contains("\"status\":\"2\",\"msg\":\"已取消\"")));
                Thread.Sleep(500);
                var sent = Encoding.ASCII.GetString(scale.Received).Split(new[] { "!0V" }, StringSplitOptions.RemoveEmptyEntries).Length;
                Assert.InRange(sent, 1, 29);
            }
        }

        /// <summary>A KDS order saved, read back, called (status 2), deleted; the display is told over TCP.</summary>
        [Fact]
        public void KdsOrderRoundTrip()
        {
            using (var display = new KdsDisplay())
            {
                var order = new { ticketcode = Next("T"), ordertype = "2", status = "1", tablenum = "A3", dayseq = "007", shopcode = "100001", branchcode = "100001001" };
                Assert.Equal("保存成功", (string)LoginTests.Call("saveOrUpdateKDSData", order)["errorMsg"]);
                var running = LoginTests.Call("getKDSData", new { pageindex = "1", pagesize = "50", status = "1" })["data"]["data"];
                Assert.Contains(running, o => (string)o["ticketcode"] == order.ticketcode && (string)o["tablenum"] == "A3");
                // A null order type lists every type.
                var anyType = LoginTests.Call("getKDSData", new { pageindex = "1", pagesize = "50", status = "1", ordertype = (string)null })["data"]["data"];
                Assert.Contains(anyType, o => (string)o["ticketcode"] == order.ticketcode);

                LoginTests.Call("saveOrUpdateKDSData", new { order.ticketcode, order.ordertype, status = "2" });
                var called = LoginTests.Call("getKDSData", new { pageindex = "1", pagesize = "50", status = "2" })["data"]["data"];
                Assert.Contains(called, o => (string)o["ticketcode"] == order.ticketcode && (string)o["dayseq"] == "007");

                // The display gets the running and produced numbers when it is set up, and the page's messages.
                var guid = (string)LoginTests.Call("addOrEditScale", new { devicetype = "7", linktype = "5", ipaddress = "127.0.4.23", portnum = display.Port.ToString(), name = "KDS" })["data"]["guid"];
                Assert.Contains("{\"num\":\"007\",\"type\":\"2\"}", display.WaitFor("\"produced\""));
                LoginTests.Call("postkdsmessage", new { guid, message = "{\"tab\":{\"num\":\"007\",\"type\":\"2\"}}" });
                Assert.Contains("{\"tab\":{\"num\":\"007\",\"type\":\"2\"}}", display.WaitFor("{\"tab\":{\"num\":\"007\""));

                Assert.Equal("删除成功", (string)LoginTests.Call("deletekdsdata", new { order.ticketcode, order.ordertype })["errorMsg"]);
                Assert.Equal("删除失败", (string)LoginTests.Call("deletekdsdata", new { order.ticketcode, order.ordertype })["errorMsg"]);
                Assert.DoesNotContain(LoginTests.Call("getKDSData", new { pageindex = "1", pagesize = "50" })["data"]["data"], o => (string)o["ticketcode"] == order.ticketcode);
            }
        }

        /// <summary>The kitchen display on loopback: answers "pong" to each "ping", keeps what else it is sent.</summary>
        sealed class KdsDisplay : IDisposable
        {
            readonly TcpListener listener = new TcpListener(IPAddress.Parse("127.0.4.23"), 0);
            readonly StringBuilder heard = new StringBuilder();
            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            public KdsDisplay()
            {
                listener.Start();
                Task.Run(() =>
                {
                    try
                    {
                        using (var client = listener.AcceptTcpClient())
                        {
                            var stream = client.GetStream();
                            var buffer = new byte[4096];
                            for (int n; (n = stream.Read(buffer, 0, buffer.Length)) > 0;)
                            {
                                var text = Encoding.UTF8.GetString(buffer, 0, n);
                                lock (heard)
                                    heard.Append(text);
                                if (text.EndsWith("ping"))
                                    stream.Write(Encoding.UTF8.GetBytes("pong"), 0, 4);
                            }
                        }
                    }
                    catch (Exception) { }
                });
            }

            public string WaitFor(string part, int ms = 10000)
            {
                var end = DateTime.UtcNow.AddMilliseconds(ms);
                while (true)
                {
                    string all;
                    lock (heard)
                        all = heard.ToString();
                    if (all.Contains(part) || DateTime.UtcNow > end)
                        return all;
                    Thread.Sleep(50);
                }
            }

            public void Dispose() => listener.Stop();
        }
    }
}
