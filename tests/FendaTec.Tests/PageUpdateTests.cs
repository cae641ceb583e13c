using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// The page update (service UpdateWeb, Update/WebUpdater): the update server's web_file_config.xml is
    /// compared with Html\main's, the package downloaded, MD5-checked, unpacked and copied over Html\main.
    /// The server's host is fixed, so the update server stand-in is reached as the proxy.
    /// </summary>
    public class PageUpdateTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "pageupdate-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        readonly string html = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Html", "main");
        readonly CloudStandIn server;
        readonly IWebProxy proxy = WebRequest.DefaultWebProxy;

        public PageUpdateTests()
        {
            Bizlogic.AppContext.Instance.Environment = "pro";
            Directory.CreateDirectory(html);
            File.WriteAllText(Path.Combine(html, "index.html"), "page 1.0.0");
            File.WriteAllText(Path.Combine(html, "web_file_config.xml"), "<?xml version=\"1.0\"?><update><html_version>1.0.0</html_version></update>");
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new CloudStandIn($"--update-port {port} --update-root \"{root}\"");
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        /// <summary>
        /// The package (a new index.html and config) on the server, announced with the given MD5 (its own if null).
        /// </summary>
        void Serve(string md5)
        {
            string dir = Path.Combine(root, "h5web", "html", "stablepos_h5", "pro");
            Directory.CreateDirectory(dir);
            string zip = Path.Combine(dir, "main-1.1.0.zip");
            using (var archive = new Ionic.Zip.ZipFile())
            {
                archive.AddEntry("index.html", "page 1.1.0");
                archive.AddEntry("web_file_config.xml", "<?xml version=\"1.0\"?><update><html_version>1.1.0</html_version></update>");
                archive.Save(zip);
            }
            using (var hash = System.Security.Cryptography.MD5.Create())
                md5 = md5 ?? string.Concat(hash.ComputeHash(File.ReadAllBytes(zip)).Select(b => b.ToString("x2")));
            File.WriteAllText(Path.Combine(dir, "web_file_config.xml"), "<?xml version=\"1.0\"?><update><html_version>1.1.0</html_version>" +
                $"<package_name>main-1.1.0.zip</package_name><md5>{md5}</md5><cover_path>Html/main</cover_path><roll_backup>true</roll_backup></update>");
        }

        /// <summary>
        /// The page's call as the browser makes it, from a thread of its own: WebClient raises the download's
        /// completion on the caller's synchronization context, and a test thread may carry one nothing pumps.
        /// </summary>
        static void Call(string taskid)
        {
            Task.Run(() => PageCalls.Main("UpdateWeb", taskid, "{\"type\":\"stablepos_h5\"}")).Wait();
        }

        [Fact]
        public void UpdateWeb_ReplacesPageFiles()
        {
            Serve(null);
            Call("web1");
            Assert.NotNull(PageCalls.Answer("web1", 20000, "\"progress\":400"));
            Assert.Equal("page 1.1.0", File.ReadAllText(Path.Combine(html, "index.html")));
            Assert.Contains("1.1.0", File.ReadAllText(Path.Combine(html, "web_file_config.xml")));
        }

        [Fact]
        public void UpdateWeb_WrongMd5_LeavesPageFiles()
        {
            Serve(new string('0', 32));
            Call("web2");
            Assert.Contains("\"success\":\"0\"", PageCalls.Answer("web2", 20000, "文件下载失败"));
            Assert.Equal("page 1.0.0", File.ReadAllText(Path.Combine(html, "index.html")));
            // A package missing from the server is a failed download, told to the page too.
            File.Delete(Path.Combine(root, "h5web", "html", "stablepos_h5", "pro", "main-1.1.0.zip"));
            Call("web3");
            Assert.Contains("\"success\":\"0\"", PageCalls.Answer("web3", 20000, "文件下载失败"));
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = proxy;
            server.Dispose();
            Directory.Delete(root, true);
            Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Html"), true);
        }
    }
}
