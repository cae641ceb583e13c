using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using CloudPosUpdate.Models;
using CloudPosUpdate.Utils;
using SelleVan.Bizlogic;
using Xunit;
using PosUpdateInfo = CloudPosUpdate.Models.UpdateInfo;
using SelleVanInfo = SelleVan.Bizlogic.UpdateInfo;

namespace Updaters.Tests
{
    /// <summary>
    /// Updater pair A: SelleVan (in the POS) writes updateInfo.xml and releases the CloudPosUpdate.exe it
    /// carries; CloudPosUpdate reads the file, downloads the package from the update server stand-in,
    /// checks its MD5, installs it under rootPath and restarts the POS.
    /// </summary>
    public class PairATests : IClassFixture<UpdateRig>
    {
        readonly UpdateRig rig;
        readonly string pos = UpdateRig.NewDir("pos-a");

        public PairATests(UpdateRig rig)
        {
            this.rig = rig;
        }

        string Upgrade => Path.Combine(pos, "temp", "upgrade");

        /// <summary>
        /// The start-up check's result (incremental, invoking "0") as SelleVan writes it.
        /// </summary>
        void WriteInfo(string key, string invoking = "0")
        {
            SelleVanInfo.Instance.updateInfo = new SelleVan.Bizlogic.UpdateInfoEntity
            {
                url = rig.Url + "pkg/inc-2.3.5.zip", isforce = "1", versionno = "2.3.5", upgradetype = "1",
                key = key, packagename = "inc-2.3.5.zip", versiondesc = "fixes"
            };
            XMLUtils.CreatConfig("", "", invoking, pos, Upgrade);
        }

        [Fact]
        public void StartUpUpdate_InstallsPackageAndRestartsPos()
        {
            WriteInfo(rig.Md5);
            string exe = new Releaser().ReleaseEXE(Upgrade);
            File.WriteAllText(Path.Combine(pos, "FendaTec.exe"), "#!/bin/sh\npwd > restarted\n");
            Process.Start("chmod", "+x " + Path.Combine(pos, "FendaTec.exe")).WaitForExit();
            using (var updater = Process.Start(new ProcessStartInfo("mono", exe) { UseShellExecute = false, WorkingDirectory = pos }))
            {
                Assert.True(updater.WaitForExit(90000), "CloudPosUpdate.exe did not finish");
            }
            Assert.Equal("2.3.5", File.ReadAllText(Path.Combine(pos, "readme.txt")).Trim());
            Assert.Equal("var a = 1;", File.ReadAllText(Path.Combine(pos, "Html", "js", "a.js")));
            Assert.False(File.Exists(Path.Combine(pos, "temp", "inc-2.3.5.zip")));
            Assert.True(UpdateRig.Wait(() => File.Exists(Path.Combine(pos, "restarted")), 20), "the POS was not restarted");
            Assert.Equal(pos, File.ReadAllText(Path.Combine(pos, "restarted")).Trim());
        }

        [Fact]
        public void UpdateInfoXml_WrittenBySelleVan_ReadByUpdater()
        {
            SelleVan.AppContext.Instance.Handle = "4321";
            WriteInfo("abc", "1");
            new AnalysisXml().AnalysisXmlUpdate(Path.Combine(Upgrade, "updateInfo.xml"));

            var info = PosUpdateInfo.Instance.updateInfo;
            Assert.Equal(new[] { "1", pos, rig.Url + "pkg/inc-2.3.5.zip", "1", "2.3.5", "1", "abc", "inc-2.3.5.zip", "fixes", "4321" },
                new[] { info.invoking, info.rootPath, info.url, info.isforce, info.versionno, info.upgradetype, info.key, info.packagename, info.versiondesc, info.hWnd });
            Assert.Equal(Path.Combine(pos, "temp", "inc-2.3.5.zip"), info.zipPath);
            Assert.Equal(Path.Combine(pos, "temp"), Path.GetDirectoryName(info.unzipPath));
            Assert.Equal(Path.Combine(pos, "FendaTec.exe"), info.exePath);
        }

        [Theory]
        [InlineData("2.3.4", "2.3.5", true)]   // same Major.Minor, newer build: incremental
        [InlineData("2.3.5", "2.3.5", false)]
        [InlineData("2.2.9", "2.3.5", false)]  // newer Major.Minor: the full package instead
        public void IncrementalOnlyWithinMajorMinor(string local, string online, bool incremental)
        {
            Assert.Equal(incremental, VersionHelper.InVersionJudge("1", new Version(local), new Version(online)));
        }

