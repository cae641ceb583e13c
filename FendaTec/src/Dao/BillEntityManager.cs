/*
 * Keeps sales bills in a local SQLite database through the SqlSugar client exposed as Db, and
 * serves the counts, paged searches, single-bill lookups, status updates and deletions that other
 * code needs. A bill is linked by its ticketcode to rows in the commodity, payment, discount,
 * commission and shift-order tables. Reads that need a full bill fill those lists for each row
 * with SqlSugar's Mapper, and deletes remove the linked rows by the same ticketcode. Bills with
 * retailtype "1" also get car, booth and goods details parsed from the JSON columns of the
 * matching SentryBoxOrderEntity. Many queries are limited to the shop and branch of the user given
 * to the constructor; a few read LoginUserManager.Instance.UserEntity instead.
 */
using SqlSugar;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;
using SqlFunc = SqlSugar.SqlFunc;

namespace FendaTec.Dao
{
    /// <summary>
    /// Data access for BillEntity rows and the rows that share their ticketcode. Db comes from the
    /// DbContext&lt;BillEntity&gt; base class.
    /// </summary>
    public class BillEntityManager : DbContext<BillEntity>
    {

        /// <summary>
        /// User whose shopcode, branchcode and userid scope most queries. Only the one-argument
        /// constructor sets it, so every method that reads it needs an instance built that way;
        /// with the parameterless constructor it stays null.
        /// </summary>
        UserEntity _UserEntity;

        /// <summary>
        /// Parameterless constructor, used when the BillEntity table has to exist before first use.
        /// It sets no user, so it suits only methods that do not read _UserEntity.
        /// </summary>
        public BillEntityManager()
        {
            // Checks for a table named after the entity type, since CodeFirst names the table
            // after the class. InitTables then runs only on the first start against a new
            // database.
            if (!Db.DbMaintenance.IsAnyTable(typeof(BillEntity).Name, false))
            {
                Db.CodeFirst.InitTables<BillEntity>();
            }
        }

        /// <summary>
        /// Scoped constructor. It does not check or create the table, so the table must already
        /// exist, for example because the parameterless constructor has run once.
        /// </summary>
        public BillEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        /// <summary>
        /// 插入单据
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public int InsertBillEntity(BillEntity bill)
        {
            // Plain insert. It returns the affected row count, normally 1. A bill whose key
            // already exists fails here, so SaveOrUpdateBillEntity is the variant for rows that
            // may already be stored.
            int result = Db.Insertable<BillEntity>(bill).ExecuteCommand();
            return result;
        }

        /// <summary>
        /// 获取交班订单数
        /// </summary>
        /// <returns></returns>
        public int GetCompleteNumber(long startDateTime, long endDateTime)
        {
            // Counts this user's shop and branch bills with insertTime inside the inclusive range,
            // whatever their status. Both bounds use the same long time scale that insertTime
            // holds.
            var result = Db.Queryable<BillEntity>().Where(it => it.insertTime >= startDateTime && it.insertTime <= endDateTime && it.shopcode == _UserEntity.shopcode && it.branchcode == _UserEntity.branchcode).Count();
            return result;
        }

        /// <summary>
        /// 根据条件查询订单列表
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <param name="cashierid"></param>
        /// <param name="ticketcode"></param>
        /// <param name="pageindex"></param>
        /// <param name="pagesize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public List<BillEntity> GetBillListByParams(long startDateTime, long endDateTime, string cashierid, string ticketcode, int pageindex, int pagesize, ref int totalCount)
        {
            // Mapper runs after the page is fetched, so each returned bill costs three extra
            // queries for its lines. The filter keeps only this cashier's bills in the cached,
            // updated or failed states within the inclusive time range, and matches ticketcode by
            // substring. pageindex is zero-based here and is turned into SqlSugar's one-based
            // page, so pageindex 0 with pagesize 20 returns the newest 20 rows. totalCount
            // receives the count of all matching rows, not just this page.
            List<BillEntity> billEntityLST = Db.Queryable<BillEntity>().Mapper(i =>
            {
                // Lines, payments and discounts are all joined to the bill only by ticketcode,
                // with no shop or branch condition.
                var commoditys = Db.Queryable<BillCommodityEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                var paydetails = Db.Queryable<PayDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                var discountdetails = Db.Queryable<DisCountDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();

                // Falls back to an empty list so callers can loop over the three collections
                // without null checks.
                i.commoditys = commoditys != null ? commoditys : new List<BillCommodityEntity>();
                i.paydetails = paydetails != null ? paydetails : new List<PayDetailEntity>();
                i.discountdetails = discountdetails != null ? discountdetails : new List<DisCountDetailEntity>();
            })
                .Where(i => i.insertTime >= startDateTime
                             && i.cashierid == cashierid
                             && i.insertTime <= endDateTime
                             && (i.ticketstatue == "cached" || i.ticketstatue == "updated" || i.ticketstatue=="failed")
                             && i.shopcode == _UserEntity.shopcode
                             && i.branchcode == _UserEntity.branchcode
                             && SqlFunc.Contains(i.ticketcode, ticketcode))
                .OrderBy(i => i.insertTime, OrderByType.Desc)
                .ToPageList(pageindex + 1, pagesize, ref totalCount);

            // The list is ordered newest first by insertTime.
            return billEntityLST;
        }

        /// <summary>
        /// 获取挂单数量
        /// </summary>
        /// <returns></returns>
        public int GetHangUpNumber()
        {
            // Counts bills in the "hangup" state for this shop and branch. ToList loads every
            // matching row and Count then runs in memory, unlike the SQL Count used by the
            // neighbouring counters.
            var number = Db.Queryable<BillEntity>().Where(it => it.ticketstatue == "hangup" 
            && it.shopcode == _UserEntity.shopcode
                && it.branchcode == _UserEntity.branchcode)
                .ToList().Count;
            return number;
        }

        /// <summary>
        /// 根据条件查询订单列表
        /// </summary>
        /// <returns></returns>
        public int GetBillCountByStructure()
        {
            // Counts this shop and branch's bills in any state other than "updated", including
            // hung-up and failed ones. SQL does the counting.
            var number = Db.Queryable<BillEntity>().Where(it =>
            it.ticketstatue != "updated"
                && it.shopcode == _UserEntity.shopcode
                && it.branchcode == _UserEntity.branchcode
            ).Count();
            return number;
        }

