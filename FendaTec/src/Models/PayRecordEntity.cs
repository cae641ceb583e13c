/*
 * A payment record header mapped by SqlSugar, plus the refunded-commodity row type it carries.
 * PayRecordEntity keeps the ticket's header columns and two in-memory lists, paydetails and
 * commoditys, which SqlSugar ignores, so those rows must be loaded and saved separately through
 * their own types. RefundCommodities has its own key and column attributes and links to a ticket
 * by ticketcode.
 */
using System.Collections.Generic;
using SqlSugar;

namespace FendaTec.Models
{
    public  class PayRecordEntity : ModelContext
    {
        /// <summary>
        /// uid is the non-nullable identity key assigned by the database; guid is a separate
        /// nullable string.
        /// </summary>
        [SugarColumn (IsNullable =false,IsPrimaryKey =true,IsIdentity =true)]
        public int uid { get; set; }

        [SugarColumn (IsNullable = true)]
        public string guid { get; set; }
        ///<summary>
        /// 单据类型头（1开头代表完成支付，2开头挂单，4开头是取消交易）
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string tradetypeheader { get; set; }

        ///<summary>
        /// 消费单号
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string ticketcode { get; set; }

        ///<summary>
        /// 消费类型(1消费支付，2会员充值，3储值充值，4葫芦圈充值，5时间钱包充值，6礼品兑换，7积分兑换)
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string ordertype { get; set; }

        ///<summary>
        /// 消费时间
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string saletime { get; set; }

        /// <summary>
        /// saletimel is a non-nullable long despite IsNullable, so it reads 0 when never set; it is
        /// kept alongside the string saletime.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public long saletimel { get; set; }
        ///<summary>
        /// 网点code
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string shopcode { get; set; }

        ///<summary>
        /// 门店code
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string branchcode { get; set; }

        ///<summary>
        /// 收银员code
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string cashierid { get; set; }

        ///<summary>
        /// 交易合计状态(支付成功0、支付取消1、支付中2)
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string paytotalheader { get; set; }

        ///<summary>
        /// 会员code
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string membercode { get; set; }

        ///<summary>
        /// 会员名
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string membername { get; set; }

        ///<summary>
        /// 收银员名
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string cashiername { get; set; }

        [SugarColumn (IsNullable = true)]
        public string username { get; set; }


        ///<summary>
        /// 返回状态
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string returncode { get; set; }

        ///<summary>
        /// 服务员名
        ///</summary>
        [SugarColumn (IsNullable = true)]
        public string assistantname { get; set; }

        /// <summary>
        /// This is not a column, so SqlSugar neither writes nor fills this list; after a plain
        /// query it stays null until code assigns it, and commoditys below works the same way.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<PayRecordDetailEntity> paydetails { get; set; }


        [SugarColumn(IsIgnore = true)]
        public List<RefundCommodities> commoditys { get; set; }

        [SugarColumn(IsNullable = true)]
        public string orderno { get; set; }
    }


    /// <summary>
    /// A refunded commodity line tied to a ticket by ticketcode; the quantity salenums and the
    /// amount paysubtotal are strings.
    /// </summary>
    public class RefundCommodities
    {
        /// <summary>
        /// id is int?, so a new row can hold null until the database assigns the identity value.
        /// </summary>
        [SugarColumn(IsNullable = true, IsPrimaryKey = true, IsIdentity = true)]
        public int? id { get; set; }
        /// <summary>
        /// Here uid is a nullable string, unlike the int identity uid of PayRecordEntity.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string uid { get; set; }
        [SugarColumn(IsNullable = true)]
        public string guid { get; set; }
        /// <summary>
        /// These four carry no SugarColumn attribute, so SqlSugar maps them with its default column
        /// settings.
        /// </summary>
        public string skucode { get; set; }
        public string ticketcode { get; set; }
        public string salenums { get; set; }
        public string paysubtotal { get; set; }
        [SugarColumn(IsNullable = true)]
        public string commodityname { get; set; }
        [SugarColumn(IsNullable = true)]
        public string categoryname { get; set; }
        [SugarColumn(IsNullable = true)]
        public string specvalue01 { get; set; }
        [SugarColumn(IsNullable = true)]
        public string specvalue02 { get; set; }
        [SugarColumn(IsNullable = true)]
        public string specvalue03 { get; set; }
    }

   
   
}
