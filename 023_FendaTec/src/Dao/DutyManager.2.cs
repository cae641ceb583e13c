using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    public partial class DutyManager
    {
        /// <summary>
        /// The goods lines counted into the shift, in the order they were saved.
        /// </summary>
        private List<DutyStatisticsCommodityEntity> GetDutyCommodities(SqlSugarClient db, string dutycode)
        {
            return db.Queryable<DutyStatisticsCommodityEntity>().Where(i => i.dutycode == dutycode).ToList();
        }

        /// <summary>
        /// 没有班次缓存时(旧数据),按时间段统计收银员的支付记录,计法同SaveRecord,结果与GetDutyTotalInfo同形;没有记录返回空串
        /// </summary>
        private string GetOldDutyInfo(SqlSugarClient db, string shopcode, string branchcode, string cashierid, long startDateTime, long endDateTime)
        {
            var records = db.Queryable<PayRecordEntity>().Where(i => i.shopcode == shopcode && i.branchcode == branchcode && i.cashierid == cashierid && i.saletimel >= startDateTime && i.saletimel <= endDateTime).ToList();
            if (records.Count == 0)
            {
                return string.Empty;
            }
            var guids = records.Select(i => i.guid).ToList();
            var details = db.Queryable<PayRecordDetailEntity>().Where(i => guids.Contains(i.guid)).ToList();
            var goods = db.Queryable<RefundCommodities>().Where(i => guids.Contains(i.guid)).ToList();
            var duty = new DutyCacheEntity();
            var payTotals = new Dictionary<string, DutyPayTotalEntity>();
            var wst1 = new List<DutyStatisticsCommodityEntity>();
            var wst2 = new List<DutyStatisticsDetailEntity>();
            foreach (var record in records)
            {
                SaveRecordNum(record, duty);
                bool commoditySale = "1".Equals(record.ordertype) || "2".Equals(record.ordertype);
                foreach (var d in details.Where(i => i.guid == record.guid))
                {
                    if (!payTotals.ContainsKey(d.paytypecode))
                    {
                        payTotals.Add(d.paytypecode, new DutyPayTotalEntity { paycode = d.paytypecode, payname = d.paytypename });
                    }
                    var tmpService = new DutyPayTotalManager(payTotals[d.paytypecode]);
                    var paytotal = float.Parse(d.paytotal);
                    if ("1".Equals(d.tradetype))
                    {
                        duty.paytypenum += 1;
                        if (commoditySale)
                        {
                            tmpService.SaveCommoditySaleInfo(paytotal);
                            duty.saletotal = Add(duty.saletotal, paytotal);
                            duty.totalpay = Add(duty.totalpay, paytotal);
                        }
                        else
                        {
                            tmpService.SaveCardSaleInfo(paytotal);
                            duty.cardsaletotal = Add(duty.cardsaletotal, paytotal);
                        }
                    }
                    else if (commoditySale)
                    {
                        tmpService.SaveCommodityReturnInfo(paytotal);
                        duty.returntotal = Add(duty.returntotal, paytotal);
                        duty.totalpay = Add(duty.totalpay, paytotal);
                    }
                    else
                    {
                        tmpService.SaveCardReturnInfo(paytotal);
                        duty.cardsaletotal = Add(duty.cardsaletotal, paytotal);
                    }
                    if ("60000".Equals(d.paytypecode))
                    {
                        if (commoditySale)
                        {
                            duty.cashsaletotal = Add(duty.cashsaletotal, paytotal);
                        }
                        else
                        {
                            duty.cashcardtotal = Add(duty.cashcardtotal, paytotal);
                        }
                        duty.cashtotal = Add(duty.cashtotal, paytotal);
                    }
                    wst2.Add(new DutyStatisticsDetailEntity
                    {
                        ticketcode = record.ticketcode,
                        ordertype = record.ordertype,
                        saletime = record.saletime,
                        shopcode = record.shopcode,
                        branchcode = record.branchcode,
                        cashierid = record.cashierid,
                        paytotalheader = record.paytotalheader,
                        tradetype = d.tradetype,
                        payname = d.paytypename,
                        paycode = d.paytypecode,
                        paytotal = d.paytotal,
                        businesscode = d.businesscode,
                        paytime = d.paytime
                    });
                }
                wst1.AddRange(goods.Where(i => i.guid == record.guid).Select(i => new DutyStatisticsCommodityEntity
                {
                    ticketcode = i.ticketcode,
                    skucode = i.skucode,
                    salenums = i.salenums,
                    paysubtotal = i.paysubtotal,
                    commodityname = i.commodityname,
                    categoryname = i.categoryname,
                    shopcode = record.shopcode,
                    branchcode = record.branchcode,
                    cashierid = record.cashierid,
                    tradetype = record.tradetypeheader
                }));
            }
            var paytypes = wst2.Where(i => i.ordertype == "1" || i.ordertype == "2").GroupBy(i => i.payname).ToDictionary(i => i.Key, i => i.ToList());
            var cardpaytypes = wst2.Where(i => i.ordertype != "1" && i.ordertype != "2").GroupBy(i => i.payname).ToDictionary(i => i.Key, i => i.ToList());
            return Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                cardnum = duty.cardnum,
                cardsaletotal = duty.cardsaletotal,
                cashcardtotal = duty.cashcardtotal,
                cashsaletotal = duty.cashsaletotal,
                cashtotal = duty.cashtotal,
                paytypenum = duty.paytypenum,
                returnnum = duty.returnnum,
                returntotal = duty.returntotal,
                salenum = duty.salenum,
                saletotal = duty.saletotal,
                totalnum = duty.totalnum,
                totalpay = duty.totalpay,
                wst1 = wst1,
                cardpaytypes = cardpaytypes,
                paytypes = paytypes,
                wst3 = payTotals.Values.ToList()
            });
        }

        private static string Add(string total, float value)
        {
            return (float.Parse(total) + value).ToString().StringFloatFormat();
        }
    }
}
