namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 查询桌台配置数据
    /// </summary>
    public class QueryRestaurantTableConfigRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 查询关键词
        /// </summary>
        public string keyword { get; set; }

        /// <summary>
        /// 桌台区域ID
        /// </summary>
        public string areaid { get; set; }

        /// <summary>
        ///区域类型，HALL_CATEGORY：大厅区 PRIVATE_CATEGORY：包间 EVENT_CATEGORY：活动区 STATISTICAL_CATEGORY：统计单区 OUTDOOR_CATEGORY：户外区 
        /// </summary>
        public string categorycode { get; set; }

        /// <summary>
        /// 并台类型
        /// 0开餐模式
        /// 1并台模式
        /// </summary>
        public string isjoin { get; set; }

        /// <summary>
        /// 桌位状态,0未占用，1占用，2已到店
        /// </summary>
        public string appointmentstatus { get; set; }
    }
}
