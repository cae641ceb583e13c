using System;
using System.IO;
using System.Linq;
using System.Threading;
using Devices.Tests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// Devices set up from the page after sign-in, opened by the POS through the drivers in its Device folder: the
    /// devices are played by pty pairs (polled scale, customer display) and by the native stand-ins in a device
    /// folder (weighing board with its drawer, IC card reader, barrier gate).
    /// </summary>
    public class DeviceTests : IClassFixture<SignInFixture>, IDisposable
    {
        const string QuanotraFrame = "01024E2020312E3233356B67202004";
        static int task;
        readonly DevDir dev = new DevDir();

        public DeviceTests(SignInFixture fixture)
        {
            LoginTests.SignIn();
            DeleteAll();
        }

        /// <summary>The devices stay in the configuration store, which the next test's sign-in would open again.</summary>
        static void DeleteAll()
        {
            foreach (var d in Call("getDeviceList", new { })["data"]["list"])
                Call("delDevice", new { guid = (string)d["guid"] });
        }

        public void Dispose()
        {
            DeleteAll();
            dev.Dispose();
        }

        static JObject Call(string key, object param) => LoginTests.Call(key, param);

        static string Add(string key, object device)
        {
            var added = Call(key, device);
            Assert.True((string)added["success"] == "1", added.ToString());
            return (string)added["data"]["guid"];
        }

        static object Scale(string brand, string port) =>
            new { devicetype = "3", brand, weightmode = "1", port, baudrate = "9600", parity = "None", databits = "8", stopbite = "One", name = brand };

        /// <summary>getWeight answers at once, then reports each changed reading to the page under its task.</summary>
        static string Report(string taskid, string contains) => PageCalls.Answer(taskid, 8000, l => l.Contains(contains));

        [Fact]
        public void PolledScaleReportsItsWeightToThePageAndTares()
        {
            using (var pty = new PtyPair())
            {
                pty.Answer("11", QuanotraFrame);
                var guid = Add("addOrEditScale", Scale("Quanotra", pty.App));
                var weighing = "devweigh" + Interlocked.Increment(ref task);
                Assert.Contains("\"success\":\"1\"", PageCalls.Main("getWeight", weighing, JsonConvert.SerializeObject(new { guid })));
                Assert.NotNull(Report(weighing, "\"weight\":\"1235\",\"stable\":\"1\""));
                Call("setScaleTare", new { guid });
                Assert.NotNull(Report(weighing, "\"weight\":\"0\",\"stable\":\"1\",\"tare\":\"1235\",\"tarestatus\":\"1\""));
                Call("closeWeighter", new { guid });
            }
        }

        /// <summary>
        /// A scale on the weighing board's library (TOLEDO_Plus_U2): the weight comes from the board; a cash drawer
        /// linked to it opens through the board when set up (its test) and on openBox.
        /// </summary>
        [Fact]
        public void VendorLibraryScaleWeighsAndOpensItsDrawer()
        {
            dev.Pan("05", 1500);
            var guid = Add("addOrEditScale", Scale("TOLEDO_Plus_U2", "COM1"));
            var weighing = "devweigh" + Interlocked.Increment(ref task);
            PageCalls.Main("getWeight", weighing, JsonConvert.SerializeObject(new { guid }));
            Assert.NotNull(Report(weighing, "\"weight\":\"1500\""));

            Add("addCashbox", new { devicetype = "6", cashboxtype = "1", cashboxlinkguid = guid, ordertype = "0", order = "1B70001919", name = "drawer" });
            Assert.Equal("open\n", dev.Read("drawer"));
            Assert.Equal("1", (string)Call("openBox", new { })["success"]);
            Assert.Equal("open\nopen\n", dev.Read("drawer"));
            Call("closeWeighter", new { guid });
        }

        /// <summary>LED8N on a serial port: ESC @ when it is set up, then the amount with the lamp of its type.</summary>
        [Fact]
        public void CustomerDisplayReceivesItsBytes()
        {
            using (var pty = new PtyPair("/dev/ttyS48"))
            {
                var guid = Add("addCustomerShow", new { devicetype = "5", brand = "LED8N", port = pty.App, baudrate = "2400", parity = "None", databits = "8", stopbite = "One", name = "LED" });
                Assert.Equal("1B40", pty.Heard("1B40"));
                Call("customerShow", new { guid, type = "1", text = "12.5" });
                var shown = "1B40" + Hex.Spec("1B73311B5141'12.50'0D");
                Assert.Equal(shown, pty.Heard(shown));
            }
        }

        /// <summary>
        /// A device is kept in the configuration store: signing in again reloads it, AutoConnectDevice opens it again
        /// from the stored record, and getDeviceByGuid gives it back.
        /// </summary>
        [Fact]
        public void SavedDeviceIsReloadedAndReopened()
        {
            dev.Pan("05", 800);
            var guid = Add("addOrEditScale", Scale("TOLEDO_Plus_U2", "COM2"));
            LoginTests.SignIn();
            Call("AutoConnectDevice", new { });
            var stored = Call("getDeviceByGuid", new { guid })["data"];
            Assert.Equal(new[] { "TOLEDO_Plus_U2", "COM2", "1" }, new[] { (string)stored["brand"], (string)stored["port"], (string)stored["isopen"] });
            var weighing = "devweigh" + Interlocked.Increment(ref task);
            PageCalls.Main("getWeight", weighing, JsonConvert.SerializeObject(new { guid }));
            Assert.NotNull(Report(weighing, "\"weight\":\"800\""));
            Call("closeWeighter", new { guid });
        }

        /// <summary>
        /// A scale whose port is gone by the next sign-in fails to open there (the receiving variant looks the port
        /// up); it is marked 2, and the removal listener reports it.
        /// </summary>
        [Fact]
        public void ScaleWhosePortIsGoneIsReportedRemoved()
        {
            string guid;
            using (var pty = new PtyPair("/dev/ttyS47"))
            {
                guid = Add("addOrEditScale", Scale("Quanotra", pty.App));
                Add("addOrEditScale", new { guid, devicetype = "3", brand = "Quanotra", weightmode = "0", port = pty.App, baudrate = "9600", parity = "None", databits = "8", stopbite = "One", name = "gone" });
            }
            LoginTests.SignIn();
            Call("AutoConnectDevice", new { });
            Assert.Equal(new[] { guid }, Call("DeviceRemoveListener", new { })["data"].Select(d => (string)d["guid"]));
        }

        /// <summary>The card on the reader (MingHua): sector 6 read with the shop's key, its blocks DES-decrypted.</summary>
        [Fact]
        public void IcCardReaderReadsTheCard()
        {
            Add("addOrEditScale", new { devicetype = "10", linktype = "3", name = "reader" });
            Assert.Equal("请放IC卡", (string)Call("readIDCardInfo", new { })["errorMsg"]);
            File.WriteAllText(dev.File("iccard"), "snr 1A2B3C4D\nkey6 YOUR_KEY_HEX\n24 3FBAD0279E63A4623083DDCEA3073F5B\n25 7B38ED1F063FE3EE\n26 37DAED0928D1384F9B26586BE53FC787\n");
            var card = Call("readIDCardInfo", new { });
            Assert.Equal("CARD0001|100001|100001001", $"{card["data"]["cardchipno"]}|{card["data"]["shopcode"]}|{card["data"]["branchcode"]}");
            File.WriteAllText(dev.File("iccard"), "snr 1A2B3C4D\nkey6 FFFFFFFFFFFF\n24 3FBAD0279E63A4623083DDCEA3073F5B\n");
            Assert.Equal("密码认证失败", (string)Call("readIDCardInfo", new { })["errorMsg"]);
        }

        /// <summary>The vehicle camera logs in and arms when set up; the gate then takes the page's orders.</summary>
        [Fact]
        public void BarrierGateTakesOrders()
        {
            File.WriteAllText(dev.File("gate-127.0.0.1"), "8000 admin gate12345\n");
            Add("addOrEditScale", new { devicetype = "9", ipaddress = "127.0.0.1", portnum = "8000", username = "admin", password = "gate12345", name = "gate" });
            Assert.Equal("1", (string)Call("barrierGateControl", new { deviceIp = "127.0.0.1", barrierGateCtrl = "stayOpen" })["success"]);
            Assert.Equal("不支持的道闸控制:lift", (string)Call("barrierGateControl", new { deviceIp = "127.0.0.1", barrierGateCtrl = "lift" })["errorMsg"]);
            Assert.EndsWith("alarm on\ngate 1\ngate 3\n", dev.Read("gate-127.0.0.1"));
        }

        /// <summary>
        /// The Kerong (F8) payment terminal on the serial port of the payment setting cashier_f8_port (the settings
        /// come with the data load): a cancel goes out as order 04 with the amount in fen, the terminal's answer comes
        /// back and stays the order's pay information.
        /// </summary>
        [Fact]
        public void KerongTerminalCancelsAPayment()
        {
            var load = "devload" + Interlocked.Increment(ref task);
            PageCalls.Main("loadCommodityData", load, "{\"isAll\":1,\"isLoadUserInfo\":\"0\",\"msg\":\"\"}");
            Assert.NotNull(PageCalls.Answer(load, 90000, l => !l.Contains("\"progress\"")));
            using (var pty = new PtyPair("/dev/ttyS47"))
            {
                var order = Hex.Spec("'04{\"Content\":{\"OutOrderId\":\"A0001\",\"Amount\":\"1250\"}}'0A");
                pty.Answer(order, Hex.Spec("'{\"Code\":\"00\",\"Msg\":\"OK\"}'0A"));
                Call("updateLocalSetting", new { isloginmodify = "1", setkeys = new[] { new { configcode = "cashier_f8_port", configvalue = pty.App } } });
                var cancel = Call("kerongCancelPay", new { payamount = "12.50", ticketcode = "T0001", apiordercode = "A0001" });
                Assert.Equal("00", (string)cancel["data"]["Code"]);
                Assert.Equal("00", (string)Call("getKerongPayInfo", new { ticketcode = "T0001", apiordercode = "A0001" })["data"]["Code"]);
                Assert.Equal("无支付信息", (string)Call("getKerongPayInfo", new { ticketcode = "T0002", apiordercode = "A0002" })["errorMsg"]);
            }
        }

        /// <summary>What the device services check: a missing port, a device that is not open, a wrong gate password.</summary>
        [Fact]
        public void DeviceErrorPaths()
        {
            var missing = Call("addOrEditScale", Scale("Quanotra", "/dev/ttyS49"));
            Assert.Equal("电子秤连接失败", (string)missing["errorMsg"]);
            Assert.Empty(Call("getDeviceList", new { })["data"]["list"]);
            var notOpen = Call("getWeight", new { guid = Guid.NewGuid().ToString() });
            Assert.Equal("0|未连接电子秤", notOpen["success"] + "|" + notOpen["errorMsg"]);
            Assert.Equal("0", (string)Call("addCustomerShow", new { devicetype = "5", brand = "LED8N", port = "/dev/ttyS49", name = "LED" })["success"]);
            File.WriteAllText(dev.File("gate-127.0.0.2"), "8000 admin gate12345\n");
            Assert.Equal("车辆识别连接失败", (string)Call("addOrEditScale", new { devicetype = "9", ipaddress = "127.0.0.2", portnum = "8000", username = "admin", password = "wrong", name = "gate" })["errorMsg"]);
            Assert.Equal("设备未登录:127.0.0.2", (string)Call("barrierGateControl", new { deviceIp = "127.0.0.2", barrierGateCtrl = "open" })["errorMsg"]);
        }
    }
}
