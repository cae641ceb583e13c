/*
 * SqlSugar row for one discount applied to an order, keyed to a ticket by ticketcode, with
 * voucher, activity, coupon and whole-order discount details stored as nullable strings. The type
 * carries the Obsolete attribute, so any code that refers to it gets a compiler warning.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// Obsolete is used without its error flag, so code using the type still compiles, with only a
    /// warning.
    /// </summary>
    [Obsolete("迁移备份")]
    public class DisCountDetailEntitybk
    {
		/// <summary>
		/// Only id is non-nullable; it is an identity primary key filled in by the database on
		/// insert, while every other column accepts null.
		/// </summary>
		[SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        ///<summary>
        /// 单号
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }
        ///<summary>
        /// 优惠方式
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string vouchertype { get; set; }
        ///<summary>
        /// 抵用金额
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string voucheramount { get; set; }
        ///<summary>
        /// 来源系统
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string voucherchannelid { get; set; }
        ///<summary>
        /// 优惠名称
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string vouchername { get; set; }
        ///<summary>
        /// 优惠编号
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string voucherdocno { get; set; }
        ///<summary>
        /// 活动方类型
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string saleactivitytypecode { get; set; }
        ///<summary>
        /// 优惠单号
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string activitycode { get; set; }
        ///<summary>
        /// 优惠券编码
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string usercouponcode { get; set; }
        ///<summary>
        /// 优惠明细编号
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string discountdetailcode { get; set; }
        ///<summary>
        /// 商品明细编号串(16487525,16487524)，如果不是套餐商品那么返回null
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string combodetailcodes { get; set; }
        ///<summary>
        /// 是否线上券
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string isonline { get; set; }
        ///<summary>
        /// 套餐合计优惠后小计,仅套餐商品返回
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string combototalprice { get; set; }
        ///<summary>
        /// 全单活动编码
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string wholediscountcode { get; set; }
        ///<summary>
        /// 全单活动名称
        ///</summary>
		[SugarColumn(IsNullable = true)] 
        public string wholediscountname { get; set; }
           
    }
}
