namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 开始/暂停/设置时间到
    /// </summary>
    public class PausesTimeRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 状态 传2开始 传1暂停 传0设置时间到 传3更新时间，如果是3可以不传开始和结束为当前时间
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 开始时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string starttime { get; set; }

        /// <summary>
        /// 暂停时间 yyyy-MM-dd HH:mm:ss 开始 暂停 的时候需要
        /// </summary>
        public string pausestime { get; set; }

        /// <summary>
        /// 结束时间 yyyy-MM-dd HH:mm:ss 设置时间到、结束的时候需要
        /// </summary>
        public string endtime { get; set; }

        /// <summary>
        /// 操作终端
        /// </summary>
        public string orderterminal { get; set; }
    }
}
