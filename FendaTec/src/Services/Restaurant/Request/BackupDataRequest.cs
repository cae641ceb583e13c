using System.Collections.Generic;
using FendaTec.Models;
using FendaTec.Models.ChangeDuty;
using FendaTec.Models.Restaurant;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 优管家-备份数据查询
    /// </summary>
    public class BackupDataRequest
    {
        /// <summary>
        /// 桌位列表
        /// </summary>
        public List<RestaurantTableConfigEntity> tableList { get; set; }
        /// <summary>
        /// 单据列表
        /// </summary>
        public List<BillEntity> billList { get; set; }

        /// <summary>
        /// 桌台预约列表
        /// </summary>
        public List<AdvanceTableEntity> tableAdvanceList { get; set; }
        /// <summary>
        /// 交接班
        /// </summary>
        public ChangeDutyCode changeDutyCode { get; set; }
    }

    /// <summary>
    /// 交接班
    /// </summary>
    public class ChangeDutyCode
    {
        /// <summary>
        /// 支付方式统计
        /// </summary>
        public List<OrderPayEntity> orderPayList { get; set; }
        /// <summary>
        /// 交易商品
        /// </summary>
        public List<OrderSkuEntity> orderSkuList { get; set; }
        /// <summary>
        /// 交易概况
        /// </summary>
        public OrderSummaryEntity orderSummary { get; set; }
        /// <summary>
        /// 销售汇总
        /// </summary>
        public List<SalesSummaryEntity> salesSummaryList { get; set; }

    }
}
