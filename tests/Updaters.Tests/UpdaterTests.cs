using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using RalviLin;
using Xunit;

namespace Updaters.Tests
{
    /// <summary>
    /// Updater pair B as the POS joins it: RalviLin asks the update server stand-in for the newest
    /// version, writes updateInfo.xml and starts the SilentUpdate.exe it carries; SilentUpdate downloads,
    /// checks and installs the package under the install folder (HKCU InstallDir).
    /// </summary>
    public class UpdaterTests : IClassFixture<UpdateRig>
    {
        readonly UpdateRig rig;
        readonly string pos = UpdateRig.NewDir("pos");

        public UpdaterTests(UpdateRig rig)
        {
            this.rig = rig;
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\PELDEREN\CloudPos"))
            {
                key.SetValue("InstallDir", pos);
                key.Flush();
            }
        }

        string Upgrade => Path.Combine(pos, "temp", "upgrade");

        [Theory]
        [InlineData("2.3.4", "inc-2.3.5.zip", "0", "1", "2.3.5")]   // same Major.Minor: the incremental package
        [InlineData("2.2.0", "full-2.4.0.zip", "1", "0", "2.4.0")]  // older Major.Minor: the full package, forced
        public void NewerVersion_WritesInfoAndStartsUpdater(string local, string package, string isforce, string type, string version)
        {
            new Upgrade().StartUpgrade("dev", new Version(local), new IntPtr(1234));

            var info = XDocument.Load(Path.Combine(Upgrade, "updateInfo.xml")).Root;
            Assert.Equal(rig.Url + "pkg/" + package, info.Element("url").Value);
            Assert.Equal(package, info.Element("packagename").Value);
            Assert.Equal(isforce, info.Element("isforce").Value);
            Assert.Equal(type, info.Element("upgradetype").Value);
            Assert.Equal(version, info.Element("versionno").Value);
            Assert.Equal("1234", info.Element("hWnd").Value);
            Assert.Equal(UpdateRig.Exe.Length, new FileInfo(Path.Combine(Upgrade, "SilentUpdate.exe")).Length);
            Assert.True(UpdateRig.Wait(() => UpdateRig.Running(pos).Any(), 20), "SilentUpdate.exe was not started");
            UpdateRig.Stop(pos);
        }

        [Fact]
        public void NoNewerVersion_ReleasesNothing()
        {
            // A first check in a POS process: nothing left from an earlier one.
            UpdateInfo.Instance.updateInfo.url = "";
            new Upgrade().StartUpgrade("dev", new Version("2.3.5"), new IntPtr(1234));
            Assert.False(Directory.Exists(Upgrade));
        }

        [Fact]
        public void Updater_InstallsPackageAndRestartsPos()
        {
            using (var updater = StartUpdater(rig.Md5))
            {
                Assert.True(updater.WaitForExit(90000), "SilentUpdate.exe did not finish");
                Assert.Equal(0, updater.ExitCode);
            }
            Assert.Equal("2.3.5", File.ReadAllText(Path.Combine(pos, "readme.txt")).Trim());
            Assert.True(File.Exists(Path.Combine(pos, "Html", "js", "a.js")));
            Assert.False(File.Exists(Path.Combine(pos, "temp", "inc-2.3.5.zip")));
            Assert.Equal(pos, File.ReadAllText(Path.Combine(pos, "restarted")).Trim());
        }

        [Fact]
        public void Updater_WrongMd5_InstallsNothing()
        {
            using (var updater = StartUpdater(new string('0', 32)))
            {
                // ZipHelper logs the mismatch, then deletes the package.
                var log = Path.Combine(pos, "LogFiles");
                Assert.True(UpdateRig.Wait(() => Directory.Exists(log) && Directory.GetFiles(log).Any(f => File.ReadAllText(f).Contains("MD5不同"))
                    && !File.Exists(Path.Combine(pos, "temp", "inc-2.3.5.zip")), 60));
                updater.Kill();
                updater.WaitForExit();
            }
            Assert.False(File.Exists(Path.Combine(pos, "readme.txt")));
            Assert.False(File.Exists(Path.Combine(pos, "restarted")));
        }