        /// <summary>
        /// 根据订单号查询订单详情
        /// </summary>
        /// <returns></returns>
        public BillEntity GetBillByTicketCode(string ticketcode)
        {
            // Loads at most one bill by exact ticketcode, with no shop or branch filter. Mapper
            // fills its three detail lists. First returns null when nothing matches, and the null
            // check below covers that case.
            var bill = Db.Queryable<BillEntity>().Mapper(i =>
            {
                var commoditys = Db.Queryable<BillCommodityEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                var paydetails = Db.Queryable<PayDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                var discountdetails = Db.Queryable<DisCountDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();

                i.commoditys = commoditys != null ? commoditys : new List<BillCommodityEntity>();
                i.paydetails = paydetails != null ? paydetails : new List<PayDetailEntity>();
                i.discountdetails = discountdetails != null ? discountdetails : new List<DisCountDetailEntity>();
            }).Where(it => it.ticketcode == ticketcode).First();
            // Only retail bills of type "1" carry extra data in a SentryBoxOrderEntity with the
            // same ticketcode.
            if (bill!=null&&bill.retailtype=="1")
            {
                SentryBoxOrderEntity sentryBoxOrderEntity = new DbManagers.SentryBoxOrderManager().GetSentryBoxOrder(bill.ticketcode);
                // An id of 0 or less is treated as no order found, so the extra fields keep their
                // defaults.
                if (sentryBoxOrderEntity!=null&&sentryBoxOrderEntity.id>0)
                {
                    // The car list comes from the carIdetails column, spelled as it stands. If a
                    // JSON column does not parse, JsonConvert throws out of this method.
                    bill.cardetails = JsonConvert.DeserializeObject<List<CarDetailEntity>>(sentryBoxOrderEntity.carIdetails);
                    bill.boothdetails = JsonConvert.DeserializeObject<List<BoothDetailEntity>>(sentryBoxOrderEntity.boothdetails);
                    bill.goodsdetails = JsonConvert.DeserializeObject<List<GoodsDetailEntity>>(sentryBoxOrderEntity.goodsdetails);
                    bill.marketname = sentryBoxOrderEntity.marketname;
                    bill.marketcode = sentryBoxOrderEntity.marketcode;
                    bill.cashiertelephone = sentryBoxOrderEntity.cashiertelephone;
                }
                
            }
            return bill;
        }


        /// <summary>
        /// 批量查询所有单据（不包括商品列表）
        /// </summary>
        /// <param name="ticketcodes"></param>
        /// <returns></returns>
        public List<BillEntity> GetBillByTicketCode(List<string> ticketcodes)
        {
            // In with no column selector matches against BillEntity's primary key, so the strings
            // must be values of that key. No detail lists are loaded and no shop or branch filter
            // applies. UpdateBillsStatue builds on this method.
            var books = Db.Queryable<BillEntity>()
             .In(ticketcodes)
             .ToList();
            return books;
        }
        /// <summary>
        /// Counts this shop and branch's bills whose ticketstatue is in statueList and whose
        /// orderstatus is "10" or "20". Bills with any other orderstatus are never counted,
        /// whatever the list holds.
        /// </summary>
        public int GetBillCountByStatue(List<string> statueList)
        {
            var count = Db.Queryable<BillEntity>().In(it => it.ticketstatue, statueList).Where(it =>
            it.shopcode == _UserEntity.shopcode
            && it.branchcode == _UserEntity.branchcode
            && (it.orderstatus == "10"|| it.orderstatus == "20")
            ).Count();
            return count;
        }
        /// <summary>
        /// Returns the bills GetBillCountByStatue would count, with the same status, orderstatus
        /// and shop/branch filters. containDetails decides whether lines, payments, discounts and
        /// sentry-box data are loaded as well.
        /// </summary>
        public List<BillEntity> GetBillEntityByStatue(List<string> statueList,bool containDetails=false)
        {
            if (containDetails)
            {
                // Mapper adds three queries for each bill that passes the filters.
                var bills = Db.Queryable<BillEntity>().In(it => it.ticketstatue, statueList).Mapper(i =>
                {
                    var commoditys = Db.Queryable<BillCommodityEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                    var paydetails = Db.Queryable<PayDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                    var discountdetails = Db.Queryable<DisCountDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();

                    i.commoditys = commoditys != null ? commoditys : new List<BillCommodityEntity>();
                    i.paydetails = paydetails != null ? paydetails : new List<PayDetailEntity>();
                    i.discountdetails = discountdetails != null ? discountdetails : new List<DisCountDetailEntity>();
                }).Where(it => 
                it.shopcode == _UserEntity.shopcode 
                  && it.branchcode == _UserEntity.branchcode
                  && (it.orderstatus == "10" || it.orderstatus == "20")
                )
                    .ToList();
                if (bills!=null&&bills.Count>0)
                {
                    // Gathers the ticketcodes of retail type "1" bills so one batch call to
                    // GetSentryBoxOrderList can replace one lookup per bill.
                    var retailTypeCodeList = bills.Where(p=>p.retailtype=="1").Select(t=>t.ticketcode)?.ToList()??new List<string>();
                    if (retailTypeCodeList!=null&&retailTypeCodeList.Count>0)
                    {
                        // Each bill then searches this list by ticketcode. If several orders share
                        // a code, the first one returned is used.
                        List<SentryBoxOrderEntity> sentryBoxOrderEntities= new DbManagers.SentryBoxOrderManager().GetSentryBoxOrderList(retailTypeCodeList);
                        foreach (var item in bills)
                        {
                            if (item.retailtype=="1")
                            {
                              var sentryBoxOrderEntity=  sentryBoxOrderEntities.Where(p => p.ticketcode == item.ticketcode)?.FirstOrDefault();
                                if (sentryBoxOrderEntity!=null&&sentryBoxOrderEntity.id>0)
                                {
                                    // Same enrichment as in GetBillByTicketCode. It overwrites
                                    // cardetails, boothdetails and goodsdetails from JSON and
                                    // copies the market and cashier-phone fields.
                                    item.cardetails = JsonConvert.DeserializeObject<List<CarDetailEntity>>(sentryBoxOrderEntity.carIdetails);
                                    item.boothdetails = JsonConvert.DeserializeObject<List<BoothDetailEntity>>(sentryBoxOrderEntity.boothdetails);
                                    item.goodsdetails = JsonConvert.DeserializeObject<List<GoodsDetailEntity>>(sentryBoxOrderEntity.goodsdetails);
                                    item.marketname = sentryBoxOrderEntity.marketname;
                                    item.marketcode = sentryBoxOrderEntity.marketcode;
                                    item.cashiertelephone = sentryBoxOrderEntity.cashiertelephone;
                                }
                            }
                        }
                    }
                   
                }
                 
                return bills;
            }
            else
            {
                // Without details only the bill rows come back. The variable is named count but
                // holds the list.
                var count = Db.Queryable<BillEntity>().In(it => it.ticketstatue, statueList).Where(it =>
                it.shopcode == _UserEntity.shopcode
                  && it.branchcode == _UserEntity.branchcode
                  && (it.orderstatus == "10" || it.orderstatus == "20")
                ).ToList();
                return count;
            }
        }


