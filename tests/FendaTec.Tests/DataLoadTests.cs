using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Natives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// The shop's data loaded from the cloud stand-in after signing in (loadCommodityData), and the goods looked up in
    /// what the load stored.
    /// </summary>
    public class DataLoadTests : IClassFixture<SignInFixture>
    {
        private static int task;
        private readonly SignInFixture fixture;

        public DataLoadTests(SignInFixture fixture)
        {
            this.fixture = fixture;
        }

        private static string Task() => "load" + Interlocked.Increment(ref task);

        /// <summary>
        /// The last answer of a load, after its progress reports.
        /// </summary>
        private static JObject Result(string taskid)
        {
            var line = PageCalls.Answer(taskid, 60000, l => !l.Contains("\"progress\""));
            Assert.NotNull(line);
            var js = line.Substring(line.IndexOf("('") + 2, line.Length - line.IndexOf("('") - 5);
            return (JObject)JObject.Parse(Regex.Replace(js, @"\\(.)", m => m.Groups[1].Value))["result"];
        }

        private static string Load(int isAll)
        {
            var taskid = Task();
            RootFac.Root.GetService<IAction>().Executer3(PageCalls.Request("loadCommodityData", taskid, "{\"isAll\":" + isAll + "}"));
            return taskid;
        }

        /// <summary>
        /// Signs in to shop 100001 and loads all its data.
        /// </summary>
        private static void SignInAndLoad()
        {
            LoginTests.AssertOk(LoginTests.SignIn());
            LoginTests.AssertOk(Result(Load(1)));
        }

        /// <summary>
        /// A change of the platform's data through the stand-in's admin path.
        /// </summary>
        private void Admin(object change)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString($"http://{fixture.Cloud.Line}/standin/admin/data", JsonConvert.SerializeObject(change));
            }
        }

        private static SKUEntity Sku(string skucode)
        {
            using (var db = SugarDao.Instance)
                return db.Queryable<SKUEntity>().Where(k => k.skucode == skucode).ToList().FirstOrDefault();
        }

        private static object SeedSku(string skucode, string price)
        {
            return new { uid = "sku-" + skucode, shopcode = "100001", branchcode = "100001001", spucode = "S0012", skucode, commodityname = "巧克力", barcode = "6901234567960", saleprice = price, pricing = "1", commoditystatus = "0", updownstatus = "1", commodityclassify = "1", speclevel = "0" };
        }

        [Fact]
        public void FullLoadLeavesTheSeedGoodsInTheStore()
        {
            SignInAndLoad();
            using (var db = SugarDao.Instance)
            {
                Assert.Equal(16, db.Queryable<SKUEntity>().Where(k => k.shopcode == "100001").ToList().Count);
                Assert.Equal(15, db.Queryable<SPUEntity>().Where(p => p.shopcode == "100001").ToList().Count);
            }
            Assert.Equal("6901234567892", Sku("K0001").barcode);
            Assert.Equal("10001", Sku("K0005").barcode);
            LoginTests.AssertOk(LoginTests.Call("GetCommodityInfo", "{}"));
            Assert.Equal("A0001", (string)LoginTests.Call("getsaleactivitybasic", "{}")["data"]["data"][0]["actid"]);
        }

        /// <summary>
        /// A price changed and goods removed on the platform reach the store with the next incremental load, whether the
        /// platform hands out uid batches (3) or a SQLite file to download and attach (1).
        /// </summary>
        [Theory]
        [InlineData(3, "8.80")]
        [InlineData(1, "7.70")]
        public void IncrementalLoadAppliesTheChange(int operatetype, string price)
        {
            SignInAndLoad();
            Admin(new { shopcode = "100001", set = new { uidsoperatetype = operatetype } });
            try
            {
                Admin(new { shopcode = "100001", list = "skus", upsert = new[] { SeedSku("K0013", price), SeedSku("K0099", "1.00") } });
                LoginTests.AssertOk(Result(Load(0)));
                Assert.Equal(price, Sku("K0013").saleprice);
                Assert.NotNull(Sku("K0099"));

                Admin(new { shopcode = "100001", list = "skus", delete = new[] { "sku-K0099" } });
                LoginTests.AssertOk(Result(Load(0)));
                Assert.Null(Sku("K0099"));
            }
            finally
            {
                Admin(new { shopcode = "100001", set = new { uidsoperatetype = 3 } });
            }
        }

        [Fact]
        public void CancelledLoadRestoresTheBackup()
        {
            SignInAndLoad();
            var before = Sku("K0013").saleprice;
            Admin(new { shopcode = "100001", list = "skus", upsert = new[] { SeedSku("K0013", "99.00") } });
            Admin(new { shopcode = "100001", set = new { uidsdelayms = 2000 } });
            try
            {
                var taskid = Load(0);
                // Cancelled while the platform is slow to hand out the package uids, after the changed goods were stored.
                Assert.NotNull(PageCalls.Answer(taskid, 30000, l => l.Contains("\"progress\":400")));
                new NativeMethod2 { Actions = RootFac.Root.GetService<IAction>() }.CancelLoadCommodity();
                Assert.Equal("0", (string)Result(taskid)["success"]);
                Assert.Equal(before, Sku("K0013").saleprice);
            }
            finally
            {
                Admin(new { shopcode = "100001", set = new { uidsdelayms = 0 } });
            }
        }

        [Theory]
        [InlineData("barcode", "6901234567892", "S0001")]
        [InlineData("commodityname", "矿泉水", "S0003")]
        [InlineData("mnemonic", "KQS", "S0003")]
        [InlineData("saleprice", "12.80", "S0004")]
        public void GoodsAreFoundBy(string searchtype, string keyword, string spucode)
        {
            SignInAndLoad();
            var found = LoginTests.Call("getBasicCommodity", new { searchtype, keyword, pageindex = 1, pagesize = 10, level = 0, categorycode = "", model = "" });
            LoginTests.AssertOk(found);
            Assert.Equal(new[] { spucode }, found["data"]["data"].Select(s => (string)s["spucode"]).ToArray());
        }

        [Fact]
        public void PreciseSearchCountsEveryMatch()
        {
            SignInAndLoad();
            // 橙汁1L and 橙子 share the mnemonic CZ: two goods, one a page.
            var found = LoginTests.Call("getBasicCommodity", new { searchtype = "precise", keyword = "CZ", pageindex = 1, pagesize = 1, level = 0 });
            LoginTests.AssertOk(found);
            Assert.Single(found["data"]["rows"]);
            Assert.Equal(2, (int)found["data"]["total"]);
        }

        [Fact]
        public void WeighingBarcodeIsParsedByTheStoredStyle()
        {
            SignInAndLoad();
            // Department 29 (27 is the print tests' weight style), a five-digit goods code, the amount in five
            // digits with two decimals, a check digit.
            const string style = "F229W500E520C100";
            if (!RootFac.Root.GetService<ILinkMaps>().HasBarcodeStyle(style))
                LoginTests.AssertOk(LoginTests.Call("addOrEditBarcodeStyle", new { style, name = "称重码", oldstyle = "" }));
            var scanned = LoginTests.Call("querycommoditybybarcode", new { barcode = "2910001012805" });
            LoginTests.AssertOk(scanned);
            Assert.Equal("S0004", (string)scanned["data"]["spuList"][0]["spucode"]);
            Assert.Equal("K0005", (string)scanned["data"]["skuPricelist"][0]["skucode"]);
            Assert.Equal("12.8", (string)scanned["data"]["skuPricelist"][0]["amount"]);
        }

        [Fact]
        public void UnknownBarcodeFindsNothing()
        {
            SignInAndLoad();
            var scanned = LoginTests.Call("querycommoditybybarcode", new { barcode = "6909999999999" });
            LoginTests.AssertOk(scanned);
            Assert.Null(scanned["data"]?["spuList"]);
        }
    }
}
