using System.Collections.Generic;
using FendaTec.Models;

namespace FendaTec.Services.Restaurant.Response
{
    /// <summary>
    /// 获取桌台下的全部数据结果集
    /// </summary>
    public class GetPosAllTableDataResponse
    {
        /// <summary>
        /// 账单数据
        /// </summary>
        public List<BillEntity> orderlist { get; set; }
        /// <summary>
        /// 账单详情数据
        /// </summary>
        public List<BillCommodityEntity> orderdetaillist { get; set; }
        /// <summary>
        /// 账单支付数据
        /// </summary>
        public List<PayDetailEntity> orderpaylist { get; set; }
        /// <summary>
        /// 账单操作记录数据
        /// </summary>
        public List<FendaTec.Models.Restaurant.TableOperationRecordsEntity> orderoperationrecordlist { get; set; }
        /// <summary>
        /// shopcart数据
        /// </summary>
        public List<FendaTec.Models.Restaurant.RestaurantShopCarEntity> orderdeviceshopcartlist { get; set; }
        /// <summary>
        /// 台时数据
        /// </summary>
        public List<FendaTec.Models.Restaurant.TableBillPausesTimeEntity> orderpausesdetaillist { get; set; }
        /// <summary>
        /// 折扣明细数据
        /// </summary>
        public List<Models.DisCountDetailEntity> orderdiscountdetaillist { get; set; }
        /// <summary>
        /// 加钟记录数据
        /// </summary>
        public object orderpauseslist { get; set; }
    }
}