        /// <summary>
        /// 根据状态和门模式,获取订单列表（包括订单项以及订单项相关的折扣信息）
        /// </summary>
        /// <param name="statueList"></param>
        /// <param name="containDetails"></param>
        /// <param name="globalSearch"></param>
        /// <returns></returns>
        public List<BillEntity> GetBillEntityByStatue2(List<string> statueList, bool containDetails = false, bool globalSearch = false)
        {
            // Works like GetBillEntityByStatue, but the shop and branch come from
            // LoginUserManager.Instance.UserEntity instead of _UserEntity. globalSearch set to
            // true drops that filter completely, so bills from every shop and branch in the local
            // file are returned.
            try
            {
                if (containDetails)
                {
                    // WhereIF below adds the logged-in user's shop and branch condition only when
                    // globalSearch is false. The orderstatus "10" or "20" condition is always
                    // applied.
                    var bills = Db.Queryable<BillEntity>()
                        .In(it => it.ticketstatue, statueList)
                        .Mapper(i =>
                        {
                            var commoditys = Db.Queryable<BillCommodityEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                            var paydetails = Db.Queryable<PayDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                            var discountdetails = Db.Queryable<DisCountDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();

                            i.commoditys = commoditys != null ? commoditys : new List<BillCommodityEntity>();
                            i.paydetails = paydetails != null ? paydetails : new List<PayDetailEntity>();
                            i.discountdetails = discountdetails != null ? discountdetails : new List<DisCountDetailEntity>();
                        })
                        .Where(it => (it.orderstatus == "10" || it.orderstatus == "20"))
                        .WhereIF(!globalSearch,it => (it.shopcode == LoginUserManager.Instance.UserEntity.shopcode && it.branchcode == LoginUserManager.Instance.UserEntity.branchcode))
                        .ToList();
                    if (bills != null && bills.Count > 0)
                    {
                        // Only bills with retailtype "1" are looked up among the sentry-box
                        // orders. When there are none, no extra query runs.
                        var retailTypeCodeList = bills.Where(p => p.retailtype == "1")?.Select(t => t.ticketcode)?.ToList() ?? new List<string>();
                        if (retailTypeCodeList != null && retailTypeCodeList.Count > 0)
                        {
                            List<SentryBoxOrderEntity> sentryBoxOrderEntities = new DbManagers.SentryBoxOrderManager().GetSentryBoxOrderList(retailTypeCodeList);
                            foreach (var item in bills)
                            {
                                if (item.retailtype == "1")
                                {
                                    var sentryBoxOrderEntity = sentryBoxOrderEntities.Where(p => p.ticketcode == item.ticketcode)?.FirstOrDefault();
                                    if (sentryBoxOrderEntity != null && sentryBoxOrderEntity.id > 0)
                                    {
                                        item.cardetails = JsonConvert.DeserializeObject<List<CarDetailEntity>>(sentryBoxOrderEntity.carIdetails);
                                        item.boothdetails = JsonConvert.DeserializeObject<List<BoothDetailEntity>>(sentryBoxOrderEntity.boothdetails);
                                        item.goodsdetails = JsonConvert.DeserializeObject<List<GoodsDetailEntity>>(sentryBoxOrderEntity.goodsdetails);
                                        item.marketname = sentryBoxOrderEntity.marketname;
                                        item.marketcode = sentryBoxOrderEntity.marketcode;
                                        item.cashiertelephone = sentryBoxOrderEntity.cashiertelephone;
                                    }
                                }
                            }
                        }

                    }

                    return bills;
                }
                else
                {
                    // Non-detail path: the same three conditions with no Mapper, so it is a single
                    // query.
                    var count = Db.Queryable<BillEntity>()
                        .In(it => it.ticketstatue, statueList)
                        .Where(it => (it.orderstatus == "10" || it.orderstatus == "20"))
                        .WhereIF(!globalSearch,it => (it.shopcode == LoginUserManager.Instance.UserEntity.shopcode && it.branchcode == LoginUserManager.Instance.UserEntity.branchcode))
                        .ToList();
                    return count;
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }


        /// <summary>
        /// 根据状态查询订单列表（包括商品、支付及折扣信息）
        /// </summary>
        /// <param name="statue"></param>
        /// <returns></returns>
        public List<BillEntity> GetBillEntityByStatue(string statue)
        {
            // Returns every bill of this shop and branch whose ticketstatue equals statue exactly,
            // with all three detail lists. It has no paging and no orderstatus condition, unlike
            // the list-based overload.
            var bills = Db.Queryable<BillEntity>().Mapper(i =>
            {
                var commoditys = Db.Queryable<BillCommodityEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                var paydetails = Db.Queryable<PayDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                var discountdetails = Db.Queryable<DisCountDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();

                i.commoditys = commoditys != null ? commoditys : new List<BillCommodityEntity>();
                i.paydetails = paydetails != null ? paydetails : new List<PayDetailEntity>();
                i.discountdetails = discountdetails != null ? discountdetails : new List<DisCountDetailEntity>();
            }).Where(it => it.ticketstatue == statue
                  && it.shopcode == _UserEntity.shopcode
                  && it.branchcode == _UserEntity.branchcode)
                .ToList();
            return bills;
        }

        /// <summary>
        /// 查询日结单分页
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="ispay"></param>
        /// <param name="pageindex"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public object GetBillEntityByIsPay(string start,string end,string ispay, int pageindex, int pagesize, ref int total)
        {
            // Left-joins payment rows (i) to their bills (j). The bill-side shop and branch
            // conditions then leave out payments with no matching bill. ispay must match exactly.
            // An empty start or end leaves that side of the insertTime range open, and a non-empty
            // one is converted with DateUtils.TimeString2Long. pageindex goes straight to SqlSugar
            // here, so it is one-based, unlike the +1 methods in this class.
            var data = Db.Queryable<PayDetailEntity, BillEntity>((i, j) => new object[] {
                SqlSugar.JoinType.Left,i.ticketcode == j.ticketcode })
                .Where((i, j)=>j.shopcode == _UserEntity.shopcode
                  && j.branchcode == _UserEntity.branchcode && i.ispay == ispay)
                .WhereIF(!string.IsNullOrEmpty(start), (i, j) => j.insertTime >=DateUtils.TimeString2Long(start))
                .WhereIF(!string.IsNullOrEmpty(end), (i, j) => j.insertTime <= DateUtils.TimeString2Long(end))
                .Select((i, j) => new { paydetail = i, cashiername=j.cashiername,assistantname=j.assistantname })
                .ToPageList(pageindex, pagesize, ref total);
            return data;
        }


        /// <summary>
        /// 分页查找订单商品列表
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <param name="pageindex"></param>
        /// <param name="pagesize"></param>
        /// <returns></returns>
        public List<BillEntity> GetSelectTimeSaleBillByPagination(long startDateTime, long endDateTime, int pageindex, int pagesize)
        {
            // Page of sale bills for the current user as cashier, in the cached or updated state
            // only; failed bills are left out here. pageindex is zero-based and converted with +1.
            // No total count is produced and no detail lists are loaded.
            List<BillEntity> sales = Db.Queryable<BillEntity>().Where(i => i.insertTime >= startDateTime
                                                                            && i.cashierid == _UserEntity.userid
                                                                            && i.insertTime <= endDateTime
                                                                            && (i.ticketstatue == "cached" || i.ticketstatue == "updated")
                                                                            && i.shopcode == _UserEntity.shopcode
                                                                            && i.branchcode == _UserEntity.branchcode)
                .OrderBy(i => i.insertTime, OrderByType.Desc)
                .ToPageList(pageindex + 1, pagesize);
            return sales;
        }


        /// <summary>
        /// 根据相关查询条件查询数据
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <param name="ticketLst"></param>
        /// <param name="ordLst"></param>
        /// <param name="tradeid"></param>
        /// <param name="keyword"></param>
        /// <param name="searchtype"></param>
        /// <param name="pageindex"></param>
        /// <param name="pagesize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public List<BillEntity> GetSaleBillsByParams(long startDateTime, long endDateTime, List<string> ticketLst, List<string> ordLst, string tradeid, string keyword, string searchtype, int pageindex, int pagesize, ref int totalCount,string billsource= "",string tablename= "",
        List<string> offsetTicketcodeList = null)
        {
            // Some search types first resolve keyword to a set of ticketcodes from the line or
            // payment tables. The main query then restricts bills to that set.
            List<string> ticketcodes = new List<string>();
            // Barcode search collects the distinct ticketcodes of lines whose barcode contains the
            // keyword. With an empty keyword the list stays empty and the barcode filter below is
            // skipped.
            if (searchtype == "barcode" && !string.IsNullOrEmpty(keyword))
            {
                ticketcodes = Db.Queryable<BillCommodityEntity>().Where(i => SqlFunc.Contains(i.barcode, keyword)).GroupBy(it => it.ticketcode).Select(it => it.ticketcode).ToList();
            }
            // For customer name or phone, the ticketcodes come from payment rows. If keyword is
            // empty the list stays empty, yet the matching WhereIF below still applies
            // ticketcodes.Contains, so these two search types then match no bill.
            if (searchtype == "familiarcustomersname" || searchtype == "familiarcustomersphone")
            {
                if (!string.IsNullOrEmpty(keyword))
                {
                    ticketcodes = Db.Queryable<PayDetailEntity>().WhereIF("familiarcustomersname".Equals(searchtype), i => SqlFunc.Contains(i.familiarcustomersname, keyword)).WhereIF("familiarcustomersphone".Equals(searchtype), i => SqlFunc.Contains(i.familiarcustomersphone, keyword)).GroupBy(it => it.ticketcode).Select(it => it.ticketcode).ToList();
                }
            }
            // Main search. Every WhereIF adds its condition only when its flag holds. A start or
            // end of 0 leaves that bound open, and null or empty lists or strings skip their
            // filter. The searchtype decides which single column keyword is matched against by
            // substring; "ticketcode" matches either ticketcode or orderno. offsetTicketcodeList
            // excludes the listed bills. pageindex is passed unchanged, so it is one-based, and
            // totalCount receives the full match count.
            List<BillEntity> billEntityLST = Db.Queryable<BillEntity>().Mapper(i =>
            {
                var commoditys = Db.Queryable<BillCommodityEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                var paydetails = Db.Queryable<PayDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                // Unlike the other two detail queries, this one stays a query until ToList in the
                // assignment below.
                var discountdetails = Db.Queryable<DisCountDetailEntity>().Where(x => x.ticketcode == i.ticketcode);

                i.commoditys = commoditys != null ? commoditys : new List<BillCommodityEntity>();
                i.paydetails = paydetails != null ? paydetails : new List<PayDetailEntity>();
                i.discountdetails = discountdetails.ToList() ?? new List<DisCountDetailEntity>();
            })
                .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode)
                .WhereIF(startDateTime != 0, i => i.insertTime >= startDateTime)
                .WhereIF(endDateTime != 0, i => i.insertTime <= endDateTime)
                .WhereIF(ordLst?.Count > 0, i => ordLst.Contains(i.orderstatus))
                .WhereIF(ticketLst?.Count > 0, i => ticketLst.Contains(i.ticketstatue))
                .WhereIF(!string.IsNullOrEmpty(tradeid), i => i.tradeid == tradeid)
                .WhereIF("orderno".Equals(searchtype), i => SqlFunc.Contains(i.orderno, keyword))
                .WhereIF("ticketcode".Equals(searchtype), i => SqlFunc.Contains(i.ticketcode, keyword) || SqlFunc.Contains(i.orderno, keyword))
                .WhereIF("memberno".Equals(searchtype), i => SqlFunc.Contains(i.memberno, keyword))
                .WhereIF("cardno".Equals(searchtype), i => SqlFunc.Contains(i.cardno, keyword))
                .WhereIF("membercode".Equals(searchtype), i => SqlFunc.Contains(i.membercode, keyword))
                .WhereIF("barcode".Equals(searchtype) && !string.IsNullOrEmpty(keyword), i => ticketcodes.Contains(i.ticketcode))
                .WhereIF("familiarcustomersname".Equals(searchtype), i => ticketcodes.Contains(i.ticketcode))
                .WhereIF("familiarcustomersphone".Equals(searchtype), i => ticketcodes.Contains(i.ticketcode))
                .WhereIF(!string.IsNullOrEmpty(billsource), i => i.billsource == billsource)
                .WhereIF(!string.IsNullOrEmpty(tablename), i => i.tablename == tablename)
                .WhereIF(offsetTicketcodeList != null && offsetTicketcodeList.Count > 0, i => !offsetTicketcodeList.Contains(i.ticketcode))
                .OrderBy(i => i.insertTime, OrderByType.Desc)
                .ToPageList(pageindex, pagesize, ref totalCount) ?? new List<BillEntity>();

            // Same batched sentry-box enrichment as in GetBillEntityByStatue, applied only to the
            // current page.
            if (billEntityLST!=null&&billEntityLST.Count>0)
            {
                var retailTypeCodeList= billEntityLST.Where(p => p.retailtype == "1")?.Select(t => t.ticketcode)?.ToList() ?? new List<string>();
                if (retailTypeCodeList!=null&&retailTypeCodeList.Count>0)
                {
                    List<SentryBoxOrderEntity> sentryBoxOrderEntities = new DbManagers.SentryBoxOrderManager().GetSentryBoxOrderList(retailTypeCodeList);
                    foreach (var item in billEntityLST)
                    {
                        if (item.retailtype == "1")
                        {
                            var sentryBoxOrderEntity = sentryBoxOrderEntities.Where(p => p.ticketcode == item.ticketcode)?.FirstOrDefault();
                            if (sentryBoxOrderEntity != null && sentryBoxOrderEntity.id > 0)
                            {
                                item.cardetails = JsonConvert.DeserializeObject<List<CarDetailEntity>>(sentryBoxOrderEntity.carIdetails);
                                item.boothdetails = JsonConvert.DeserializeObject<List<BoothDetailEntity>>(sentryBoxOrderEntity.boothdetails);
                                item.goodsdetails = JsonConvert.DeserializeObject<List<GoodsDetailEntity>>(sentryBoxOrderEntity.goodsdetails);
                                item.marketname = sentryBoxOrderEntity.marketname;
                                item.marketcode = sentryBoxOrderEntity.marketcode;
                                item.cashiertelephone = sentryBoxOrderEntity.cashiertelephone;
                            }
                        }
                    }
                }
               
            }

            if (billEntityLST != null && billEntityLST.Count > 0)
            {
                // Copies each bill's table fields into the aliases tablenum, mealnums,
                // orderstarttime, tablecategorycode and tablecategoryname, which callers of this
                // search read. It runs only over the rows of this page.
                billEntityLST.ForEach(i =>
                {
                    i.tablenum = i.tableno;
                    i.mealnums = i.eatnum;
                    i.orderstarttime = i.orderStartTime;
                    i.tablecategorycode = i.categorycode;
                    i.tablecategoryname = i.categoryname;
                });
            }
            return billEntityLST;
        }



