using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FendaTec.Common;
using FendaTec.Dao.OrderDbContexts;
using FendaTec.Manager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// Bills as the restaurant's own save path (saveTableOrder) stores them, their order and tag numbers, hang up and
    /// recall, history and upload to the cloud stand-in, called as the page calls them after signing in.
    /// </summary>
    public class BillTests : IClassFixture<SignInFixture>
    {
        private readonly SignInFixture fixture;

        public BillTests(SignInFixture fixture)
        {
            this.fixture = fixture;
            LoginTests.AssertOk(LoginTests.SignIn());
        }

        private static JObject Call(string key, object param) => LoginTests.Call(key, param);

        /// <summary>
        /// A paid (10) or open (1) table bill saved by saveTableOrder; without a line to the platform it is kept locally
        /// (the table order is queued for the platform).
        /// </summary>
        private static string SaveTableOrder(string orderstatus = "10", string paytotal = "12.50")
        {
            string ticketcode = "TK" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var bill = new
            {
                ticketcode, tableno = "A1", tablename = "一号桌", shopcode = "100001", branchcode = "100001001", cashierid = "U0001", billsource = "1", devicecode = "D1",
                orderstatus, ticketstatue = "cached", paytotal, saletime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), insertTime = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                commoditys = new[] { new { ticketcode, detailcode = "1", skucode = "S1", commodityname = "苹果", salenums = "1", paysubtotal = paytotal } },
                paydetails = new[] { new { ticketcode, paycode = "1", payname = "现金", payamount = paytotal, ispay = "1", apiordercode = ticketcode + "-1" } }
            };
            string status = RuntimeContext.Instance.NetworkStatus;
            RuntimeContext.Instance.NetworkStatus = "0";
            try
            {
                LoginTests.AssertOk(Call("saveTableOrder", new { billInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(bill))), tableno = "A1" }));
            }
            finally
            {
                RuntimeContext.Instance.NetworkStatus = status;
            }
            return ticketcode;
        }

        private static JObject History(string ticketcode)
        {
            var found = Call("GetSaleBillsByParams", new { page = "1", pagesize = "20", ticketstatue = "", orderstatus = "", searchtype = "ticketcode", keyword = ticketcode });
            LoginTests.AssertOk(found);
            return (JObject)found["data"]["list"].SingleOrDefault();
        }

        private JArray PlatformBills()
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
                return (JArray)JObject.Parse(web.DownloadString("http://" + fixture.Cloud.Line + "/standin/bills?shopcode=100001"))["data"]["list"];
        }

        [Fact]
        public void BillSavedByTheTableOrderPathIsNumberedListedAndUploaded()
        {
            string ticketcode = SaveTableOrder();
            var bill = History(ticketcode);
            Assert.NotNull(bill);
            Assert.StartsWith("1000010011D1", (string)bill["orderno"]);
            Assert.Equal("cached", (string)bill["ticketstatue"]);
            // A table bill keeps its goods; its payments are settled elsewhere.
            Assert.Equal("S1", (string)bill["commoditys"].Single()["skucode"]);
            Assert.True((int)Call("getCachedAndFailedBill", new { })["data"]["count"] >= 1);
            Assert.Equal("1", (string)Call("queryBillInfoByTicketCode", new { ticketcode })["success"]);

            var tag = Call("getorderbrand", new { ticketcode });
            LoginTests.AssertOk(tag);
            Assert.Equal((int)tag["data"]["orderbrand"], (int)Call("getorderbrand", new { ticketcode })["data"]["orderbrand"]);

            LoginTests.AssertOk(Call("uploadData", new { }));
            Assert.Equal("updated", (string)History(ticketcode)["ticketstatue"]);
            Assert.Equal("12.50", (string)PlatformBills().Single(b => (string)b["ticketcode"] == ticketcode)["paytotal"]);
            Assert.Equal(0, (int)Call("getCachedAndFailedBill", new { })["data"]["count"]);
        }

        [Fact]
        public void FailedUploadIsMarkedAndSentAgainAndOnlyFinishedBillsGo()
        {
            LoginTests.AssertOk(Call("uploadData", new { }));
            string open = SaveTableOrder("1");
            string paid = SaveTableOrder("10", "8.00");
            // Only finished bills count as waiting for upload.
            Assert.Equal("1", (string)Call("initState", new { })["data"]["billCount"]);
            try
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                RuntimeContext.Instance.CurrentNetworkLine = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                LoginTests.AssertOk(Call("uploadData", new { }));
                Assert.Equal("failed", (string)History(paid)["ticketstatue"]);
            }
            finally
            {
                fixture.Cloud.Use();
            }
            Assert.Equal("8", (string)Call("getCachedAndFailedBill", new { })["data"]["num"]);
            LoginTests.AssertOk(Call("UploadSaleBill", new { ticketcode = paid }));
            LoginTests.AssertOk(Call("uploadData", new { }));
            Assert.Equal("updated", (string)History(paid)["ticketstatue"]);
            // An open table bill is not uploaded.
            Assert.Equal("cached", (string)History(open)["ticketstatue"]);
            Assert.DoesNotContain(PlatformBills(), b => (string)b["ticketcode"] == open);
            Assert.Equal("0", (string)Call("initState", new { })["data"]["billCount"]);
        }

        [Fact]
        public void TagNumbersKeepToTheRangeAndRestartEachDay()
        {
            LoginTests.AssertOk(Call("settagrange", new { startnum = "5", endnum = "7" }));
            Assert.Equal(new[] { 5, 7 }, new[] { (int)Call("gettagrange", new { })["data"]["Start"], (int)Call("gettagrange", new { })["data"]["End"] });
            var tickets = Enumerable.Range(0, 4).Select(i => "TAG" + Guid.NewGuid().ToString("N")).ToArray();
            Assert.Equal(new[] { 5, 6, 7 }, tickets.Take(3).Select(t => (int)Call("getorderbrand", new { ticketcode = t })["data"]["orderbrand"]));
            Assert.Equal("号牌已经使用完", (string)Call("getorderbrand", new { ticketcode = tickets[3] })["errorMsg"]);
            LoginTests.AssertOk(Call("freeTagno", new { ticketcode = tickets[1] }));
            Assert.Equal(6, (int)Call("getorderbrand", new { ticketcode = tickets[3] })["data"]["orderbrand"]);

            // A manual tag: one in use is refused, a free one is taken.
            Assert.Equal("0", (string)Call("getorderbrand", new { ticketcode = "MANUAL1", orderbrand = "7" })["success"]);
            Assert.Equal("9", (string)Call("getorderbrand", new { ticketcode = "MANUAL1", orderbrand = "9" })["data"]["orderbrand"]);

            // The same day the pool resumes after the last tag; a new day starts again at the range's start.
            LoginTests.AssertOk(Call("InitTagno", new { }));
            Assert.Equal(7, (int)Call("getorderbrand", new { ticketcode = "TAGNEXT1" })["data"]["orderbrand"]);
            // The range in force is the one stamped latest: today's ranges are dated back, this one to yesterday.
            var ranges = new TagRangeContext();
            for (var r = ranges.QueryRange(); r.expiration.Date == DateTime.Today; r = ranges.QueryRange())
            {
                r.expiration = DateTime.Now.AddDays(r.start == 5 && r.end == 7 ? -1 : -2);
                ranges.UpdateTagRange(r);
            }
            LoginTests.AssertOk(Call("InitTagPool", new { }));
            Assert.Equal(5, (int)Call("getorderbrand", new { ticketcode = "TAGNEXT2" })["data"]["orderbrand"]);
            LoginTests.AssertOk(Call("settagrange", new { startnum = "1", endnum = "999" }));
        }

        [Fact]
        public void HungUpOrderHoldsItsTagUntilRecalled()
        {
            string ticketcode = SaveTableOrder("1");
            int before = int.Parse((string)Call("GetHangUpCount", new { })["data"]["count"]);
            LoginTests.AssertOk(Call("SetOrderPreStored", new { uid = ticketcode, shopcode = "100001", branchcode = "100001001", orderstatus = "0", orderbrand = "88" }));
            Assert.Equal(before + 1, int.Parse((string)Call("GetHangUpCount", new { })["data"]["count"]));
            var held = Call("GetOrderPreStored", new { orderstatus = "0", pageindex = 1, pagesize = 100 })["data"]["list"].Single(o => (string)o["uid"] == ticketcode);
            Assert.Equal("88", (string)held["orderbrand"]);
            LoginTests.AssertOk(Call("InitTagno", new { }));
            Assert.Equal("0", (string)Call("getorderbrand", new { ticketcode = "OTHER" + ticketcode, orderbrand = "88" })["success"]);

            // Recalled: the bill is read back by its ticket code and the hung order removed.
            Assert.Equal("1", (string)History((string)held["uid"])["orderstatus"]);
            LoginTests.AssertOk(Call("DeleteOrderPreStored", new { uid = ticketcode }));
            Assert.Equal(before, int.Parse((string)Call("GetHangUpCount", new { })["data"]["count"]));
        }

        [Fact]
        public void HistoryFiltersByStatusTimeAndKeyword()
        {
            string paid = SaveTableOrder("10", "3.00");
            string open = SaveTableOrder("1", "4.00");
            var paidOnly = Call("GetSaleBillsByParams", new { page = "1", pagesize = "100", ticketstatue = "cached,failed", orderstatus = "10", searchtype = "", keyword = "" })["data"]["list"];
            Assert.Contains(paidOnly, b => (string)b["ticketcode"] == paid);
            Assert.DoesNotContain(paidOnly, b => (string)b["ticketcode"] == open);
            string orderno = (string)History(open)["orderno"];
            Assert.Contains(Call("GetSaleBillsByParams", new { page = "1", pagesize = "100", ticketstatue = "", orderstatus = "", searchtype = "orderno", keyword = orderno })["data"]["list"], b => (string)b["ticketcode"] == open);
            // A ticket code search finds the bill by its order number too, and the total counts every bill listed.
            var byTicket = Call("GetSaleBillsByParams", new { page = "1", pagesize = "100", ticketstatue = "", orderstatus = "", searchtype = "ticketcode", keyword = orderno })["data"];
            Assert.Contains(byTicket["list"], b => (string)b["ticketcode"] == open);
            Assert.Equal(byTicket["list"].Sum(b => decimal.Parse((string)b["paytotal"])), decimal.Parse((string)byTicket["sum"]));
            var past = Call("GetSaleBillsByParams", new { page = "1", pagesize = "100", ticketstatue = "", orderstatus = "", starttime = "2020-01-01 00:00:00", endtime = "2020-01-02 00:00:00" });
            Assert.Empty(past["data"]["list"]);
            Assert.Equal("0", (string)Call("queryBillInfoByTicketCode", new { ticketcode = "NO-SUCH-TICKET" })["success"]);
        }
    }
}
