/*
 * Takes a payment record for a finished order, optionally asks for its receipt to be printed, and
 * hands the order to OrderDetailService. Action parses the request's data member into
 * PayRecordEntity and maps the order type code to a business name. It then copies the header
 * amounts, payment lines and commodity list into an OrderDetailModel and returns what OrderDetail
 * returns. Any exception is logged and becomes a failure result. SaveChangeDutyData passes a
 * message's messageextras into Action, but only on the main POS.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SqlSugar;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.AI;
using FendaTec.Utils;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.ChangeDutyExpand
{
    /// <summary>
    /// 请求模型
    /// </summary>
    public class SavePayRecordRequest
    {
        /// <summary>
        /// If the JSON has no data member this stays null, and the first access in Action throws
        /// into its catch.
        /// </summary>
        public PayRecordEntity data { get; set; }
    }

    /// <summary> 订单支付明细 </summary>
    public class PayRecordEntity
    {
        /// <summary> 交易类型码 </summary>
        public string tradetypeheader { get; set; }
        /// <summary> 小票号 </summary>
        public string ticketcode { get; set; }
        /// <summary> 订单类别 </summary>
        public string ordertype { get; set; }
        /// <summary> 销售时间 </summary>
        public string saletime { get; set; }
        /// <summary> 交易总金额 </summary>
        public string paytotalheader { get; set; }
        /// <summary> 订单备用金金额 </summary>
        public string standbycash { get; set; } = "0";
        /// <summary> 订单销售折扣 </summary>
        public string salebilldiscountsum { get; set; } = "0";
        /// <summary> 是小票冲销（0：否；大于0：是） </summary>
        public string salebilloffsetflag { get; set; } = "0";
        /// <summary> 订单来源（1：柜台；2：掌上药店；4：电子商城自助机） </summary>
        [SugarColumn(IsNullable = true)]
        public string billsource { get; set; } = "1";
        /// <summary> 是否自动打印销售小票（0：否；1：是） </summary>
        [SugarColumn(IsNullable = true)]
        public string isPrintSaleTicket { get; set; } = "1";
        /// <summary> 订单详情付款信息 </summary>
        public List<PayInfo> paydetails { get; set; }
        /// <summary> 订单详情商品信息 </summary>
        public List<skuInfo> commoditys { get; set; }
        /// <summary> 订单赠送金额 </summary>
        public string giftamount { get; set; }
    }

    /// <summary> 订单支付详细信息 - 请求服务用 </summary>
    class PayRecordDetailEntity
    {
        /// <summary> 支付类型 </summary>
        public string tradetype { get; set; }
        /// <summary> 支付名称 </summary>
        public string payname { get; set; }
        /// <summary> 支付方式 </summary>
        public string paycode { get; set; }
        /// <summary> 支付金额 </summary>
        public string paytotal { get; set; }
        /// <summary> 请求订单号（第三方单号） </summary>
        public string businesscode { get; set; }
        /// <summary> 支付时间 </summary>
        public string paytime { get; set; }
    }

    /// <summary> 退货商品详情信息 - 请求服务用 </summary>
    class RefundCommodities
    {
        /// <summary> 退货SKU Code </summary>
        public string skucode { get; set; }
        /// <summary> 退货商品单号（小票号） </summary>
        public string ticketcode { get; set; }
        /// <summary> 退货商品数量 </summary>
        public string salenums { get; set; }
        /// <summary> 退货金额（负数） </summary>
        public string paysubtotal { get; set; }
        /// <summary> 退货商品名称 </summary>
        public string commodityname { get; set; }
        /// <summary> 退货商品类型 </summary>
        public string categoryname { get; set; }
    }

    /// <summary>
    /// Flat row that combines an order's header fields with the fields of one payment line.
    /// </summary>
    class DutyStatisticsDetailEntity
    {
        /// <summary> 订单编号（小票号） </summary>
        public string ticketcode { get; set; }
        /// <summary> 订单类别 </summary>
        public string ordertype { get; set; }
        /// <summary> 销售时间 </summary>
        public string saletime { get; set; }
        /// <summary> 交易总金额 </summary>
        public string paytotalheader { get; set; }
        /// <summary> 付款方式 </summary>
        public string tradetype { get; set; }
        /// <summary> 付款方式 </summary>
        public string payname { get; set; }
        /// <summary> 付款代码 </summary>
        public string paycode { get; set; }
        /// <summary> 支付金额 </summary>
        public string paytotal { get; set; }
        /// <summary> 请求订单号 </summary>
        public string businesscode { get; set; }
        /// <summary> 交易时间 </summary>
        public string paytime { get; set; }
    }

    /// <summary>
    /// One commodity line of an order, tagged with its receipt code, cashier and trade type.
    /// </summary>
    class DutyStatisticsCommodityEntity
    {
        /// <summary> 订单编号（小票号） </summary>
        public string ticketcode { get; set; }
        /// <summary> SKU Code </summary>
        public string skucode { get; set; }
        /// <summary> 销售数量 </summary>
        public string salenums { get; set; }
        /// <summary> 支付金额 </summary>
        public string paysubtotal { get; set; }
        /// <summary> 商品名称 </summary>
        public string commodityname { get; set; }
        /// <summary> 商品类型 </summary>
        public string categoryname { get; set; }
        /// <summary> 收银员 </summary>
        public string cashierid { get; set; }
        /// <summary> 交易类型码 </summary>
        public string tradetype { get; set; }
    }

    /// <summary>
    /// Unlike the other services in this folder, this class does not derive from
    /// ServiceSupplyLogic.
    /// </summary>
    [ServiceMapperAttribute(Mapper = "savepayrecord")]
    public class SavePayRecordService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic dyc)
        {
            try
            {
                // The raw request is logged before parsing, so a request that later fails to
                // deserialize still leaves its content in the log.
                LogHelper.Info("savepayrecord:" + JsonConvert.SerializeObject(dyc));

                // dyc is turned back into JSON text with ToString and parsed into the typed
                // request. Fields absent from the JSON keep the property initializers, e.g.
                // standbycash "0" and billsource "1".
                SavePayRecordRequest payRecordRequest = JsonConvert.DeserializeObject<SavePayRecordRequest>(dyc.ToString());
                var payRecordEntity = payRecordRequest.data;

                // Only billsource "4", the self-service terminal in the property comment, can
                // trigger a print. It pushes a mainPosPrintApp command that carries the ticket
                // code when isPrintSaleTicket is "1".
                if (payRecordEntity.billsource == "4")
                {
                    if (!string.IsNullOrEmpty(payRecordEntity.isPrintSaleTicket) && payRecordEntity.isPrintSaleTicket == "1")
                    {
                        //电子商城自助机开启打印小票
                        AICommonUtils.PushDetectMsg(JsonConvert.SerializeObject(new { cmd = "mainPosPrintApp", data = payRecordEntity.ticketcode }));
                    }
                }
                string businessName = "";
                // Codes "0" to "6" each get a business name. Any other code leaves businessName
                // empty, and the order is still passed on.
                switch (payRecordEntity.ordertype)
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
                    default:
                        break;
                }

                OrderDetailService OD = new OrderDetailService();
                OrderDetailModel orderDetailModel = new OrderDetailModel();
                orderDetailModel.paytype = payRecordEntity.tradetypeheader;
                // The order type is shifted up by one for the model, so "0" becomes "1" and "6"
                // becomes "7". A null value converts to 0 and gives "1", while a non-numeric value
                // makes Convert.ToInt32 throw into the catch.
                orderDetailModel.ordertype = ((Convert.ToInt32(payRecordEntity.ordertype) + 1).ToString()) ?? "";
                orderDetailModel.saletotal = payRecordEntity.paytotalheader;
                orderDetailModel.ticketcode = payRecordEntity.ticketcode;
                orderDetailModel.businessname = businessName;
                orderDetailModel.payinfo = payRecordEntity.paydetails;
                orderDetailModel.skuList = payRecordEntity.commoditys;
                orderDetailModel.giftamount = payRecordEntity.giftamount;
                orderDetailModel.standbycash = payRecordEntity.standbycash;
                orderDetailModel.salebilldiscountsum = payRecordEntity.salebilldiscountsum;
                // Initializers apply only when a field is absent, and an explicit JSON null
                // overwrites them, so these two are defaulted again here.
                orderDetailModel.salebilloffsetflag = payRecordEntity.salebilloffsetflag ?? "0";
                orderDetailModel.billsource = payRecordEntity.billsource ?? "1";
                // On this path the result of OrderDetail is returned as it is, and the failure
                // result below is skipped.
                return OD.OrderDetail(orderDetailModel);
            }
            catch (Exception ex)
            {
                LogHelper.Error("savepayrecord err:", ex);
            }
            // Reached only after an exception. IsSuccess is false, and no errorCode or message is
            // set.
            return new ServiceResult
            {
                IsSuccess = false
            };
        }

        public void SaveChangeDutyData(string msg)
        {
            // On any POS that is not the main one, the message is ignored without being parsed.
            if (!RuntimeContext.Instance.IsMainPos)
            {
                return;
            }
            // messageextras becomes Action's dyc, so its ToString must yield JSON with a data
            // member holding the pay record.
            var messageEntity = JsonConvert.DeserializeObject<MessageEntity>(msg);
            // The class holds no fields, so this fresh instance behaves the same as calling Action
            // on the current one. The returned result is discarded.
            var saveService = new SavePayRecordService();
            saveService.Action(messageEntity.messageextras);
        }
    }
}