        /// <summary>
        /// 根据相关查询条件查询数据计算实收总和
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <param name="ticketLst"></param>
        /// <param name="ordLst"></param>
        /// <param name="tradeid"></param>
        /// <param name="keyword"></param>
        /// <param name="searchtype"></param>
        /// <param name="billsource"></param>
        /// <param name="tablename"></param>
        /// <param name="offsetTicketcodeList"></param>
        /// <returns></returns>
        public string GetSaleBillsPaytotal(long startDateTime, long endDateTime, List<string> ticketLst, List<string> ordLst, string tradeid, string keyword, string searchtype, string billsource = "", string tablename = "", List<string> offsetTicketcodeList = null)
        {
            // Resolves barcode or customer search keywords to ticketcodes the same way
            // GetSaleBillsByParams does, including the empty-keyword behaviour. Both methods must
            // keep the same filters so the total matches the list.
            List<string> ticketcodes = new List<string>();
            if (searchtype == "barcode" && !string.IsNullOrEmpty(keyword))
            {
                ticketcodes = Db.Queryable<BillCommodityEntity>().Where(i => SqlFunc.Contains(i.barcode, keyword)).GroupBy(it => it.ticketcode).Select(it => it.ticketcode).ToList();
            }
            if (searchtype == "familiarcustomersname" || searchtype == "familiarcustomersphone")
            {
                if (!string.IsNullOrEmpty(keyword))
                {
                    ticketcodes = Db.Queryable<PayDetailEntity>().WhereIF("familiarcustomersname".Equals(searchtype), i => SqlFunc.Contains(i.familiarcustomersname, keyword)).WhereIF("familiarcustomersphone".Equals(searchtype), i => SqlFunc.Contains(i.familiarcustomersphone, keyword)).GroupBy(it => it.ticketcode).Select(it => it.ticketcode).ToList();
                }
            }
            // Sums paytotal over every bill that passes the same filters as GetSaleBillsByParams,
            // with no paging, so it covers all pages. The result type follows the paytotal
            // property, which is why the method returns a string.
            var paytotal = Db.Queryable<BillEntity>()
                .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode)
                .WhereIF(startDateTime != 0, i => i.insertTime >= startDateTime)
                .WhereIF(endDateTime != 0, i => i.insertTime <= endDateTime)
                .WhereIF(ordLst?.Count > 0, i => ordLst.Contains(i.orderstatus))
                .WhereIF(ticketLst?.Count > 0, i => ticketLst.Contains(i.ticketstatue))
                .WhereIF(!string.IsNullOrEmpty(tradeid), i => i.tradeid == tradeid)
                .WhereIF("barcode".Equals(searchtype) && !string.IsNullOrEmpty(keyword), i => ticketcodes.Contains(i.ticketcode))
                .WhereIF("orderno".Equals(searchtype), i => SqlFunc.Contains(i.orderno, keyword))
                .WhereIF("ticketcode".Equals(searchtype), i => SqlFunc.Contains(i.ticketcode, keyword) || SqlFunc.Contains(i.orderno, keyword))
                .WhereIF("memberno".Equals(searchtype), i => SqlFunc.Contains(i.memberno, keyword))
                .WhereIF("cardno".Equals(searchtype), i => SqlFunc.Contains(i.cardno, keyword))
                .WhereIF("membercode".Equals(searchtype), i => SqlFunc.Contains(i.membercode, keyword))
                .WhereIF("familiarcustomersname".Equals(searchtype), i => ticketcodes.Contains(i.ticketcode))
                .WhereIF("familiarcustomersphone".Equals(searchtype), i => ticketcodes.Contains(i.ticketcode))
                .WhereIF(!string.IsNullOrEmpty(billsource), i => i.billsource == billsource)
                .WhereIF(!string.IsNullOrEmpty(tablename), i => i.tablename == tablename)
                .WhereIF(offsetTicketcodeList != null && offsetTicketcodeList.Count > 0, i => !offsetTicketcodeList.Contains(i.ticketcode))
                .Sum(i=>i.paytotal);
            return paytotal;
        }


