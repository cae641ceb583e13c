using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// One line of a sale ticket. uid is the key, made of the ticket code and the line's detailcode
    /// (ticketcode + "_" + detailcode), so saving a ticket again updates its lines in place. Every
    /// value is text, quantities and prices included.
    /// </summary>
    public class BillCommodityEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string uid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string barcode { get; set; }

        /// <summary>
        /// 商品促销信息
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string promotioninfo { get; set; }

        [SugarColumn(IsNullable = true)]
        public string countcardnums { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commodityname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string unitcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string unitname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string salenums { get; set; }

        [SugarColumn(IsNullable = true)]
        public string paysaleprice { get; set; }

        [SugarColumn(IsNullable = true)]
        public string pricing { get; set; }

        [SugarColumn(IsNullable = true)]
        public string spucode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string skucode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string specname01 { get; set; }

        [SugarColumn(IsNullable = true)]
        public string specvalue01 { get; set; }

        [SugarColumn(IsNullable = true)]
        public string specname02 { get; set; }

        [SugarColumn(IsNullable = true)]
        public string specvalue02 { get; set; }

        [SugarColumn(IsNullable = true)]
        public string specname03 { get; set; }

        [SugarColumn(IsNullable = true)]
        public string specvalue03 { get; set; }

        [SugarColumn(IsNullable = true)]
        public string speclevel { get; set; }

        /// <summary>
        /// 明细编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string detailcode { get; set; }

        /// <summary>
        /// 券使用规则
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string couponinfo { get; set; }

        /// <summary>
        /// 商品条码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string barcodes { get; set; }

        /// <summary>
        /// 销售商品备注
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string remark { get; set; }

        /// <summary>
        /// 会员优惠社区的 佣金比例
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string membercommissionratio { get; set; }

        /// <summary>
        /// 会员优惠社区的 佣金金额
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string membercommissionmoney { get; set; }

        /// <summary>
        /// 0 不需服务员  1需要
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string isneedservice { get; set; }

        /// <summary>
        /// 服务员设置 0 上限值 1 比例
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string servicetype { get; set; }

        /// <summary>
        /// 老会员提成比例
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberservicerate { get; set; }

        /// <summary>
        /// 散客提成比例
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string guestservicerate { get; set; }

        /// <summary>
        /// 老会员提成金额
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberservicemoney { get; set; }

        /// <summary>
        /// 散客提成金额
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string guestservicemoney { get; set; }

        [SugarColumn(IsNullable = true)]
        public string assistantcodelist { get; set; }

        /// <summary>
        /// 商品原售价 pc端传入
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string originalprice { get; set; }

        [SugarColumn(IsNullable = true)]
        public string servicecommission { get; set; }

        /// <summary>
        /// 业绩提成比例的说明，pc端传入
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string servicecommissionrate { get; set; }

        /// <summary>
        /// 季节编码 pc端传入
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string seasoncode { get; set; }

        /// <summary>
        /// 季节名字
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string seasonname { get; set; }

        /// <summary>
        /// 增价单价 pc端 传入
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string increaseprice { get; set; }

        /// <summary>
        /// 有效期，pc端传入
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string validtime { get; set; }

        /// <summary>
        /// 商品是否是朵子商品，pc端传入
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string subgood { get; set; }

        [SugarColumn(IsNullable = true)]
        public string storagemanage { get; set; }

        [SugarColumn(IsNullable = true)]
        public string statisticsflag { get; set; }

        /// <summary>
        /// 活动商品标识(0否，1是）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string activitygoods { get; set; }

        [SugarColumn(IsNullable = true)]
        public string combineexptype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string actualstoragenum { get; set; }

        [SugarColumn(IsNullable = true)]
        public string actualstorageunitcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string actualstorageunitname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ifnewcom { get; set; }

        [SugarColumn(IsNullable = true)]
        public string num { get; set; }
    }
}
