using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// Shift handover, sell-out stock limits and remarks, called as the page calls them after signing in, against the
    /// cloud stand-in.
    /// </summary>
    public class DutyTests : IClassFixture<SignInFixture>
    {
        private static int task;
        private static readonly object Cashier = new { shopcode = "100001", userid = "U0001", branchcode = "100001001", fullname = "张三", branchname = "总店" };
        private readonly SignInFixture fixture;

        public DutyTests(SignInFixture fixture)
        {
            this.fixture = fixture;
            // The start reads the program's version from its settings (App.config FileVersion).
            Bizlogic.AppContext.Instance.FileVersion = "5.0.0.0";
            LoginTests.AssertOk(LoginTests.SignIn());
            // What the data load keeps of the platform's pay types: the shop maps WeChat (2) to its own code W2.
            new ConfigInfoEntityManager().SetDataToCache("paytypemapping", "[{\"paytypecode\":\"2\",\"suppaytypecode\":\"W2\",\"suppaytypename\":\"微信支付\"}]");
        }

        /// <summary>
        /// A call of a key whose executer answers nothing (void): sent, then its effect is awaited by the caller.
        /// </summary>
        private static void Send(string key, object param)
        {
            RootFac.Root.GetService<IAction>().Executer3(PageCalls.Request(key, "duty" + Interlocked.Increment(ref task), JsonConvert.SerializeObject(param)));
        }

        private static T Await<T>(Func<T> read, Func<T, bool> done)
        {
            var value = read();
            for (int i = 0; i < 100 && !done(value); i++)
            {
                Thread.Sleep(100);
                value = read();
            }
            return value;
        }

        private static DutyEntity Duty(string changedutyshopcode, string status)
        {
            return Await(() => new DutyEntityManager().GetList().LastOrDefault(d => d.changedutyshopcode == changedutyshopcode), d => d?.status == status);
        }

        private static DutyEntity Duty(int id, string status)
        {
            return Await(() => new DutyEntityManager().GetList().Single(d => d.id == id), d => d.status == status);
        }

        /// <summary>
        /// A fresh shift: the open one (or a new one) is handed over.
        /// </summary>
        private static string NewShift()
        {
            LoginTests.AssertOk(LoginTests.Call("checkchangeduty", Cashier));
            string before = RuntimeContext.Instance.ChangeDutyCode;
            LoginTests.AssertOk(LoginTests.Call("submitchangeduty", Cashier));
            Assert.NotEqual(before, RuntimeContext.Instance.ChangeDutyCode);
            return RuntimeContext.Instance.ChangeDutyCode;
        }

        private static object Order(string ticketcode, string tradetypeheader, object[] paydetails, object[] commoditys)
        {
            return new { data = new { tradetypeheader, ticketcode, ordertype = "0", saletime = "2026-12-13 10:00:00", paydetails, commoditys } };
        }

        [Fact]
        public void ShiftReportTotalsThePaidOrdersAndTheHandoverReachesThePlatform()
        {
            string shift = NewShift();
            var sale = Order("T1", "1", new object[] { new { payname = "现金", paycode = "1", paytotal = "20.50", tradetype = "1" }, new { payname = "微信", paycode = "2", paytotal = "5", tradetype = "1" } },
                new object[] { new { skucode = "S1", commodityname = "苹果", salenums = "2", paysubtotal = "25.50" } });
            LoginTests.AssertOk(LoginTests.Call("savepayrecord", sale));
            LoginTests.AssertOk(LoginTests.Call("orderdetail", new { paytype = "1", ordertype = "1", businessname = "销售商品", ticketcode = "T2", saletotal = "10", payinfo = new[] { new { payname = "现金", paycode = "1", paytotal = "10", tradetype = "1" } }, skuList = new[] { new { skucode = "S2", commodityname = "梨", salenums = "1", paysubtotal = "10" } } }));
            LoginTests.AssertOk(LoginTests.Call("savepayrecord", Order("T3", "2", new object[] { new { payname = "现金", paycode = "1", paytotal = "-5", tradetype = "2" } }, new object[] { new { skucode = "S2", commodityname = "梨", salenums = "1", paysubtotal = "5" } })));
            // The same order sent again is not counted twice.
            LoginTests.AssertOk(LoginTests.Call("savepayrecord", sale));

            var report = (JObject)LoginTests.Call("getchangeduty", new { changeDutyCode = shift })["data"];
            var sales = report["countdetail"].Single();
            Assert.Equal(new[] { "35.50", "-5.00", "30.50" }, new[] { (string)sales["saleamount"], (string)sales["returnamount"], (string)sales["subtotal"] });
            Assert.Equal(new[] { 2, 1 }, new[] { (int)sales["salenum"], (int)sales["returnnum"] });
            Assert.Equal(new[] { "1:25.50", "W2:5.00" }, report["paydetail"].Select(p => p["paycode"] + ":" + p["subtotal"]).OrderBy(p => p));
            Assert.Equal(new[] { "S1:2:0", "S2:0:1" }, report["skulst"].Select(s => s["skucode"] + ":" + s["salenum"] + ":" + s["refundnum"]).OrderBy(s => s));
            Assert.Equal(report["countdetail"].ToString(), LoginTests.Call("GetTotalInfoNew", new { })["data"]["countdetail"].ToString());

            string next = NewShift();
            Assert.Equal("updated", Duty(shift, "updated").status);
            var platform = new ChangeDutyManager().GetChangedutyData(shift, "100001", "100001001", "U0001");
            Assert.Equal("30.50", platform.countdetail.Single().subtotal);
            var opened = LoginTests.Call("GetLastDutyRecord", new { })["data"];
            Assert.Equal("", (string)opened["endtime"]);
            Assert.Empty(LoginTests.Call("getchangeduty", new { changeDutyCode = next })["data"]["countdetail"] ?? new JArray());
            // A refund of goods the shift has not sold, sent with signed figures, counts once as a refund.
            LoginTests.AssertOk(LoginTests.Call("savepayrecord", Order("T4", "2", new object[] { new { payname = "现金", paycode = "1", paytotal = "-3", tradetype = "2" } }, new object[] { new { skucode = "S3", commodityname = "桃", salenums = "-1", paysubtotal = "-3" } })));
            var refund = LoginTests.Call("getchangeduty", new { changeDutyCode = next })["data"]["skulst"].Single();
            Assert.Equal("S3:-1:1", refund["skucode"] + ":" + refund["salenum"] + ":" + refund["refundnum"]);
        }

        private static object Detail(string ticketcode, string paytype, string ordertype, string offset, object[] payinfo, object[] skuList)
        {
            return new { paytype, ordertype, businessname = "销售商品", ticketcode, saletotal = "0", salebilloffsetflag = offset, payinfo, skuList };
        }

        private static JToken Row(string shift, string ordertype)
        {
            return LoginTests.Call("getchangeduty", new { changeDutyCode = shift })["data"]["countdetail"].Single(r => (string)r["ordertype"] == ordertype);
        }

        [Fact]
        public void VoidedOrdersAndRoomFeesAreTakenOutOfTheSalesRow()
        {
            NewShift();
            object Pay(string paycode, string paytotal) => new { payname = "现金", paycode, paytotal, tradetype = "1" };
            object Sku(string skucode, string paysubtotal) => new { skucode, commodityname = "包间费", salenums = "1", paysubtotal };
            // Two voided orders, one of them paid in two parts, and one kept: one sale is left.
            LoginTests.AssertOk(LoginTests.Call("orderdetail", Detail("V1", "1", "3", "1", new[] { Pay("1", "6"), Pay("2", "4") }, new[] { Sku("S1", "10") })));
            LoginTests.AssertOk(LoginTests.Call("orderdetail", Detail("V2", "1", "3", "1", new[] { Pay("1", "10") }, new[] { Sku("S1", "10") })));
            LoginTests.AssertOk(LoginTests.Call("orderdetail", Detail("V3", "1", "3", "0", new[] { Pay("1", "10") }, new[] { Sku("S1", "10") })));
            var voided = Row(RuntimeContext.Instance.ChangeDutyCode, "3");
            Assert.Equal("10.00:1", voided["saleamount"] + ":" + voided["salenum"]);

            // A room fee of 30 of which 20 is refunded: the sales row keeps 70 sold and nothing returned.
            var product = Bizlogic.AppContext.Instance.Productcode;
            Bizlogic.AppContext.Instance.Productcode = "7";
            try
            {
                string shift = NewShift();
                LoginTests.AssertOk(LoginTests.Call("orderdetail", Detail("B1", "1", "1", "0", new[] { Pay("1", "100") }, new[] { Sku("bjf-sku-0000-0001", "30"), Sku("S1", "70") })));
                LoginTests.AssertOk(LoginTests.Call("orderdetail", Detail("B2", "2", "1", "0", new[] { Pay("1", "-20") }, new[] { Sku("bjf-sku-0000-0001", "20") })));
                var sales = Row(shift, "1");
                Assert.Equal(new[] { "70.00", "0.00", "70.00" }, new[] { (string)sales["saleamount"], (string)sales["returnamount"], (string)sales["subtotal"] });
            }
            finally
            {
                Bizlogic.AppContext.Instance.Productcode = product;
            }
        }

        [Fact]
        public void HandoverIsKeptWhileOfflineMarkedFailedWhenUnreachableOrRefusedAndSentAgain()
        {
            NewShift();
            try
            {
                RuntimeContext.Instance.NetworkStatus = "0";
                LoginTests.AssertOk(LoginTests.Call("SaveChangeDuty", new { changedutyshopcode = "OFFLINE-SHIFT-1", changedutycash = "0" }));
                // Not sent while offline. A cached handover of the same text would be reused: the next one comes a second later.
                Thread.Sleep(1100);
                Assert.Equal("cached", Duty("OFFLINE-SHIFT-1", "cached").status);

                RuntimeContext.Instance.NetworkStatus = "1";
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                RuntimeContext.Instance.CurrentNetworkLine = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                LoginTests.AssertOk(LoginTests.Call("SaveChangeDuty", new { changedutyshopcode = "UNREACHED-SHIFT-1", changedutycash = "0" }));
                Assert.Equal("failed", Duty("UNREACHED-SHIFT-1", "failed").status);
                Assert.Equal("failed", Duty("OFFLINE-SHIFT-1", "failed").status);
            }
            finally
            {
                RuntimeContext.Instance.NetworkStatus = "1";
                fixture.Cloud.Use();
            }
            // Sent without its shift code, the platform refuses it; the failed ones go again with it.
            int last = new DutyEntityManager().GetList().Max(d => d.id);
            LoginTests.AssertOk(LoginTests.Call("SaveChangeDuty", new { changedutycash = "0" }));
            int refused = new DutyEntityManager().GetList().Single(d => d.id > last).id;
            Assert.Equal("failed", Duty(refused, "failed").status);
            Assert.Equal("updated", Duty("UNREACHED-SHIFT-1", "updated").status);
            Assert.Equal("updated", Duty("OFFLINE-SHIFT-1", "updated").status);
        }

        [Fact]
        public void SellOutLimitStopsASalePastIt()
        {
            object Check(string salenums) => new { CheckList = new[] { new { skucode = "S9", salenums, unitcode = "U1" } } };
            var commodity = new { skucode = "S9", spucode = "P9", commodityname = "粽子", unitname = "个" };
            LoginTests.AssertOk(LoginTests.Call("SetStock", new { sellclearstorage = "5", commodity }));
            var listed = LoginTests.Call("GetSellingGoodsStockList", new { shopcode = "100001", branchcode = "100001001" })["data"].Single(s => (string)s["skucode"] == "S9");
            Assert.Equal("5", (string)listed["sellclearstorage"]);

            var refused = LoginTests.Call("CheckStock", Check("6"));
            Assert.Equal("0", (string)refused["success"]);
            Assert.Equal("5", (string)refused["data"]["totalRemain_YY"]);
            LoginTests.AssertOk(LoginTests.Call("CheckStock", Check("5")));

            // The platform pushes what is left after sales elsewhere.
            string pushed = "[{\"skucode\":\"S9\",\"spucode\":\"P9\",\"type\":\"1\",\"selloutstorage\":\"1\",\"timestamp\":\"" + DateTimeOffset.Now.AddMinutes(1).ToUnixTimeMilliseconds() + "\"}]";
            LoginTests.AssertOk(LoginTests.Call("UpdatePushStock", new { messageextras = pushed }));
            Assert.Equal("0", (string)LoginTests.Call("CheckStock", Check("2"))["success"]);
            LoginTests.AssertOk(LoginTests.Call("SetStock", new { sellclearstorage = "3", commodity }));
            LoginTests.AssertOk(LoginTests.Call("CheckStock", Check("4")));
            LoginTests.AssertOk(LoginTests.Call("UpdateStock", new { oldselloutstorage = "4", newselloutstorage = "2", branchcode = "100001001", skucode = "S9", spucode = "P9" }));
            Assert.Equal("0", (string)LoginTests.Call("CheckStock", Check("3"))["success"]);

            LoginTests.AssertOk(LoginTests.Call("DeleteOneStock", new { operate = "1", branchcode = "100001001", skucode = "S9", spucode = "P9" }));
            LoginTests.AssertOk(LoginTests.Call("CheckStock", Check("9")));
            Assert.DoesNotContain(LoginTests.Call("GetSellingGoodsStockList", new { shopcode = "100001", branchcode = "100001001" })["data"], s => (string)s["skucode"] == "S9");
        }

        [Fact]
        public void RemarksAreSavedUploadedAndRemoved()
        {
            LoginTests.AssertOk(LoginTests.Call("saveBillRemark", new { remark = "少辣" }));
            var bill = LoginTests.Call("getBillRemarks", new { })["data"]["data"].Single(r => (string)r["remark"] == "少辣");
            // Each change of the bill remarks is uploaded and versioned by the platform.
            string saved = RuntimeContext.Instance.BillRemarkVersion;
            Assert.False(string.IsNullOrEmpty(saved));
            LoginTests.AssertOk(LoginTests.Call("delBillRemark", new { guid = (string)bill["guid"] }));
            Assert.NotEqual(saved, RuntimeContext.Instance.BillRemarkVersion);
            Assert.DoesNotContain(LoginTests.Call("getBillRemarks", new { })["data"]["data"], r => (string)r["remark"] == "少辣");

            Send("saveSkuRemark", new { skuremark = "去冰" });
            var sku = Await(() => LoginTests.Call("getSkuRemark", new { })["data"]["listdata"].FirstOrDefault(r => (string)r["skuremark"] == "去冰"), r => r != null && (string)r["uploadstate"] == "1");
            Assert.False(string.IsNullOrEmpty((string)sku["version"]));
            Send("delSkuRemark", new { guid = (string)sku["guid"] });
            Await(() => LoginTests.Call("getSkuRemark", new { })["data"]["listdata"].Count(r => (string)r["skuremark"] == "去冰"), n => n == 0);

            Send("saveWholeFreeRemark", new { remark = "打包带走" });
            var whole = Await(() => LoginTests.Call("getWholeFreeRemark", new { })["data"]["data"].FirstOrDefault(r => (string)r["remark"] == "打包带走"), r => r != null);
            Assert.NotNull(whole);
            Send("delWholeFreeRemark", new { guid = (string)whole["guid"] });
            Assert.Equal(0, Await(() => LoginTests.Call("getWholeFreeRemark", new { })["data"]["data"].Count(r => (string)r["remark"] == "打包带走"), n => n == 0));
        }
    }
}