        /// <summary>
        /// 根据相关查询条件查询原单
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <param name="ticketLst"></param>
        /// <param name="ordLst"></param>
        /// <param name="tradeid"></param>
        /// <param name="keyword"></param>
        /// <param name="searchtype"></param>
        /// <param name="billsource"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public List<string> GetOffsetTicketcodeList(long startDateTime, long endDateTime, List<string> ticketLst, List<string> ordLst, string tradeid, string keyword, string searchtype, string billsource = "", string tablename = "")
        {
            // Applies the same keyword-to-ticketcode step as the two methods above. Any change to
            // the search filters has to be made in all three methods.
            List<string> ticketcodes = new List<string>();
            if (searchtype == "barcode" && !string.IsNullOrEmpty(keyword))
            {
                ticketcodes = Db.Queryable<BillCommodityEntity>().Where(i => SqlFunc.Contains(i.barcode, keyword)).GroupBy(it => it.ticketcode).Select(it => it.ticketcode).ToList();
            }
            if (searchtype == "familiarcustomersname" || searchtype == "familiarcustomersphone")
            {
                if (!string.IsNullOrEmpty(keyword))
                {
                    ticketcodes = Db.Queryable<PayDetailEntity>().WhereIF("familiarcustomersname".Equals(searchtype), i => SqlFunc.Contains(i.familiarcustomersname, keyword)).WhereIF("familiarcustomersphone".Equals(searchtype), i => SqlFunc.Contains(i.familiarcustomersphone, keyword)).GroupBy(it => it.ticketcode).Select(it => it.ticketcode).ToList();
                }
            }
            // Same filters as the sale-bill search, plus a condition that is always on:
            // salebilloffsetflag "1". It returns those bills' offsetticketcode values instead of
            // the bills. The result has the same shape as the offsetTicketcodeList parameter of
            // GetSaleBillsByParams and GetSaleBillsPaytotal.
            var offsetTicketcodeLst = Db.Queryable<BillEntity>()
             .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode)
             .WhereIF(startDateTime != 0, i => i.insertTime >= startDateTime)
             .WhereIF(endDateTime != 0, i => i.insertTime <= endDateTime)
             .WhereIF(ordLst?.Count > 0, i => ordLst.Contains(i.orderstatus))
             .WhereIF(ticketLst?.Count > 0, i => ticketLst.Contains(i.ticketstatue))
             .WhereIF(!string.IsNullOrEmpty(tradeid), i => i.tradeid == tradeid)
             .WhereIF("barcode".Equals(searchtype) && !string.IsNullOrEmpty(keyword), i => ticketcodes.Contains(i.ticketcode))
             .WhereIF("orderno".Equals(searchtype), i => SqlFunc.Contains(i.orderno, keyword))
             .WhereIF("ticketcode".Equals(searchtype), i => SqlFunc.Contains(i.ticketcode, keyword) || SqlFunc.Contains(i.orderno, keyword))
             .WhereIF("memberno".Equals(searchtype), i => SqlFunc.Contains(i.memberno, keyword))
             .WhereIF("cardno".Equals(searchtype), i => SqlFunc.Contains(i.cardno, keyword))
             .WhereIF("membercode".Equals(searchtype), i => SqlFunc.Contains(i.membercode, keyword))
             .WhereIF("familiarcustomersname".Equals(searchtype), i => ticketcodes.Contains(i.ticketcode))
             .WhereIF("familiarcustomersphone".Equals(searchtype), i => ticketcodes.Contains(i.ticketcode))

