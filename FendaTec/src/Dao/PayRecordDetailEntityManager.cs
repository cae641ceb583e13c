/*
 * Data-access class for payment records: it reads shift and sales payment rows through SqlSugar
 * joins, summarises them per payment method, and inserts, saves or partly updates
 * PayRecordDetailEntity rows. The summary methods share GetDutyPayDetails, which returns the
 * completed-order payment rows of one shift and cashier; grouping and decimal arithmetic then run
 * in memory. The reconciliation and sales-detail queries filter by the shop and branch of the
 * _UserEntity passed to the second constructor, so those methods need an instance built with it.
 * Shift methods return JSON strings or lists, report methods anonymous objects, and write methods
 * affected-row counts.
 */
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    public class PayRecordDetailEntityManager : DbContext<PayRecordDetailEntity>
    {

        /// <summary>
        /// Current user; only its shopcode and branchcode are read, by GetPayRecordDetails and
        /// GetSalePayDetail. It is null when the parameterless constructor was used.
        /// </summary>
        private UserEntity _UserEntity;

        public PayRecordDetailEntityManager()
        {
            // Creates the table from the entity definition when it does not exist; only this
            // constructor does so, not the one taking a UserEntity.
            if (!Db.DbMaintenance.IsAnyTable(typeof(PayRecordDetailEntity).Name, false))
            {
                Db.CodeFirst.InitTables<PayRecordDetailEntity>();
            }
        }
        public PayRecordDetailEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }
        public int InsertPayRecordDetail(List<PayRecordDetailEntity> list)
        {
           // Returns the number of rows inserted for the whole list.
           return  Db.Insertable<PayRecordDetailEntity>(list).ExecuteCommand();
        }

        public int InsertPayRecordDetail(PayRecordDetailEntity p)
        {
            return Db.Insertable<PayRecordDetailEntity>(p).ExecuteCommand();
        }
        /// <summary>
        /// 获取支付方式详情
        /// </summary>
        /// <param name="changedutycode">交班记录编码</param>
        /// <param name="cashierid">收银员编号</param>
        /// <param name="shopcode">门店编码</param>
        /// <param name="branchcode">分店编码</param>
        /// <returns></returns>
        public string GetPayRecordDetailsJson(string changedutycode, string cashierid, string shopcode, string branchcode)
        {
            // Same join and filters as GetDutyPayDetails, but projected per payment row; ordertype
            // is always "1" and tradetype always the sale label, whatever the amount's sign.
            var list= Db.Queryable<PayDetailEntity, BillEntity>((pd, pr) => new JoinQueryInfos(JoinType.Inner, pr.ticketcode == pd.ticketcode))
                .Where((pd, pr) => pr.changedutycode == changedutycode && pr.cashierid == cashierid && pr.shopcode == shopcode && pr.branchcode == branchcode&&pr.orderstatus=="10")
                .Select((pd, pr) => new
                {
                   ispay=pd.ispay,
                   ordertype="1",
                   businesscode=pd.businesscode,
                   paycode=pd.paytypecode,
                   payname=pd.paytypename,
                   paytime=pd.paytime,
                   paytotal=pd.payamount,
                   tradetype="销售"
                })
                .ToList();
            return JsonConvert.SerializeObject(list);
        }
        /// <summary>
        /// 班次内已完成单据的支付明细按支付方式码汇总(订单类型"1");负金额计为退货
        /// </summary>
        public string GetPayRecordDetailGroupByOrdertypeJson(string changedutycode, string cashierid, string shopcode, string branchcode)
        {
            // Rows with the same paytypecode form one group; payname comes from the group's first
            // row. Example: amounts 50, -20 and 30 give salenum 2, saleamount "80.00", returnnum
            // 1, returnamount "-20.00", subnum 3 and subtotal "60.00". A zero amount counts as a
            // sale because the test is >= 0.
            var list = GetDutyPayDetails(changedutycode, cashierid, shopcode, branchcode).GroupBy(i => i.paytypecode).Select(g =>
            {
                var amounts = g.Select(i => FendaTec.Common.StringHelper.ToDecimal(i.payamount)).ToList();
                return new paydetail
                {
                    paycode = g.Key,
                    payname = g.First().paytypename,
                    ordertype = "1",
                    salenum = amounts.Count(a => a >= 0),
                    saleamount = amounts.Where(a => a >= 0).Sum().ToString("f2"),
                    returnnum = amounts.Count(a => a < 0),
                    returnamount = amounts.Where(a => a < 0).Sum().ToString("f2"),
                    subnum = amounts.Count,
                    subtotal = amounts.Sum().ToString("f2")
                };
            }).ToList();
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// 班次内已完成单据的支付明细按支付方式名称汇总(订单类型"1");负金额计为退货
        /// </summary>
        public List<PaydetailCountNew> GetPayRecordDetailGroupByPaynameJson(string changedutycode, string cashierid, string shopcode, string branchcode)
        {
            // Same counts as the code-grouped summary, but keyed on paytypename, so one name with
            // two codes yields one entry carrying the first row's code. Here subnum is turned into
            // a string.
            return GetDutyPayDetails(changedutycode, cashierid, shopcode, branchcode).GroupBy(i => i.paytypename).Select(g =>
            {
                var amounts = g.Select(i => FendaTec.Common.StringHelper.ToDecimal(i.payamount)).ToList();
                return new PaydetailCountNew
                {
                    paycode = g.First().paytypecode,
                    payname = g.Key,
                    ordertype = "1",
                    salenum = amounts.Count(a => a >= 0),
                    saleamount = amounts.Where(a => a >= 0).Sum().ToString("f2"),
                    returnnum = amounts.Count(a => a < 0),
                    returnamount = amounts.Where(a => a < 0).Sum().ToString("f2"),
                    subnum = amounts.Count.ToString(),
                    subtotal = amounts.Sum().ToString("f2")
                };
            }).ToList();
        }

        /// <summary>
        /// 班次内本收银员已完成(orderstatus 10)单据的支付明细
        /// </summary>
        private List<PayDetailEntity> GetDutyPayDetails(string changedutycode, string cashierid, string shopcode, string branchcode)
        {
            // The inner join on ticketcode keeps only payment rows whose bill matches the shift,
            // cashier, shop, branch and status "10"; only the PayDetailEntity side is returned.
            return Db.Queryable<PayDetailEntity, BillEntity>((pd, pr) => new JoinQueryInfos(JoinType.Inner, pr.ticketcode == pd.ticketcode))
                .Where((pd, pr) => pr.changedutycode == changedutycode && pr.cashierid == cashierid && pr.shopcode == shopcode && pr.branchcode == branchcode && pr.orderstatus == "10")
                .ToList();
        }

        /// <summary>
        /// 获取收银对账数据
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <param name="cashierid"></param>
        /// <returns></returns>
        public object GetPayRecordDetails(long startDateTime,long endDateTime, string cashierid, string ordertype = null)
        {
            // saletimel must lie between the two bounds, both inclusive. ordertype null excludes
            // types "1" and "2"; a non-empty value keeps only that type; an empty string applies
            // neither filter and returns every type.
            var varr=Db.Queryable<PayRecordEntity, PayRecordDetailEntity>((pr, pd) => new JoinQueryInfos(JoinType.Inner, pr.guid == pd.guid))
                .Where((pr, pd) => pr.saletimel>=startDateTime && pr.saletimel <= endDateTime && pr.cashierid == cashierid && pr.shopcode == _UserEntity.shopcode && pr.branchcode == _UserEntity.branchcode)
                .WhereIF(!string.IsNullOrEmpty(ordertype), (pr, pd) => pr.ordertype == ordertype)
                .WhereIF(ordertype==null, (pr, pd) => pr.ordertype != "2" && pr.ordertype != "1")
                .Select((pr, pd) => new
                {
                   ticketcode=pr.ticketcode,
                   ordertype=pr.ordertype,
                   saletime=pr.saletime,
                   shopcode=pr.shopcode,
                   branchcode=pr.branchcode,
                   cashierid=pr.cashierid,
                   paytotalheader=pr.paytotalheader,
                   tradetype=pd.tradetype,
                   payname=pd.paytypename,
                   paycode=pd.paytypecode,
                   paytotal=pd.paytotal,
                    businesscode=pd.businesscode,
                    paytime=pd.paytime
                })
                .ToList();
            return varr;
        }

        /// <summary>
        /// 获取销售明细表
        /// </summary>
        /// <returns></returns>
        public object GetSalePayDetail(string s)
        {
            // Reads the filter and paging fields from the request JSON; missing string fields
            // become null and their filters are skipped.
            dynamic json = JsonConvert.DeserializeObject(s);
            string starttime = json.starttime;
            string endtime = json.endtime;
            string tradeid = json.tradeid;
            string ispay = json.ispay;
            string keyword = json.keyword;
            // pageindex and pagesize are handed unchanged to ToPageList below.
            int pageindex = json.pageindex;
            int pagesize = json.pagesize;
            // Comma-separated payment states, e.g. "1,,2" gives ["1","2"]; a null ispay leaves
            // ordLst null, so the ispay filter is skipped.
            List<string> ordLst = ispay?.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();

            int totalCount = 0;
            var list = Db.Queryable<PayRecordDetailEntity, PayRecordEntity>
                ((pd, pr) => new JoinQueryInfos(JoinType.Inner, pr.guid == pd.guid))
                .Where((pd, pr) => pr.shopcode == _UserEntity.shopcode && pr.branchcode == _UserEntity.branchcode)
                .WhereIF(!string.IsNullOrEmpty(starttime), (pd, pr) => DateTime.Parse(pd.paytime) >= DateTime.Parse(starttime))
                .WhereIF(!string.IsNullOrEmpty(endtime), (pd, pr) => DateTime.Parse(pd.paytime) <= DateTime.Parse(endtime))
                .WhereIF(!string.IsNullOrEmpty(tradeid), (pd, pr) => pd.tradetype == tradeid)
                .WhereIF(!string.IsNullOrEmpty(keyword), (pd, pr) => SqlFunc.Contains(pd.ticketcode, keyword) || SqlFunc.Contains(pr.orderno, keyword))
                .WhereIF(ordLst?.Count > 0, (pd, pr) => ordLst.Contains(pd.ispay))
                .OrderBy((pd, pr) => pd.paytime, OrderByType.Desc)
                .Select((pd, pr) => new
                {
                    ticketcode = pd.ticketcode,
                    assistantname = pr.assistantname,
                    returncode = pr.returncode,
                    membercode = pr.membercode,
                    membername = pr.membername,
                    cashiername = pr.cashiername,
                    username = pr.username,
                    tradeid = pd.tradetype,
                    payamount = pd.paytotal,
                    paytime = pd.paytime,
                    payname = pd.paytypename,
                    ispay = pd.ispay,
                    subpaytypename = pd.subpaytypename,
                    payaccount = pd.payaccount,
                    orderno = pr.orderno
                })
                .ToPageList(pageindex, pagesize, ref totalCount)
                ;
            // Repeats the page query's filters without paging, so sumtotal covers every matching
            // row, not only the current page; any filter change must be made in both chains. When
            // Sum returns null (for example, nothing matches), the total falls back to "0".
            var sumtotal = Db.Queryable<PayRecordDetailEntity, PayRecordEntity>
                ((pd, pr) => new JoinQueryInfos(JoinType.Inner, pr.guid == pd.guid))
                .Where((pd, pr) => pr.shopcode == _UserEntity.shopcode && pr.branchcode == _UserEntity.branchcode)
                .WhereIF(!string.IsNullOrEmpty(starttime), (pd, pr) => DateTime.Parse(pd.paytime) >= DateTime.Parse(starttime))
                .WhereIF(!string.IsNullOrEmpty(endtime), (pd, pr) => DateTime.Parse(pd.paytime) <= DateTime.Parse(endtime))
                .WhereIF(!string.IsNullOrEmpty(tradeid), (pd, pr) => pd.tradetype == tradeid)
                .WhereIF(!string.IsNullOrEmpty(keyword), (pd, pr) => SqlFunc.Contains(pd.ticketcode, keyword) || SqlFunc.Contains(pr.orderno, keyword))
                .WhereIF(ordLst?.Count > 0, (pd, pr) => ordLst.Contains(pd.ispay))
                .OrderBy((pd, pr) => pd.paytime, OrderByType.Desc)
                .Sum((pd, pr) => pd.paytotal) ?? "0";
            // count is the total matching rows set by ToPageList through the ref argument, not the
            // size of this page.
            var info = new
            {
                count = totalCount,
                list = list,
                pageindex,
                sumtotal
            };
            return info;
        }

        /// <summary>
        /// 保存或更新支付记录明细
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public int SaveOrUpdatePayRecordDetail(PayRecordDetailEntity p)
        {
            // SqlSugar Saveable inserts or updates the entity depending on whether its primary key
            // already exists; the result is the affected-row count.
            return Db.Saveable<PayRecordDetailEntity>(p).ExecuteCommand();
        }
        public int SaveOrUpdatePayRecordDetail(List<PayRecordDetailEntity> lst)
        {
            return Db.Saveable<PayRecordDetailEntity>(lst).ExecuteCommand();
        }
        public int UpdatePayRecordDetailStatus(string json)
        {
            // The JSON is expected to be an array of PayRecordDetailEntity objects.
            var conLst = JsonConvert.DeserializeObject<List<PayRecordDetailEntity>>(json);
            List<Dictionary<string, object>> dlst = new List<Dictionary<string, object>>();
            conLst.ForEach(i =>
            {
                // Each entity becomes a map holding only its non-null properties, so fields absent
                // from the JSON are left out of the update.
                dlst.Add(ObjectToMap(i));
            });
            // UpdateColumn receives the maps, the table name and the column names apiordercode and
            // ticketcode; its result is returned as the count.
            return UpdateColumn(dlst, "PayRecordDetailEntity", new string[] { "apiordercode", "ticketcode" });
        }
        /// <summary>
        /// Same as UpdatePayRecordDetailStatus, but starts from an already parsed JSON object
        /// instead of a string.
        /// </summary>
        public int UpdatePayRecordDetailStatus_stable(dynamic obj)
        {
            // The page's list arrives as a JSON array; anything else makes this conversion throw.
            List<PayRecordDetailEntity> conLst = obj.ToObject<List<PayRecordDetailEntity>>();
            List<Dictionary<string, object>> dlst = new List<Dictionary<string, object>>();
            conLst.ForEach(i =>
            {
                dlst.Add(ObjectToMap(i));
            });
            return UpdateColumn(dlst, "PayRecordDetailEntity", new string[] { "apiordercode", "ticketcode" });
        }

        //对象转为字典
        private static Dictionary<string, object> ObjectToMap(object obj)
        {
            // Example: an entity with ticketcode "T1", ispay null and uid set maps to just
            // {"ticketcode": "T1"}.
            Dictionary<string, object> map = new Dictionary<string, object>();
            // 获取所有声明的 Public 属性
            foreach (var p in obj.GetType().GetProperties())
            {
                // 获取 get 方法
                var m = p.GetGetMethod();
                // Properties without a public getter are skipped.
                if ((m != null) && m.IsPublic)
                {
                    // Null values are left out and the uid property is always excluded; the getter
                    // is called twice, once for this test and once to read the value.
                    if(m.Invoke(obj, null)!=null&&!"uid".Equals(p.Name))
                    {
                        // Values are stored as their ToString text, so numbers and dates reach
                        // UpdateColumn as strings.
                        map.Add(p.Name, m.Invoke(obj, null).ToString());
                    }

                }
            }

            return map;
        }
    }
}
