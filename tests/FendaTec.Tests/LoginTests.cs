using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Manager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// The cloud platform stand-in (stubs/CloudServer) on a free loopback port, stopped at dispose.
    /// </summary>
    public sealed class CloudStandIn : IDisposable
    {
        private readonly Process process;
        public readonly string Line;
        public static readonly string Exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/CloudServer/bin/Debug/CloudServer.exe"));

        public CloudStandIn(string args = "")
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Line = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            process = new Process { StartInfo = new ProcessStartInfo("mono", $"\"{Exe}\" --port {Line.Split(':')[1]} {args}") { UseShellExecute = false, RedirectStandardOutput = true } };
            var listening = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) => listening.Set();
            process.Start();
            process.BeginOutputReadLine();
            if (!listening.Wait(20000))
            {
                Dispose();
                throw new TimeoutException("the cloud stand-in did not start");
            }
        }

        /// <summary>
        /// Points the POS at this server, as choosing a network line does.
        /// </summary>
        public void Use()
        {
            RuntimeContext.Instance.HostList[1] = Line;
            RuntimeContext.Instance.CurrentNetworkLine = Line;
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// What the start sets up before the page signs in: the stores, the device code, the main window, and the cloud line,
    /// here the stand-in.
    /// </summary>
    public sealed class SignInFixture : IDisposable
    {
        public readonly CloudStandIn Cloud;

        public SignInFixture()
        {
            Assert.NotNull(Stores.User);
            // Sign-in reports the file version of the running program (Assembly.GetEntryAssembly()); a domain made by
            // the test runner has no program until one runs in it: the stand-in's, which without arguments only
            // prints its usage.
            if (Assembly.GetEntryAssembly() == null)
                AppDomain.CurrentDomain.ExecuteAssembly(CloudStandIn.Exe);
            EnvironmentCache.Instance.DeviceUniqueCode = "POS-TEST-01";
            RuntimeContext.Instance.NetworkStatus = "1";
            if (Bizlogic.AppContext.Instance.MainForm == null)
            {
                Bizlogic.AppContext.Instance.HTML5FileName = "index.html";
                if (RootFac.Root.GetService<Services.Network.NetworkStatusInfo>() == null)
                    RootFac.Root.Register<Services.Network.NetworkStatusInfo, Services.Network.NetworkStatusInfo>(Lifetime.Root);
                new Forms.MainForm();
            }
            Cloud = new CloudStandIn();
            Cloud.Use();
        }

        public void Dispose()
        {
            LoginUserManager.Instance.UserEntity = Stores.User;
            Cloud.Dispose();
        }
    }

    public class LoginTests : IClassFixture<SignInFixture>
    {
        private const string Phone = "13800000001";
        private static int task;
        private readonly SignInFixture fixture;

        public LoginTests(SignInFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A page call answered to the main page: the result of its asyncCallBack.
        /// </summary>
        internal static JObject Call(string key, object param)
        {
            var line = PageCalls.Main(key, "login" + Interlocked.Increment(ref task), param as string ?? JsonConvert.SerializeObject(param));
            Assert.NotNull(line);
            var js = line.Substring(line.IndexOf("('") + 2, line.Length - line.IndexOf("('") - 5);
            return (JObject)JObject.Parse(Regex.Replace(js, @"\\(.)", m => m.Groups[1].Value))["result"];
        }

        internal static void AssertOk(JObject result)
        {
            Assert.True((string)result["success"] == "1", result.ToString());
        }

        /// <summary>
        /// Merchant sign-in of cashier 0001 to shop 100001 (one branch), then the session opened with its access code.
        /// </summary>
        internal static JObject SignIn()
        {
            var login = Call("shoplogin", new { shopcode = "100001", username = "0001", password = "123456", devicetype = "1", deviceuniquecode = "POS-TEST-01", cashierrole = "0" });
            AssertOk(login);
            Assert.Equal("1", (string)login["data"]["singlebranch"]);
            return Call("loginAfterProcess", new { access_code = (string)login["data"]["access_code"], account_id = "", pwd = "123456", userLoginType = "merchant", servercode = "000000", cashierrole = "0", isRemember = "1", userConfig = new { } });
        }

        /// <summary>
        /// Phone sign-in: the account token and user id.
        /// </summary>
        private static (string token, string uid) PhoneLogin()
        {
            var user = Call("phonelogin", new { identitykey = Phone, certificate = "123456", identitytype = "1", reqyzm = "0", platfromcode = "1", yztype = "1" });
            AssertOk(user);
            return ((string)user["data"]["user"]["token"], (string)user["data"]["user"]["uid"]);
        }

        [Fact]
        public void PhoneAccountChoosesShopAndBranch()
        {
            var (token, uid) = PhoneLogin();
            var shops = Call("getshoplist", new { account_id = token, mt_shop_id = "", uid, page = "1", pageSize = "10", shopkeyword = "", queryshopcode = "", queryshopname = "" });
            AssertOk(shops);
            Assert.Equal(2, (int)shops["data"]["totalRecords"]);
            var shop = Call("selectshop", new { account_id = token, toshopcode = "100002", deviceuniquecode = "POS-TEST-01", devicetype = "1" });
            AssertOk(shop);
            Assert.Equal("0", (string)shop["data"]["singlebranch"]);
            var access = (string)shop["data"]["access_code"];
            var branches = Call("getbranchlist", new { account_id = token, uid, toshopcode = "100002", username = "0001", mt_shop_id = access, access_code = access, deviceid = "POS-TEST-01", page = "1", pageSize = "10", branchkeyword = "", querybranchcode = "", querybranchname = "" });
            AssertOk(branches);
            Assert.Equal("100002002", (string)branches["data"]["list"][1]["branchcode"]);
            var branch = Call("selectbranch", new { account_id = token, uid, toshopcode = "100002", branchcode = "100002002", deviceuniquecode = "POS-TEST-01", devicetype = "1", mt_shop_id = access, access_code = access, deviceid = "POS-TEST-01" });
            AssertOk(branch);
            Assert.Equal("100002002", (string)branch["data"]["branchcode"]);
            Assert.NotEqual(access, (string)branch["data"]["access_code"]);
            Assert.Contains("POS-TEST-01", (string)branch["data"]["regiesterinfo"]);
        }

        [Theory]
        [InlineData("POS-TEST-01", "1", "", "")]
        [InlineData("POS-100001-09", "0", "20105", "设备已停用")]
        public void SingleBranchShopChecksTheDeviceOnline(string device, string success, string errorCode, string errorMsg)
        {
            var (token, _) = PhoneLogin();
            EnvironmentCache.Instance.DeviceUniqueCode = device;
            try
            {
                var shop = Call("selectshop", new { account_id = token, toshopcode = "100001", deviceuniquecode = device, devicetype = "1" });
                Assert.Equal(new[] { success, errorCode, errorMsg }, new[] { (string)shop["success"], (string)shop["errorCode"], (string)shop["errorMsg"] });
                Assert.Equal("100001001", (string)shop["data"]["branchcode"]);
            }
            finally
            {
                EnvironmentCache.Instance.DeviceUniqueCode = "POS-TEST-01";
            }
        }

        [Fact]
        public void QrSignInWaitsForTheApp()
        {
            var qr = Call("generateqrcode", new { access_code = "", mt_shop_id = "", account_id = "", deviceid = "POS-TEST-01", platform = "1" });
            AssertOk(qr);
            var check = new { uuid = (string)qr["data"]["uuid"], access_code = "", mt_shop_id = "", account_id = "", deviceid = "POS-TEST-01", platform = "1" };
            Assert.Equal("0", (string)Call("checklogin", check)["data"]["loginstatus"]);
            using (var app = new WebClient())
                app.DownloadString($"http://{fixture.Cloud.Line}/standin/app/qrconfirm?uuid={check.uuid}&phone={Phone}&password=123456&shopcode=100001");
            var confirmed = Call("checklogin", check);
            AssertOk(confirmed);
            Assert.Equal("1", (string)confirmed["data"]["loginstatus"]);
            Assert.Equal("100001", (string)confirmed["data"]["shopcode"]);
            Assert.False(string.IsNullOrEmpty((string)confirmed["data"]["access_code"]));
        }

        [Fact]
        public void SessionOpensOnlineThenOfflineFromTheStoredTables()
        {
            var session = SignIn();
            AssertOk(session);
            Assert.Equal("示例便利店", (string)session["data"]["basicmap"]["shopmap"]["shopname"]);
            var user = LoginUserManager.Instance.UserEntity;
            Assert.True(LoginUserManager.Instance.Login);
            Assert.Equal(new[] { "U0001", "100001", "100001001", Phone }, new[] { user.userid, user.shopcode, user.branchcode, user.account });
            Assert.NotNull(RootFac.Root.GetService<ILinkMaps>());

            var offline = Call("login", new { username = "0001", password = "123456", shopcode = "100001" });
            AssertOk(offline);
            Assert.Equal("100001001", (string)offline["data"]["Key"]["user_info"]["branchcode"]);
            Assert.Equal("账号或密码输入不正确", (string)Call("login", new { username = "0001", password = "654321", shopcode = "100001" })["errorMsg"]);
        }

        [Fact]
        public void RememberedSignInComesBackAndTakesTheNewPassword()
        {
            AssertOk(SignIn());
            // The page keeps the access code of the last session.
            var last = LoginUserManager.Instance.UserEntity.access_code;
            var remembered = new { logintype = "merchant", shopcode = "100001", username = "0001", deviceuniquecode = "POS-TEST-01", devicetype = "1", account_id = "", access_code = last, mt_shop_id = last, cashierrole = "0" };
            var free = Call("loginfree", remembered);
            AssertOk(free);
            Assert.Equal(new[] { "1", "100001001", "123456" }, new[] { (string)free["data"]["state"], (string)free["data"]["branchcode"], (string)free["data"]["password"] });
            Assert.False(string.IsNullOrEmpty((string)free["data"]["access_code"]));

            AssertOk(Call("updatenewpwd", new { logintype = "merchant", shopcode = "100001", username = "0001", oldpassword = "123456", newpassword = "654321" }));
            AssertOk(Call("login", new { username = "0001", password = "654321", shopcode = "100001" }));
            Assert.Equal("654321", (string)Call("loginfree", remembered)["data"]["password"]);
        }

        [Fact]
        public void PhonePasswordChangeTakesThatPhonesUserOnly()
        {
            AssertOk(SignIn());
            AssertOk(Call("updatenewpwd", new { logintype = "phoneLogin", account = "13900000009", oldpassword = "123456", newpassword = "777777" }));
            AssertOk(Call("login", new { username = "0001", password = "123456", shopcode = "100001" }));
            AssertOk(Call("updatenewpwd", new { logintype = "phoneLogin", account = Phone, oldpassword = "123456", newpassword = "777777" }));
            Assert.Equal("账号或密码输入不正确", (string)Call("login", new { username = "0001", password = "123456", shopcode = "100001" })["errorMsg"]);
            // Signing in again stores the password the cloud checked.
            AssertOk(SignIn());
        }

        [Fact]
        public void FirstLoginIsToldFromTheStoredSignIns()
        {
            AssertOk(SignIn());
            AssertOk(SignIn());
            Assert.Equal("2", (string)Call("getisfirstlogin", new { shopcode = "100001", branchcode = "100001001", phone = Phone })["data"]["Key"]);
            Assert.Equal("1", (string)Call("getisfirstlogin", new { shopcode = "100001", branchcode = "100001001", phone = "13900000009" })["data"]["Key"]);
        }

        [Fact]
        public void HandTokenReplacesTheSessionToken()
        {
            AssertOk(SignIn());
            AssertOk(Call("HandToken", new { access_code = "AC-HAND", account_id = "ID-HAND" }));
            Assert.Equal("AC-HAND", LoginUserManager.Instance.UserEntity.access_code);
            Assert.Equal("访问代码为空", (string)Call("HandToken", new { access_code = "", account_id = "ID-HAND" })["errorMsg"]);
        }

        [Theory]
        [InlineData("shoplogin", "{'shopcode':'100001','username':'0001','password':'bad','devicetype':'1','deviceuniquecode':'POS-TEST-01'}", "员工号或密码错误")]
        [InlineData("phonelogin", "{'identitykey':'13800000001','certificate':'bad','identitytype':'1','reqyzm':'0','platfromcode':'1','yztype':'1'}", "账号或密码错误")]
        [InlineData("loginAfterProcess", "{'access_code':'expired','account_id':'','pwd':'1','userLoginType':'merchant','servercode':'0','cashierrole':'0','isRemember':'0'}", "登录已失效，请重新登录")]
        [InlineData("shoplogin", "{'shopcode':'100001','username':'','password':'123456','devicetype':'1','deviceuniquecode':'POS-TEST-01'}", "员工号为空")]
        [InlineData("phonelogin", "{'identitykey':'13800000001','certificate':'','identitytype':'1'}", "秘钥凭证为空")]
        [InlineData("selectshop", "{'account_id':'','toshopcode':'100001'}", "account_id为空")]
        [InlineData("getbranchlist", "{'pageSize':'10','page':''}", "页码d为空")]
        [InlineData("selectbranch", "{'branchcode':'','deviceuniquecode':'POS-TEST-01','devicetype':'1'}", "门店编码为空")]
        [InlineData("loginfree", "{'logintype':'','account':'13800000001'}", "登录类型为空")]
        public void RefusalCarriesItsMessage(string key, string param, string message)
        {
            var result = Call(key, param.Replace('\'', '"'));
            Assert.Equal("0", (string)result["success"]);
            Assert.Equal(message, (string)result["errorMsg"]);
        }

        [Fact]
        public void PlatformTimeOutOfStepIsRefused()
        {
            using (var skewed = new CloudStandIn("--clock-offset 11"))
            {
                skewed.Use();
                try
                {
                    var session = SignIn();
                    Assert.Equal(new[] { "0", "9000", "服务器时间与本地不一致" }, new[] { (string)session["success"], (string)session["errorCode"], (string)session["errorMsg"] });
                }
                finally
                {
                    fixture.Cloud.Use();
                }
            }
        }
    }
}