             .WhereIF(!string.IsNullOrEmpty(billsource), i => i.billsource == billsource)
             .WhereIF(!string.IsNullOrEmpty(tablename), i => i.tablename == tablename)
             .WhereIF(true, i => i.salebilloffsetflag == "1")
             .Select(i => i.offsetticketcode)
             .ToList();
            return offsetTicketcodeLst;
        }

        /// <summary>
        /// 根据订单号查询是否有数据
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <returns></returns>
        public int QueryBillInfoByTicketCode(string ticketcode)
        {
            // Returns how many rows carry this exact ticketcode across all shops and branches. 0
            // means the bill is not stored locally.
            int result =Db.Queryable<BillEntity>().Where(it => it.ticketcode == ticketcode)?.Count()??0;
            return result;
        }

        /// <summary>
        /// 插入或更新单据到本地数据库
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public int SaveOrUpdateBillEntity(BillEntity bill)
        {
            // Saveable makes SqlSugar choose between insert and update by the bill's primary key,
            // so a repeated save of the same bill updates it. The return value is the affected row
            // count.
            var result = Db.Saveable<BillEntity>(bill).ExecuteCommand();
            return result;
        }
        /// <summary>
        /// Batch form. Each bill is inserted or updated on its own primary key, and the total
        /// affected count is returned.
        /// </summary>
        public int SaveOrUpdateBillEntity(List<BillEntity> bills)
        {
            var result = Db.Saveable<BillEntity>(bills).ExecuteCommand();
            return result;
        }
        /// <summary>
        /// Reads the bills by primary key, sets the new ticketstatue in memory and saves them back.
        /// It returns 0 when none of the keys exist. Because whole rows are written, other fields
        /// come back from what was just read.
        /// </summary>
        public int UpdateBillsStatue(List<string> ticketcodes, string ticketstatue)
        {
            var bills = GetBillByTicketCode(ticketcodes);
            if (bills?.Count > 0)
            {
                bills.ForEach(i =>
                {
                    i.ticketstatue = ticketstatue;
                });
                var result = SaveOrUpdateBillEntity(bills);
                return result;
            }
            return 0;
        }
        /// <summary>
        /// Sets only the orderstatus column. The match uses ticketcode and the logged-in user's
        /// shopcode, with no branch condition.
        /// </summary>
        public int UpdateBillOrderStatusColumns(string status, string ticketcode)
        {
            var user = LoginUserManager.Instance.UserEntity;
            var result = Db.Updateable<BillEntity>().SetColumns(b => new BillEntity()
            {
                orderstatus = status
            }).Where(b => b.ticketcode == ticketcode && b.shopcode == user.shopcode)
                .ExecuteCommand();
            return result;
        }

        /// <summary>
        /// 删除指定时间之前指定状态的订单
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="ticketstatue"></param>
        /// <returns></returns>
        public int DeleteBillsByParams(long startDateTime, string ticketstatue)
        {
            // Finds this shop and branch's bills in the given status whose insertTime is at or
            // before startDateTime; the bound is inclusive despite the parameter's name.
            var bills = Db.Queryable<BillEntity>()
            .Where(it => it.ticketstatue == ticketstatue 
            && it.shopcode == _UserEntity.shopcode
            && it.branchcode == _UserEntity.branchcode
            && it.insertTime <= startDateTime).ToList();
            List<string> ticketcodes = new List<string>();

            // Linked rows are removed by ticketcode first, across six tables, before the bills
            // themselves. Each statement runs on its own.
            if (bills?.Count > 0) {
                bills.ForEach(i => {
                    ticketcodes.Add(i.ticketcode);
                });

                Db.Deleteable<PayDetailEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();
                Db.Deleteable<BillCommodityEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();
                Db.Deleteable<DisCountDetailEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();
                Db.Deleteable<CommissionEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();
                Db.Deleteable<Models.ChangeDuty.OrderPayEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();
                Db.Deleteable<Models.ChangeDuty.OrderSkuEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();

            }
            // Deletes the bills found above and returns that count. The child-table deletions are
            // not included in it.
            return Db.Deleteable<BillEntity>(bills).ExecuteCommand();
        }

        /// <summary>
        /// 删除挂单（可按订单号）
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <returns></returns>
        public int DeleteAllHangeUpBillEntities(string ticketcode="")
        {
            // Selects this shop and branch's hung-up bills. A non-empty ticketcode narrows the
            // selection to that one bill, and the default empty string removes every hung-up bill.
            var bills = Db.Queryable<BillEntity>()
            .Where(it => it.ticketstatue == "hangup"
                  && it.shopcode == _UserEntity.shopcode
                  && it.branchcode == _UserEntity.branchcode)
                 .WhereIF(!string.IsNullOrEmpty(ticketcode),it=>it.ticketcode== ticketcode)
            .ToList();
            List<string> ticketcodes = new List<string>();
            
            if (bills?.Count > 0)
            {
                bills.ForEach(i =>
                {
                    ticketcodes.Add(i.ticketcode);
                });

                // For hung-up bills the linked payments, lines, discounts and sentry-box orders
                // are removed. Commission and shift-order rows are not touched here.
                Db.Deleteable<PayDetailEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();
                Db.Deleteable<BillCommodityEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();
                Db.Deleteable<DisCountDetailEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();
                Db.Deleteable<SentryBoxOrderEntity>().In(it => it.ticketcode, ticketcodes).ExecuteCommand();
            }
            return Db.Deleteable<BillEntity>(bills).ExecuteCommand();
        }

        /// <summary>
        /// 获取当前账号本地orderno后缀数据最大值
        /// </summary>
        /// <returns></returns>
        public int GetMaxOrderNoSuffix()
        {
            try
            {
                // Takes the last three characters of the highest orderno for this shop, branch,
                // cashier and current shift. SQLite's SUBSTR is one-based, so for a 9-character
                // orderno the start is 9 - 2 = 7 and characters 7 to 9 are read; "…045" gives 45.
                // The ordering compares the whole orderno as text.
                string sql = $@"SELECT
                                            orderno,SUBSTR(orderno, LENGTH(orderno) - 2, 3) AS suffixNo
                                        FROM
                                            {nameof(BillEntity)}
                                        WHERE
                                            shopcode = @shopcode
                                            AND branchcode == @branchcode
                                            AND cashierid = @cashierid
                                            AND changedutycode = @changedutycode
                                        ORDER BY
                                            orderno DESC
                                            LIMIT 1";
                // Uses the logged-in user and RuntimeContext.Instance.ChangeDutyCode, not
                // _UserEntity, so it does not depend on which constructor was used. All values go
                // in as bound parameters.
                var orderNumber = Db.Ado.GetDataTable(sql, new SugarParameter[]
                {
                    new SugarParameter("@shopcode", LoginUserManager.Instance.UserEntity.shopcode),
                    new SugarParameter("@branchcode", LoginUserManager.Instance.UserEntity.branchcode),
                    new SugarParameter("@cashierid", LoginUserManager.Instance.UserEntity.userid),
                    new SugarParameter("@changedutycode", RuntimeContext.Instance.ChangeDutyCode)
                });
                if (orderNumber != null && orderNumber.Rows.Count > 0)
                {
                    string suffixNo = orderNumber.Rows[0]["suffixNo"].ToString();
                    // A suffix that does not parse becomes 0 through StringHelper.ToInt's default.
                    return StringHelper.ToInt(suffixNo, 0);
                }
            }
            catch (Exception ex)
            {
                // Any error is logged and 0 is returned, the same result as having no matching
                // bill.
                LogHelper.Error("GetMaxOrderNoSuffix err:" + ex, "", false);
            }

            return 0;
        }

        public bool DeleteBillsByTicketcode(string ticketcode)
        {
            // The bill row is deleted only within this shop and branch. The payment, line,
            // discount and commission deletions below match on ticketcode alone, and the two
            // shift-order tables are again limited to the shop and branch.
            Db.Deleteable<BillEntity>().Where(it =>
            it.shopcode == _UserEntity.shopcode && it.branchcode == _UserEntity.branchcode &&
            it.ticketcode == ticketcode).ExecuteCommand();

            Db.Deleteable<PayDetailEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            Db.Deleteable<BillCommodityEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            Db.Deleteable<DisCountDetailEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();

            Db.Deleteable<CommissionEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();

            Db.Deleteable<Models.ChangeDuty.OrderPayEntity>().Where(it => it.shopcode == _UserEntity.shopcode && it.branchcode == _UserEntity.branchcode&& it.ticketcode == ticketcode).ExecuteCommand();
            Db.Deleteable<Models.ChangeDuty.OrderSkuEntity>().Where(it => it.shopcode == _UserEntity.shopcode && it.branchcode == _UserEntity.branchcode&& it.ticketcode == ticketcode).ExecuteCommand();
            // Always returns true. Row counts are not checked, so a missing ticketcode still
            // yields true.
            return true;
        }


        public bool DeleteBillsForTable(string ticketcode)
        {
            // Removes the bill, its lines and its discounts. Payment, commission and shift-order
            // rows for this ticketcode are kept.
            Db.Deleteable<BillEntity>().Where(it =>
            it.shopcode == _UserEntity.shopcode && it.branchcode == _UserEntity.branchcode &&
            it.ticketcode == ticketcode).ExecuteCommand();
            //删除商品列表
            Db.Deleteable<BillCommodityEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            //删除折扣列表
            Db.Deleteable<DisCountDetailEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            return true;
        }

        /// <summary>
        /// 转台时修改订单台号
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public int UpdateBillByTurnTable(UpdateRestaurantTurnTableRequest request)
        {
            // Moves the bill to totableno only if it is still recorded at fromtableno for the
            // request's shop and branch. Otherwise 0 rows change, which lets callers detect a
            // stale table number.
            var result = Db.Updateable<BillEntity>().SetColumns(it => new BillEntity { tableno = request.totableno }).Where(it =>
            it.shopcode == request.shopcode && it.branchcode == request.branchcode && it.tableno == request.fromtableno &&
            it.ticketcode == request.ticketcode).ExecuteCommand();
            return result;
        }


        /// <summary>
        /// 根据订单号获取订单信息
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <returns></returns>
        public BillEntity GetBillInfoByTicketCode(string ticketcode)
        {
            // Bill row only, without detail lists or shop filter; null when absent.
            return Db.Queryable<BillEntity>().Where(it => it.ticketcode == ticketcode).First();
        }
        public bool UpdateOrderIsPrePayStatus(string ticketcode)
        {
            // Clears isprepay to "0" on every payment row of the ticket. It returns true when at
            // least one row changed.
            var result = Db.Updateable<PayDetailEntity>().SetColumns(it => new PayDetailEntity { isprepay = "0" }).Where(it =>
            it.ticketcode == ticketcode).ExecuteCommand();
            return result > 0;
        }

        public List<BillEntity> GetBillListByTicketCode(List<string> ticketCodeList)
        {
            try
            {
                // Loads bills by ticketcode with their lines, payments and discounts, three
                // queries per bill. No shop filter and no sentry-box enrichment apply.
                var bookList = Db.Queryable<BillEntity>().In(it => it.ticketcode, ticketCodeList).Mapper(i =>
                {
                    var commoditys = Db.Queryable<BillCommodityEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                    var paydetails = Db.Queryable<PayDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                    var discountdetails = Db.Queryable<DisCountDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                    i.commoditys = commoditys != null ? commoditys : new List<BillCommodityEntity>();
                    i.paydetails = paydetails != null ? paydetails : new List<PayDetailEntity>();
                    i.discountdetails = discountdetails != null ? discountdetails : new List<DisCountDetailEntity>();
                }).ToList();
                return bookList;
            }
            catch (Exception)
            {

                throw;
            }





        }

        /// <summary>
        /// 根据订单号查询订单信息（包含商品列表）
        /// </summary>
        /// <param name="ticketCode"></param>
        /// <returns></returns>
        public BillEntity GetFullBillByTicketCode(string ticketCode)
        {
            try
            {
                // Wraps the single code in a list so it can reuse the batch loader. FirstOrDefault
                // returns the only match, and null means the bill is not stored.
                List<string> ticketCodeList = new List<string> { ticketCode };
                List<BillEntity> billEntities = GetFullBillListByTicketCode(ticketCodeList);
                if (billEntities != null && billEntities.Count > 0)
                {
                    return billEntities.FirstOrDefault();
                }
                return null;
            }
            catch (Exception)
            {

                throw;
            }
        }

        public List<BillEntity> GetFullBillListByTicketCode(List<string> ticketCodeList)
        {
            try
            {
                // Same loading as GetBillListByTicketCode. The commission data merged below is
                // what separates the two.
                var billEntities = Db.Queryable<BillEntity>().In(it => it.ticketcode, ticketCodeList).Mapper(i =>
                {
                    var commoditys = Db.Queryable<BillCommodityEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                    var paydetails = Db.Queryable<PayDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                    var discountdetails = Db.Queryable<DisCountDetailEntity>().Where(x => x.ticketcode == i.ticketcode).ToList();
                    i.commoditys = commoditys != null ? commoditys : new List<BillCommodityEntity>();
                    i.paydetails = paydetails != null ? paydetails : new List<PayDetailEntity>();
                    i.discountdetails = discountdetails != null ? discountdetails : new List<DisCountDetailEntity>();
                }).ToList();

                // Commission rows are read once per bill, then matched to each line by ticketcode
                // and detailcode.
                CommissionEntityManager commissionEntityManager = new CommissionEntityManager();
                foreach (BillEntity bill in billEntities)
                {
                    List<CommissionEntity> commissionEntities = commissionEntityManager.GetBillCommodityExpand(bill.ticketcode);
                    // commoditys is never null here, because the Mapper above always assigns a
                    // list.
                    foreach (BillCommodityEntity commodity in bill.commoditys)
                    {
                        var pRes = commissionEntities?.Where(p => p.ticketcode == commodity.ticketcode && p.detailcode == commodity.detailcode)?.FirstOrDefault();
                        // Lines without a commission row keep the values stored on the line
                        // itself. Matched lines get these fields overwritten from the commission
                        // row.
                        if (pRes != null)
                        {
                            commodity.membercommissionratio = pRes.membercommissionratio;
                            commodity.membercommissionmoney = pRes.membercommissionmoney;
                            commodity.isneedservice = pRes.isneedservice;
                            commodity.servicetype = pRes.servicetype;
                            commodity.memberservicerate = pRes.memberservicerate;
                            commodity.guestservicerate = pRes.guestservicerate;
                            commodity.memberservicemoney = pRes.memberservicemoney;
                            commodity.guestservicemoney = pRes.guestservicemoney;
                            commodity.assistantcodelist = pRes.assistantcodelist;
                            commodity.originalprice = pRes.originalprice;
                            commodity.servicecommission = pRes.servicecommission;
                            commodity.servicecommissionrate = pRes.servicecommissionrate;
                            commodity.seasoncode = pRes.seasoncode;
                            commodity.seasonname = pRes.seasonname;
                            commodity.increaseprice = pRes.increaseprice;
                            commodity.validtime = pRes.validtime;
                            commodity.subgood = pRes.subgood;
                            commodity.storagemanage = pRes.storagemanage;
                            commodity.statisticsflag = pRes.statisticsflag;
                            commodity.activitygoods = pRes.activitygoods;
                            commodity.combineexptype = pRes.combineexptype;
                        }

                    }
                }

                return billEntities;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool UpdateOrderStatus(string ticketcode, string orderstatus)
        {
            // Changes orderstatus for every row with this ticketcode, in any shop or branch. It
            // returns true when at least one row changed.
            var count = Db.Updateable<BillEntity>().SetColumns(it => new BillEntity { orderstatus = orderstatus })
                .Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            return count > 0;
        }

        public void DeleteAllBillData(string ticketcode)
        {
            // Removes the bill and its payment, line, discount and commission rows by ticketcode
            // only, with no shop or branch scope. Shift-order and sentry-box rows are left in
            // place.
            Db.Deleteable<BillEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            Db.Deleteable<PayDetailEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            Db.Deleteable<BillCommodityEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            Db.Deleteable<DisCountDetailEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            Db.Deleteable<CommissionEntity>().Where(it => it.ticketcode == ticketcode).ExecuteCommand();
        }
    }
}
