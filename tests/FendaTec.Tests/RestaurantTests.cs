using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Manager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// The POS as a restaurant main till (product code 7, cashier mode 1) signed in to the stand-in's restaurant shop
    /// 100007, its tables loaded the way a line coming back loads them.
    /// </summary>
    public sealed class RestaurantFixture : IDisposable
    {
        public readonly SignInFixture SignIn = new SignInFixture();

        public RestaurantFixture()
        {
            Bizlogic.AppContext.Instance.Productcode = "7";
            RuntimeContext.Instance.PosCashierMode = 1;
            // The main till's socket for the other tills, on a free port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            RuntimeContext.Instance.MainPosSocketPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var login = RestaurantTests.Call("shoplogin", new { shopcode = "100007", username = "0001", password = "123456", devicetype = "1", deviceuniquecode = "POS-TEST-01", cashierrole = "1" });
            RestaurantTests.AssertOk(login);
            RestaurantTests.AssertOk(RestaurantTests.Call("loginAfterProcess", new { access_code = (string)login["data"]["access_code"], account_id = "", pwd = "123456", userLoginType = "merchant", servercode = "000000", cashierrole = "1", isRemember = "1", userConfig = new { } }));
            RestaurantTests.LineComesBack();
        }

        public void Dispose()
        {
            Services.HttpListener.WebSocketServerHost.Close();
            RuntimeContext.Instance.IsMainPos = false;
            RuntimeContext.Instance.PosCashierMode = 0;
            Bizlogic.AppContext.Instance.Productcode = "0";
            SignIn.Dispose();
        }
    }

    public class RestaurantTests : IClassFixture<RestaurantFixture>
    {
        private static int task;
        private readonly RestaurantFixture fixture;

        public RestaurantTests(RestaurantFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A page call answered to the main page: the result of its asyncCallBack.
        /// </summary>
        public static JObject Call(string key, object param)
        {
            var line = PageCalls.Main(key, "table" + Interlocked.Increment(ref task), param as string ?? JsonConvert.SerializeObject(param));
            Assert.NotNull(line);
            var js = line.Substring(line.IndexOf("('") + 2, line.Length - line.IndexOf("('") - 5);
            return (JObject)JObject.Parse(Regex.Replace(js, @"\\(.)", m => m.Groups[1].Value))["result"];
        }

        public static void AssertOk(JObject result)
        {
            Assert.True((string)result["success"] == "1", result.ToString());
        }

        /// <summary>
        /// The line check after the line was down: a main till reloads its tables and replays what it saved offline.
        /// </summary>
        public static void LineComesBack()
        {
            RuntimeContext.Instance.NetworkStatus = "0";
            AssertOk(Call("getLineStatus", new { }));
            Assert.Equal("1", RuntimeContext.Instance.NetworkStatus);
        }

        /// <summary>
        /// The saveTableOrder request of the page: the bill as Base64 JSON, two dishes, from this till.
        /// </summary>
        private static object Order(string ticketcode, string tableno, string isneworder = "1", string checksaletime = "", string device = null)
        {
            var bill = new
            {
                ticketcode, tableno, tablename = tableno, shopcode = "100007", branchcode = "100007001", billsource = "1", devicecode = "01",
                deviceuniquecode = device ?? EnvironmentCache.Instance.DeviceUniqueCode, isneworder, eatnum = "2", orderstatus = "1", checksaletime,
                orderStartTime = StringHelper.ToDateTimeStr(DateTime.Now), saletime = StringHelper.ToDateTimeStr(DateTime.Now), orderPrice = "78.00", paytotal = "78.00",
                commoditys = new[]
                {
                    new { ticketcode, detailcode = "1", spucode = "RS0001", skucode = "RK0001", commodityname = "宫保鸡丁", salenums = "2", paysaleprice = "38.00", ifnewcom = "1" },
                    new { ticketcode, detailcode = "2", spucode = "RS0002", skucode = "RK0002", commodityname = "米饭", salenums = "1", paysaleprice = "2.00", ifnewcom = "1" }
                },
                paydetails = new object[0]
            };
            return new { billInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(bill))), tableno, ticketcode };
        }

        private static JObject Table(string tableno)
        {
            var tables = Call("queryRestaurantTableConfigList", new { page = 1, pageSize = 50 });
            AssertOk(tables);
            return tables["data"]["tablelist"].Children<JObject>().Single(t => (string)t["tableno"] == tableno);
        }

        /// <summary>
        /// What the platform holds of table orders, asked for as the POS asks for them.
        /// </summary>
        private JObject Platform(params string[] ticketcodes)
        {
            var access = LoginUserManager.Instance.UserEntity.access_code;
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                var body = JsonConvert.SerializeObject(new { access_code = access, mt_shop_id = access, ticketcodes });
                return (JObject)JObject.Parse(web.UploadString($"http://{fixture.SignIn.Cloud.Line}/zl.bs.posmsv5.table.getPosAllTableData/1.0.0/action", body))["data"];
            }
        }

        [Fact]
        public void TableOpenedOrderedSavedAndReloaded()
        {
            Assert.Equal("3", (string)Table("A01")["appointmentStatus"]);
            var saved = Call("saveTableOrder", Order("RT-OPEN", "A01"));
            AssertOk(saved);
            var token = (string)saved["data"];

            var table = Table("A01");
            Assert.Equal(new[] { "1", "RT-OPEN" }, new[] { (string)table["appointmentStatus"], (string)table["tableTicketcode"] });
            var order = Call("queryTableOrder", new { ticketcode = "RT-OPEN", tableno = "A01" });
            AssertOk(order);
            Assert.Equal(token, (string)order["data"]["checksaletime"]);
            Assert.Equal(new[] { "宫保鸡丁", "米饭" }, order["data"]["commoditys"].Select(c => (string)c["commodityname"]));
            Assert.Equal("2", (string)Platform("RT-OPEN")["orderdetaillist"][0]["salenums"]);

            // A save that knows the last token goes through and gets a new one; one that does not is refused.
            var again = Call("saveTableOrder", Order("RT-OPEN", "A01", "0", token));
            AssertOk(again);
            Assert.NotEqual(token, (string)again["data"]);
            var stale = Call("saveTableOrder", Order("RT-OPEN", "A01", "0", token));
            Assert.Equal("the.current.order.has.been.processed.on.another.device", (string)stale["errorCode"]);
            // A new order cannot open a table in use.
            Assert.Equal("当前桌台已被开台，请注意开台信息", (string)Call("saveTableOrder", Order("RT-OTHER", "A01"))["errorMsg"]);
        }

        [Fact]
        public void LockedTableRefusesAnotherDevice()
        {
            AssertOk(Call("saveTableOrder", Order("RT-LOCK", "A03")));
            AssertOk(Call("lockTableOrder", new { tableno = "A03", deviceid = "POS-TEST-01" }));
            Assert.Equal("dynamic.anomaly", (string)Call("checkTableLock", new { tableno = "A03", deviceid = "PAD-02" })["errorCode"]);
            Assert.Equal("当前桌台已进入结账状态", (string)Call("lockTableOrder", new { tableno = "A03", deviceid = "PAD-02" })["errorMsg"]);
            Assert.Equal("当前订单正在其他设备结算！", (string)Call("saveTableOrder", Order("RT-LOCK", "A03", "0", "", "PAD-02"))["errorMsg"]);

            AssertOk(Call("unLockTableOrder", new { tableno = "A03", deviceid = "POS-TEST-01" }));
            AssertOk(Call("checkTableLock", new { tableno = "A03", deviceid = "PAD-02" }));
            AssertOk(Call("lockTableOrder", new { tableno = "A03", deviceid = "PAD-02" }));
            AssertOk(Call("unLockTableOrder", new { tableno = "A03", deviceid = "PAD-02" }));
        }

        [Fact]
        public void OrderTurnsToAFreeTableAndMergesAnother()
        {
            AssertOk(Call("saveTableOrder", Order("RT-TURN", "A02")));
            AssertOk(Call("saveTableOrder", Order("RT-MERGED", "B01")));
            AssertOk(Call("updateRestaurantTurnTable", new { fromtableno = "A02", totableno = "A04", ticketcode = "RT-TURN", deviceid = "POS-TEST-01", orderStartTime = StringHelper.ToDateTimeStr(DateTime.Now) }));
            Assert.Equal("RT-TURN", (string)Table("A04")["tableTicketcode"]);
            Assert.Equal("", (string)Table("A02")["tableTicketcode"] ?? "");
            Assert.Equal("A04", (string)Call("queryTableOrder", new { ticketcode = "RT-TURN" })["data"]["tableno"]);
            Assert.Equal("A04", (string)Platform("RT-TURN")["orderlist"][0]["tableno"]);

            // The merged order is closed, its table freed and its stock let go.
            AssertOk(Call("occupationreleasestorage", new { ticketcode = "RT-MERGED", billsource = "1", devicecode = "01", businesstype = "1", commoditys = new[] { new { skucode = "RK0001", amount = "2" } } }));
            AssertOk(Call("updateMergerTableStorage", new { ticketcode = "RT-MERGED", tableno = "B01" }));
            Assert.Equal("3", (string)Table("B01")["appointmentStatus"]);
            Assert.Equal("20", (string)Call("findOrderNo", new { ticketcode = "RT-MERGED" })["data"]["orderstatus"]);
            var access = LoginUserManager.Instance.UserEntity.access_code;
            var stock = Call("queryCommodityStorage", new { access_code = access, skucodes = new[] { "RK0001" } });
            Assert.Equal("0", (string)stock["data"]["list"][0]["occupynum"]);
        }

        [Fact]
        public void OrderSavedOfflineIsReplayedWhenTheLineComesBack()
        {
            RuntimeContext.Instance.NetworkStatus = "0";
            var saved = Call("saveTableOrder", Order("RT-OFFLINE", "A05"));
            AssertOk(saved);
            AssertOk(Call("saveOperationRecords", new { ticketcode = "RT-OFFLINE", tableno = "A05", tablename = "A05", operatetype = "1", operatename = "开台", detailcode = "RT-OFFLINE-1", content = "离线开台", source = "1", addtime = StringHelper.ToDateTimeStr(DateTime.Now) }));
            Assert.Empty(Platform("RT-OFFLINE")["orderlist"]);

            LineComesBack();
            var held = Platform("RT-OFFLINE");
            Assert.Equal("A05", (string)held["orderlist"].Single()["tableno"]);
            Assert.Equal("离线开台", (string)held["orderoperationrecordlist"].Single()["content"]);
            // The reload after the replay brings the platform's token; the order goes on being saved online with it.
            var token = (string)Call("queryTableOrder", new { ticketcode = "RT-OFFLINE" })["data"]["checksaletime"];
            Assert.NotEqual((string)saved["data"], token);
            AssertOk(Call("saveTableOrder", Order("RT-OFFLINE", "A05", "0", token)));
        }
    }
}
