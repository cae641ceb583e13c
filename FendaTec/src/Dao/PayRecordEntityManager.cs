/*
 * Stores and reads payment records, with their payment details and refund commodities, in SQLite
 * through SqlSugar, and totals a cashier's finished bills for a shift. A record and its children
 * are linked by a shared guid plus the ticket code. Inserts stamp the guid onto every child before
 * writing, and reads match children on both fields. The range query collects distinct ticket
 * codes, splits them into batches, loads each batch on its own task and connection, and merges the
 * results into one list. Filters that read _UserEntity need an instance built with a UserEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SqlSugar;
using FendaTec.Bizlogic;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    /// <summary>
    /// PayRecord 从表数据库访问
    /// </summary>
    public class PayRecordEntityManager : DbContext<PayRecordEntity>
    {
        private UserEntity _UserEntity;
        public PayRecordEntityManager()
        {
            // The parameterless constructor creates the PayRecordEntity table when it does not
            // exist yet; the UserEntity constructor skips this check.
            if (!base.Db.DbMaintenance.IsAnyTable(typeof(PayRecordEntity).Name))
            {
                base.Db.CodeFirst.InitTables<PayRecordEntity>();
            }
        }


        public PayRecordEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        public int InsertPayRecord(PayRecordEntity payRecord) {
            // Gives the record a new guid and copies it to every payment detail and refund
            // commodity so later reads can join them back. paydetails must not be null, because
            // ForEach runs on it unconditionally.
            payRecord.guid = GuidUtils.GetNewGuid();
            payRecord.paydetails.ForEach(i=> { i.guid = payRecord.guid; });
            // saletimel is the numeric form of saletime that the range filters compare against.
            payRecord.saletimel= DateUtils.TimeString2Long(payRecord.saletime);
            if (payRecord.commoditys != null)
            {
                payRecord.commoditys.ForEach(i => { i.guid = payRecord.guid; });
                new RefundCommoditiesManager().InsertRefundCommodities(payRecord.commoditys);
            }
            // Refund commodities are written first, then the record, then the details. The value
            // returned is the detail insert count from the next manager, not the record count.
            base.Db.Insertable(payRecord).ExecuteCommand();
            return new PayRecordDetailEntityManager().InsertPayRecordDetail(payRecord.paydetails);
        }

        public int InsertPayRecord(List<PayRecordEntity> lst)
        {
            // Inserts the list as given, without assigning guids or deriving saletimel.
            return base.Db.Insertable(lst).ExecuteCommand();
        }


        /// <summary>
        /// 根据时间段统计笔数
        /// </summary>
        /// <returns></returns>
        public int GetPayRecordCountByParams(long startDateTime, long endDateTime, string cashierid, string ordertype, string tradetypeheader)
        {
            // Counts records whose saletimel lies in the closed range and that match the cashier,
            // order type, trade type header, and the shop and branch of _UserEntity. _UserEntity
            // is null unless this instance was built with a UserEntity.
            return Db.Queryable<PayRecordEntity>().Where(i => i.saletimel >= startDateTime && i.saletimel <= endDateTime && i.cashierid == cashierid && i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode && i.ordertype == ordertype && i.tradetypeheader == tradetypeheader).Count();
        }

        public object GetTotalPayRecord(string json)
        {
            // The JSON must carry starttime, endtime, cashierid, shopcode and branchcode; the two
            // times are turned into the same numeric form as saletimel.
            dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(json);
            string starttime = obj.starttime;
            string endtime = obj.endtime;
            string cashierid = obj.cashierid;
            long startDateTime = DateUtils.TimeString2Long(starttime);
            long endDateTime = DateUtils.TimeString2Long(endtime);
            string shopcode =obj.shopcode;
                string branchcode = obj.branchcode;
                // Distinct runs in memory after the query, so a ticket code shared by several
                // records is queried only once.
                List<string> ticketcodelstraw = Db.Queryable<PayRecordEntity>().Where(p=>p.shopcode ==shopcode && p.branchcode == branchcode && p.cashierid == cashierid && p.saletimel >= startDateTime && p.saletimel <= endDateTime).Select(p=>p.ticketcode).ToList().Distinct().ToList();
                List<List<string>> ticketcodelst = new List<List<string>>();
                // Splits the codes into batches of at most 400 to bound each IN list. For example,
                // 950 codes become batches of 400, 400 and 150, and no codes give no batches.
                int Maxnumber = 400;
                while (ticketcodelstraw.Count() > 0)
                {
                    if (ticketcodelstraw.Count() > Maxnumber)
                    {
                        ticketcodelst.Add(ticketcodelstraw.Take(Maxnumber).ToList());
                        ticketcodelstraw.RemoveRange(0, Maxnumber);
                    }
                    else
                    {
                        ticketcodelst.Add(ticketcodelstraw.Take(ticketcodelstraw.Count()).ToList());
                        ticketcodelstraw.RemoveRange(0, ticketcodelstraw.Count());
                    }
                }

                List<PayRecordEntity> payRecords = new List<PayRecordEntity>();
                List<Task<int>> tasklist = new List<Task<int>>();
                // Each task gets its batch index as state, opens its own SqlSugarClient on the
                // current V5 database file instead of sharing Db, and returns the index.
                Func<object, int> fun = (state) =>
                 {
                     int index = (int)state;
                     var codes = ticketcodelst[index];
                     //开启新线程
                     ConnectionConfig config = new ConnectionConfig()
                     {
                         ConnectionString = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + @"DataBase\" + AppContext.Instance.CurrentDbNameV5 + ";",
                         DbType = DbType.Sqlite,
                         InitKeyType = InitKeyType.Attribute,
                         IsAutoCloseConnection = true
                     };
                     var db = new SqlSugarClient(config);
                     // Records are filtered again by the same shop, branch, cashier and time
                     // conditions, so only in-range records are loaded for each code.
                     List<PayRecordEntity> lst = db.Queryable<PayRecordEntity>().In(p => p.ticketcode, codes).Where(p => p.shopcode == shopcode && p.branchcode == branchcode && p.cashierid == cashierid && p.saletimel >= startDateTime && p.saletimel <= endDateTime)
                  .Mapper((p, cache) =>
                  {
                      // Inside Mapper, the cache runs each child query once for the batch, loading
                      // details and commodities for all of its codes. Each record then takes only
                      // the children that match both its ticketcode and its guid.
                      var detaillst = cache.Get(it => db.Queryable<PayRecordDetailEntity>().Where(pd => codes.Contains(pd.ticketcode)).ToList());
                      var commoditys = cache.Get(it => db.Queryable<RefundCommodities>().Where(rc => codes.Contains(rc.ticketcode)).ToList());
                      p.paydetails = detaillst.Where(pd => pd.ticketcode == p.ticketcode && pd.guid == p.guid).ToList();
                      p.commoditys = commoditys.Where(rc => rc.ticketcode == p.ticketcode && rc.guid == p.guid).ToList();
                  })
                  .ToList();
                     // Tasks finish in any order, so the lock guards the shared list, and the
                     // merged order need not follow batch order.
                     lock (payRecords)
                     {
                         payRecords.AddRange(lst);
                     }
                     return index;
                 };
                for (int i = 0; i < ticketcodelst.Count(); i++)
                {
                    tasklist.Add(Task<int>.Factory.StartNew(fun, i));
                }
                Task[] task = tasklist.ToArray();
                // Blocks until every batch is loaded; with no batches the array is empty and an
                // empty list is returned.
                Task.WaitAll(task);
                return payRecords;
        }


        /// <summary>
        /// 班次内本收银员已完成(orderstatus 10)的单据按订单类型汇总。单据都是商品销售,类型为"1",
        /// businessname带类型码;负金额的单据计为退货。没有单据时为"[]"
        /// </summary>
        public string GetBillEntityGroupByOrdertypeJson(string changedutycode, string cashierid, string shopcode, string branchcode)
        {
            // The conversion with StringHelper.ToDecimal runs in memory after ToList, applied to
            // each paytotal.
            var amounts = Db.Queryable<BillEntity>().Where(b => b.changedutycode == changedutycode && b.cashierid == cashierid && b.shopcode == shopcode && b.branchcode == branchcode && b.orderstatus == "10")
                .ToList().Select(b => FendaTec.Common.StringHelper.ToDecimal(b.paytotal)).ToList();
            var list = new List<countdetail>();
            if (amounts.Count > 0)
            {
                // Zero counts as a sale. For example, amounts 10, -3 and 5 give salenum 2,
                // saleamount 15.00, returnnum 1, returnamount -3.00, subnum 3 and subtotal 12.00.
                list.Add(new countdetail
                {
                    businessname = "1",
                    ordertype = "1",
                    salenum = amounts.Count(a => a >= 0),
                    saleamount = amounts.Where(a => a >= 0).Sum().ToString("f2"),
                    returnnum = amounts.Count(a => a < 0),
                    returnamount = amounts.Where(a => a < 0).Sum().ToString("f2"),
                    subnum = amounts.Count,
                    subtotal = amounts.Sum().ToString("f2")
                });
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(list);
        }

        public int SaveOrUpdatePayRecord(PayRecordEntity p) {
            // Saveable inserts the entity, or updates the existing row with the same primary key.
            return base.Db.Saveable(p).ExecuteCommand();
        }

        public int SaveOrUpdatePayRecord(List<PayRecordEntity> lst)
        {
            return base.Db.Saveable(lst).ExecuteCommand();
        }
    }
}
