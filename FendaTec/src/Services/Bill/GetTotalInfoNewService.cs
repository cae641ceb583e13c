/*
 * Builds the shift handover summary for one cashier at one shop and branch. Executer passes the
 * runtime shift code to GetChangeDutyServive and returns only its Data. Action reads this shift's
 * orders, payment rows and refunded SKUs and remaps payment codes through the "paytypemapping"
 * config. It then nests the payment rows under their order types and, when saved shift data
 * exists, merges that data in. Last it flags the payment types that InitConfig marks as real
 * income and totals them. The string helpers at the end parse amounts leniently and round them to
 * two decimals; GetDouble is the one used for every money sum in Action.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.ChangeDutyExpand;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 获取交接班数据
    /// </summary>
    [ServiceMapper(Mapper = "GetTotalInfoNew")]
    public class GetTotalInfoNewService : ServiceSupplyLogic
    {
        /// <summary>
        /// Nested container whose only member is a list of countdetail rows.
        /// </summary>
        public class data
        {
            public List<countdetail> countdetail { get; set; }
        }

        [ServiceMethodExecuter]
        public ServiceResult Executer(dynamic dyc)
        {
            // A missing billsource becomes an empty string, so the downstream query gets a value
            // rather than null.
            dynamic operateno = dyc.billsource ?? "";//操作号
            GetChangeDutyServive changeDutyServive = new GetChangeDutyServive();
            // The shift comes from the runtime context; billsource, empty when absent, picks the
            // orders of one bill source.
            ServiceResult result = changeDutyServive.GetChangeDuty(RuntimeContext.Instance.ChangeDutyCode, "", "", "", "", operateno) as ServiceResult;
            // Only Data is copied into a new result; no other field of the returned result is
            // passed on.
            return new ServiceResult()
            {
                Data = result.Data,
            };
        }

        ///交班调用的包含支付方式的信息
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic dyc)
        {
            // Returned as is from the catch block, so a failure gives back a result with no Data
            // and IsSuccess never set to true here.
            ServiceResult result = new ServiceResult();
            // Read before the try block; GetPaytyperealincome catches its own errors and returns
            // an empty list, so this call does not throw into Action.
            List<string> realPayList = GetPaytyperealincome();
            try
            {
                //订单类型映射 m1：1线上订单，2储值卡充值，3计次卡购买，4预付卡购买
                string cashierid = dyc.cashierid;
                string ticketcode = dyc.ticketcode;
                string shopcode = dyc.shopcode;
                string branchcode = dyc.branchcode;
                //加载映射
                string paytypemappingStr = new ConfigInfoEntityManager().getDataToCache("paytypemapping");
                PayRecordEntityManager payRecordEntityManager = new PayRecordEntityManager();
                PayRecordDetailEntityManager payRecordDetailEntityManager = new PayRecordDetailEntityManager();
                BillCommodityEntityManager billCommodityEntityManager = new BillCommodityEntityManager();
                RefundCommoditiesManager refundCommoditiesManager = new RefundCommoditiesManager();
                ChangeDutyManager changeDutyManager = new ChangeDutyManager();
                // The shift code is looked up by shop, branch and cashier joined with no
                // separator, e.g. "S1"+"B2"+"C3" gives "S1B2C3".
                string changedutycode = changeDutyManager.GetChangeDutyConfig(shopcode + branchcode + cashierid);
                LogHelper.Info($"changedutycode：{changedutycode} shopcode：{shopcode} branchcode：{branchcode} cashierid：{cashierid} ", "班次号loadCommodityData加载基础数据");
                // Can be null; the merge block further down runs only when saved shift data
                // exists.
                ChangedutyDataEntity changedutyDataEntity = changeDutyManager.GetChangedutyData(changedutycode, shopcode, branchcode, cashierid);
                // The three pay record queries take (shift, cashier, shop, branch), while
                // GetChangedutyData above takes (shift, shop, branch, cashier); keep the argument
                // order when editing.
                List<countdetail> countList = JsonConvert.DeserializeObject<List<countdetail>>(payRecordEntityManager.GetBillEntityGroupByOrdertypeJson(changedutycode, cashierid, shopcode, branchcode));//订单类型
                string payrecordJson = payRecordDetailEntityManager.GetPayRecordDetailGroupByOrdertypeJson(changedutycode, cashierid, shopcode, branchcode);
                // Payment totals per order type and payment code, before any remapping.
                List<paydetail> childAll = JsonConvert.DeserializeObject<List<paydetail>>(payrecordJson);//订单类型支付方式分类的
                string payrecordDetail = payRecordDetailEntityManager.GetPayRecordDetailsJson(changedutycode, cashierid, shopcode, branchcode);
                // One row per sub order payment, later attached under each payment type as its
                // detail list.
                List<payrecorddetailSelectFileds> childPayDetailItems = JsonConvert.DeserializeObject<List<payrecorddetailSelectFileds>>(payrecordDetail);
                //订单下每个子订单的支付方式原生的信息：支付方式码和名称


                Dictionary<string, PaytypeMappingEntity> dic = new Dictionary<string, PaytypeMappingEntity>();
                // With no mapping config, dic stays empty and every remap below does nothing.
                if (!string.IsNullOrEmpty(paytypemappingStr))//映射不为空，映射支付方式
                {
                    var paytypeList = JsonConvert.DeserializeObject<List<PaytypeMappingEntity>>(paytypemappingStr);
                    foreach (var item in paytypeList)
                    {
                        // When paytypecode repeats in the config, the first entry wins.
                        if (!dic.ContainsKey(item.paytypecode))
                        {
                            dic.Add(item.paytypecode, item);
                        }
                    }
                }
                // Select runs only for its assignment, and ToList forces it. The name is remapped
                // first, while paycode still holds the source code; the next line then replaces
                // the code. Swapping the two lines would look up the name under the already mapped
                // code.
                childAll.Where(m => dic.ContainsKey(m.paycode)).Select(m => m.payname = dic[m.paycode]?.suppaytypename ?? m.payname).ToList();
                childAll.Where(m => dic.ContainsKey(m.paycode)).Select(m => m.paycode = dic[m.paycode]?.suppaytypecode ?? m.paycode).ToList();
                // Grouping after the remap merges every source code that maps to the same target
                // into one row per order type, for example two codes both mapped to one target become one row
                // with summed amounts. Name and ordertype come from the first row of each group.
                childAll = childAll.GroupBy(m => new { m.ordertype, m.paycode }).Select(n =>
                 {
                     // Money fields are strings: each is parsed and rounded by GetDouble, summed,
                     // and turned back into text by ConvertExt.StringFloatFormat. Count fields are
                     // summed directly.
                     return new paydetail
                     {
                         payname = n.FirstOrDefault().payname,
                         ordertype = n.FirstOrDefault().ordertype,
                         returnnum = n.Sum(x => x.returnnum),
                         returnamount = ConvertExt.StringFloatFormat(n.Sum(x => GetDouble(x.returnamount))),
                         saleamount = ConvertExt.StringFloatFormat(n.Sum(x => GetDouble(x.saleamount))),
                         salenum = n.Sum(x => x.salenum),
                         subnum = n.Sum(x => x.subnum),
                         subtotal = ConvertExt.StringFloatFormat(n.Sum(x => GetDouble(x.subtotal))),
                         paycode = n.FirstOrDefault().paycode
                     };
                 }).ToList();

                //childPayDetailItems分页查询时的明细
                childPayDetailItems.Where(m => dic.ContainsKey(m.paycode)).Select(m => m.payname = dic[m.paycode]?.suppaytypename ?? m.payname).ToList();
                // Same two-step remap as for childAll, with the name before the code, so detail
                // rows carry the same payname and paycode as the grouped rows they are matched to.
                childPayDetailItems.Where(m => dic.ContainsKey(m.paycode)).Select(m => m.paycode = dic[m.paycode]?.suppaytypecode ?? m.paycode).ToList();

                // One countdetail per row of countList, each holding its payment breakdown.
                List<countdetail> cdLst = new List<countdetail>();
                int ordernum = 1;
                countList.ForEach(i =>
                {
                    countdetail c = new countdetail();
                    List<paydetail> paydetailLst = new List<paydetail>();
                    // businessname arrives as an order type code. Codes 1 to 4 get a display name;
                    // any other code leaves c.businessname null.
                    switch (i.businessname)
                    {
                        case "1":
                            c.businessname = "商品销售";
                            break;
                        case "2":
                            c.businessname = "储值卡充值";
                            break;
                        case "3":
                            c.businessname = "计次卡购买";
                            break;
                        case "4":
                            c.businessname = "预付卡购买";
                            break;
                    }

                    c.ordertype = i.ordertype;
                    c.saleamount = i.saleamount;
                    c.salenum = i.salenum;
                    c.subnum = i.subnum;
                    c.subtotal = i.subtotal;
                    c.returnamount = i.returnamount;
                    c.returnnum = i.returnnum;
                    // paycode keeps the raw order type code, since businessname has just been
                    // replaced by a display name.
                    c.paycode = i.businessname;
                    // Payment rows are matched on the raw code from countList, i.e. a paydetail's
                    // ordertype equals the count row's businessname code.
                    foreach (var m in childAll.Where(pd => pd.ordertype == i.businessname))
                        {
                            paydetail paymodel = new paydetail();
                            paymodel.payname = m.payname;
                            paymodel.returnamount = m.returnamount;
                            paymodel.saleamount = m.saleamount;
                            paymodel.returnnum = m.returnnum;
                            paymodel.salenum = m.salenum;
                            paymodel.subnum = m.subnum;
                            paymodel.subtotal = m.subtotal;
                            paymodel.paycode = m.paycode;
                            // Detail items are matched by order type and the remapped payname, not
                            // by paycode, so two payment types sharing a name get the same
                            // details.
                            paymodel.list = childPayDetailItems.Where(item => item.ordertype == i.businessname && item.payname == m.payname).ToList();
                            paydetailLst.Add(paymodel);
                        }
                    c.childrenPaydetail = paydetailLst;
                    cdLst.Add(c);
                    ordernum++;
                });
                //映射，把混合支付，行起支付方式降为现金的情况，行起，
                List<PaydetailCountNew> reportAll = payRecordDetailEntityManager.GetPayRecordDetailGroupByPaynameJson(changedutycode, cashierid, shopcode, branchcode);
                // Refunded commodity totals per SKU for this shift.
                List<commoditySelectFileds> data = refundCommoditiesManager.GetRefundCommoditiesGroupBySkucodeJson(changedutycode, shopcode, branchcode);

                // Saved shift data is merged in only when present; without it cdLst, reportAll and
                // data keep only this shift's rows, though reportAll is still regrouped below.
                if (changedutyDataEntity != null)
                {
                    // Saved rows are added, then everything is regrouped by ordertype. Amounts add
                    // up, e.g. saleamount "10" here and "5.5" saved give 15.5 formatted by
                    // StringFloatFormat. businessname and paycode come from the first row of each
                    // group.
                    cdLst.AddRange(changedutyDataEntity.countdetail);
                    //add的订单合并
                    cdLst = cdLst.GroupBy(m => m.ordertype).Select(m => { return new countdetail() { businessname = m.FirstOrDefault().businessname, ordertype = m.FirstOrDefault().ordertype, saleamount = ConvertExt.StringFloatFormat(m.Sum(x => GetDouble(x.saleamount))), salenum = m.Sum(x => x.salenum), returnamount = ConvertExt.StringFloatFormat(m.Sum(x => GetDouble(x.returnamount))), returnnum = m.Sum(x => x.returnnum), subnum = m.Sum(x => x.subnum), subtotal = ConvertExt.StringFloatFormat(m.Sum(x => GetDouble(x.subtotal))), childrenPaydetail = m.SelectMany(x => x.childrenPaydetail).GroupBy(n => n.paycode)?.Select(n =>
                    {
                        // Child payments from both sources are merged per paycode. Here payname
                        // comes from the last row and the detail lists are joined.
                        return new paydetail
                        {
                            payname = n.LastOrDefault().payname,
                            ordertype = n.FirstOrDefault().ordertype,
                            returnnum = n.Sum(x => x.returnnum),
                            returnamount = ConvertExt.StringFloatFormat(n.Sum(x => GetDouble(x.returnamount))),
                            saleamount = ConvertExt.StringFloatFormat(n.Sum(x => GetDouble(x.saleamount))),
                            salenum = n.Sum(x => x.salenum),
                            subnum = n.Sum(x => x.subnum),
                            subtotal = ConvertExt.StringFloatFormat(n.Sum(x => GetDouble(x.subtotal))),
                            paycode = n.FirstOrDefault().paycode,
                            list = n.SelectMany(x => x.list).ToList()
                        };
                    }).ToList(), paycode = m.FirstOrDefault().paycode }; }).ToList();
                    // Both this shift's totals and the saved totals are remapped, name first and
                    // then code, so their paycodes line up for grouping.
                    reportAll.Where(m => dic.ContainsKey(m.paycode)).Select(m => m.payname = dic[m.paycode]?.suppaytypename ?? m.payname).ToList();
                    reportAll.Where(m => dic.ContainsKey(m.paycode)).Select(m => m.paycode = dic[m.paycode]?.suppaytypecode ?? m.paycode).ToList();
                    changedutyDataEntity.paydetail.Where(m => dic.ContainsKey(m.paycode)).Select(m => m.payname = dic[m.paycode]?.suppaytypename ?? m.payname).ToList();
                    changedutyDataEntity.paydetail.Where(m => dic.ContainsKey(m.paycode)).Select(m => m.paycode = dic[m.paycode]?.suppaytypecode ?? m.paycode).ToList();
                    // Only saved payment rows of order type "1" are folded in here; rows of other
                    // order types are appended after this grouping.
                    reportAll.AddRange(changedutyDataEntity.paydetail.Where(m => m.ordertype == "1"));
                    reportAll = reportAll.GroupBy(m => new { m.paycode }).Select(m =>
                    {
                        // In this merge subnum is recomputed as returnnum plus salenum, replacing
                        // whatever subnum the rows carried.
                        return new PaydetailCountNew
                        {
                            payname = m.LastOrDefault().payname,
                            ordertype = m.FirstOrDefault().ordertype,
                            returnnum = m.Sum(x => x.returnnum),
                            returnamount = ConvertExt.StringFloatFormat(m.Sum(x => GetDouble(x.returnamount))),
                            saleamount = ConvertExt.StringFloatFormat(m.Sum(x => GetDouble(x.saleamount))),
                            salenum = m.Sum(x => x.salenum),
                            subtotal = ConvertExt.StringFloatFormat(m.Sum(x => GetDouble(x.subtotal))),
                            paycode = m.FirstOrDefault().paycode,
                            subnum = m.Sum(x => x.returnnum + x.salenum).ToString()
                        };
                    }).ToList();
                    //交班record与变更record合并
                    reportAll.AddRange(changedutyDataEntity.paydetail.Where(m => m.ordertype != "1"));
                    // skulist may be null, and only a present list is merged.
                    if (changedutyDataEntity.skulist != null)
                    {
                        data.AddRange(changedutyDataEntity.skulist);
                    }
                    //交班record与变更record合并完成
                    data = data.GroupBy(m => m.skucode).Select(n =>
                    {
                        commoditySelectFileds model = new commoditySelectFileds
                        {
                            skucode = n.FirstOrDefault().skucode,
                            commodityname = n.FirstOrDefault().commodityname,
                            categoryname = n.FirstOrDefault().categoryname
                        };
                        // salenum is a string: each value is parsed, the parts are summed, and the
                        // total is parsed and rounded again before turning back into text.
                        model.salenum = GetDouble(n.Sum(x => GetDouble(x.salenum)).ToString()).ToString();
                        model.paysubtotal = ConvertExt.StringFloatFormat(n.Sum(x => GetDouble(x.paysubtotal)));
                        model.specvalue01 = n.FirstOrDefault().specvalue01;
                        model.specvalue02 = n.FirstOrDefault().specvalue02;
                        model.specvalue03 = n.FirstOrDefault().specvalue03;
                        return model;
                    }).ToList();
                }
                //把混合支付，行起支付方式降为现金的情况，行起
                reportAll = reportAll.GroupBy(m => new { m.paycode }).Select(m =>
                {
                    return new PaydetailCountNew
                    {
                        payname = m.LastOrDefault().payname,
                        ordertype = "0",
                        returnnum = m.Sum(x => x.returnnum),
                        returnamount = ConvertExt.StringFloatFormat(m.Sum(x => GetDouble(x.returnamount))),
                        saleamount = ConvertExt.StringFloatFormat(m.Sum(x => GetDouble(x.saleamount))),
                        salenum = m.Sum(x => x.salenum),
                        subtotal = ConvertExt.StringFloatFormat(m.Sum(x => GetDouble(x.subtotal))),
                        paycode = m.FirstOrDefault().paycode,
                        subnum = m.Sum(x => GetDouble(x.subnum)).ToString()

                    };
                }).ToList() ?? new List<PaydetailCountNew>();

                // Only payment codes listed as real income get the real* fields. Other rows leave
                // them unset, so GetDouble reads them as 0 in the receipts total.
                foreach (var item in reportAll)//实收支付方式反转现在需要考虑交班支付方式配置.subnum修改
                {
                    if (realPayList.Contains(item.paycode))
                    {
                        item.realsalenum = item.salenum;
                        item.realsaleamount = item.saleamount;
                        item.realreturnamount = item.returnamount;
                        item.realreturnnum = item.returnnum;
                        item.realsubtotal = item.subtotal;
                        item.realsubtotalnum = item.subnum;
                    }
                }
                // Assembled only after every merge, so all totals here include the saved shift
                // data when it exists.
                result.Data = new ChangeDutyModel
                {
                    countdetail = cdLst,
                    paydetail = reportAll,
                    skulst = data,
                    cash = ConvertExt.StringFloatFormat(reportAll.Where(m => m.paycode == "60000")?.Select(m => GetDouble(m.subtotal))?.FirstOrDefault() ?? 0),
                    receipts = ConvertExt.StringFloatFormat(reportAll.Sum(x => GetDouble(x.realsubtotal)))
                };
                // Set only when every step above finished without an exception.
                result.IsSuccess = true;
                LogHelper.Info("GetTotalInfoNew info", JsonConvert.SerializeObject(result));
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller gets the unfilled result created at the top.
                LogHelper.Error("GetTotalInfoNew err", ex);
            }
            return result;
        }
        /// <summary>
        /// 需要反转的实际支付方式
        /// </summary>
        /// <returns></returns>
        public List<string> GetPaytyperealincome()
        {
            // Stays empty if the config is missing, malformed or lacks payTypePos, because the
            // catch below swallows the error.
            List<string> realpaytype = new List<string>();
            try
            {
                object configInit = JsonConvert.DeserializeObject(new ConfigInfoEntityManager().getDataToCache("InitConfig"));
                // Reads the payTypePos array from the parsed InitConfig and keeps the paytypecode
                // of each entry whose realincome is "1".
                realpaytype = ((List<PayType>)((dynamic)configInit).payTypePos.ToObject<List<PayType>>()).Where(m => m.realincome == "1").Select(m => m.paytypecode).ToList();
            }
            catch (Exception)
            {

            }
            return realpaytype;
        }

        /// <summary>
        /// 1过滤左平衡中现金支付方式添加"个性化支付方式名称"
        /// 2过滤 替换支付方式（主要处理：存储卡充值异常零钱通，闪付——>微信支付宝！）
        /// </summary>
        /// <param name="shopcode"></param>
        /// <param name="branchcode"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public List<PayTypeUserSetEntity> GetPayName(string shopcode = "", string branchcode = "", string userid = "")
        {
            // The config key is "paytypeuserset" followed by shop, branch and user, e.g.
            // "S1","B2","U3" gives "paytypeusersetS1B2U3".
            try
            {
                string paytypeuserset = "paytypeuserset";
                // When shopcode is empty, all three parts come from the logged-in user, and any
                // branchcode or userid passed in is ignored.
                if (string.IsNullOrEmpty(shopcode))
                {
                    paytypeuserset += LoginUserManager.Instance.UserEntity.shopcode + LoginUserManager.Instance.UserEntity.branchcode + LoginUserManager.Instance.UserEntity.userid;
                }
                else
                {
                    paytypeuserset += shopcode + branchcode + userid;
                }
                string paytypeconfigstr = new ConfigInfoEntityManager().GetConfig(paytypeuserset);
                // A JSON null yields an empty list rather than null.
                var result = JsonConvert.DeserializeObject<List<PayTypeUserSetEntity>>(paytypeconfigstr) ?? new List<PayTypeUserSetEntity>();//注此处不可为null，否则效果与配置文件不匹配，见代码1针对地方
                return result;
            }
            catch (Exception ex)
            {
                FendaTec.Utils.LogHelper.Error("GetPayName异常", ex);
                // Any failure, including a missing logged-in user, returns an empty list after
                // logging.
                return new List<PayTypeUserSetEntity>();

            }
        }
        /// <summary>
        /// Maps the string "1" to "2".
        /// </summary>
        private Dictionary<string, string> paycodeAdapter = new Dictionary<string, string>
      {
            { "1" , "2" }
        };

        /// <summary>  
        ///  string和为字符
        /// </summary>  
        /// <param name="num1"></param>  
        /// <param name="num2"></param>  
        /// <returns></returns>  
        public string GetStringSum(string num1, string num2)
        {
            // Two empty inputs give "0".
            if (string.IsNullOrEmpty(num1) && string.IsNullOrEmpty(num2))
            {
                return "0";
            }
            if (string.IsNullOrEmpty(num1))
            {
                // With one side empty the other is returned unchanged, neither parsed nor rounded.
                return num2;
            }
            if (string.IsNullOrEmpty(num2))
            {
                return num1;
            }
            // Unparseable text counts as 0, e.g. "abc" + "2.5" gives "2.5".
            double firstAddend = 0;
            double.TryParse(num1, out firstAddend);
            double secondAddend = 0;
            double.TryParse(num2, out secondAddend);

            // Rounded to two places, e.g. "1.2" + "3.456" gives 4.656, which rounds to 4.66.
            return Math.Round(firstAddend + secondAddend, 2).ToString();
        }
        /// <summary>
        /// string 取反
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public string NegDouble(string num)
        {
            if (string.IsNullOrEmpty(num))
            {
                // Null or empty gives "0" without parsing.
                return "0";
            }

            double result = 0;
            double.TryParse(num, out result);
            // e.g. "3.456" becomes -3.456, rounded to -3.46.
            return Math.Round(-result, 2).ToString();
        }

        /// <summary>
        /// string 相减01
        /// </summary>
        /// <param name="num1"></param>
        /// <param name="num2"></param>
        /// <returns></returns>
        public string GetStringMinus(string num1, string num2)
        {
            if (string.IsNullOrEmpty(num1) && string.IsNullOrEmpty(num2))
            {
                return "0";
            }
            if (string.IsNullOrEmpty(num1))
            {
                // The minus sign is joined to num2 as text, not computed, e.g. num2 "5" gives
                // "-5".
                return "-" + num2;
            }
            if (string.IsNullOrEmpty(num2))
            {
                // With num2 empty, num1 is returned unchanged and unrounded.
                return num1;
            }
            double minuend = 0;
            double.TryParse(num1, out minuend);
            double subtrahend = 0;
            double.TryParse(num2, out subtrahend);

            // e.g. "10" - "2.345" is 7.655, then rounded to two places.
            return Math.Round(minuend - subtrahend, 2).ToString();
        }

        /// <summary>
        /// 求取反
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private string GetNegation(string num)
        {
            // Same as NegDouble but with no empty check; empty or unparseable input parses as 0.
            double result = 0;
            double.TryParse(num, out result);

            return Math.Round(-result, 2).ToString();
        }

        /// <summary>
        /// 转换为double
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public double GetDouble(string num)
        {
            // Null, empty or unparseable input yields 0, so missing amounts add nothing to a sum.
            double result = 0;
            double.TryParse(num, out result);
            // Each value is rounded before Action adds it, so a total is a sum of rounded parts,
            // e.g. "1.004" and "1.004" give 1 + 1 = 2.
            return Math.Round(result, 2);
        }
    }
}
