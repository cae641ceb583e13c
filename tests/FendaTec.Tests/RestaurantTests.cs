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
            // The charge sets, as the data load brings them.
            new Services.BasicCommodityData.LoadingPosChargesService().Func();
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
        private static object Order(string ticketcode, string tableno, string isneworder = "1", string checksaletime = "", string device = null, string orderstatus = "1")
        {
            var bill = new
            {
                ticketcode, tableno, tablename = tableno, shopcode = "100007", branchcode = "100007001", billsource = "1", devicecode = "01",
                deviceuniquecode = device ?? EnvironmentCache.Instance.DeviceUniqueCode, isneworder, eatnum = "2", orderstatus, checksaletime,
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
            // A deposit order carries no table, and is saved all the same.
            AssertOk(Call("saveTableOrder", Order("RT-DEPOSIT", null)));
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
            var online = Call("saveTableOrder", Order("RT-OFFLINE", "A05", "0", token));
            AssertOk(online);

            // A replay the platform refuses (a pad changed the order after it was saved offline) is kept to be sent again.
            RuntimeContext.Instance.NetworkStatus = "0";
            AssertOk(Call("saveTableOrder", Order("RT-OFFLINE", "A05", "0", (string)online["data"])));
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                var access = LoginUserManager.Instance.UserEntity.access_code;
                var pad = JObject.FromObject(Order("RT-OFFLINE", "A05", "0", (string)online["data"], "PAD-02"));
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                web.UploadString($"http://{fixture.SignIn.Cloud.Line}/zl.bs.pos.chashe.saveTableOrder.v5/1.0.0/action", JsonConvert.SerializeObject(new { access_code = access, appcode = "stableposv5_h5-1", mt_shop_id = access, billInfo = (string)pad["billInfo"] }));
            }
            LineComesBack();
            Assert.Contains(new Dao.Restaurant.OfflineTableOrderManager().GetUnsyncOfflineTableOrderList(), o => o.ticketcode == "RT-OFFLINE");
        }

        private static JObject Charge(string chargesCode, string start, string end, string ticketcode = "RT-NONE", string levelcode = null, string roomdiscount = null, string iscurrent = null)
        {
            var charge = Call("countPosCharges", new { chargesCode, orderStartTime = "2026-01-10 " + start, orderEndTime = "2026-01-10 " + end, eatnum = "2", ticketcode, levelcode, roomdiscount, iscurrent });
            AssertOk(charge);
            return (JObject)charge["data"];
        }

        [Fact]
        public void TimeChargesFollowRoundsWindowPausesAndMemberPrice()
        {
            // CH01: under 30 minutes the first round (10.00); then the round of the hours reached (1 h: 30.00, 3 h: 25.00) per
            // hour, and the minutes left by 30-minute parts, a part counted from 10 minutes on.
            Assert.Equal("10.00", (string)Charge("CH01", "12:00:00", "12:20:00")["bjftotal"]);
            Assert.Equal("75.00", (string)Charge("CH01", "12:00:00", "14:10:00")["bjftotal"]);
            Assert.Equal("87.50", (string)Charge("CH01", "12:00:00", "15:20:00")["bjftotal"]);
            // CH02: a begun hour counts whole, capped at 200.00.
            Assert.Equal("180.00", (string)Charge("CH02", "12:00:00", "14:10:00")["bjftotal"]);
            Assert.Equal("200.00", (string)Charge("CH02", "12:00:00", "17:10:00")["bjftotal"]);
            // The member level's table price (80 %) or the room discount (9 = 90 %) on the rounds.
            Assert.Equal("60.00", (string)Charge("CH01", "12:00:00", "14:10:00", levelcode: "RL2")["discounttotal"]);
            Assert.Equal("67.50", (string)Charge("CH01", "12:00:00", "14:10:00", roomdiscount: "9")["discounttotal"]);
            // Time in the second-round window (02:00–06:00) goes uncharged by the rounds, and so do the order's pauses.
            Assert.Equal("45.00", (string)Charge("CH01", "04:00:00", "07:10:00")["bjftotal"]);
            AssertOk(Call("tableBatchPausesTime", new { ticketcode = "RT-PAUSED", tableno = "A04", suspendList = new[] { new { starttime = "2026-01-10 04:30:00", endtime = "2026-01-10 04:50:00", orderterminal = "1" } } }));
            Assert.Equal("30.00", (string)Charge("CH01", "04:00:00", "07:10:00", "RT-PAUSED")["bjftotal"]);
            // A bill printed during a pause is charged up to the pause's start.
            AssertOk(Call("saveTableOrder", Order("RT-RUNNING", "B01")));
            AssertOk(Call("tablePausesTime", new { ticketcode = "RT-RUNNING", tableno = "B01", status = "1", starttime = "2026-01-10 13:00:00", orderterminal = "1" }));
            Assert.Equal("30.00", (string)Charge("CH01", "12:00:00", "14:10:00", "RT-RUNNING", iscurrent: "1")["bjftotal"]);

            // Several lines at once: each line has its own member price.
            var item = new { chargesCode = "CH01", orderStartTime = "2026-01-10 12:00:00", orderEndTime = "2026-01-10 14:10:00", ticketcode = "RT-NONE", levelcode = (string)null };
            var list = Call("newCountPosChargesList", new { chargescountlist = new[] { new { item.chargesCode, item.orderStartTime, item.orderEndTime, item.ticketcode, levelcode = "RL2" }, item } });
            AssertOk(list);
            Assert.Equal(new[] { "60.00", "75.00" }, list["data"].Select(c => (string)c["discounttotal"]));
        }

        private void Customer(string apiordercode)
        {
            using (var web = new WebClient())
                web.DownloadString($"http://{fixture.SignIn.Cloud.Line}/standin/terminal/confirm?apiordercode={apiordercode}");
        }

        private static object Pay(string ticketcode, string apiordercode, string paytypecode, string amount)
        {
            return new { ticketcode, apiordercode, paytypecode, paytypename = paytypecode == "60000" ? "现金" : "微信支付", codetype = paytypecode == "60000" ? "2" : "1", billsource = "1", payamount = amount, paytotal = amount, isprepay = "0", deviceid = EnvironmentCache.Instance.DeviceUniqueCode };
        }

        [Fact]
        public void TerminalPayWaitsForTheCustomerAndCompletesTheBill()
        {
            AssertOk(Call("saveTableOrder", Order("RT-PAY", "A06", orderstatus: "0")));
            var pay = Call("terminalpay", Pay("RT-PAY", "AP-PAY", "60301", "78.00"));
            AssertOk(pay);
            Assert.Equal("1", (string)pay["data"]["orderstatus"]);
            Assert.Equal("0", (string)Call("queryTerminalStatus", Pay("RT-PAY", "AP-PAY", "60301", "78.00"))["data"]["ispay"]);
            Assert.NotEqual("10", (string)Call("findOrderNo", new { ticketcode = "RT-PAY" })["data"]["orderstatus"]);

            Customer("AP-PAY");
            var paid = Call("queryTerminalStatus", Pay("RT-PAY", "AP-PAY", "60301", "78.00"));
            AssertOk(paid);
            Assert.Equal(new[] { "1", "5" }, new[] { (string)paid["data"]["ispay"], (string)paid["data"]["orderstatus"] });
            Assert.StartsWith("TR", (string)paid["data"]["tradeno"]);
            Assert.Equal("10", (string)Call("findOrderNo", new { ticketcode = "RT-PAY" })["data"]["orderstatus"]);
            Assert.NotEqual("1", (string)Table("A06")["appointmentStatus"]);
        }

        [Fact]
        public void CancelledTerminalPayIsClosedAtTheTerminal()
        {
            AssertOk(Call("saveTableOrder", Order("RT-CANCEL", "A07", orderstatus: "0")));
            AssertOk(Call("terminalpay", Pay("RT-CANCEL", "AP-CANCEL", "60301", "78.00")));
            AssertOk(Call("cancelTerminalPay", new { ticketcode = "RT-CANCEL", apiordercode = "AP-CANCEL", cancelapiordercode = "AP-CANCEL-C" }));
            Assert.Equal("订单不存在", (string)Call("queryTerminalStatus", Pay("RT-CANCEL", "AP-CANCEL", "60301", "78.00"))["errorMsg"]);
            // The customer can no longer pay it.
            using (var web = new WebClient())
                Assert.Contains("支付单不在等待支付", web.DownloadString($"http://{fixture.SignIn.Cloud.Line}/standin/terminal/confirm?apiordercode=AP-CANCEL"));
        }

        [Fact]
        public void CashPaidBillIsCompletedLocallyAndReversedOnce()
        {
            AssertOk(Call("saveTableOrder", Order("RT-CASH", "A08", orderstatus: "0")));
            Assert.Equal("5", (string)Call("terminalpay", Pay("RT-CASH", "AP-CASH", "60000", "78.00"))["data"]["orderstatus"]);
            AssertOk(Call("queryTerminalStatus", Pay("RT-CASH", "AP-CASH", "60000", "78.00")));
            var bill = Call("findOrderNo", new { ticketcode = "RT-CASH" })["data"];
            Assert.Equal("10", (string)bill["orderstatus"]);

            var reversal = new { ticketcode = "RT-CASH", newticketcode = "RT-CASH-R", orderno = (string)bill["orderno"], offsetreason = "顾客要求", branchcode = "100007001" };
            AssertOk(Call("saleBillOffset", reversal));
            Assert.Equal("20", (string)Call("findOrderNo", new { ticketcode = "RT-CASH" })["data"]["orderstatus"]);
            var reversed = Call("queryTableOrder", new { ticketcode = "RT-CASH-R" })["data"];
            Assert.Equal(new[] { "15", "1", "RT-CASH" }, new[] { (string)reversed["orderstatus"], (string)reversed["salebilloffsetflag"], (string)reversed["offsetticketcode"] });
            Assert.Equal("订单已冲销", (string)Call("saleBillOffset", new { reversal.ticketcode, newticketcode = "RT-CASH-S", reversal.orderno, reversal.offsetreason, reversal.branchcode })["errorMsg"]);
        }

        [Fact]
        public void OrderSentByAMobileDeviceIsTakenByTheMainTill()
        {
            var line = fixture.SignIn.Cloud.Line;
            var access = LoginUserManager.Instance.UserEntity.access_code;
            var order = JObject.FromObject(new
            {
                access_code = access, ticketcode = "RT-4G", tableno = "A09", tablename = "A09", billsource = "4", deviceuniquecode = "PAD-4G", isneworder = "1", orderstatus = "0",
                orderStartTime = StringHelper.ToDateTimeStr(DateTime.Now), paytotal = "2.00",
                commoditys = new[] { new { ticketcode = "RT-4G", detailcode = "1", skucode = "RK0002", commodityname = "米饭", salenums = "1", paysaleprice = "2.00" } }
            });
            string id;
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                id = (string)JObject.Parse(web.UploadString($"http://{line}/standin/restaurant/sendorder", order.ToString()))["data"]["mainposorderid"];
            }
            // The platform's MSGCODE-200 push, as the main till's message handler receives it.
            var extras = JsonConvert.SerializeObject(new { mainposorderid = id, ticketcode = "RT-4G", tableno = "A09" });
            Services.Restaurant.SyncOnlineService.GetLine4GOrderInfo(JsonConvert.SerializeObject(new { messageservicecode = "MSGCODE-200", messageextras = extras }));

            Assert.Equal("米饭", (string)Call("queryTableOrder", new { ticketcode = "RT-4G" })["data"]["commoditys"][0]["commodityname"]);
            Assert.Equal("RT-4G", (string)Table("A09")["tableTicketcode"]);
            Assert.Equal("A09", (string)Platform("RT-4G")["orderlist"][0]["tableno"]);
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                var sent = web.DownloadString($"http://{line}/zl.bs.posmsv5.order.getSendMainPosOrderDetail.v5/1.0.0/action?access_code={access}&mt_shop_id={access}&appcode=stableposv5_h5-1&mainposorderid={id}");
                Assert.Equal("1", (string)JObject.Parse(sent)["data"]["sendstatus"]);
            }
        }

        [Fact]
        public void ReservationTakesItsTimeOnThePlatform()
        {
            var start = DateTime.Now.AddHours(2).ToString("yyyy-MM-dd HH:00:00");
            var reservation = new { shopcode = "100007", branchcode = "100007001", tableno = "B01", tablename = "牡丹厅", advanceStarttime = start, expiredtime = DateTime.Now.AddHours(3).ToString("yyyy-MM-dd HH:00:00"), guest = "王先生", guestTel = "13900000002", guestNum = "6" };
            var saved = Call("saveAdvanceTable", reservation);
            AssertOk(saved);
            var code = (string)saved["data"]["reservecode"];
            Assert.Contains(code, Call("queryAdvanceTableList", new { page = 1, pageSize = 20, status = "1" })["data"]["data"].Select(a => (string)a["reservecode"]));
            Assert.Equal("预订失败！该时间已被占用", (string)Call("saveAdvanceTable", reservation)["errorMsg"]);

            // Another till of the branch reserved B01 at a time this till does not know: the platform refuses it.
            var access = LoginUserManager.Instance.UserEntity.access_code;
            var other = DateTime.Now.AddHours(4).ToString("yyyy-MM-dd HH:00:00");
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                web.UploadString($"http://{fixture.SignIn.Cloud.Line}/zl.bs.pos.com.savePosAdvanceTable.v5/1.0.0/action", JsonConvert.SerializeObject(new { access_code = access, mt_shop_id = access, appcode = "stableposv5_h5-1", tableno = "B01", advanceStarttime = other, guest = "赵女士" }));
            }
            var refused = Call("saveAdvanceTable", new { reservation.shopcode, reservation.branchcode, reservation.tableno, reservation.tablename, advanceStarttime = other, reservation.guest, reservation.guestNum });
            Assert.Equal(new[] { "0", "advance.time.occupied" }, new[] { (string)refused["success"], (string)refused["errorCode"] });

            AssertOk(Call("saveAdvanceTable", new { reservecode = code, status = "-1", advanceStarttime = start }));
            Assert.DoesNotContain(code, Call("queryAdvanceTableList", new { page = 1, pageSize = 20, status = "1" })["data"]["data"].Select(a => (string)a["reservecode"]));
        }
    }
}
