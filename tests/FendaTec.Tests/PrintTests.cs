using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FendaTec.Dao;
using FendaTec.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// A network printer on a free loopback port: the bytes of each connection, one job per connection.
    /// </summary>
    public sealed class LoopbackPrinter : IDisposable
    {
        private static readonly Random random = new Random();
        private readonly TcpListener listener;
        private readonly List<byte[]> jobs = new List<byte[]>();
        /// <summary>An address of its own in 127/8: the POS takes two printers of one type on one address for one.</summary>
        public readonly string Address = "127.13." + random.Next(1, 255) + "." + random.Next(1, 255);
        public readonly int Port;

        public LoopbackPrinter()
        {
            listener = new TcpListener(IPAddress.Parse(Address), 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (var client = listener.AcceptTcpClient())
                        using (var bytes = new MemoryStream())
                        {
                            client.GetStream().CopyTo(bytes);
                            lock (jobs)
                                jobs.Add(bytes.ToArray());
                        }
                    }
                }
                catch (SocketException)
                {
                    // Stopped.
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The job after the first skip ones (the connection tests and the test print).</summary>
        public byte[] Job(int index, int timeout = 10000)
        {
            var deadline = DateTime.Now.AddMilliseconds(timeout);
            while (DateTime.Now < deadline)
            {
                lock (jobs)
                    if (jobs.Count > index)
                        return jobs[index];
                Thread.Sleep(50);
            }
            return null;
        }

        public int Count
        {
            get
            {
                lock (jobs)
                    return jobs.Count;
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// A signed-in POS; the build puts the printer converters (Device.PrintDll.dll) into the Device/ folder the POS
    /// loads them from.
    /// </summary>
    public sealed class PrintFixture : IDisposable
    {
        public readonly SignInFixture SignIn = new SignInFixture();

        public PrintFixture()
        {
            LoginTests.AssertOk(LoginTests.SignIn());
        }

        public void Dispose()
        {
            SignIn.Dispose();
        }
    }

    public class PrintTests : IClassFixture<PrintFixture>, IDisposable
    {
        private readonly List<string> printers = new List<string>();

        /// <summary>The printers a test set up are removed again: the device store outlives the run.</summary>
        public void Dispose()
        {
            printers.ForEach(guid => Call("delDevice", new { guid }));
        }

        private static JObject Call(string key, object param) => LoginTests.Call(key, param);

        private static string Hex(byte[] bytes) => bytes == null ? null : BitConverter.ToString(bytes).Replace("-", "");

        private static string Hex(string text) => Hex(Encoding.UTF8.GetBytes(text));

        /// <summary>A printer of the page's form on the loopback listener; its guid.</summary>
        private string AddPrinter(string devicetype, LoopbackPrinter printer)
        {
            var added = Call("addOrEditPrinter", new { guid = "", isopen = "1", name = "网口打印机", devicetype, linktype = "5", ipaddress = printer.Address, portnum = printer.Port.ToString(), brand = "DEFAULT", printnumber = "1", iscut = "1", ordertype = "0", order = "1D564200", beep = "0", linefeednumber = "3" });
            LoginTests.AssertOk(added);
            // Setting a printer up connects once and prints its test line.
            for (var i = 0; !Encoding.UTF8.GetString(printer.Job(i) ?? throw new TimeoutException("no test print")).EndsWith("连接成功\n\n\n"); i++)
            {
            }
            printers.Add((string)added["data"]["guid"]);
            return printers.Last();
        }

        /// <summary>A stored template by guid, its model text parsed.</summary>
        private static JToken StoredModel(string guid)
        {
            return JToken.Parse((string)Call("getPrintModelByGuid", new { guid })["data"]["model"]);
        }

        /// <summary>What the page does before printTicket: the template's fields filled from the bill.</summary>
        private static JArray Fill(JToken template, BillEntity bill)
        {
            var lines = new JArray();
            foreach (var line in template)
            {
                var content = (string)line["content"];
                if (content == "{goods}")
                {
                    foreach (var c in bill.commoditys)
                    {
                        var goods = (JObject)line.DeepClone();
                        goods["content"] = c.commodityname + " x" + c.num + " " + c.paysaleprice;
                        lines.Add(goods);
                    }
                    continue;
                }
                var filled = (JObject)line.DeepClone();
                filled["content"] = content.Replace("{shopname}", "示例便利店").Replace("{ticketcode}", bill.ticketcode).Replace("{total}", bill.paytotal);
                lines.Add(filled);
            }
            return lines;
        }

        [Fact]
        public void TicketOfStoredBillPrintsAsEscPosAndIsLogged()
        {
            using (var printer = new LoopbackPrinter())
            {
                var guid = AddPrinter("0", printer);
                var ticketModel = new[]
                {
                    new { content = "{shopname}", layout = "1", bold = "1", widthLevel = 1, heightLevel = 1 },
                    new { content = "单号:{ticketcode}", layout = "0", bold = "0", widthLevel = 0, heightLevel = 0 },
                    new { content = "{goods}", layout = "0", bold = "0", widthLevel = 0, heightLevel = 0 },
                    new { content = "合计:{total}", layout = "2", bold = "1", widthLevel = 0, heightLevel = 0 },
                };
                var model = Call("addOrEditPrintModel", new { name = "购物小票", modeltype = "0", status = "1", drivertype = "", pagewidth = "58", model = JsonConvert.SerializeObject(ticketModel) });
                LoginTests.AssertOk(model);
                new BillEntityManager(Stores.User).InsertBillEntity(new BillEntity { ticketcode = "P-1001", shopcode = "100001", branchcode = "100001001", paytotal = "7.50", orderstatus = "10", ticketstatue = "cached" });
                new BillCommodityEntityManager(Stores.User).InsertBillCommodityList(new List<BillCommodityEntity>
                {
                    new BillCommodityEntity { uid = "P-1001_1", ticketcode = "P-1001", commodityname = "可乐", num = "2", paysaleprice = "5.00" },
                    new BillCommodityEntity { uid = "P-1001_2", ticketcode = "P-1001", commodityname = "雪碧", num = "1", paysaleprice = "2.50" },
                });
                var bill = new BillEntityManager(Stores.User).GetBillByTicketCode("P-1001");
                var jobs = printer.Count;

                LoginTests.AssertOk(Call("printTicket", new { list = new[] { new { id = 0, guid, devicetype = "0", linktype = "5", modeltype = "0", name = "网口打印机", isTest = 0, isopen = "1", template = Fill(StoredModel((string)model["data"]["guid"]), bill) } } }));

                Assert.Equal("1B40" + "1B6131" + "1B4501" + "1D2111" + Hex("示例便利店") + "0A" + "1B6130" + "1B4500" + "1D2100" + Hex("单号:P-1001") + "0A" +
                    "1B6130" + "1B4500" + "1D2100" + Hex("可乐 x2 5.00") + "0A" + "1B6130" + "1B4500" + "1D2100" + Hex("雪碧 x1 2.50") + "0A" +
                    "1B6132" + "1B4501" + "1D2100" + Hex("合计:7.50") + "0A" + "0A0A0A" + "1D564200" + "1B40", Hex(printer.Job(jobs)));
                var log = Call("getPrintLogList", new { guid, status = 2, pageindex = 1, pagesize = 10 });
                Assert.Equal("打印成功", (string)log["data"]["rows"].Single()["remark"]);
                Assert.Contains("单号:P-1001", (string)log["data"]["rows"][0]["content"]);
            }
        }

        [Fact]
        public void LabelFromDownloadedTemplatePrintsAsTspl()
        {
            // The data load's template download, as the page asks for it (a full download).
            LoginTests.AssertOk(Call("querymodelsandcover", true));
            var template = (JObject)StoredModel("MT-100001-L1");
            using (var printer = new LoopbackPrinter())
            {
                var guid = AddPrinter("1", printer);
                var jobs = printer.Count;
                var fields = template["labelTemplate"].ToString().Replace("{name}", "苹果").Replace("{price}", "6.80").Replace("{barcode}", "2800123012508");
                LoginTests.AssertOk(Call("printBq", new { list = new[] { new { guid, width = template["width"], height = template["height"], content = new[] { new { printTicketNums = "1", labelTemplate = JArray.Parse(fields) } } } } }));

                Assert.Equal("SIZE 40 mm,30 mm\nDIRECTION 0\nREFERENCE 0,0\nSET TEAR ON\nCLS\nTEXT 16,24,\"TSS24.BF2\",0,1,1,\"苹果\"\n" +
                    "TEXT 16,48,\"TSS24.BF2\",0,1,1,\"6.80元/kg\"\nBARCODE 16,80,\"128\",40,1,0,2,2,\"2800123012508\"\nPRINT 1\nSOUND 1,100\n", Encoding.UTF8.GetString(printer.Job(jobs)));
            }
        }

        [Fact]
        public void DownloadedTemplatesAndTheirBarcodeStylesAreStored()
        {
            LoginTests.AssertOk(Call("querymodelsandcover", true));
            var list = Call("getPrintModelList", new { modeltype = "0,1,3", status = "", drivertype = "" })["data"]["list"];
            Assert.Equal(new[] { "MT-100001-L1", "MT-100001-P1", "MT-100001-T1" }, list.Select(m => (string)m["guid"]).Where(g => g.StartsWith("MT-")).OrderBy(g => g));
            // The prepackaged label's barcode style reads weighing barcodes from then on.
            Assert.Contains(Call("getLocalBarcodeStyle", new { })["data"]["list"], s => (string)s["style"] == "F228W500N530C100" && (string)s["name"] == "预包装称重码");

            // A single template comes back from the platform by its code.
            Call("delPrintModel", new { guid = "MT-100001-T1" });
            Assert.Null((string)Call("getPrintModelByGuid", new { guid = "MT-100001-T1" })["data"]["guid"]);
            Assert.Equal("0", (string)Call("setprintermodel", new { modelcode = "MT-100001-T1", source = "1", type = "1" })["errorCode"]);
            Assert.Equal("购物小票", (string)Call("getPrintModelByGuid", new { guid = "MT-100001-T1" })["data"]["name"]);
        }

        [Fact]
        public void TemplateSwitchesOnAndOffAndIsDeleted()
        {
            var guid = (string)Call("addOrEditPrintModel", new { name = "退货小票", modeltype = "5", status = "1", drivertype = "", model = "[]" })["data"]["guid"];
            var second = (string)Call("addOrEditPrintModel", new { name = "退货小票2", modeltype = "5", status = "1", drivertype = "", model = "[]" })["data"]["guid"];
            // Only one template of a type is on: adding an active one switches the other off.
            Assert.Equal("0", (string)Call("getPrintModelByGuid", new { guid })["data"]["status"]);
            LoginTests.AssertOk(Call("initPrintModel", new { guid }));
            Assert.Equal("1", (string)Call("getPrintModelByGuid", new { guid })["data"]["status"]);
            Assert.Equal("0", (string)Call("getPrintModelByGuid", new { guid = second })["data"]["status"]);
            LoginTests.AssertOk(Call("addOrEditPrintModel", new { guid, name = "退货小票改", modeltype = "5", status = "1", drivertype = "", model = "[]" }));
            Assert.Equal("退货小票改", (string)Call("getPrintModelByGuid", new { guid })["data"]["name"]);
            Call("delPrintModel", new { guid });
            Call("delPrintModel", new { guid = second });
            Assert.Equal("当前模板数量达到上限", (string)Enumerable.Range(0, 4).Select(_ => Call("addOrEditPrintModel", new { name = "充值小票", modeltype = "7", status = "0", drivertype = "", model = "[]" })).ToList().Last()["errorMsg"]);
        }

        [Fact]
        public void FailedPrintIsLoggedPushedAndDeleted()
        {
            string guid;
            using (var printer = new LoopbackPrinter())
                guid = AddPrinter("0", printer);
            var ticket = new[] { new { content = "X", layout = "0" } };
            Call("printTicket", new { list = new[] { new { id = 0, guid, devicetype = "0", linktype = "5", modeltype = "0", name = "已关机", isTest = 0, isopen = "1", template = ticket } } });
            Call("printTicket", new { list = new[] { new { id = 0, guid = "no-such-printer", devicetype = "0", linktype = "5", modeltype = "0", name = "不存在", isTest = 0, isopen = "1", template = ticket } } });
            Call("printTicket", new { list = new[] { new { id = 0, guid, devicetype = "0", linktype = "5", modeltype = "0", name = "未连接", isTest = 0, isopen = "0", template = ticket } } });

            var failed = Call("getPrintLogList", new { status = 3, pageindex = 1, pagesize = 50 })["data"];
            Assert.Equal(new[] { "不存在:未找到打印机", "已关机:打印小票异常:Connection refused", "未连接:打印机未连接" },
                failed["rows"].Where(r => (string)r["guid"] == guid || (string)r["guid"] == "no-such-printer").Select(r => r["name"] + ":" + r["remark"]).OrderBy(s => s));
            // Each failure is pushed to the page as it happens.
            Assert.Contains("msgCallback('{\"op\":\"printtaskpush\",\"body\":{\"faildcount\":\"1\",\"newfail\":1}}')", PageCalls.Output);

            Assert.Equal(2, (int)Call("deletePrintLog", new { guid })["data"]);
            Assert.DoesNotContain(Call("getPrintLogList", new { status = 3, pageindex = 1, pagesize = 50 })["data"]["rows"], r => (string)r["guid"] == guid);
        }

        [Fact]
        public void WeighingBarcodeIsReadByItsStyle()
        {
            var added = Call("addOrEditBarcodeStyle", new { name = "称重码", style = "F227W500N530C100", oldstyle = "" });
            Assert.True((string)added["success"] == "1" || (string)added["errorMsg"] == "该条码格式已存在", added.ToString());
            var styles = Call("getLocalBarcodeStyle", new { })["data"]["list"].ToObject<List<BarcodeStyleEntity>>();
            var resolve = typeof(Bizlogic.AppContext).Assembly.GetType("FendaTec.Utils.BarcodeResolver").GetMethod("Resolvebarcode");
            // Department 27, goods 00123, 1250 g (three weight decimals, none for the count), check digit.
            var read = (BarcodeEntity)resolve.Invoke(null, new object[] { "2700123012508", styles });
            Assert.Equal(new[] { "123", "1.25", "1250" }, new[] { read.barcode, read.weight, read.count });
            // A code of another length is no weighing barcode.
            Assert.Null(resolve.Invoke(null, new object[] { "270012301250", styles }));
        }

        [Theory]
        [InlineData("F227W400N630C100", "此标识位已被其他条码占用，请更改！")]
        [InlineData("F227W500N530C100", "该条码格式已存在")]
        [InlineData("W500F227N530C100", "条码格式不匹配规则")]
        [InlineData("", "条码格式为空或不存在")]
        public void BarcodeStyleClashIsRefused(string style, string message)
        {
            Call("addOrEditBarcodeStyle", new { name = "称重码", style = "F227W500N530C100", oldstyle = "" });
            Assert.Equal(message, (string)Call("addOrEditBarcodeStyle", new { name = "另一种", style, oldstyle = "" })["errorMsg"]);
        }
    }
}
