using System.Collections.Generic;
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models
{
    /// <summary>
    /// A sale ticket, keyed by ticketcode. Its goods, payments, discounts and the car, goods and
    /// booth details of market orders are not columns: the managers fill those lists from their own
    /// tables. All amounts and times are text except insertTime, the creation time as a number that
    /// the period queries compare.
    /// </summary>
    public class BillEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string ticketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public long insertTime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string allnum { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string changedutycode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string discountamount { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ticketstatue { get; set; }

        [SugarColumn(IsNullable = true)]
        public string username { get; set; }

        [SugarColumn(IsNullable = true)]
        public string orderstatus { get; set; }

        [SugarColumn(IsNullable = true)]
        public string collection { get; set; }

        [SugarColumn(IsNullable = true)]
        public string changemoney { get; set; }

        [SugarColumn(IsNullable = true)]
        public string orderno { get; set; }

        [SugarColumn(IsNullable = true)]
        public string saletime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tradeid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string paytotal { get; set; }

        [SugarColumn(IsNullable = true)]
        public string membercode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string cashierid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string cashiername { get; set; }

        [SugarColumn(IsNullable = true)]
        public string assistantname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string deviceuniquecode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string memberno { get; set; }

        [SugarColumn(IsNullable = true)]
        public string cardno { get; set; }

        /// <summary>
        /// 订单来源
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string billsource { get; set; }

        /// <summary>
        /// 小票来源设备发生时设备的设备编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string devicecode { get; set; }

        /// <summary>
        /// 商品集合
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<BillCommodityEntity> commoditys { get; set; }

        /// <summary>
        /// 订单支付方式集合
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<PayDetailEntity> paydetails { get; set; }

        /// <summary>
        /// 订单优惠方式集合
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<DisCountDetailEntity> discountdetails { get; set; }

        /// <summary>
        /// 零售类型
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string retailtype { get; set; }

        /// <summary>
        /// 小票包厢详情集合
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<CarDetailEntity> cardetails { get; set; }

        /// <summary>
        /// 小票摊位详情集合
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<BoothDetailEntity> boothdetails { get; set; }

        /// <summary>
        /// 零售小票商品详情集合
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<GoodsDetailEntity> goodsdetails { get; set; }

        /// <summary>
        /// 市场名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string marketname { get; set; }

        /// <summary>
        /// 市场编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string marketcode { get; set; }

        /// <summary>
        /// 收银员手机号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string cashiertelephone { get; set; }

        [SugarColumn(IsNullable = true)]
        public string areacode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string areaname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string buyername { get; set; }

        [SugarColumn(IsNullable = true)]
        public string cancelremark { get; set; }

        [SugarColumn(IsNullable = true)]
        public string cashierusername { get; set; }

        [SugarColumn(IsNullable = true)]
        public string categorycode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string categoryname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string chargescode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string checksaletime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string eatnum { get; set; }

        [SugarColumn(IsNullable = true)]
        public string fromtablename { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ismerge { get; set; }

        [SugarColumn(IsNullable = true)]
        public string isneworder { get; set; }

        [SugarColumn(IsNullable = true)]
        public string isturntable { get; set; }

        [SugarColumn(IsNullable = true)]
        public string joincode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string mealnums { get; set; }

        [SugarColumn(IsNullable = true)]
        public string offsetreason { get; set; }

        [SugarColumn(IsNullable = true)]
        public string offsetticketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string oldticketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ordercompletetime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ordermsgtype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string orderPrice { get; set; }

        [SugarColumn(IsNullable = true)]
        public string orderStartTime { get; set; }

        [SugarColumn(IsIgnore = true)]
        public string orderstarttime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ordertimestr { get; set; }

        [SugarColumn(IsNullable = true)]
        public string pausesstatus { get; set; }

        [SugarColumn(IsNullable = true)]
        public string presettletime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string roomfee { get; set; }

        [SugarColumn(IsNullable = true)]
        public string salebilloffsetflag { get; set; }

        [SugarColumn(IsNullable = true)]
        public string skipchecktime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string stocktype { get; set; }

        [SugarColumn(IsIgnore = true)]
        public List<TableBillPausesTimeEntity> suspendTableList { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tablecategorycode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tablecategoryname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tabledetails { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tablename { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tableno { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tablenum { get; set; }

        [SugarColumn(IsIgnore = true)]
        public object updatecommoditylist { get; set; }

        [SugarColumn(IsNullable = true)]
        public string updatetime { get; set; }
    }
}
