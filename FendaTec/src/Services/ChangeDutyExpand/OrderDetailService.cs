/*
 * Records one sale or refund order into the running totals of the current change-duty code. These
 * totals are kept as four kinds of rows: one pay row per payment line, one merged row per product,
 * table and charge, a sales summary per order type, and one order summary. OrderDetail validates
 * the request. Then, under a lock shared by every instance, it reads the existing rows, computes
 * their new values in memory, and writes all inserts and updates in one database transaction.
 * GetDouble turns each numeric string into a double rounded to two places, and GetPayCode maps
 * each payment code through the cached paytypemapping setting. A request with any pay line already
 * stored returns success without writing anything.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;
using FendaTec.Models;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using FendaTec.Dao.ChangeDuty;
using FendaTec.Models.ChangeDuty;
using FendaTec.Services.Bill;

namespace FendaTec.Services.ChangeDutyExpand
{
    /// <summary>
    /// The attribute carries the mapper name "orderdetail". OrderDetail below is marked with
    /// ServiceMethodExecuter and takes its request as an OrderDetailModel.
    /// </summary>
    [ServiceMapper(Mapper = "orderdetail")]
    public class OrderDetailService : ServiceSupplyLogic
    {
        /// <summary>
        /// Each service instance gets its own managers. They only read existing rows here, plus one
        /// direct update of the order summary. Inserts and the other updates go through the
        /// transaction at the end of OrderDetail.
        /// </summary>
        private OrderSummaryManager orderSummaryManager = new OrderSummaryManager();
        private OrderPayEntityManager orderPayEntityManager = new OrderPayEntityManager();
        private SalesSummaryEntityManager salesSummaryEntityManager = new SalesSummaryEntityManager();
        private OrderSkuEntityManager orderSkuEntityManager = new OrderSkuEntityManager();

        /// <summary>
        /// Static, so every instance of the service shares it. Reading the current totals, the
        /// arithmetic on them and the write-back run one request at a time within this process, so
        /// two concurrent orders cannot both start from the same stored totals and lose one
        /// addition.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Returns IsSuccess false with a message when validation, any lookup or the transaction
        /// fails. Returns IsSuccess true both after a full save and for a repeated request. Every
        /// step from the change-duty code check to the commit runs inside the lock.
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult OrderDetail(OrderDetailModel model)
        {
            // The validation failures below set errorCode "0"; the later failure paths leave
            // errorCode as the ServiceResult default.
            ServiceResult rst = new ServiceResult();
            // The whole request is logged before validation, so rejected requests also appear in
            // the log.
            LogHelper.Info(Newtonsoft.Json.JsonConvert.SerializeObject(model), "OrderDetail交接班请求日志");
            // Only "1" (sale income) and "2" (expense, handled below as a refund) are accepted.
            // Any other value, including the default empty string, is rejected before anything is
            // read.
            if (model.paytype != "1" && model.paytype != "2")
            {
                rst.IsSuccess = false;
                rst.ErrorMessge = "支付类型有误";
                rst.errorCode = "0";
                LogHelper.Error("支付类型有误", "交接班OrderDetail");
                return rst;
            }
            if (string.IsNullOrEmpty(model.businessname))
            {
                rst.IsSuccess = false;
                rst.ErrorMessge = "交易名称为空";
                rst.errorCode = "0";
                LogHelper.Error("交易名称为空", "交接班OrderDetail");
                return rst;
            }
            // Only null lists are rejected. An empty payinfo or skuList passes: no pay rows or
            // product rows are written, no duplicate check takes place, and the summaries are
            // still updated with zero amounts and counts.
            if (model.payinfo == null)
            {
                rst.IsSuccess = false;
                rst.ErrorMessge = "支付信息为空";
                rst.errorCode = "0";
                LogHelper.Error("支付信息为空", "交接班OrderDetail");
                return rst;
            }
            if (string.IsNullOrEmpty(model.ticketcode))
            {
                rst.IsSuccess = false;
                rst.ErrorMessge = "订单号为空";
                rst.errorCode = "0";
                LogHelper.Error("订单号为空", "交接班OrderDetail");
                return rst;
            }
            if (model.skuList == null)
            {
                rst.IsSuccess = false;
                rst.ErrorMessge = "支付信息为空";
                rst.errorCode = "0";
                LogHelper.Error("支付信息为空", "交接班OrderDetail");
                return rst;
            }

            // The user's shop, branch, id and name are copied onto new rows. The object is first
            // dereferenced inside the try below, so a missing login ends in the generic failure
            // result.
            UserEntity _user = LoginUserManager.Instance.UserEntity;

            // Both values read the clock separately. saleStartTime is used only as the start time
            // of a newly inserted order summary. nowTime stamps createtime on new rows and
            // updatetime on an updated sales summary.
            string saleStartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            DateTime nowTime = DateTime.Now;
            // Fixed starting values: totals "0" and empty order counts. They are written into the
            // order summary both when it is inserted and when it is updated, so those four fields
            // are reset on every call rather than accumulated.
            string Start_SaleTotal = "0", Start_OrderNums = "", Start_ReturnTotal = "0", Start_ReturnOrderNums = "";

            StringBuilder logstr = new StringBuilder();

            // The full pay-type list is loaded once per request and searched for every pay line to
            // fill paynameexpand.
            var payTypeList = new GetTotalInfoNewService().GetPayName("", "", "");

            // Rows are only collected here. Nothing is written until every lookup and calculation
            // has succeeded; then each non-empty list goes to the database in the transaction.
            List<OrderPayEntity> listOrderPayEntity = new List<OrderPayEntity>();
            List<OrderSkuEntity> insertOrderSkuEntity = new List<OrderSkuEntity>();
            List<OrderSkuEntity> updateOrderSkuEntity = new List<OrderSkuEntity>();

            List<SalesSummaryEntity> insertSalesSummaryEntity = new List<SalesSummaryEntity>();
            List<SalesSummaryEntity> updateSalesSummaryEntity = new List<SalesSummaryEntity>();

            List<OrderSummaryEntity> insertOrderSummaryEntity = new List<OrderSummaryEntity>();
            List<OrderSummaryEntity> UpdateOrderSummaryEntity = new List<OrderSummaryEntity>();

            try
            {
                // Held through the lookups, the in-memory calculations and the transaction, so the
                // totals read at the start of one request already include the commit of the
                // previous one.
                lock (Lock)
                {
                    #region 订单支付信息

                    //交班表
                    if (string.IsNullOrEmpty(RuntimeContext.Instance.ChangeDutyCode))
                    {
                        //没获取到就再取一次
                        var changeduty = new ChangeDutyManager().GetChangeDutyConfig();
                        // The code is cached in the shared runtime context, and every row and
                        // lookup in this request uses it. Rows are therefore filed under whichever
                        // change-duty code is current when the lock is taken.
                        RuntimeContext.Instance.ChangeDutyCode = changeduty;
                    }


                    // Each payment line becomes its own pay row; all of them share the request's
                    // ticketcode, paytype, ordertype and createtime.
                    foreach (PayInfo item in model.payinfo)
                    {
                        OrderPayEntity orderEntity = new OrderPayEntity();
                        orderEntity.changedutycode = RuntimeContext.Instance.ChangeDutyCode;          //交接班码
                        orderEntity.shopcode = _user.shopcode; //门店代码
                        orderEntity.branchcode = _user.branchcode;
                        orderEntity.ticketcode = model.ticketcode;          //订单号
                        orderEntity.payname = item.payname;          //支付方式名称
                        orderEntity.paycode = item.paycode;          //支付方式代码
                        orderEntity.businesscode = item.businesscode;      //交易类型方式名称
                        orderEntity.paytime = item.paytime;         //支付时间
                        // Amounts pass through GetDouble, so "12.5" is stored as "12.5", text that
                        // does not parse is stored as "0", and digits beyond two decimals are
                        // rounded away.
                        orderEntity.paytotal = (GetDouble(item.paytotal)).ToString();        //支付金额
                        orderEntity.paytype = model.paytype;          //支付类型:1-销售收入 2-支出
                        orderEntity.createtime = nowTime;    //创建时间服务器时间
                        orderEntity.ordertype = model.ordertype;         //单据类型:1-正常 2-挂单 3-预订单
                        orderEntity.tradetype = item.tradetype;         //来往账类型
                        orderEntity.tradeid = item.tradeid;           //客户代码或供应商代码
                        // Called once per pay line; each call reads and deserializes the
                        // paytypemapping setting again.
                        orderEntity.paycodeexpand = GetPayCode(orderEntity.paycode);//扩展专用的支付方式自定义码
                        // An exact code match supplies the name; only without one does the first
                        // pay type whose code contains this paycode supply it, as in
                        // GetChangeDutyServive. With no match the name is empty.
                        orderEntity.paynameexpand = payTypeList.Where(p => p.paytypecode == orderEntity.paycode).FirstOrDefault()?.name
                            ?? payTypeList.Where(p => p.paytypecode.Contains(orderEntity.paycode)).FirstOrDefault()?.name ?? "";//扩展专用的支付方式自定义名称
                        // The model's initializers already give "0" and "1", so these fallbacks
                        // apply only when a field has been set to null.
                        orderEntity.salebilloffsetflag = model.salebilloffsetflag ?? "0";//是否冲销
                        orderEntity.billsource = model.billsource ?? "1";

                        // If any pay line already exists, the request is treated as a repeat and
                        // success is returned at once. Nothing from this request is written,
                        // including pay lines collected before this one.
                        if(orderPayEntityManager.GetOrderPayEntity(orderEntity) == null)
                            listOrderPayEntity.Add(orderEntity);
                        else
                        {
                            LogHelper.Info("重复请求ticketcode:"+ orderEntity.ticketcode + "  paycode:"+orderEntity.paytype + " paytotal"+orderEntity.paytotal, "OrderDetail交接班请求日志");
                            rst.IsSuccess = true;
                            rst.ErrorMessge = "保存交接班数据成功";
                            return rst;
                        }

                    }
                    #endregion

                    #region 订单商品信息

                    List<skuInfo> skuList = new List<skuInfo>();

                    
                    // Lines with the same skucode, tableno and chargescode are merged into one
                    // skuInfo. Example: two lines for one product at table "A1" with salenums "1"
                    // and "2" and paysubtotal "10" and "20" become one entry with salenums "3" and
                    // paysubtotal "30". Grouping compares raw values, so a null and an empty
                    // tableno form separate groups even though both become "" below.
                    foreach ( var  item in model.skuList.GroupBy(p=>new { p.skucode, p.tableno, p.chargescode }))
                    {

                        // Selects the same lines as the group itself, so itemone is never null.
                        // Name, category and spec values are taken from the first line of the
                        // group.
                        var items = model.skuList.Where(p => p.skucode == item.Key.skucode && p.tableno == item.Key.tableno && p.chargescode == item.Key.chargescode).ToList();
                        var itemone = items.FirstOrDefault();
                        skuInfo lcs = new skuInfo();
                        lcs.skucode = itemone.skucode;
                        lcs.commodityname = itemone.commodityname;
                        lcs.categoryname = itemone.categoryname;

                        if (items.Count > 1)
                        {
                           // Sums use GetDouble on each line, so they are rounded to two decimals,
                           // and an unparsable or missing value counts as 0.
                           lcs.salenums = (model.skuList.Where(p => p.skucode == item.Key.skucode && p.tableno == item.Key.tableno && p.chargescode == item.Key.chargescode).Sum(t => GetDouble(t.salenums))).ToString();
                           lcs.paysubtotal = (model.skuList.Where(p => p.skucode == item.Key.skucode && p.tableno == item.Key.tableno && p.chargescode == item.Key.chargescode).Sum(t => GetDouble(t.paysubtotal))).ToString();
                           lcs.ordertimesecond = (model.skuList.Where(p => p.skucode == item.Key.skucode && p.tableno == item.Key.tableno && p.chargescode == item.Key.chargescode).Sum(t => GetDouble(t.ordertimesecond))).ToString();
                        }
                        else
                        {
                            // A single line keeps its raw strings unparsed, unlike the summed
                            // case; only a null ordertimesecond is replaced with "0".
                            lcs.salenums = itemone.salenums;
                            lcs.paysubtotal = itemone.paysubtotal;
                            lcs.ordertimesecond = itemone.ordertimesecond ?? "0";
                        }
                        lcs.specvalue01 = itemone.specvalue01;
                        lcs.specvalue02 = itemone.specvalue02;
                        lcs.specvalue03 = itemone.specvalue03;

                        // Null table and charge fields are stored as empty strings, and these
                        // empty values are also what the product lookup below is keyed on.
                        lcs.tableno = itemone.tableno ?? "";
                        lcs.tablename = itemone.tablename ?? "";
                        lcs.chargescode = itemone.chargescode ?? "";
                        lcs.chargesname = itemone.chargesname ?? "";
                        // With this cleared, new product rows store ordertimestr empty.
                        lcs.ordertimestr = "";//一单一品项 不传了

                        skuList.Add(lcs);
                    }

                    foreach (skuInfo item in skuList)
                    {
                        // Product rows accumulate across orders within one change-duty code. An
                        // existing row for this product, table and charge is updated; otherwise a
                        // new row is built. The ticketcode kept on a row is that of the order that
                        // created it.
                        var orderSkuEntity = orderSkuEntityManager.GetOrderSkuEntity(RuntimeContext.Instance.ChangeDutyCode, item.skucode,item.tableno,item.chargescode);
                        if (orderSkuEntity == null)
                        {
                            OrderSkuEntity itemSku = new OrderSkuEntity()
                            {
                                changedutycode = RuntimeContext.Instance.ChangeDutyCode,
                                shopcode = _user.shopcode,
                                branchcode = _user.branchcode,
                                ticketcode = model.ticketcode,
                                skucode = item.skucode,
                                commodityname = item.commodityname,
                                categoryname = item.categoryname,
                                salenum = item.salenums,
                                paysubtotal = item.paysubtotal,
                                specvalue01 = item.specvalue01,
                                specvalue02 = item.specvalue02,
                                specvalue03 = item.specvalue03,
                                createtime = nowTime,  //创建时间
                                refundnum = "0",//退货数量
                                refundtotal = "0",//退货金额
                                tableno = item.tableno,
                                tablename = item.tablename,
                                chargescode = item.chargescode,
                                chargesname = item.chargesname,
                                ordertimesecond = item.ordertimesecond,
                                ordertimestr = item.ordertimestr,
                                billsource = model.billsource ?? "1"
                            };

                            //如果是退款的话
                            if (model.paytype == "2")
                            {
                                // A refund inserted as a new row is stored negative, so "3" or
                                // "-3" becomes "-3". Its refundnum and refundtotal stay
                                // positive.
                                itemSku.salenum = (0 - Math.Abs(GetDouble(item.salenums))).ToString();
                                itemSku.paysubtotal = (0 - Math.Abs(GetDouble(item.paysubtotal))).StringFloatFormat();

                                // A refund whose salebilloffsetflag is anything other than empty
                                // or "0" only lowers the sale figures and leaves refundnum and
                                // refundtotal at "0". Otherwise the refund is also counted there.
                                if (string.IsNullOrEmpty(model.salebilloffsetflag) || model.salebilloffsetflag == "0")
                                {
                                    itemSku.refundnum = Math.Abs(GetDouble(item.salenums)).ToString();
                                    itemSku.refundtotal = Math.Abs(GetDouble(item.paysubtotal)).StringFloatFormat();
                                }
                            }

                            insertOrderSkuEntity.Add(itemSku);
                        }
                        else
                        {
                            // A sale adds its quantity, amount and ordertimesecond to the stored
                            // row. Example: a stored salenum "5" plus a sale of "2" gives "7".
                            if (model.paytype == "1")
                            {
                                orderSkuEntity.salenum = (GetDouble(orderSkuEntity.salenum) + GetDouble(item.salenums)).ToString();
                                orderSkuEntity.paysubtotal = (GetDouble(orderSkuEntity.paysubtotal) + GetDouble(item.paysubtotal)).StringFloatFormat();
                                orderSkuEntity.ordertimesecond = (GetDouble(orderSkuEntity.ordertimesecond) + GetDouble(item.ordertimesecond)).ToString();
                            }
                            else
                            {
                                // A refund subtracts absolute values, so "3" and "-3" both reduce
                                // a stored salenum of "5" to "2". ordertimesecond is not changed
                                // by refunds.
                                orderSkuEntity.salenum = (GetDouble(orderSkuEntity.salenum) - Math.Abs(GetDouble(item.salenums))).ToString();
                                orderSkuEntity.paysubtotal = (GetDouble(orderSkuEntity.paysubtotal) - Math.Abs(GetDouble(item.paysubtotal))).StringFloatFormat();

                                // Same rule as for new rows: only a non-offset refund also grows
                                // refundnum and refundtotal. These stay positive, while salenum
                                // and paysubtotal can drop below zero.
                                if (string.IsNullOrEmpty(model.salebilloffsetflag) || model.salebilloffsetflag == "0")
                                {
                                    orderSkuEntity.refundnum = (GetDouble(orderSkuEntity.refundnum) + Math.Abs(GetDouble(item.salenums))).ToString();
                                    orderSkuEntity.refundtotal = (GetDouble(orderSkuEntity.refundtotal) + Math.Abs(GetDouble(item.paysubtotal))).StringFloatFormat();
                                }
                            }

                            // The object returned by the lookup is modified and written back whole
                            // in the transaction.
                            updateOrderSkuEntity.Add(orderSkuEntity);
                        }
                    }
                    #endregion

                    #region 销售统计
                    // Looked up by change-duty code and the request's ordertype, so each order
                    // type keeps its own totals.
                    var sales = salesSummaryEntityManager.GetSalesSummaryEntity(RuntimeContext.Instance.ChangeDutyCode, model.ordertype, "", "", "");
                    // Every pay row carries the request's ticketcode and paytype. These counts are
                    // therefore 1 and 0 for a sale with at least one pay line, 0 and 1 for a
                    // refund, and both 0 when payinfo is empty.
                    var saleN = listOrderPayEntity.Where(p => p.paytype == "1").GroupBy(i => i.ticketcode).Count();
                    var retrurnN = listOrderPayEntity.Where(p => p.paytype == "2").GroupBy(i => i.ticketcode).Count(); ;
                    // Payment lines are summed after rounding, then made positive. Example:
                    // paytotal "20" and "-5.5" sum to 14.5; a refund sent as "-30" gives 30.
                    var paytotal = (Math.Abs(model.payinfo.Sum(x => (GetDouble(x.paytotal))))).StringFloatFormat(); ;
                    if (sales == null)
                    {
                        SalesSummaryEntity saleSummary = new SalesSummaryEntity();//insert
                        saleSummary.changedutycode = RuntimeContext.Instance.ChangeDutyCode;
                        saleSummary.shopcode = _user.shopcode;
                        saleSummary.branchcode = _user.branchcode;
                        saleSummary.ordertype = model.ordertype;
                        saleSummary.businessname = model.businessname;

                        // A new summary puts the amount and count on the sale side or the return
                        // side according to paytype alone. When no summary row exists yet, a
                        // refund counts as a return whatever the offset flag.
                        saleSummary.saleamount = model.paytype == "1" ? paytotal.ToString() : "0";
                        saleSummary.salenum = model.paytype == "1" ? saleN.ToString() : "0";
                        saleSummary.returnamount = model.paytype == "2" ? paytotal.ToString() : "0";
                        saleSummary.returnnum = model.paytype == "2" ? retrurnN.ToString() : "0";
                        // Example: a first sale of 14.5 gives saleamount 14.5, returnamount 0 and
                        // subtotal 14.5.
                        saleSummary.subtotal = (GetDouble(saleSummary.saleamount) - GetDouble(saleSummary.returnamount)).StringFloatFormat();
                        saleSummary.createtime = nowTime;
                        saleSummary.giftamount = model.giftamount ?? "0";
                        saleSummary.billsource = model.billsource ?? "1";
                        insertSalesSummaryEntity.Add(saleSummary);
                    }
                    else
                    {
                        if (model.paytype == "1")
                        {
                            sales.saleamount = (GetDouble(sales.saleamount) + GetDouble(paytotal)).StringFloatFormat();
                            // Convert.ToInt32 throws on a stored count that is not an integer
                            // string, which ends in the outer catch and the failure result.
                            sales.salenum = (Convert.ToInt32(sales.salenum) + saleN).ToString();
                        }
                        else
                        {
                            // For an existing summary the offset flag decides. A plain refund
                            // grows returnamount and returnnum, while an offset refund takes its
                            // amount and count back off saleamount and salenum. Example:
                            // saleamount 100 and salenum 4 with an offset refund of 30 become 70
                            // and 3.
                            if (string.IsNullOrEmpty(model.salebilloffsetflag) || model.salebilloffsetflag == "0")
                            {
                                sales.returnamount = (GetDouble(sales.returnamount) + GetDouble(paytotal)).StringFloatFormat();
                                sales.returnnum = (Convert.ToInt32(sales.returnnum) + retrurnN).ToString();
                            }
                            else
                            {
                               sales.saleamount = (GetDouble(sales.saleamount) - GetDouble(paytotal)).StringFloatFormat();
                               sales.salenum = (Convert.ToInt32(sales.salenum) - retrurnN).ToString();
                            }    
                        }

                        // Recomputed from the stored totals rather than adjusted, so subtotal
                        // stays saleamount minus returnamount. Example: 70 and 10 give 60.
                        sales.subtotal = (GetDouble(sales.saleamount) - GetDouble(sales.returnamount)).StringFloatFormat();
                        sales.updatetime = nowTime;
                        // giftamount is added on every request, for refunds as well as sales; a
                        // missing value counts as 0.
                        sales.giftamount = (GetDouble(sales.giftamount) + GetDouble(model.giftamount)).StringFloatFormat();
                        updateSalesSummaryEntity.Add(sales);
                    }

                    #endregion

                    #region 交易统计

                    // One order summary per change-duty code, looked up with an empty second key.
                    var order = orderSummaryManager.GetOrderSummaryEntity(RuntimeContext.Instance.ChangeDutyCode, "");
                    if (order == null)
                    {
                        OrderSummaryEntity summaryEntity = new OrderSummaryEntity();
                        summaryEntity.changedutycode = RuntimeContext.Instance.ChangeDutyCode;
                        summaryEntity.shopcode = _user.shopcode;
                        summaryEntity.branchcode = _user.branchcode;
                        summaryEntity.cashierid = _user.userid;
                        summaryEntity.cashiername = _user.fullname;
                        // Only a newly inserted summary gets the start time, cashier and creation
                        // time; an existing one keeps them.
                        summaryEntity.starttime = saleStartTime;
                        summaryEntity.saletotal = Start_SaleTotal;
                        summaryEntity.ordernums = Start_OrderNums;
                        summaryEntity.returntotal = Start_ReturnTotal;
                        summaryEntity.returnordernums = Start_ReturnOrderNums;
                        summaryEntity.status = "2";
                        summaryEntity.createtime = nowTime;
                        summaryEntity.standbycash = model.standbycash;//备用金
                        summaryEntity.salebilldiscountsum = model.salebilldiscountsum ?? "0";
                        summaryEntity.billsource = model.billsource ?? "1";
                        insertOrderSummaryEntity.Add(summaryEntity);
                    }
                    else
                    {
                        // These counters are overwritten with the fixed starting values, not added
                        // to. standbycash is likewise replaced by the request's value, while
                        // salebilldiscountsum is accumulated.
                        order.saletotal = Start_SaleTotal;
                        order.ordernums = Start_OrderNums;
                        order.returntotal = Start_ReturnTotal;
                        order.returnordernums = Start_ReturnOrderNums;
                        order.status = "2";
                        order.standbycash = model.standbycash;
                        order.salebilldiscountsum = (GetDouble(order.salebilldiscountsum) + GetDouble(model.salebilldiscountsum)).StringFloatFormat();
                        // This update goes through the manager immediately, before the transaction
                        // starts, and the same object is written again inside the transaction.
                        orderSummaryManager.UpdateOrderSummaryEntity(order);
                        UpdateOrderSummaryEntity.Add(order);
                    }

                    #endregion

                    using (var db = Dao.SugarDao.Instance)
                    {
                        try
                        {
                            // The writes run in one transaction: pay rows first, then product
                            // rows, the sales summary and the order summary. Empty lists are
                            // skipped, and on any exception all of them are rolled back together.
                            db.Ado.BeginTran();
                            if (listOrderPayEntity != null && listOrderPayEntity.Count > 0)
                            {
                                db.Insertable(listOrderPayEntity).ExecuteCommand(); //订单支付信息
                            }
                            if (insertOrderSkuEntity != null && insertOrderSkuEntity.Count > 0)
                            {
                                db.Insertable(insertOrderSkuEntity).ExecuteCommand(); //品项明细
                            }
                            if (updateOrderSkuEntity != null && updateOrderSkuEntity.Count > 0)
                            {
                                db.Updateable(updateOrderSkuEntity).ExecuteCommand(); //品项明细
                            }
                            if (insertSalesSummaryEntity != null && insertSalesSummaryEntity.Count > 0)
                            {
                                db.Insertable(insertSalesSummaryEntity).ExecuteCommand(); //销售汇总
                            }
                            if (updateSalesSummaryEntity != null && updateSalesSummaryEntity.Count > 0)
                            {
                                db.Updateable(updateSalesSummaryEntity).ExecuteCommand(); //销售汇总
                            }
                            if (insertOrderSummaryEntity != null && insertOrderSummaryEntity.Count > 0)
                            {
                                db.Insertable(insertOrderSummaryEntity).ExecuteCommand();    //订单统计 
                            }
                            if (UpdateOrderSummaryEntity != null && UpdateOrderSummaryEntity.Count > 0)
                            {
                                db.Updateable(UpdateOrderSummaryEntity).ExecuteCommand();    //订单统计 
                            }
                            db.Ado.CommitTran();
                        }
                        catch (Exception ex)
                        {
                            // After the rollback, the failure result is returned from inside the
                            // using block and the lock, so the lock is released and db disposed on
                            // the way out.
                            db.Ado.RollbackTran();
                            LogHelper.Error("交接班OrderDetail Ex", ex, "");
                            rst.IsSuccess = false;
                            rst.ErrorMessge = "保存交接班数据失败";
                            return rst;
                        }
                    }
                }
            }
            catch (Exception exx)
            {
                // Catches failures outside the inner transaction block, such as a lookup, the
                // change-duty configuration, a count conversion or a missing login.
                LogHelper.Error("交接班OrderDetail2", exx, "");
                rst.IsSuccess = false;
                rst.ErrorMessge = "保存交接班数据失败";
                return rst;
            }
            LogHelper.Info(string.Format("交接班保存成功 {0}", logstr), "交接班OrderDetail");
            rst.IsSuccess = true;
            rst.ErrorMessge = "保存交接班数据成功";
            return rst;
        }


        /// <summary>
        /// double.TryParse leaves 0 on null, empty or unparsable text, so bad input never throws
        /// here. The result is rounded to two decimals with Math.Round's default to-even rule.
        /// Example: "abc" gives 0 and "7.5" gives 7.5. Parsing follows the current culture's number
        /// format.
        /// </summary>
        private double GetDouble(string num)
        {
            double rstNum = 0;
            double.TryParse(num, out rstNum);
            return Math.Round(rstNum, 2);
        }

        /// <summary>
        /// 通过支付方式代码查询该收银机自定义的支付方式代码
        /// </summary>
        /// <param name="paycode"></param>
        /// <returns></returns>
        public string GetPayCode(string paycode)
        {
            // Reads the cached paytypemapping setting and deserializes it into a list of mappings
            // on every call.
            ConfigInfoEntityManager cf = new ConfigInfoEntityManager();
            string paytypemapping = cf.getDataToCache("paytypemapping");
            var rst = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PaytypeMappingEntity>>(paytypemapping);
            string payCode = string.Empty;
            if (rst != null && rst.Count > 0)
            {
                // The loop does not stop at the first match, so if several mappings share a
                // paytypecode, the last one wins.
                foreach (var item in rst)
                {
                    if(item.paytypecode == paycode)
                    {
                        payCode = item.suppaytypecode;
                    }
                }
            }

            // With no mapping list, no matching entry or an empty suppaytypecode, the original
            // paycode is returned unchanged.
            if (string.IsNullOrEmpty(payCode))
                payCode = paycode;

            return payCode;
        }

        /// <summary>
        /// 通过支付方式代码查询该收银机自定义的支付方式名称
        /// </summary>
        /// <param name="paycode"></param>
        /// <returns></returns>
        public string GetPayName(string paycode,string payname)
        {
            // Same lookup as GetPayCode over the same setting, but returning suppaytypename; the
            // last matching entry wins here too.
            ConfigInfoEntityManager cf = new ConfigInfoEntityManager();
            string paytypemapping = cf.getDataToCache("paytypemapping");
            var rst = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PaytypeMappingEntity>>(paytypemapping);
            string payCode = string.Empty;
            if (rst != null && rst.Count > 0)
            {
                foreach (var item in rst)
                {
                    if (item.paytypecode == paycode)
                    {
                        payCode = item.suppaytypename;
                    }
                }
            }

            // Falls back to the caller's payname, not the code, when no mapping supplies a name.
            if (string.IsNullOrEmpty(payCode))
                payCode = payname;

            return payCode;
        }
    }


    /// <summary>
    /// Request body for OrderDetail. The two lists have no initializer and stay null unless
    /// supplied, which validation rejects. paytype defaults to empty and so fails validation if
    /// missing; giftamount, standbycash and salebilldiscountsum default to "0".
    /// </summary>
    public class OrderDetailModel
    {
        public List<PayInfo> payinfo { get; set; }
        public List<skuInfo> skuList { get; set; }
        /// <summary>
        /// Checked against "1" and "2"; it also selects the sale or refund arithmetic for product
        /// rows and summaries.
        /// </summary>
        public string paytype { get; set; } = "";
        public string saletotal { get; set; } = "";
        public string businessname { get; set; } = "";
        public string ordertype { get; set; } = "";
        public string ticketcode { get; set; } = "";
        public string giftamount { get; set; } = "0";
        public string standbycash { get; set; } = "0";
        public string salebilldiscountsum { get; set; } = "0";
        /// <summary>
        /// Only empty or "0" counts as a plain refund; any other value makes a refund an offset
        /// against the sale figures.
        /// </summary>
        public string salebilloffsetflag { get; set; } = "0";
        /// <summary>
        /// Copied onto new pay, product, sales summary and order summary rows; rows that are
        /// updated keep their stored value.
        /// </summary>
        public string billsource { get; set; } = "1";
    }

    /// <summary>
    /// One payment line. paytotal is parsed with GetDouble, so it may be signed, and unparsable
    /// text counts as 0.
    /// </summary>
    public class PayInfo
    {
        public string payname { get; set; } = "";
        public string paycode { get; set; } = "";
        public string businesscode { get; set; } = "";
        public string paytime { get; set; } = "";
        public string paytotal { get; set; } = "0";
        public string tradetype { get; set; } = "";
        public string tradeid { get; set; } = "";
    }

    /// <summary>
    /// One product line of the order. Lines are merged by skucode, tableno and chargescode before
    /// storage. The table, charge and order-time fields have no initializer and may be null; they
    /// are then stored as empty text or "0".
    /// </summary>
    public class skuInfo
    {
        public string skucode { get; set; } = "";
        public string commodityname { get; set; } = "";
        public string categoryname { get; set; } = "";
        public string salenums { get; set; } = "0";
        public string paysubtotal { get; set; } = "0";
        public string specvalue01 { get; set; } = "";
        public string specvalue02 { get; set; } = "";
        public string specvalue03 { get; set; } = "";
        /// <summary>
        /// 餐桌标识
        /// </summary>
        public string tableno { get; set; }
        /// <summary>
        /// 台位代称(如三桌)
        /// </summary>
        public string tablename { get; set; }
        /// <summary>
        /// 场次代码
        /// </summary>
        public string chargescode { get; set; }
        /// <summary>
        /// 场次名称
        /// </summary>
        public string chargesname { get; set; }

        /// <summary>
        /// 老轮播使用 
        /// 品项记录时根据该时间戳来划分具体有多少次加菜
        /// </summary>
        public string ordertimesecond { get; set; }
        /// <summary>
        /// 老版本轮播使用
        /// 品项记录时根据该时间来划分具体有多少次加菜记录 
        /// 汉字
        /// </summary>
        public string ordertimestr { get; set; }
    }
}
