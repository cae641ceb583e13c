using System.Collections.Generic;
using FendaTec.Models.Restaurant;

namespace FendaTec.Services.Restaurant.Response
{
    /// <summary>
    /// 查询桌台配置响应
    /// </summary>
    public class QueryRestaurantTableConfigResponse : RestaurantTableConfigEntity
    {
        /// <summary>
        /// 暂停时长str
        /// </summary>
        public string pausetimestr { get; set; }

        /// <summary>
        /// 用餐时长str
        /// </summary>
        public string ordertimestr { get; set; }

        /// <summary>预约信息</summary>
        public List<AdvanceTableEntity> advanceTableList { get; set; }
    }
}
