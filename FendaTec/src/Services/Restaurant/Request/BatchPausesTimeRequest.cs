using System.Collections.Generic;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// Carries many pause start and end records for one table in a single request, where
    /// PausesTimeRequest carries one state change.
    /// </summary>
    public class BatchPausesTimeRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 表单号
        /// </summary>
        public string tableno { get; set; }

        /// <summary>
        /// 暂停开始结束记录列表  
        /// 暂停开始结束记录列表
        /// {
        ///     "starttime":"开始时间yyyy-MM-dd HH:mm:ss",
        ///     "endtime":"结束时间yyyy-MM-dd HH:mm:ss",
        ///     "orderterminal":"操作终端"
        /// }
        /// </summary>
        public List<SuspendList> suspendList { get; set; }

    }

    /// <summary>
    /// One pause interval. Both times are strings in yyyy-MM-dd HH:mm:ss and are not parsed on this
    /// side.
    /// </summary>
    public class SuspendList
    {
        /// <summary>
        ///暂停开始时间 传离当前时间最早的开始时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string starttime { get; set; }

        /// <summary>
        /// 结束时间 传离当前时间最晚的结束时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string endtime { get; set; }

        /// <summary>
        /// 操作终端
        /// </summary>
        public string orderterminal { get; set; }
    }
}