        [Theory]
        [InlineData("1", "2.2.9", "2.3.5", 1)]  // Major.Minor differs: Base or full package
        [InlineData("1", "2.3.4", "2.3.5", 2)]
        [InlineData("0", "2.2.9", "2.3.5", 2)]  // full package type: any newer version
        [InlineData("0", "2.3.5", "2.3.5", 3)]
        public void VersionJudge(string type, string local, string online, int result)
        {
            Assert.Equal(result, VersionHelper.VersionJudge(type, new Version(local), new Version(online)));
        }

        /// <summary>
        /// A zip of the given entries in the POS's temp folder, and the updater's UpdateInfo pointing at it.
        /// </summary>
        string Package(string key, params string[] entries)
        {
            string zip = Path.Combine(pos, "temp", "p.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                foreach (var entry in entries)
                    using (var w = new StreamWriter(archive.CreateEntry(entry).Open()))
                        w.Write(entry);
            PosUpdateInfo.Instance.updateInfo.key = key ?? Md5(zip);
            PosUpdateInfo.Instance.updateInfo.rootPath = pos;
            return zip;
        }

        static string Md5(string file)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(File.ReadAllBytes(file)).Select(b => b.ToString("x2")));
        }

        [Fact]
        public void WrongMd5_NothingUnpacked_PackageDeleted()
        {
            string zip = Package(new string('0', 32), "a.txt");
            string dir = Path.Combine(pos, "temp", "unzip");
            Assert.False(ZipHelper.Decompression(zip, dir, true));
            Assert.False(Directory.Exists(dir) && Directory.EnumerateFileSystemEntries(dir).Any());
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void EntryOutsideTarget_NothingUnpacked()
        {
            string zip = Package(null, "a.txt", "../../evil.txt");
            string dir = Path.Combine(pos, "temp", "unzip");
            Assert.False(ZipHelper.Decompression(zip, dir, true));
            Assert.False(File.Exists(Path.Combine(dir, "a.txt")));
            Assert.False(File.Exists(Path.Combine(pos, "evil.txt")));
        }

        [Fact]
        public void IncrementalInstall_FileMissingFromPackage_Fails()
        {
            string dir = UpdateRig.NewDir("unzip");
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            File.WriteAllText(Path.Combine(dir, AnalysisXml.MANIFEST), "<files><file fileName=\"a.txt\" filePath=\"\"/><file fileName=\"b.txt\" filePath=\"\"/></files>");
            PosUpdateInfo.Instance.updateInfo.rootPath = pos;
            Assert.False(new Installer().InInstall(dir));
        }

        void Source(string url)
        {
            var info = PosUpdateInfo.Instance.updateInfo;
            info.url = url;
            info.tempPath = Path.Combine(pos, "temp");
            info.zipPath = Path.Combine(info.tempPath, "inc-2.3.5.zip");
            info.isServerErr = false;
        }

        [Fact]
        public void Download_ResumesPartialPackage()
        {
            Source(rig.Url + "pkg/inc-2.3.5.zip");
            byte[] whole = rig.Package;
            Directory.CreateDirectory(Path.Combine(pos, "temp"));
            File.WriteAllBytes(PosUpdateInfo.Instance.updateInfo.zipPath, whole.Take(100).ToArray());
            Assert.True(new DownloadUitls().DownloadFileLoad());
            Assert.Equal(whole, File.ReadAllBytes(PosUpdateInfo.Instance.updateInfo.zipPath));
        }

        [Fact]
        public void Download_ServerErrorAndNetworkError_AreTold()
        {
            var proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = null;
            try
            {
                Source(rig.Url + "pkg/missing.zip");
                Assert.False(new DownloadUitls().DownloadFileLoad());
                Assert.True(PosUpdateInfo.Instance.updateInfo.isServerErr);

                Source("http://127.0.0.1:" + UpdateRig.FreePort() + "/pkg/inc-2.3.5.zip");
                Assert.False(new DownloadUitls().DownloadFileLoad());
                Assert.False(PosUpdateInfo.Instance.updateInfo.isServerErr);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
