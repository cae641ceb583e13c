/*
 * Reads and writes line items tied to sales and refunds. The insert overloads always add new rows,
 * while the SaveOrUpdate overloads insert or update by primary key. GetRefundCommoditiesJson
 * reports refund lines for a time window as a JSON array. GetRefundCommoditiesGroupBySkucodeJson
 * totals the completed bill lines of one shift per SKU and returns a typed list. Both reports are
 * filtered by the shopcode and branchcode arguments, not by the stored user.
 */
using System.Collections.Generic;
using System.Linq;

namespace FendaTec.Dao {
    using Newtonsoft.Json;
    using SqlSugar;
    using FendaTec.Models;
    using FendaTec.Utils;

    /// <summary>
    /// 退款的商品
    /// </summary>
    public class RefundCommoditiesManager : DbContext<RefundCommodities> {
        private UserEntity _UserEntity;

        #region 构造
        public RefundCommoditiesManager() {
            if (Db.DbMaintenance.IsAnyTable(typeof(RefundCommodities).Name) == false) {
                Db.CodeFirst.InitTables<RefundCommodities>();
            }
        }
        public RefundCommoditiesManager(UserEntity userEntity) {
            _UserEntity = userEntity;
        }
        #endregion

        #region 保存销售的商品
        /// <summary>
        /// Plain insert: unlike SaveOrUpdateRefundCommodities, it never updates an existing row and
        /// returns the inserted count.
        /// </summary>
        public int InsertRefundCommodities(RefundCommodities r) {
            return Db.Insertable(r).ExecuteCommand();
        }

        public int InsertRefundCommodities(List<RefundCommodities> lst) {
            return Db.Insertable(lst).ExecuteCommand();
        }

        /// <summary>
        /// 获取商品订单Json
        /// </summary>
        public string GetRefundCommoditiesJson(long startDateTime, long endDateTime, string shopcode, string branchcode) {
            // The left join keeps refund lines whose SKU is unknown, so their commodityname and
            // categoryname come back null. The inner join drops lines with no pay record sharing
            // their guid. The saletimel bounds are inclusive at both ends, and only pay records
            // whose tradetypeheader is "0" are kept.
            var lstDatas = Db.Queryable<RefundCommodities, SKUEntity, PayRecordEntity>(
                (i, j, pr) => new object[] {
                    JoinType.Left,i.skucode == j.skucode,
                    JoinType.Inner, i.guid == pr.guid
                }).Where((i, j, pr) =>
                pr.saletimel >= startDateTime && pr.saletimel <= endDateTime && pr.branchcode == branchcode && pr.shopcode == shopcode &&
                pr.tradetypeheader == "0").Select((i, j, pr) =>
                new {
                    skucode = i.skucode,
                    commodityname = j.commodityname,
                    categoryname = j.categoryname,
                    salenum = i.salenums,
                    paysubtotal = i.paysubtotal
                }).ToList();
            // Serializes the anonymous rows, so the JSON property names are exactly skucode,
            // commodityname, categoryname, salenum and paysubtotal.
            return JsonConvert.SerializeObject(lstDatas);
        }

        /// <summary>
        /// 班次内已完成(orderstatus 10)单据的商品按SKU汇总:数量和小计(paysaleprice)相加,分类取自SKU资料
        /// </summary>
        public List<commoditySelectFileds> GetRefundCommoditiesGroupBySkucodeJson(string changedutycode, string shopcode, string branchcode) {
            // Shop and branch are part of the SKU join condition rather than the Where clause, so
            // a bill line without a matching SKU is kept with a null categoryname. Only bills
            // whose changedutycode matches and whose orderstatus is "10" are read.
            var lines = Db.Queryable<BillCommodityEntity, BillEntity, SKUEntity>(
                (c, b, k) => new object[] {
                    JoinType.Inner, c.ticketcode == b.ticketcode,
                    JoinType.Left, c.skucode == k.skucode && k.shopcode == shopcode && k.branchcode == branchcode
                }).Where((c, b, k) =>
                b.changedutycode == changedutycode && b.shopcode == shopcode && b.branchcode == branchcode && b.orderstatus == "10").Select((c, b, k) =>
                new {
                    c.skucode,
                    c.commodityname,
                    k.categoryname,
                    c.salenums,
                    c.paysaleprice,
                    c.specvalue01,
                    c.specvalue02,
                    c.specvalue03
                }).ToList();
            // Grouping happens in memory after the query. Name, category and spec values come from
            // the first line of each group, while quantities and prices are converted with
            // StringHelper.ToDecimal and summed. For example, two lines for one SKU with salenums
            // 2 and 3 and paysaleprice 10.5 and 4 give salenum "5" and paysubtotal "14.50".
            return lines.GroupBy(i => i.skucode).Select(g => new commoditySelectFileds {
                skucode = g.Key,
                commodityname = g.First().commodityname,
                categoryname = g.First().categoryname,
                salenum = g.Sum(i => FendaTec.Common.StringHelper.ToDecimal(i.salenums)).ToString(),
                paysubtotal = g.Sum(i => FendaTec.Common.StringHelper.ToDecimal(i.paysaleprice)).ToString("f2"),
                specvalue01 = g.First().specvalue01,
                specvalue02 = g.First().specvalue02,
                specvalue03 = g.First().specvalue03
            }).ToList();
        }
        #endregion

        #region 保存此单商品(destroy)

        /// <summary>
        /// Inserts the row when its primary key is not yet stored and updates it otherwise; the
        /// list overload applies the same rule to each row.
        /// </summary>
        public int SaveOrUpdateRefundCommodities(RefundCommodities p) {
            return Db.Saveable(p).ExecuteCommand();
        }

        public int SaveOrUpdateRefundCommodities(List<RefundCommodities> lst) {
            return Db.Saveable(lst).ExecuteCommand();
        }
        #endregion
    }
}
