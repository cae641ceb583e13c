using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// An AI engine stand-in (stubs/AIEngine) run as the vendor's process (a copy of mono under the process name the
    /// POS looks for), on the engine's fixed loopback port; stopped at dispose.
    /// </summary>
    public sealed class AiEngine : IDisposable
    {
        private static readonly string Exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/AIEngine/bin/Debug/AIEngine.exe"));
        private readonly Process process;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "aiengine-" + Guid.NewGuid().ToString("N"));

        public AiEngine(string engine, string processName)
        {
            Directory.CreateDirectory(dir);
            var mono = Path.Combine(dir, processName);
            File.Copy(Process.GetCurrentProcess().MainModule.FileName, mono);
            process = new Process { StartInfo = new ProcessStartInfo(mono, $"\"{Exe}\" --engine {engine}") { UseShellExecute = false, RedirectStandardOutput = true } };
            var listening = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("listening")) listening.Set(); };
            process.Start();
            process.BeginOutputReadLine();
            if (!listening.Wait(20000))
            {
                Dispose();
                throw new TimeoutException("the AI engine stand-in did not start (is its port taken?)");
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// AI produce recognition from the page: the back office's AI setting of this device, getAiStatus, openai, the
    /// taught goods, and a weighed item recognised and pushed to the page.
    /// </summary>
    public class AiTests : IClassFixture<SignInFixture>
    {
        private readonly SignInFixture fixture;

        public AiTests(SignInFixture fixture)
        {
            this.fixture = fixture;
            // The engine's package is in place, so openai does not download it.
            foreach (var zip in new[] { "YouyouV2.zip", "Chuangzhilian.zip" })
                File.WriteAllBytes(Path.Combine(System.Windows.Forms.Application.StartupPath, zip), new byte[0]);
        }

        /// <summary>The back office sets this device's AI channel (the cloud stand-in's own page).</summary>
        private void SetChannel(string channel)
        {
            using (var web = new WebClient())
                web.DownloadString($"http://{fixture.Cloud.Line}/standin/ai/setdevice?shopcode=100001&equipmentid=POS-TEST-01&aichannelcode={channel}&aiactivationcode=ACT-{channel}&channelconfig=1");
        }

        private static void AssertOk(JObject result)
        {
            Assert.True((string)result["success"] == "1", result.ToString());
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        [Fact]
        public void WeighedItemIsRecognisedAndItsGoodsReachThePage()
        {
            using (var engine = new AiEngine("youyouv2", "yutooaisdk"))
            using (var dev = new DevStub())
            {
                SetChannel("1002");
                LoginTests.SignIn();
                var status = LoginTests.Call("getAiStatus", new { });
                AssertOk(status);
                Assert.Equal("1002", (string)status["data"]["aichannelcode"]);
                Assert.Equal(1, (int)status["data"]["isActiveCode"]);
                AssertOk(LoginTests.Call("openai", new { }));
                // What the engine has learned: apples weigh about 1250 g.
                var study = "[{\"code\":\"SPU-APPLE\",\"weight\":1250}]";
                AssertOk(LoginTests.Call("setAiStudyData", new { mode = 0, studyData = Convert.ToBase64String(Encoding.UTF8.GetBytes(study)), studyDataMd5 = Md5(study) }));

                // A vendor-library scale (stubs/native pos_ad) with 1240 g on its pan.
                var bin = AppDomain.CurrentDomain.BaseDirectory;
                Directory.CreateDirectory(Path.Combine(bin, "Device"));
                File.Copy(Path.Combine(bin, "../../../../Device.TOLEDO_Plus_U2Dll/bin/Debug/Device.TOLEDO_Plus_U2Dll.dll"), Path.Combine(bin, "Device/Device.TOLEDO_Plus_U2Dll.dll"), true);
                dev.Pan("05", 1240);
                var scale = LoginTests.Call("addOrEditScale", new { devicetype = "3", brand = "TOLEDO_Plus_U2", name = "AI秤", weightmode = "1", port = "AI-" + Guid.NewGuid().ToString("N"), baudrate = "9600", parity = "None", databits = "8", stopbite = "One", stabletime = "300" });
                AssertOk(scale);
                AssertOk(LoginTests.Call("getWeight", new { guid = (string)scale["data"]["guid"] }));
                var push = PageCalls.Wait("SPU-APPLE", 20000);
                Assert.NotNull(push);
                Assert.Contains("aipush", push);
                AssertOk(LoginTests.Call("closeai", new { }));
            }
        }

        [Fact]
        public void CameraFrameComesWithItsSize()
        {
            using (new AiEngine("chuangzhilian", "craft_cata"))
            {
                SetChannel("4001");
                LoginTests.SignIn();
                AssertOk(LoginTests.Call("getAiStatus", new { }));
                AssertOk(LoginTests.Call("openai", new { }));
                // The stand-in's camera without an image file gives a 640 x 480 frame.
                var photo = LoginTests.Call("getphoto", new { });
                AssertOk(photo);
                Assert.StartsWith("data:image/jpeg;base64,", (string)photo["data"]["Src"]);
                Assert.Equal(640, (int)photo["data"]["Width"]);
                Assert.Equal(480, (int)photo["data"]["Height"]);
                AssertOk(LoginTests.Call("closeai", new { }));
            }
        }

        [Fact]
        public void EngineNotRunningFailsOpenWithItsReason()
        {
            SetChannel("4001");
            LoginTests.SignIn();
            AssertOk(LoginTests.Call("getAiStatus", new { }));
            var open = LoginTests.Call("openai", new { });
            Assert.Equal("0", (string)open["success"]);
            Assert.StartsWith("获取注册信息失败:请求接口异常", (string)open["errorMsg"]);
            AssertOk(LoginTests.Call("closeai", new { }));
        }
    }
}

namespace FendaTec.Tests
{
    /// <summary>
    /// The folder where the vendor-library stand-ins (stubs/native, devstub.h) keep their device: what lies on the scale's pan.
    /// </summary>
    public sealed class DevStub : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "devstub-" + Guid.NewGuid().ToString("N"));

        public DevStub()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("DEVSTUB_DIR", dir);
        }

        /// <summary>A load on the pan, with the status the board reports with it.</summary>
        public void Pan(string status, int grams) => File.WriteAllText(Path.Combine(dir, "scale"), $"{status} {grams}\n");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DEVSTUB_DIR", null);
            Directory.Delete(dir, true);
        }
    }
}
