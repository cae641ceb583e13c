using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Natives;
using FendaTec.Services.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// Local settings, network lines, the config migration and the SQL debug tools, through the page keys and the
    /// program's own entry points.
    /// </summary>
    public class SettingsTests
    {
        private static int task;

        public SettingsTests()
        {
            Assert.NotNull(Stores.User);
        }

        private static JObject Call(string key, object param)
        {
            var line = PageCalls.Main(key, "set" + Interlocked.Increment(ref task), param as string ?? JsonConvert.SerializeObject(param));
            Assert.NotNull(line);
            var js = line.Substring(line.IndexOf("('") + 2, line.Length - line.IndexOf("('") - 5);
            return (JObject)JObject.Parse(Regex.Replace(js, @"\\(.)", m => m.Groups[1].Value))["result"];
        }

        /// <summary>
        /// The page's bound object, with the services the start registers for it.
        /// </summary>
        private static readonly Lazy<NativeMethod2> Page = new Lazy<NativeMethod2>(() =>
        {
            if (RootFac.Root.GetService<NetworkStatusInfo>() == null)
                RootFac.Root.Register<NetworkStatusInfo, NetworkStatusInfo>(Lifetime.Root);
            if (RootFac.Root.GetService<Services.DataMatchingService>() == null)
                RootFac.Root.Register<Services.DataMatchingService, Services.DataMatchingService>(Lifetime.Root);
            return new NativeMethod2();
        });

        private static ILinkMaps Links()
        {
            if (RootFac.Root.GetService<ILinkMaps>() == null)
                RootFac.Root.Register<ILinkMaps, ConfigLinkMaps>(Lifetime.Root);
            return RootFac.Root.GetService<ILinkMaps>();
        }

        /// <summary>
        /// A shop and branch of this run only, so that rows of earlier runs in the shared config store do not count.
        /// </summary>
        private static UserEntity NewBranch()
        {
            var code = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return new UserEntity { userid = "U0001", servercode = "000000", shopcode = code, branchcode = code + "01", access_code = "A1" };
        }

        /// <summary>
        /// The settings cache as login opens it; the product code of the package is the industry.
        /// </summary>
        private static void Open(ILinkMaps links, UserEntity user, string industry)
        {
            var product = Bizlogic.AppContext.Instance.Productcode;
            Bizlogic.AppContext.Instance.Productcode = industry;
            links.Init(user);
            Bizlogic.AppContext.Instance.Productcode = product;
        }

        private static string Setting(string code)
        {
            var item = Call("getLocalSettings", "{}")["data"]["list"].FirstOrDefault(i => (string)i["configcode"] == code);
            return item == null ? null : (string)item["configvalue"];
        }

        [Fact]
        public void SettingsStartFromTheIndustryDefaultsKeepChangesAndReset()
        {
            var links = Links();
            var meal = NewBranch();
            // Light meal (6): tag numbers on by default.
            Open(links, meal, "6");
            links.GetApiInfo();
            Assert.Equal("1", Setting("open_tag_no"));
            Assert.Equal("1", (string)Call("updateLocalSetting", new { setkeys = new[] { new { configcode = "open_tag_no", configvalue = "0" } } })["success"]);
            // A new start reads the stored row.
            Open(links, meal, "6");
            Assert.Equal("0", Setting("open_tag_no"));
            Assert.Equal("1", (string)Call("resetLocalSettings", new { type = "2", resetkeys = new string[0] })["success"]);
            Assert.Equal("1", Setting("open_tag_no"));
            // Farmers' markets (1) do not show tag numbers.
            Open(links, NewBranch(), "1");
            links.GetApiInfo();
            Assert.NotEmpty(Call("getLocalSettings", "{}")["data"]["list"]);
            Assert.Null(Setting("open_tag_no"));
        }

        [Fact]
        public void LineSwitchesWhenTheCurrentLineStopsAnswering()
        {
            var context = RuntimeContext.Instance;
            var hosts = new Dictionary<int, string>(context.HostList);
            var second = new CloudStandIn();
            try
            {
                context.LanStatus = true;
                using (var first = new CloudStandIn())
                {
                    context.HostList = new Dictionary<int, string> { { 1, first.Line }, { 2, second.Line } };
                    var status = Call("getLineStatus", "{}")["data"];
                    Assert.Equal("1", (string)status["currentLineNumber"]);
                    Assert.Equal(first.Line, context.CurrentNetworkLine);
                }
                var after = Call("getLineStatus", "{}")["data"];
                Assert.Equal("2", (string)after["currentLineNumber"]);
                Assert.Equal("-1", (string)after["lineStatus"][0]["status"]);
                Assert.Equal(second.Line, context.CurrentNetworkLine);
                Assert.Equal("1", context.NetworkStatus);
            }
            finally
            {
                second.Dispose();
                context.HostList = hosts;
                context.CurrentNetworkLine = hosts.Values.FirstOrDefault();
                context.NetworkStatus = "1";
            }
        }

        [Fact]
        public void ConfigMigrationMovesOldDeviceAndSettingRowsOnce()
        {
            var user = NewBranch();
            var key = RegHelper.GetKey2(true);
            var range = $"default_{user.servercode}_{user.shopcode}_{key}";
            var printer = new DeviceInstance { guid = Guid.NewGuid().ToString(), name = "旧小票机", devicetype = "0", linktype = "5", ipaddress = "127.0.0.1", port = "9100", isopen = "0" };
            var devices = new Dictionary<string, List<DeviceInstance>> { { range, new List<DeviceInstance> { printer } } };
            var old = new Dictionary<string, SettingsEntity> { { range, new SettingsEntity { common = new List<ConfigCenterEntity> { new ConfigCenterEntity { configcode = "open_tag_no", configname = "号牌", configvalue = "1" } } } } };
            var file = DeviceContext.Instance.DeviceFilePath;
            try
            {
                File.WriteAllText(file, JsonConvert.SerializeObject(devices));
                new Dao.DbManagers.ConfigInfoEntityManager().SetConfig("setconfigmg", JsonConvert.SerializeObject(old));
                new UserEntityManager().SaveOrUpdateUser(user);
                // Flags of earlier runs in the shared config store.
                Call("executeSql", new { dbName = "Config", sql = "delete from ConfigInfoEntity where key like 'Migration%'" });
                LoginUserManager.Instance.UserEntity = user;
                Page.Value.DataChecker();

                // A device added to the old file later is not taken over: the move is done.
                devices[range].Add(new DeviceInstance { guid = Guid.NewGuid().ToString(), name = "后加的秤", devicetype = "3", isopen = "0" });
                File.WriteAllText(file, JsonConvert.SerializeObject(devices));
                Page.Value.DataChecker();

                var links = Links();
                Open(links, user, "0");
                Assert.Equal(new[] { "旧小票机" }, links.GetDeviceList().Select(d => d.name));
                // Normal shops start with tag numbers off; the old row had them on.
                Assert.Equal("1", links.GetSettings().Single(s => s.configcode == "open_tag_no").configvalue);
            }
            finally
            {
                File.Delete(file);
                LoginUserManager.Instance.UserEntity = Stores.User;
            }
        }

        [Fact]
        public void DebugSqlWritesAndQueriesAStore()
        {
            Assert.Equal("1", (string)Call("businessPoint", new { shopcode = Stores.User.shopcode, branchcode = Stores.User.branchcode, ticketcode = "BP-1" })["success"]);
            var log = Path.GetFileNameWithoutExtension(Bizlogic.AppContext.Instance.LogDbName);
            var rows = Call("executeQuerySql", new { dbName = log, sql = "select ticketcode, SynStatus from BusinessPointLogEntity" });
            Assert.Equal("1", (string)rows["success"]);
            Assert.Equal("[{\"ticketcode\":\"BP-1\",\"synstatus\":\"1\"}]", (string)rows["data"]["data"]);
            Assert.Equal("1", (string)Call("executeSql", new { dbName = log, sql = "update BusinessPointLogEntity set SynStatus = '0'" })["data"]["rows"]);
            Assert.Equal("0", (string)Call("executeSql", new { dbName = log, sql = "delete from BusinessPointLogEntity where ticketcode = 'none'" })["success"]);
            Assert.Equal("0", (string)Call("executeQuerySql", new { dbName = log, sql = "select * from NoSuchTable" })["success"]);
        }
    }
}
