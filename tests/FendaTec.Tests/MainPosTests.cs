using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using FendaTec.Common;
using FendaTec.Dao.Restaurant;
using FendaTec.Manager;
using FendaTec.Services.HttpListener;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// A main POS signed in to the cloud stand-in (with its push channel), its LAN hub open and its listener for the
    /// other tills on 127.0.0.1: the listener takes the machine's first address, which is loopback here, so the
    /// test hands it a listener of its own on a free loopback port.
    /// </summary>
    public sealed class MainPosFixture : IDisposable
    {
        private readonly SignInFixture signIn = new SignInFixture();
        public readonly CloudStandIn Cloud;
        public readonly int PushPort = FreePort();

        public MainPosFixture()
        {
            Cloud = new CloudStandIn("--push-port " + PushPort);
            Cloud.Use();
            Bizlogic.AppContext.Instance.Ip = "127.0.0.1";
            Bizlogic.AppContext.Instance.WsHost = $"ws://127.0.0.1:{PushPort}/websocket/";
            RuntimeContext.Instance.MainPosSocketPort = FreePort();
            RuntimeContext.Instance.MainPosHttpPort = FreePort();
            var listener = new System.Net.HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{RuntimeContext.Instance.MainPosHttpPort}/mainposapi/");
            listener.Start();
            var type = typeof(MainPosHttpListenerService);
            type.GetField("_listener", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, listener);
            listener.BeginGetContext((AsyncCallback)Delegate.CreateDelegate(typeof(AsyncCallback), type.GetMethod("HttpListenerAsyncResult", BindingFlags.NonPublic | BindingFlags.Static)), listener);

            var login = LoginTests.Call("shoplogin", new { shopcode = "100001", username = "0001", password = "123456", devicetype = "1", deviceuniquecode = "POS-TEST-01", cashierrole = "1" });
            Assert.Equal("1", (string)login["success"]);
            var after = LoginTests.Call("loginAfterProcess", new { access_code = (string)login["data"]["access_code"], account_id = "", pwd = "123456", userLoginType = "merchant", servercode = "000000", cashierrole = "1", isRemember = "1", userConfig = new { } });
            Assert.Equal("1", (string)after["success"]);
            Assert.True(RuntimeContext.Instance.IsMainPos);
        }

        public static int FreePort()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        /// <summary>A till's POST to the main POS's listener: the answer's JSON.</summary>
        public static JObject Post(string service, string body = "")
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return JObject.Parse(client.UploadString($"http://127.0.0.1:{RuntimeContext.Instance.MainPosHttpPort}/mainposapi/{service}", body));
            }
        }

        public void Dispose()
        {
            Bizlogic.WebSocketHost.Instance.Close();
            WebSocketServerHost.Close();
            MainPosHttpListenerService.Close();
            RuntimeContext.Instance.IsMainPos = false;
            Bizlogic.AppContext.Instance.WsHost = null;
            Bizlogic.AppContext.Instance.Ip = null;
            Cloud.Dispose();
            signIn.Dispose();
        }
    }

    public class MainPosTests : IClassFixture<MainPosFixture>
    {
        private readonly MainPosFixture fixture;

        public MainPosTests(MainPosFixture fixture)
        {
            this.fixture = fixture;
            fixture.Cloud.Use();
        }

        [Fact]
        public void ListenerServesOnlyAnOnlineSignedInMainPos()
        {
            var user = LoginUserManager.Instance.UserEntity;
            try
            {
                RuntimeContext.Instance.NetworkStatus = "0";
                Assert.Equal("501", (string)MainPosFixture.Post("getMainCashierInfo")["errorCode"]);
                RuntimeContext.Instance.NetworkStatus = "1";
                LoginUserManager.Instance.UserEntity = null;
                Assert.Equal("502", (string)MainPosFixture.Post("getMainCashierInfo")["errorCode"]);
                // A sub POS's relay does not need a signed-in cashier, but it needs a main POS.
                LoginUserManager.Instance.UserEntity = user;
                RuntimeContext.Instance.IsMainPos = false;
                Assert.Equal("503", (string)MainPosFixture.Post("transferApi", "{}")["errorCode"]);
                RuntimeContext.Instance.IsMainPos = true;
                var info = MainPosFixture.Post("getMainCashierInfo");
                Assert.Equal("1", (string)info["success"]);
                Assert.Equal($"ws://127.0.0.1:{RuntimeContext.Instance.MainPosSocketPort}/mainposwebsocket", (string)info["data"]["sockeUrl"]);
            }
            finally
            {
                RuntimeContext.Instance.NetworkStatus = "1";
                LoginUserManager.Instance.UserEntity = user;
                RuntimeContext.Instance.IsMainPos = true;
            }
        }

        [Fact]
        public void SubPosCloudCallGoesThroughTheMainPos()
        {
            RuntimeContext.Instance.PosCashierRole = "2";
            RuntimeContext.Instance.MainPosIp = "127.0.0.1";
            var mainPort = RuntimeContext.Instance.MainPosHttpPort;
            try
            {
                var list = LoginTests.Call("queryMainPosDeviceList", new { });
                Assert.Equal("1", (string)list["success"]);
                Assert.Equal("POS-100001-02", (string)list["data"][0]["uniquecode"]);
                // With the main POS out of reach the call goes to the cloud itself.
                RuntimeContext.Instance.MainPosHttpPort = MainPosFixture.FreePort();
                list = LoginTests.Call("queryMainPosDeviceList", new { });
                Assert.Equal("1", (string)list["success"]);
                Assert.Equal("POS-100001-02", (string)list["data"][0]["uniquecode"]);
            }
            finally
            {
                RuntimeContext.Instance.PosCashierRole = "1";
                RuntimeContext.Instance.MainPosIp = null;
                RuntimeContext.Instance.MainPosHttpPort = mainPort;
            }
        }

        [Fact]
        public void GoodsChangedOnTheCloudReloadTheGoods()
        {
            Assert.Equal("1", (string)LoginTests.Call("isready", new { })["success"]);
            var deadline = DateTime.Now.AddSeconds(20);
            while (Bizlogic.WebSocketHost.Instance.WS?.ReadyState != WebSocketState.Open && DateTime.Now < deadline)
                Thread.Sleep(100);
            using (var admin = new WebClient { Encoding = Encoding.UTF8 })
            {
                admin.Headers[HttpRequestHeader.ContentType] = "application/json";
                admin.UploadString($"http://{fixture.Cloud.Line}/standin/admin/data", "{\"shopcode\":\"100001\",\"list\":\"skus\",\"upsert\":[{\"uid\":\"sku-K0099\",\"shopcode\":\"100001\",\"branchcode\":\"100001001\",\"spucode\":\"S0001\",\"skucode\":\"K0099\",\"commodityname\":\"可口可乐1L\",\"saleprice\":\"6.50\",\"commoditystatus\":\"0\",\"updownstatus\":\"1\",\"speclevel\":\"0\"}]}");
            }
            Assert.NotNull(PageCalls.Wait("msgCallback('{\"messageid\"", 20000));
            Assert.NotNull(PageCalls.Wait("notifyMsg('EndLoadCommodity')", 60000));
            Assert.Equal("6.50", new Dao.SKUManager(LoginUserManager.Instance.UserEntity).GetskuEntity("K0099")?.saleprice);
        }

        [Fact]
        public void HubSignsInASubPosAndKicksIt()
        {
            using (var sub = new WebSocket($"ws://127.0.0.1:{RuntimeContext.Instance.MainPosSocketPort}/mainposwebsocket?shopcode=100001&branchcode=100001001&deviceid=POS-SUB-01"))
            {
                var got = new System.Collections.Concurrent.BlockingCollection<string>();
                sub.OnMessage += (s, e) => got.Add(e.Data);
                sub.Connect();
                string text;
                Assert.True(got.TryTake(out text, 10000));
                Assert.Contains("链接成功", text);
                sub.Send("{\"code\":\"login\",\"data\":{\"deviceid\":\"POS-SUB-01\",\"devicename\":\"副收银1\",\"shopcode\":\"100001\",\"branchcode\":\"100001001\",\"source\":\"1\"}}");
                var deadline = DateTime.Now.AddSeconds(10);
                while (new DeviceInfoManager().GetDeviceInfoByDevicecode("POS-SUB-01")?.devicename != "副收银1" && DateTime.Now < deadline)
                    Thread.Sleep(100);
                Assert.Equal("1", (string)LoginTests.Call("getMainCashierInfo", new { })["data"]["onlinedevicecount"]);

                Assert.Equal("1", (string)LoginTests.Call("cancelBindDevice", new { devicecode = "POS-SUB-01", islogout = "1" })["success"]);
                sub.Send("ping");
                Assert.True(got.TryTake(out text, 10000));
                Assert.Equal("pong", text);
                Assert.True(got.TryTake(out text, 10000));
                Assert.Equal("getout", (string)JObject.Parse(text)["code"]);
            }
        }
    }
}
