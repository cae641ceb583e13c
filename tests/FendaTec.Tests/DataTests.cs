using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;
using Xunit;

namespace FendaTec.Tests
{
    /// <summary>
    /// The stores of one test run: new file names under the test's DataBase folder, created the way the start creates
    /// them, and a signed-in user the managers filter by.
    /// </summary>
    public static class Stores
    {
        public static string Folder => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataBase");
        public static readonly UserEntity User = new UserEntity { userid = "U0001", shopcode = "100001", branchcode = "100001001", access_code = "A1" };

        static Stores()
        {
            // The program's base folder ends with a separator, and the POS joins file names to it; the test domain's
            // does not, so it gets one (Mono keeps the setup in a non-public field).
            var setup = (AppDomainSetup)typeof(AppDomain).GetMethod("getSetup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(AppDomain.CurrentDomain, null);
            setup.ApplicationBase = setup.ApplicationBase.TrimEnd('/') + "/";
            var run = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var app = Bizlogic.AppContext.Instance;
            app.CurrentDbNameV5 = run + "main.db";
            app.CurrentConfigDbName = "Config.db";
            app.OrderDbName = run + "order.db";
            app.LogDbName = run + "log.db";
            app.DebugDbName = run + "debug.db";
            app.LastDbName = run + "last.db";
            LoginUserManager.Instance.UserEntity = User;
            typeof(Bizlogic.AppContext).Assembly.GetType("FendaTec.Program").GetMethod("CheckDatabase", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        public static string File(string name) => System.IO.Path.Combine(Folder, name);
    }

    public class DataTests
    {
        private static BillEntity Bill(string ticketcode, string statue = "cached")
        {
            return new BillEntity { ticketcode = ticketcode, shopcode = Stores.User.shopcode, branchcode = Stores.User.branchcode, orderstatus = "10", ticketstatue = statue };
        }

        private static void Save(BillEntity bill)
        {
            new BillEntityManager(Stores.User).InsertBillEntity(bill);
            new BillCommodityEntityManager(Stores.User).InsertBillCommodityList(new List<BillCommodityEntity>
            {
                new BillCommodityEntity { uid = bill.ticketcode + "_1", ticketcode = bill.ticketcode, commodityname = "可乐" },
                new BillCommodityEntity { uid = bill.ticketcode + "_2", ticketcode = bill.ticketcode, commodityname = "雪碧" }
            });
            new PayDetailEntityManager(Stores.User).InsertPayDetail(new PayDetailEntity { ticketcode = bill.ticketcode, paytypecode = "60000", payamount = "6.00" });
        }

        [Fact]
        public void StartCreatesTheStores()
        {
            _ = Stores.User; // sets up the stores of this run first
            var app = Bizlogic.AppContext.Instance;
            Assert.True(System.IO.File.Exists(Stores.File(app.CurrentDbNameV5)));
            Assert.True(System.IO.File.Exists(Stores.File(app.CurrentConfigDbName)));
            using (var db = SugarDao.Instance)
                Assert.True(db.DbMaintenance.IsAnyTable(nameof(BillEntity), false));
            using (var db = ConfigSugarDao.Instance)
                Assert.True(db.DbMaintenance.IsAnyTable(nameof(PrinterModel), false));
        }

        [Fact]
        public void DeleteTakesTheBillsLinesWithIt()
        {
            Save(Bill("B-delete"));
            // The delete reaches the shift's payments too; their table is made by their manager, which the POS's
            // shift services create at its start.
            new Dao.ChangeDuty.OrderPayEntityManager();
            var manager = new BillEntityManager(Stores.User);
            manager.DeleteBillsByTicketcode("B-delete");
            Assert.Null(manager.GetBillByTicketCode("B-delete"));
            using (var db = SugarDao.Instance)
                Assert.Equal(0, db.Queryable<BillCommodityEntity>().Where(c => c.ticketcode == "B-delete").Count());
        }

        [Fact]
        public void UnsentBillsOfThisBranchAreFound()
        {
            Save(Bill("B-cached"));
            Save(Bill("B-sent", "updated"));
            var other = Bill("B-other");
            other.branchcode = "100002001";
            new BillEntityManager(Stores.User).InsertBillEntity(other);
            var found = new BillEntityManager(Stores.User).GetBillEntityByStatue2(new List<string> { "cached", "failed" }, true);
            Assert.Contains(found, b => b.ticketcode == "B-cached" && b.commoditys.Count == 2);
            Assert.DoesNotContain(found, b => b.ticketcode == "B-sent" || b.ticketcode == "B-other");
        }

        [Fact]
        public void SavingTheSameTicketTwiceKeepsOneRow()
        {
            var manager = new BillEntityManager(Stores.User);
            manager.SaveOrUpdateBillEntity(Bill("B-twice"));
            var again = Bill("B-twice");
            again.orderstatus = "20";
            manager.SaveOrUpdateBillEntity(again);
            Assert.Single(manager.GetBillByTicketCode(new List<string> { "B-twice" }));
            Assert.Equal("20", manager.GetBillByTicketCode("B-twice").orderstatus);
        }
    }
}
