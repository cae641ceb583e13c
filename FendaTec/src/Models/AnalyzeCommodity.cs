/*
 * Plain data holders for sales-report and settlement figures, with no behaviour of their own. A
 * countdetail holds a list of paydetail, and each paydetail holds a list of
 * payrecorddetailSelectFileds, so one summary row nests its per-payment rows and, under each of
 * those, single payment records. Money is always carried as strings, and counts are int in some
 * classes and string in others, so any arithmetic must parse first. Auto-properties written with
 * "= 0" start as the string "0", while plain string fields start as null.
 */
using System;
using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// 各支付方式金额
    /// </summary>
    public class total
    {
        /// <summary>
        /// 支付code
        /// </summary>
        public string paycode;

        /// <summary>
        /// 名称
        /// </summary>
        public string payname;

        /// <summary>
        /// businessname
        /// </summary>
        public string businesscode;

        /// <summary>
        /// 消费次数
        /// </summary>
        public int salenum;

        /// <summary>
        /// 消费金额
        /// </summary>
        public string saletotal;
        
        /// <summary>
        /// 退款次数
        /// </summary>
        public int returnnum;

        /// <summary>
        /// 退款金额
        /// </summary>
        public string returntotal;

        /// <summary>
        /// 总收款次数
        /// </summary>
        public int totalnum;

        /// <summary>
        /// 总收款金额
        /// </summary>
        public string totalpay;
    }

    /// <summary>
    /// 各支付方式金额
    /// </summary>
    public class alltotal
    {
        /// <summary>
        /// 消费金额
        /// </summary>
        public string saletotal;

        /// <summary>
        /// 支付code
        /// </summary>
        public string paycode;

        /// <summary>
        /// 名称
        /// </summary>
        public string payname;

        /// <summary>
        /// businessname
        /// </summary>
        public string businesscode;

        /// <summary>
        /// 消费次数
        /// </summary>
        public int salenum;

        /// <summary>
        /// 退款次数
        /// </summary>
        public int returnnum;

        /// <summary>
        /// 退款金额
        /// </summary>
        public string returntotal;

        /// <summary>
        /// 总收款次数
        /// </summary>
        public int totalnum;

        /// <summary>
        /// 总收款金额
        /// </summary>
        public string totalpay;
    }

    /// <summary>
    /// 退款商品集合
    /// </summary>
    public class RefundCommodity
    {
        /// <summary>
        /// Every member is a string, including the quantity salenum and the amount paysubtotal.
        /// </summary>
        public string skucode;
        public string commodityname;
        public string categoryname;
        public string salenum;
        public string paysubtotal;
    }
    #region 报表结算统计的实体类
    /// <summary>
    /// Holds the b- and r-prefixed amounts and quantities next to the unprefixed salenum and
    /// paysubtotal, all as strings; the class computes nothing, so callers fill each one.
    /// </summary>
    public class billtotal
    {
        public string skucode;
        public string commodityname;
        public string categoryname;
        public string bpaysubtotal;
        public string rpaysubtotal;
        public string bsalenums;
        public string rsalenums;
        public string salenum;
        public string paysubtotal;
    }

    /// <summary>
    /// One summary row whose per-payment breakdown sits in childrenPaydetail; that list is null
    /// until assigned, so code walking it must check or create it first.
    /// </summary>
    public class countdetail
    {
        public string businessname;
        /// <summary>
        /// The amount properties default to "0", so a row with no sales still reports zero, while
        /// businessname and ordertype start as null.
        /// </summary>
        public string saleamount { get; set; } = "0";

        public string returnamount { get; set; } = "0";


        public string subtotal { get; set; } = "0";

        public string giftamount { get; set; } = "0";
     


        public string ordertype;
        public int salenum;
        public int returnnum;
        public int subnum;
        public List<paydetail> childrenPaydetail;
        public string paycode;



    }

    /// <summary>
    /// 销售明细统计
    /// </summary>
    public class PaydetailCount
    {
        public string ispay;
        public string payname;
        public string ordertype;
        public int returnnum;
        public int salenum;
        public string saleamount { get; set; } = "0";

        public string returnamount { get; set; } = "0";


        public string subtotal { get; set; } = "0";
        public string ordernum;

    }

    
     /// <summary>
     /// Has the same members as PaydetailCount except ordernum, but does not inherit from it, so a
     /// change to one class leaves the other unchanged.
     /// </summary>
     public class PaydetailCountNew
    {
        public string ispay;
        public string payname;
        public string ordertype;
        public int returnnum;
        public int salenum;
        public string saleamount { get; set; } = "0";

        public string returnamount { get; set; } = "0";


        public string subtotal { get; set; } = "0";

        public string subnum { get; set; } = "0";

        public string paycode;

        public string realsaleamount { get; set; } = "0";

        public string realreturnamount { get; set; } = "0";


        public string realsubtotal { get; set; } = "0";

        public string realsubtotalnum { get; set; } = "0";

         
        /// <summary>
        /// realsalenum and realreturnnum are int and start at 0, while the other real-prefixed
        /// values are strings that start at "0".
        /// </summary>
        public int realsalenum { get; set; }

        public int realreturnnum { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        public DateTime paytime { get; set; }


        /// <summary>
        /// Starts at "0" and is set on its own; nothing in this class ties it to realreturnamount.
        /// </summary>
        public string realreturnamountexpand { get; set; } = "0";
       
     }

    /// <summary>
    /// One payment method's totals inside a countdetail; list holds that method's single records
    /// and is null until assigned.
    /// </summary>
    public class paydetail
    {
        public string payname;
        public string saleamount { get; set; } = "0";

        public string returnamount { get; set; } = "0";

        public string ordertype;
        public int returnnum;
        public int salenum;
        public int subnum;
        /// <summary>
        /// subtotal has no "0" default, unlike saleamount and returnamount, so it is null on a new
        /// object.
        /// </summary>
        public string subtotal;
        public string paycode;
        public List<payrecorddetailSelectFileds> list;


    }
    public class payrecorddetailSelectFileds
    {
        public string ordertype;
        public string businesscode;
        public string paycode;
        public string payname;
        public string paytime;
        public string paytotal;
        public string tradetype;
        public string tradeid;


    }

    /// <summary>
    /// One sold-commodity report row with up to three spec values; refundnum and refundtotal start
    /// at "0", so rows without refunds show zero, while salenum and paysubtotal start null.
    /// </summary>
    public class commoditySelectFileds
    {
        public string skucode;
        public string commodityname;
        public string categoryname;
        public string salenum;
        public string paysubtotal;
        public string specvalue01;
        public string specvalue02;
        public string specvalue03;
        public string refundnum { get; set; } = "0";

        public string refundtotal{ get; set; }="0";


        /// <summary>
        /// The table and charge properties have no default and stay null unless set.
        /// </summary>
        public string tableno { get; set; }
        public string tablename { get; set; }
        public string chargescode { get; set; }
        public string chargesname { get; set; }

        /// <summary>
        /// 消费时间，用于商品报表
        /// </summary>
        public string ordertimesecond { get; set; }

        /// <summary>
        /// 消费时间描述字符，用于商品报表
        /// </summary>
        public string ordertimestr { get; set; }


        
    }
    #endregion
}
