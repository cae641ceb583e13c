/*
 * Builds a shift-handover summary for one shift code and returns it as a ChangeDutyModel inside a
 * ServiceResult. GetChangeDuty rejects an empty code and then hands off to GetChangeDutyInfo. That
 * method loads the shift's payment entries and works through them in fixed stages: an optional
 * room-fee row, one summary row per order type with nested per-payment-code rows, a payment
 * preview grouped by payment code across all types, the SKU lines, and the shift totals. Amounts
 * move between stages as "f2" strings, which GetDecimal and GetDouble turn back into numbers. A
 * leading "-" is added to return amounts only after each row's subtotal is taken. The room-fee
 * totals are local values shared with the later order-type loop, which subtracts them from the
 * order type "1" row.
 */
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Dao.ChangeDuty;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Services.Bill;
using System;
using Newtonsoft.Json;
using System.Linq;
using FendaTec.Common;
using FendaTec.Models.ChangeDuty;
using System.Data;
using FendaTec.Bizlogic;

namespace FendaTec.Services.ChangeDutyExpand
{
    /// <summary>
    /// 交班单据
    /// </summary>
    [ServiceMapper(Mapper = "getchangeduty")]
    class GetChangeDutyServive : ServiceSupplyLogic
    {
        /// <summary>
        /// Each service instance builds its own managers with no arguments. GetChangeDutyInfo reads
        /// payment entries, shift summaries, per-type sales summaries and SKU lines through them.
        /// </summary>
        private OrderSummaryManager orderSummaryManager = new OrderSummaryManager();
        private OrderPayEntityManager orderPayEntityManager = new OrderPayEntityManager();
        private SalesSummaryEntityManager salesSummaryEntityManager = new SalesSummaryEntityManager();
        private OrderPaySummaryEntityManager orderPayDetailEntityManager = new OrderPaySummaryEntityManager();
        private PaySummaryEntityManager paySummaryEntityManager = new PaySummaryEntityManager();
        private OrderSkuEntityManager orderSkuEntityManager = new OrderSkuEntityManager();


        /// <summary>
        /// Entry point: once the shift code passes the check, every parameter goes unchanged to
        /// GetChangeDutyInfo, and its result is returned as it is. The optional filters default to
        /// empty strings and reach the data managers as they are.
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult GetChangeDuty(string changeDutyCode, string shopcode = "",
            string branchcode = "", string userid = "", string isupload = "", string billsource = "")
        {
            var result = new ServiceResult();
            // A null or empty shift code fails at once with errorCode "0" and runs no queries.
            if (string.IsNullOrEmpty(changeDutyCode))
            {
                result.IsSuccess = false;
                result.ErrorMessge = "班次号有误";
                result.errorCode = "0";
                return result;
            }


            result = this.GetChangeDutyInfo(changeDutyCode, shopcode, branchcode, userid, isupload, billsource);
            return result;
        }

        /// <summary>
        /// Null or unparsable text gives 0. The result is rounded to two places with Math.Round's
        /// default midpoint-to-even rule. It is only used here to test the sign.
        /// </summary>
        private double GetDouble(string num)
        {
            double y = 0;
            // TryParse leaves y at 0 when parsing fails. It parses with the current culture's
            // number format.
            double.TryParse(num, out y);
            return Math.Round(y, 2);
        }

        /// <summary>
        /// Null, empty or unparsable text gives 0, and there is no rounding. This is why the "+" on
        /// an unset temp.saleamount starts from zero.
        /// </summary>
        private decimal GetDecimal(string num)
        {
            decimal y = 0;
            // Parsing uses the current culture, and a failed parse leaves y at 0.
            decimal.TryParse(num, out y);
            return y;
        }


