/*
 * Records each finished sale against the cashier's newest duty and reports that duty's running
 * totals. SaveRecord finds the latest DutyCacheEntity for the user's shop, branch and cashier.
 * CountRecord then updates counters and pay totals, saves the duty, and inserts the commodity
 * lines tagged with the duty code. Money totals are kept as strings: each is parsed to float,
 * added to and formatted back. GetDutyTotalInfo finds the same newest duty from JSON keys and
 * serializes its totals with grouped details, or falls back to GetOldDutyInfo when there is none.
 */
using System;
using System.Collections.Generic;
using log4net;
using FendaTec.Models;
using FendaTec.Utils;
using System.Linq;

namespace FendaTec.Dao
{
    public partial class DutyManager
    {
        protected static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shop code, branch code and user id that SaveRecord matches on; it is set only by the
        /// constructor that takes a user, so SaveRecord needs that constructor.
        /// </summary>
        private UserEntity _User;

        public DutyManager()
        {

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user"></param>
        public DutyManager(UserEntity user)
        {
            _User = user;
        }

        public void SaveRecord(PayRecordEntity payRecord)
        {
            DutyCacheEntity dutyCacheEntity;
            var PayTypeDictionary = new Dictionary<string, DutyPayTotalEntity>();
            using (var dbManager = SugarDao.Instance)
            {
                // When several duties match, the highest uid wins, so records always go to the
                // newest duty of this cashier; if none matches, the null branch below only logs
                // the record.
                dutyCacheEntity = dbManager.Queryable<DutyCacheEntity>().Where(i => i.shopcode == _User.shopcode && i.branchcode == _User.branchcode && i.cashierid == _User.userid).OrderBy(i => i.uid, SqlSugar.OrderByType.Desc).First();
            }
            if (dutyCacheEntity != null)
            {
                CountRecord(payRecord, dutyCacheEntity, PayTypeDictionary);
            }
            else
            {
                logger.Info("SaveRecord no duty:" + Newtonsoft.Json.JsonConvert.SerializeObject(payRecord));
            }
        }

        /// <summary>
        /// Order matters: the counters and pay records change fields on duty in memory, and the
        /// single SaveOrUpdate after them persists all of those changes together.
        /// </summary>
        private void CountRecord(PayRecordEntity payRecord, DutyCacheEntity duty, Dictionary<string, DutyPayTotalEntity> paytype)
        {
            logger.Info(string.Format("SaveRecord ticketcode:{0},paytypecount{1}", payRecord.ticketcode, payRecord.paydetails.Count));
            SaveRecordNum(payRecord, duty);
            SavePayrecords(payRecord, duty);
            DBUtils.Instance.DbManager.SaveOrUpdate(duty);
            //商品统计
            if (payRecord.tradecommodities != null && payRecord.tradecommodities.Any())
            {
                // Each commodity line is stamped with the duty code before the bulk insert so it
                // can later be read back per duty.
                payRecord.tradecommodities.ForEach(i => i.dutycode = duty.dutycode);
                DBUtils.Instance.DbManager.BulkInsert(payRecord.tradecommodities);
            }
        }

        /// <summary>
        /// Adds each trade record's amount to its pay-code total and, for pay code "60000", to the
        /// duty's cash fields, then inserts the trade record under this duty.
        /// </summary>
        private void SavePayrecords(PayRecordEntity payRecord, DutyCacheEntity duty)
        {
            var paytype = new Dictionary<string, DutyPayTotalEntity>();
            using (var dbManager = SugarDao.Instance)
            {
                // Keyed by paycode, so each pay code may appear only once per duty; ToDictionary
                // throws on a duplicate key.
                paytype = dbManager.Queryable<DutyPayTotalEntity>().Where(i => i.dutycode == duty.dutycode).ToList().ToDictionary(i => i.paycode);
            }
            if (payRecord.traderecords.Any())
            {
                payRecord.traderecords.ForEach(i =>
                {
                    // A pay code seen for the first time in this duty gets a new total row, and
                    // the dictionary is then reloaded from the database rather than holding the
                    // in-memory object.
                    if (!paytype.ContainsKey(i.paycode))
                    {
                        var paytypeTmp = new DutyPayTotalEntity()
                        {
                            paycode = i.paycode,
                            payname = i.payname,
                            dutycode = duty.dutycode
                        };
                        DBUtils.Instance.DbManager.SaveAndInsert(paytypeTmp);
                        using (var dbManager = SugarDao.Instance)
                        {
                            paytype = dbManager.Queryable<DutyPayTotalEntity>().Where(p => p.dutycode == duty.dutycode).ToList().ToDictionary(p => p.paycode);
                        }
                    }
                    // float.Parse throws on a missing or non-numeric amount, which stops the
                    // remaining records of this call.
                    var paytotal = float.Parse(i.paytotal);
                    //处理slaetype
                    SavePaytype(duty, i.ordertype, i.tradetype, paytype[i.paycode], paytotal);
                    //处理pay type
                    if ("60000".Equals(i.paycode))
                    {
                        // Order types "1" and "2" go to cashsaletotal and every other order type
                        // to cashcardtotal; both also add to cashtotal. Example: cashsaletotal
                        // "100", cashtotal "100", paytotal 12.5 with order type "1" gives 112.5 in
                        // both.
                        if ("1".Equals(i.ordertype) || "2".Equals(i.ordertype))
                        {
                            duty.cashsaletotal = (float.Parse(duty.cashsaletotal) + paytotal).ToString().StringFloatFormat();
                        }
                        else
                        {
                            duty.cashcardtotal = (float.Parse(duty.cashcardtotal) + paytotal).ToString().StringFloatFormat();
                        }
                        duty.cashtotal = (float.Parse(duty.cashtotal) + paytotal).ToString().StringFloatFormat();
                    }
                    // The duty code links the stored trade record to this duty.
                    i.dutycode = duty.dutycode;
                    DBUtils.Instance.DbManager.SaveAndInsert(i);
                });
            }
        }
        /// <summary>
        /// sale type
        /// </summary>
        /// <param name="duty"></param>
        /// <param name="ordertype">1销售2预售0其它类交易</param>
        /// <param name="tradetype">交易类型 0：退货 1：销货			2：充值</param>
        /// <param name="paytype"></param>
        /// <param name="paytotal"></param>
        private void SavePaytype(DutyCacheEntity duty, string ordertype, string tradetype, DutyPayTotalEntity paytype, float paytotal)
        {
            // The manager wraps this one pay-code total row; the Save…Info calls update it and
            // SavePayType at the end persists it.
            var tmpService = new DutyPayTotalManager(paytype);
            // Only trade types "1" and "2" count toward paytypenum; every other trade type takes
            // the return branch and leaves it unchanged.
            if ("1".Equals(tradetype) || "2".Equals(tradetype))
            {
                duty.paytypenum += 1;
                // Goods sales raise both saletotal and totalpay; for example saletotal "50" and
                // paytotal 20 give 70 before formatting.
                if ("1".Equals(ordertype) || "2".Equals(ordertype))//商品销售
                {
                    tmpService.SaveCommoditySaleInfo(paytotal);
                    duty.saletotal = (float.Parse(duty.saletotal) + paytotal).ToString().StringFloatFormat();
                    duty.totalpay = (float.Parse(duty.totalpay) + paytotal).ToString().StringFloatFormat();
                }
                else//卡销售
                {
                    tmpService.SaveCardSaleInfo(paytotal);
                    duty.cardsaletotal = (float.Parse(duty.cardsaletotal) + paytotal).ToString().StringFloatFormat();
                }
            }
            else
            {
                // Any tradetype other than "1" or "2" is treated as a return. The amount is added as it
                // stands, so returntotal and totalpay only fall if the caller passes a negative
                // paytotal.
                if ("1".Equals(ordertype) || "2".Equals(ordertype))//商品销售
                {
                    tmpService.SaveCommodityReturnInfo(paytotal);
                    duty.returntotal = (float.Parse(duty.returntotal) + paytotal).ToString().StringFloatFormat();
                    duty.totalpay = (float.Parse(duty.totalpay) + paytotal).ToString().StringFloatFormat();
                }
                else//卡销售
                {
                    tmpService.SaveCardReturnInfo(paytotal);
                    // Card returns go into cardsaletotal, the same field card sales use, so with a
                    // negative amount they reduce it.
                    duty.cardsaletotal = (float.Parse(duty.cardsaletotal) + paytotal).ToString().StringFloatFormat();
                }
            }
            tmpService.SavePayType();
        }

        /// <summary>
        /// Counts one per record header. Order type "1" or "2" with header trade type "1" adds to
        /// salenum, any other header trade type adds to returnnum, and both add to totalnum. All
        /// other order types add only to cardnum and not to totalnum.
        /// </summary>
        private void SaveRecordNum(PayRecordEntity payRecord, DutyCacheEntity duty)
        {
            if ("1".Equals(payRecord.ordertype) || "2".Equals(payRecord.ordertype))
            {
                if ("1".Equals(payRecord.tradetypeheader))
                {
                    duty.salenum += 1;
                }
                else
                {
                    duty.returnnum += 1;
                }
                duty.totalnum += 1;
            }
            else
            {
                duty.cardnum += 1;
            }
        }

        public void SaveRecordOld(PayRecordEntity payRecord)
        {
            try
            {
                // A fresh guid links the header to its pay details and commodities, which are all
                // stamped with it before insertion.
                payRecord.guid = GuidUtils.GetNewGuid();
                payRecord.paydetails.ForEach(i => i.guid = payRecord.guid);
                payRecord.saletimel = DateUtils.TimeString2Long(payRecord.saletime);
                //保存退货商品
                if (payRecord.commoditys != null)
                {
                    payRecord.commoditys.ForEach(i => i.guid = payRecord.guid);
                    DBUtils.Instance.DbManager.BulkInsert(payRecord.commoditys);
                }
                //保存头信息
                DBUtils.Instance.DbManager.Insert(payRecord);
                // Pay details are bulk-inserted only when there is at least one, after the header
                // row.
                if (payRecord.paydetails.Any())
                {
                    //保存票根
                    DBUtils.Instance.DbManager.BulkInsert(payRecord.paydetails);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the caller gets no sign that saving
                // failed.
                logger.Error("SaveRecordOld err", ex);
            }

        }

        /// <summary>
        /// Returns an empty string for null or empty input; otherwise the JSON holds the duty keys
        /// and the time range.
        /// </summary>
        public string GetDutyTotalInfo(string json)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(json))
            {
                dynamic jsonParse = Newtonsoft.Json.JsonConvert.DeserializeObject(json);
                string starttime = jsonParse.starttime; //開始換崗時間 時間格式2015-11-26 11:30:40
                string endtime = jsonParse.endtime; //交接班 node.js服務端傳入换班时间，格式yyyy-MM-dd HH:mm:ss 日结月结传参 node.js服務端 传入日期格式yyyy-MM-dd 或者yyyy-MM 不传为都结算
                string shopcode = jsonParse.shopcode; //機構代碼
                string branchcode = jsonParse.branchcode; //門店編碼
                string cashierid = jsonParse.cashierid; //收營員
                string ticketcode = jsonParse.ticketcode; //换班的时候，传小票号
                // The converted start and end times are used only by the fallback for cashiers
                // without a duty.
                var startDateTime = DateUtils.TimeString2Long(starttime);
                var endDateTime = DateUtils.TimeString2Long(endtime);
                using (var dbManager = SugarDao.Instance)
                {
                    // Same selection rule as SaveRecord: the matching duty with the highest uid.
                    DutyCacheEntity duty = dbManager.Queryable<DutyCacheEntity>().Where(i => i.shopcode == shopcode && i.branchcode == branchcode && i.cashierid == cashierid).OrderBy(i => i.uid, SqlSugar.OrderByType.Desc).First();
                    if (duty != null)
                    {
                        var paytypelst = dbManager.Queryable<DutyPayTotalEntity>().Where(i => i.dutycode == duty.dutycode).ToList() ?? new List<DutyPayTotalEntity>();
                        var billtotals = GetDutyCommodities(dbManager, duty.dutycode);
                        var wst2 = dbManager.Queryable<DutyStatisticsDetailEntity>().Where(i => i.dutycode == duty.dutycode).ToList();
                        // Statistics details for order types "1" and "2" are grouped by pay name
                        // as paytypes; all others form cardpaytypes.
                        var paytypes = wst2.Where(i => i.ordertype == "1" || i.ordertype == "2").GroupBy(i => i.payname).ToDictionary(i => i.Key, i => i.ToList());
                        var cardpaytypes = wst2.Where(i => i.ordertype != "1" && i.ordertype != "2").GroupBy(i => i.payname).ToDictionary(i => i.Key, i => i.ToList());
                        // Output keys wst1 and wst3 carry the commodity totals and the
                        // per-pay-code rows of this duty.
                        result = Newtonsoft.Json.JsonConvert.SerializeObject(new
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
                            wst1 = billtotals,
                            cardpaytypes = cardpaytypes,
                            paytypes = paytypes,
                            wst3 = paytypelst
                        });
                    }
                    else
                    {
                        // Without a current duty the summary is built from the older record tables
                        // for the given time range.
                        result = GetOldDutyInfo(dbManager, shopcode, branchcode, cashierid, startDateTime, endDateTime);
                    }
                }
            }
            // Empty when the input JSON was empty; otherwise the duty summary or the fallback
            // result.
            return result;
        }
    }
}