        /// <summary>
        /// updateInfo.xml as RalviLin writes it for the incremental package, the updater released beside
        /// it, and a POS (a program that notes the folder it runs from) to be restarted.
        /// </summary>
        Process StartUpdater(string key)
        {
            Directory.CreateDirectory(Upgrade);
            new XElement("updateinfo", new XElement("url", rig.Url + "pkg/inc-2.3.5.zip"), new XElement("isforce", "0"),
                new XElement("versionno", "2.3.5"), new XElement("upgradetype", "1"), new XElement("key", key),
                new XElement("packagename", "inc-2.3.5.zip"), new XElement("versiondesc", "fixes"), new XElement("hWnd", "0"))
                .Save(Path.Combine(Upgrade, "updateInfo.xml"));
            File.WriteAllBytes(Path.Combine(Upgrade, "SilentUpdate.exe"), UpdateRig.Exe);
            // The POS: a program that notes, in its own folder, the folder it runs from (where it finds its assemblies).
            var program = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                new System.CodeDom.Compiler.CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(pos, "FendaTec.exe") },
                "class Pos { static void Main() { var dir = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');"
                + " System.IO.File.WriteAllText(System.IO.Path.Combine(dir, \"restarted\"), dir); } }");
            Assert.Empty(program.Errors);
            return Process.Start(new ProcessStartInfo("mono", Path.Combine(Upgrade, "SilentUpdate.exe")) { UseShellExecute = false, WorkingDirectory = pos });
        }
    }

    /// <summary>
    /// The update server stand-in (stubs/CloudServer --update-port) on loopback over a folder with
    /// getNewest and the package, reached by RalviLin's fixed hosts as a proxy; HKCU of this process
    /// and of the updaters it starts in a folder of the run.
    /// </summary>
    public sealed class UpdateRig : IDisposable
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "updaters-" + Process.GetCurrentProcess().Id);
        public static readonly byte[] Exe;
        public readonly string Url;
        public readonly string Md5;
        public readonly byte[] Package;
        readonly Process server;

        static UpdateRig()
        {
            string home = NewDir("home");
            typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler")
                .GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.Combine(home, ".mono", "registry"));
            Environment.SetEnvironmentVariable("HOME", home);
            using (var exe = typeof(Upgrade).Assembly.GetManifestResourceStream("SilentUpdate.exe"))
            using (var bytes = new MemoryStream())
            {
                exe.CopyTo(bytes);
                Exe = bytes.ToArray();
            }
        }

        public UpdateRig()
        {
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            string srv = NewDir("srv"), payload = NewDir("payload");
            Directory.CreateDirectory(Path.Combine(payload, "Html", "js"));
            File.WriteAllText(Path.Combine(payload, "readme.txt"), "2.3.5");
            File.WriteAllText(Path.Combine(payload, "Html", "js", "a.js"), "var a = 1;");
            File.WriteAllText(Path.Combine(payload, "files.xml"),
                "<files><file fileName=\"readme.txt\" filePath=\"\"/><file fileName=\"a.js\" filePath=\"Html\\js\"/></files>");
            Directory.CreateDirectory(Path.Combine(srv, "pkg"));
            ZipFile.CreateFromDirectory(payload, Path.Combine(srv, "pkg", "inc-2.3.5.zip"));
            Package = File.ReadAllBytes(Path.Combine(srv, "pkg", "inc-2.3.5.zip"));
            using (var md5 = System.Security.Cryptography.MD5.Create())
                Md5 = string.Concat(md5.ComputeHash(Package).Select(b => b.ToString("x2")));
            Directory.CreateDirectory(Path.Combine(srv, "mt", "pos", "version", "entry"));
            File.WriteAllText(Path.Combine(srv, "mt", "pos", "version", "entry", "getNewest"),
                "{\"success\":1,\"data\":{\"updateappname\":\"SilentUpdate.exe\",\"updateversionno\":\"2.3.5\",\"updateupgradetype\":\"1\"," +
                $"\"updatepackageurl\":\"{Url}pkg/inc-2.3.5.zip\",\"updatepackagekey\":\"{Md5}\",\"updatepackagename\":\"inc-2.3.5.zip\"," +
                $"\"isforce\":\"0\",\"versiondesc\":\"fixes\",\"packageurl\":\"{Url}pkg/full-2.4.0.zip\",\"versionno\":\"2.4.0\"," +
                "\"upgradetype\":\"0\",\"packagekey\":\"ffffffffffffffffffffffffffffffff\"}}");

            string bin = Path.GetDirectoryName(typeof(UpdateRig).Assembly.Location);
            string exe = Path.GetFullPath(Path.Combine(bin, "../../../../stubs/CloudServer/bin/Debug/CloudServer.exe"));
            server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --port {FreePort()} --update-port {port} --update-root \"{srv}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(exe),
            });
            var ready = new ManualResetEventSlim();
            server.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("listening")) ready.Set(); };
            server.BeginOutputReadLine();
            if (!ready.Wait(30000))
                throw new Exception("update server did not start");
            // RalviLin's hosts are fixed (http://posdev.…): the stand-in answers them as a proxy.
            WebRequest.DefaultWebProxy = new WebProxy(Url);
        }

        public static string NewDir(string name)
        {
            string dir = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static bool Wait(Func<bool> done, int seconds)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
                if (done())
                    return true;
            return false;
        }

        /// <summary>
        /// The SilentUpdate.exe processes started from the install folder dir. Mono starts a managed exe
        /// as "mono-sgen x.exe", which GetProcessesByName("x") does not find, so the command lines are read.
        /// </summary>
        public static Process[] Running(string dir) => Process.GetProcesses()
            .Where(p => { try { return File.ReadAllText($"/proc/{p.Id}/cmdline").Contains(dir); } catch (IOException) { return false; } }).ToArray();

        public static void Stop(string dir)
        {
            foreach (var p in Running(dir))
            {
                p.Kill();
                p.WaitForExit();
            }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Root, true);
        }
    }
}