        /// <summary>
        /// Every path that runs to the end sets IsSuccess to true, and this method never sets
        /// ErrorMessge itself. Data holds the countdetail rows, the payment preview rows, the SKU
        /// lines and the shift totals, or only lastretention when the shift has no payment entries.
        /// </summary>
        public ServiceResult GetChangeDutyInfo(string changeDutyCode, string shopcode = "",
            string branchcode = "", string userid = "", string isupload = "", string billsource = "")
        {
            var result = new ServiceResult();

            //结算列表
            var paytypelist = new GetTotalInfoNewService().GetPayName(shopcode, branchcode, userid);
            //获取班次下订单
            List<OrderPayEntity> orderlist = orderPayEntityManager.GetOrderPayEntityList(changeDutyCode, shopcode, branchcode, billsource);

            // Read before the empty-order check, because lastretention is filled on both the empty
            // path and the full path.
            var lastordersummary = orderSummaryManager.GetLastOrderSummaryEntity(changeDutyCode, billsource);

            //不存在订单
            if (orderlist == null || orderlist.Count <= 0)
            {
                // With no payment entries, the model carries only lastretention. The count,
                // payment and SKU lists are not assigned, and no further queries run.
                result.Data = new ChangeDutyModel
                {
                    lastretention = lastordersummary.currentretention
                };
                result.IsSuccess = true;
                return result;
            }


            // Holds the room-fee row when there is one, then one row per order type. Each
            // order-type row carries its own list of per-payment-code rows.
            var countdetail = new List<countdetail>();


            //销售商品 金额, 销售实付, 退货金额, 数量
            decimal allsalepaytotal = 0, baseallsalepaytotal = 0, allrefundtotal = 0;

            // Product codes "7" and "8" turn on the room-fee row here. Later they also replace
            // each paydetail's list with the per-ticket list.
            var productcode = AppContext.Instance.Productcode;
            // The room-fee row must be built before the order-type loop, because that loop
            // subtracts its totals from ordertype "1".
            if (productcode == "7" || productcode == "8")//餐饮包间
            {
                // Room-fee SKU lines use the same shift code, shop, branch and billsource filters
                // as the other queries.
                List<OrderSkuEntity> bjflst = new OrderSkuEntityManager().GetOrderBjfSkuEntityList(changeDutyCode, shopcode, branchcode, billsource);
                if (bjflst != null && bjflst.Count > 0)
                {
                    var temp = new countdetail();
                    temp.businessname = "包间费";
                    temp.ordertype = "8";
                    //销售金额
                    allsalepaytotal = bjflst.Sum(t => t.paysubtotal.ToDecimal()) + bjflst.Sum(t => t.refundtotal.ToDecimal());
                    // For example, paysubtotal 200 and refundtotal 50 give saleamount 250.00,
                    // returnamount -50.00 and subtotal 200.00. Sale minus return therefore equals
                    // the subtotal.
                    temp.saleamount = allsalepaytotal.ToString("f2");
                    // Sale and return counts are fixed at 0. The row's only count is the summed
                    // SKU salenum in subnum.
                    temp.salenum = 0;
                    allrefundtotal = bjflst.Sum(t => t.refundtotal.ToDecimal());
                    temp.returnamount = allrefundtotal.ToString("f2");
                    temp.returnnum = 0;
                    baseallsalepaytotal = bjflst.Sum(t => t.paysubtotal.ToDecimal());
                    temp.subtotal = baseallsalepaytotal.ToString("f2");
                    temp.subnum = bjflst.Sum(t => t.salenum.ToInt());
                    temp.childrenPaydetail = new List<paydetail>();
                    // Paycode "1" matches the value the order-type "1" row gets below.
                    temp.paycode = "1";
                    temp.giftamount = "0";
                    // The return amount is shown negative only when it is above zero, so a zero
                    // refund stays "0.00".
                    if (GetDouble(temp.returnamount) > 0)
                    {
                        temp.returnamount = "-" + temp.returnamount;
                    }
                    countdetail.Add(temp);
                }
            }



            // One countdetail row is added per distinct ordertype, in the order each type first
            // appears in orderlist.
            var orderpaygroup = orderlist.GroupBy(p => p.ordertype).ToList();
            foreach (var item in orderpaygroup)
            {   
                var temp = new countdetail();
                var paydetails = new List<paydetail>();
                // Groups this order type's entries by ticket, so each ticket counts once, either
                // as one sale or as one refund.
                var payticker = orderlist.Where(p => p.ordertype == item.Key).GroupBy(i => i.ticketcode).ToList();
                // This per-type sales summary is used only for giftamount. A null entity or a null
                // giftamount gives "0".
                var salessummaryentity = salesSummaryEntityManager.GetSalesSummaryEntity(changeDutyCode,
                    item.Key, shopcode, branchcode, billsource);

                temp.businessname = GetBusinessName(item.Key);
                temp.ordertype = item.Key;

                // Refund totals build up in these locals. Sale totals build up directly in
                // temp.saleamount and temp.salenum, starting from their unset values.
                decimal returnamount = 0;
                int returnnum = 0;
                foreach (var ticketGroup in payticker)
                {
                    // Takes every entry with this ticketcode from the whole orderlist. Entries of
                    // the same ticket filed under another order type are therefore counted here
                    // too.
                    var paylst = orderlist.Where(p => p.ticketcode == ticketGroup.Key).ToList();
                    //不是混合支付
                    if (paylst.Count(t => t.paytype == "2") == paylst.Count)
                    {
                        // Absolute values make negative refund entries add up as positive, so
                        // -30.00 adds 30 to returnamount.
                        returnamount = returnamount + paylst.Where(t => t.paytype == "2").Sum(i => Math.Abs(GetDecimal(i.paytotal)));
                        returnnum++;
                    }
                    else//混合支付
                    {
                        // A ticket that has any entry not of paytype "2" is counted as a sale, and
                        // only its paytype "1" entries are summed. For example, 60 paid plus -10
                        // refunded adds 60.00 and one sale.
                        decimal paging = paylst.Where(t => t.paytype == "1" ).Sum(i => GetDecimal(i.paytotal));

                        
                        temp.saleamount = (GetDecimal(temp.saleamount)  + paging).ToString("f2");
                        temp.salenum = temp.salenum + 1;
                    }
                }

                //取出革除订单
                var orderpayitem = orderlist.Where(p => p.salebilloffsetflag == "1" && p.ordertype == item.Key).ToList();
                if (orderpayitem != null && orderpayitem.Count > 0)
                {
                    // Offset entries are removed with their signed amounts, and the sale count
                    // drops by the number of distinct offset tickets. For example, one offset
                    // ticket with entries of 20 and 30 removes 50.00 and one sale.
                    temp.saleamount = (GetDecimal(temp.saleamount) - orderpayitem.Sum(i => GetDecimal(i.paytotal))).ToString("f2");
        
                    temp.salenum = temp.salenum - orderpayitem.Select(i => i.ticketcode).Distinct().Count();
                }


                temp.returnamount = returnamount.ToString("f2");//退货金额
                temp.returnnum = returnnum;//退货数量

                // The return amount is still unsigned here. For example, sale 100.00 and return
                // 30.00 give subtotal 70.00.
                temp.subtotal = (GetDecimal(temp.saleamount) - GetDecimal(temp.returnamount)).ToString("f2");
                // Counts are added, not subtracted: 3 sales and 1 return give subnum 4.
                temp.subnum = temp.salenum + temp.returnnum;
                // paydetails is attached now and filled by the payment-code loop below, after this
                // row is already in countdetail. The row holds the same list object, so it sees
                // those later additions.
                temp.childrenPaydetail = paydetails;
                // For order types other than "1", paycode is the literal text "null", not a null
                // reference.
                temp.paycode = item.Key == "1" ? "1" : "null";
                //取出该订单下的所有优惠券总金额
                temp.giftamount = salessummaryentity?.giftamount ?? "0";

                // Takes the room-fee row's paid, paid-plus-refunded and refunded totals out of the
                // ordertype "1" row. Those three totals are only set when the room-fee row was
                // built first, so without it this subtracts zero.
                if(temp.ordertype == "1")
                {
                    temp.saleamount = (temp.saleamount.ToDecimal()- allsalepaytotal).ToString("f2");

                    temp.subtotal = (temp.subtotal.ToDecimal() - baseallsalepaytotal).ToString("f2");

                    temp.returnamount = (temp.returnamount.ToDecimal() - allrefundtotal).ToString("f2");
                }

                // The "-" prefix must stay the last step. GetDecimal on "-30.00" gives -30, so
                // anything computed from returnamount after this point, such as the subtotal,
                // would flip its sign.
                if (GetDouble(temp.returnamount) > 0)
                {
                    temp.returnamount = "-" + temp.returnamount;
                }
                countdetail.Add(temp);




                // Within one order type, one paydetail is built per paycodeexpand.
                var payGroup = orderlist.Where(p => p.ordertype == item.Key).GroupBy(x => new { x.paycodeexpand }).ToList();

                foreach (var payGroupByItme in payGroup)
                {
                    // Selects the entries for one order type and one paycodeexpand. A ticket paid
                    // with two codes appears in both groups.
                    var payEntityResults = orderlist.Where(p => p.ordertype == item.Key && p.paycodeexpand == payGroupByItme.Key.paycodeexpand).ToList()
                        ?? new List<OrderPayEntity>();

                    var payEntitys = payEntityResults.GroupBy(i => i.ticketcode).ToList();

                    // temppay gathers this code's totals. list collects every entry line and
                    // listchildren collects the filtered per-ticket lines; productcode decides
                    // which one ends up in temppay.list.
                    var temppay = new paydetail();
                    var list = new List<payrecorddetailSelectFileds>();
                    // Looks for an exact paytypecode match first, then falls back to the first
                    // code that contains paycodeexpand. If neither matches, the name is an empty
                    // string.
                    var payTypeName = paytypelist.Where(p => p.paytypecode == payGroupByItme.Key.paycodeexpand)
                        ?.FirstOrDefault()?.name ?? "";
                    if (string.IsNullOrEmpty(payTypeName))
                    {
                        payTypeName = paytypelist.Where(p => p.paytypecode.Contains(payGroupByItme.Key.paycodeexpand))
                            ?.FirstOrDefault()?.name ?? "";
                    }
                    temppay.payname = payTypeName;
                    temppay.ordertype = item.Key;
                    decimal returnedAmount = 0;
                    int returnedCount = 0;
                    var listchildren = new List<payrecorddetailSelectFileds>();
                    foreach (var children in payEntitys)
                    {
                        var childrenlist = payEntityResults.Where(p => p.ticketcode == children.Key).ToList();
                        // Uses the same refund-only rule as the order-type loop, applied to just
                        // this payment code's entries on the ticket.
                        if (childrenlist.Count(t => t.paytype == "2") == childrenlist.Count)
                        {
                            returnedAmount =
                                returnedAmount +
                                childrenlist.Where(t => t.paytype == "2")
                                    .Sum(i => Math.Abs(GetDecimal(i.paytotal)));
                            // Reassigned rather than incremented. It becomes the number of paytype
                            // "2" entries in the whole payment-code group, so two refund entries
                            // on one ticket count as 2.
                            returnedCount = payEntityResults.Where(t => t.paytype == "2") == null
                                ? 0
                                : payEntityResults.Where(t => t.paytype == "2").Count();
                        }
                        else
                        {
                            var salecont = childrenlist.Where(t => t.paytype == "1").Sum(t => GetDecimal(t.paytotal));
                            // Adds up across tickets from the string value, which GetDecimal reads
                            // as 0 while it is unset.
                            temppay.saleamount = (GetDecimal(temppay.saleamount) + salecont).ToString("f2");
                            // Likewise set to the count of paytype "1" entries in the whole group,
                            // not to a number of tickets.
                            temppay.salenum = payEntityResults.Where(t => t.paytype == "1") == null
                                ? 0
                                : payEntityResults.Where(t => t.paytype == "1").Count();
                        }
                        // Per-record payment lines are built only when isupload is empty.
                        // Otherwise each paydetail carries an empty list.
                        if (string.IsNullOrEmpty(isupload))
                        {
                            // Compares the count of entries flagged "0" or empty with the count
                            // flagged "1". When the counts differ, only entries flagged exactly
                            // "0" become lines. For example, one "0" entry and one "1" entry give
                            // counts 1 and 1, so no line is added.
                            if (childrenlist.Count(t => t.salebilloffsetflag == "0" || string.IsNullOrEmpty(t.salebilloffsetflag)) != childrenlist.Count(t => t.salebilloffsetflag == "1"))//有一笔订单没有抹掉，不是全部抹掉
                            {
                                foreach (var payEntityItem in childrenlist.Where(t => t.salebilloffsetflag == "0")
                                    .ToList())
                                {
                                    var tempc = new payrecorddetailSelectFileds();
                                    tempc.ordertype = payEntityItem.ordertype;
                                    tempc.businesscode = payEntityItem.businesscode;
                                    tempc.paycode = payEntityItem.paycodeexpand;
                                    string payname = paytypelist.Where(p => p.paytypecode == payEntityItem.paycodeexpand)
                                        ?.FirstOrDefault()?.name ?? "";
                                    // The fallback tests the group's payTypeName, not this entry's
                                    // payname. An entry whose exact lookup fails therefore keeps
                                    // an empty name whenever the group already found a name.
                                    if (string.IsNullOrEmpty(payTypeName))
                                    {
                                        payname =
                                            paytypelist.Where(p => p.paytypecode.Contains(payEntityItem.paycodeexpand))
                                                ?.FirstOrDefault()?.name ?? "";
                                    }
                                    tempc.payname = payname;
                                    tempc.paytime = payEntityItem.paytime;

                                    if (payEntityItem.paytype == "1")
                                    {
                                        tempc.paytotal = payEntityItem.paytotal;
                                    }
                                    else
                                    {
                                        // Refund lines are shown negative. A paytotal that is
                                        // already zero or negative is left as it is.
                                        tempc.paytotal = GetDouble(payEntityItem.paytotal) > 0
                                            ? "-" + payEntityItem.paytotal
                                            : payEntityItem.paytotal;
                                    }
                                    // Only tradetype "1" reads as a receipt; any other value,
                                    // including null, reads as a refund.
                                    tempc.tradetype = payEntityItem.tradetype == "1" ? "收款" : "退款";
                                    // tradeid keeps the raw tradetype code next to the display
                                    // text.
                                    tempc.tradeid = payEntityItem.tradetype;
                                    listchildren.Add(tempc);
                                }
                            }
                        }
                    }
                    // Offset entries cut the group's sale amount by their signed paytotal and the
                    // sale count by their number of entries.
                    var offsetPayments = payEntityResults.Where(p => p.salebilloffsetflag == "1").ToList();
                    if (offsetPayments != null && offsetPayments.Count > 0)
                    {
                        temppay.saleamount = (GetDecimal(temppay.saleamount) - offsetPayments.Sum(i => GetDecimal(i.paytotal)))
                            .ToString("f2");
                        temppay.salenum = temppay.salenum - offsetPayments.Count();
                    }

                    temppay.returnamount = returnedAmount.ToString("f2");
                    temppay.returnnum = returnedCount;
                    // Sale and return counts are added, while the amount subtotal is sale minus
                    // the return, which is still unsigned here.
                    temppay.subnum = temppay.returnnum + temppay.salenum;
                    temppay.subtotal = (GetDecimal(temppay.saleamount) - GetDecimal(temppay.returnamount))
                        .ToString("f2");
                    temppay.paycode = payGroupByItme.Key.paycodeexpand;
                    // The list is attached before the loop below fills it. Entries added later
                    // show up in temppay.list, because both refer to the same list.
                    temppay.list = list;


                    // This prefix comes after the subtotal, so the subtotal was computed from the
                    // positive return amount.
                    if (GetDecimal(temppay.returnamount) > 0)
                    {
                        temppay.returnamount = "-" + temppay.returnamount;
                    }
                    paydetails.Add(temppay);
                    if (string.IsNullOrEmpty(isupload))
                    {
                        if (payEntityResults != null && payEntityResults.Count > 0)
                        {
                            // Unlike listchildren, this takes every entry of the group, including
                            // offset and refund entries, with no flag test.
                            foreach (var payEntityItem in payEntityResults)
                            {
                                var temppc = new payrecorddetailSelectFileds();
                                temppc.ordertype = payEntityItem.ordertype;
                                temppc.businesscode = payEntityItem.businesscode;
                                temppc.paycode = payEntityItem.paycodeexpand;
                                string payname = paytypelist.Where(p => p.paytypecode == payEntityItem.paycodeexpand)
                                    ?.FirstOrDefault()?.name ?? "";
                                if (string.IsNullOrEmpty(payTypeName))
                                {
                                    payname =
                                        paytypelist.Where(p => p.paytypecode.Contains(payEntityItem.paycodeexpand))
                                            ?.FirstOrDefault()?.name ?? "";
                                }
                                temppc.payname = payname;
                                temppc.paytime = payEntityItem.paytime;

                                if (payEntityItem.paytype == "1")
                                {
                                    temppc.paytotal = payEntityItem.paytotal;
                                }
                                else
                                {
                                    temppc.paytotal = GetDouble(payEntityItem.paytotal) > 0
                                        ? "-" + payEntityItem.paytotal
                                        : payEntityItem.paytotal;
                                }
                                temppc.tradetype = payEntityItem.tradetype == "1" ? "收款" : "退款";
                                temppc.tradeid = payEntityItem.tradetype;
                                list.Add(temppc);
                            }
                        }
                    }
                    // For productcode "7" or "8" the full list built below is replaced by the list
                    // collected per ticket above.
                    if (productcode == "7" || productcode == "8")
                    {
                        temppay.list = listchildren;
                    }
                }
            }

            //结算预览
            var previewPayGroups = orderlist.GroupBy(x => new { x.paycodeexpand }).ToList();
            // Preview rows group the entries of every order type by paycodeexpand and count
            // entries rather than tickets. Each row is labelled ordertype "1".
            List<PaydetailCountNew> paypaydetails = new List<PaydetailCountNew>();
            // Pay codes that count as real income. Only rows for these codes fill the real* fields
            // that feed the receipts total.
            List<string> listpaytime = new GetTotalInfoNewService().GetPaytyperealincome();
            if (previewPayGroups != null)
            {
                foreach (var item in previewPayGroups)
                {
                    var payGroupTempItem = orderlist.Where(p => p.paycodeexpand == item.Key.paycodeexpand).ToList() ?? new List<OrderPayEntity>();
                    var temppaypay = new PaydetailCountNew();
                    temppaypay.ispay = null;
                    var payname = paytypelist.Where(p => p.paytypecode == item.Key.paycodeexpand)?.FirstOrDefault()?.name ?? "";
                    if (string.IsNullOrEmpty(payname))
                    {
                        payname = paytypelist.Where(p => p.paytypecode.Contains(item.Key.paycodeexpand))?.FirstOrDefault()?.name ?? "";
                    }
                    temppaypay.payname = payname;
                    temppaypay.ordertype = "1";

                    //销售实收金额
                    temppaypay.saleamount = payGroupTempItem.Where(p => p.paytype == "1").Sum(i => GetDecimal(i.paytotal)).ToString("f2");
                    // This is a count of entries: one ticket split into two paytype "1" entries
                    // counts as 2.
                    temppaypay.salenum = payGroupTempItem.Where(p => p.paytype == "1").Count();

                    //退款金额
                    temppaypay.returnamount = payGroupTempItem.Where(p => p.paytype == "2").Sum(i => Math.Abs(GetDecimal(i.paytotal))).ToString("f2");
                    temppaypay.returnnum = payGroupTempItem.Where(p => p.paytype == "2").Count();
                    // In the preview, offset entries are taken out of the sale side and the return
                    // side, both in amount and in count.
                    var orderpayitem = payGroupTempItem.Where(p => p.salebilloffsetflag == "1").ToList();
                    if (orderpayitem != null && orderpayitem.Count > 0)
                    {
                        // When the group has no refunds, this can push returnamount and returnnum
                        // below zero. For example, sales of 100.00 in two entries with one offset
                        // entry of 40.00 give sale 60.00, count 1, return -40.00, count -1 and
                        // subtotal 100.00.
                        temppaypay.saleamount = (StringHelper.ToDecimal(temppaypay.saleamount) - orderpayitem.Sum(i => StringHelper.ToDecimal(i.paytotal))).ToString("f2");
                        temppaypay.salenum = temppaypay.salenum - orderpayitem.Count();
                        temppaypay.returnamount = (StringHelper.ToDecimal(temppaypay.returnamount) - orderpayitem.Sum(i => Math.Abs(StringHelper.ToDecimal(i.paytotal)))).ToString("f2");
                        temppaypay.returnnum = temppaypay.returnnum - orderpayitem.Count();
                    }
                    // The subtotal must be taken before returnamount gets its "-" prefix below.
                    temppaypay.subtotal = (GetDecimal(temppaypay.saleamount) - GetDecimal(temppaypay.returnamount)).ToString("f2");
                    // subnum is stored as text here, unlike the integer counts on the other row
                    // types.
                    temppaypay.subnum = (temppaypay.salenum + temppaypay.returnnum).ToString();
                    temppaypay.paycode = item.Key.paycodeexpand;

                    // The real* fields are filled only for pay codes returned by
                    // GetPaytyperealincome. For any other code they stay unset, and GetDecimal
                    // reads them as 0 in the receipts total.
                    if (listpaytime.Contains(item.Key.paycodeexpand))
                    {
                        //实际收款的赋值
                        temppaypay.realsalenum = temppaypay.salenum;
                        // The real* values copy the row before returnamount gets its sign.
                        temppaypay.realsaleamount = temppaypay.saleamount;
                        temppaypay.realreturnamount = temppaypay.returnamount;
                        // realreturnamount is signed here from the still-positive returnamount.
                        // realreturnamountexpand is set only when there was a refund.
                        if (GetDecimal(temppaypay.realreturnamount) > 0)
                        {
                            temppaypay.realreturnamount = "-" + temppaypay.realreturnamount;
                            temppaypay.realreturnamountexpand = temppaypay.realreturnamount;
                        }
                        temppaypay.realreturnnum = temppaypay.returnnum;
                        // realsubtotal is the subtotal computed above from the unsigned return
                        // amount. The receipts total adds these up.
                        temppaypay.realsubtotal = temppaypay.subtotal;
                        temppaypay.realsubtotalnum = temppaypay.subnum;
                    }
                    if (GetDecimal(temppaypay.returnamount) > 0)
                    {
                        temppaypay.returnamount = "-" + temppaypay.returnamount;
                    }
                    paypaydetails.Add(temppaypay);
                }
            }


            //销售商品查询
            var skulst = orderSkuEntityManager.GetOrderSkuEntityList(changeDutyCode, shopcode, branchcode, billsource);
            // Each SKU entity is copied field by field, and no totals are derived from these
            // lines.
            List<commoditySelectFileds> skuDetails = new List<commoditySelectFileds>();
            if (skulst != null && skulst.Count > 0)
            {
                foreach (OrderSkuEntity item in skulst)
                {
                    commoditySelectFileds tempc = new commoditySelectFileds();
                    tempc.skucode = item.skucode;
                    tempc.commodityname = item.commodityname;
                    tempc.categoryname = item.categoryname;
                    tempc.salenum = item.salenum;
                    tempc.paysubtotal = item.paysubtotal;
                    tempc.specvalue01 = item.specvalue01;
                    tempc.specvalue02 = item.specvalue02;
                    tempc.specvalue03 = item.specvalue03;
                    tempc.refundnum = item.refundnum;
                    tempc.refundtotal = item.refundtotal;

                    tempc.tableno = item.tableno;
                    tempc.tablename = item.tablename;

                    tempc.chargescode = item.chargescode;
                    tempc.chargesname = item.chargesname;

                    tempc.ordertimesecond = item.ordertimesecond;

                    tempc.ordertimestr = item.ordertimestr;//点菜时间
                    skuDetails.Add(tempc);
                }
            }

            //交班或者结算信息查询
            var summaryinfo = orderSummaryManager.GetOrderSummaryEntity(changeDutyCode, billsource);
            // standbycash and salebilldiscount fall back to "0" when no summary is found or the
            // field is null.
            var standbycash = string.Empty;//备用金
            var salebilldiscount = string.Empty;//优惠总额
            standbycash = summaryinfo?.standbycash ?? "0";
            salebilldiscount = summaryinfo?.salebilldiscountsum ?? "0";
            var cashconversion = string.Empty;//储值卡额度
            // Uses the absolute value of each paytotal, so sign differences between entries do not
            // reduce the total.
            cashconversion = orderlist.Where(p => p.ordertype == "7" && p.paycode == "60000").Sum(i => Math.Abs(GetDecimal(i.paytotal))).ToString("f2");
            // cash takes the subtotal of the first preview row with paycode "60000". When there is
            // no such row, FirstOrDefault gives decimal 0 and the text "0.00". receipts adds
            // realsubtotal over all preview rows, and rows outside listpaytime add 0.
            result.Data = new ChangeDutyModel
            {
                countdetail = countdetail,
                paydetail = paypaydetails,
                skulst = skuDetails,
                cash = paypaydetails.Where(m => m.paycode == "60000").Select(m => GetDecimal(m.subtotal))
                    .FirstOrDefault().ToString("f2"),
                receipts = paypaydetails.Sum(x => GetDecimal(x.realsubtotal)).ToString("f2"),
                standbycash = standbycash,//备用金
                salebilldiscountsum = salebilldiscount,//优惠总额
                cashconversion = cashconversion,//储值卡额度

                lastretention = lastordersummary.currentretention
            };
            result.IsSuccess = true;
            return result;
        }

        //根据后台订单类型计算交班前端传输
        public string GetBusinessName(string ordertype = "0")
        {
            // Called with no argument, the default "0" maps to -1, which matches no case and
            // returns an empty string.
            string businessName = string.Empty;
            // Order type "1" maps to case "0", and so on up to "7". A null ordertype becomes -1,
            // and values outside 1 to 7 give an empty name. Non-numeric text makes Convert.ToInt32
            // throw FormatException.
            switch ((Convert.ToInt32(ordertype) - 1).ToString())
            {
                case "0":
                    businessName = "销售商品";
                    break;
                case "1":
                    businessName = "会员充值";
                    break;
                case "2":
                    businessName = "计次卡购买";
                    break;
                case "3":
                    businessName = "预付卡购买";
                    break;
                case "4":
                    businessName = "付费会员";
                    break;
                case "5":
                    businessName = "权益卡";
                    break;
                case "6":
                    businessName = "现金兑换";
                    break;
            }
            return businessName;
        }
    }
}
