namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 保存表单操作记录
    /// </summary>
    public class TableOperationRecordsRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 表单号
        /// </summary>
        public string tableno { get; set; }

        /// <summary>
        /// 表单名称
        /// </summary>
        public string tablename { get; set; }

        /// <summary>
        /// 操作状态 0创建（建单） 1计费(点菜) 2撤单(取消/注销) 3结账(清台/结算) 4退菜 ，99其他
        /// </summary>
        public string operatetype { get; set; }
        /// <summary>
        /// 操作名称
        /// </summary>
        public string operatename { get; set; }
        /// <summary>
        /// 归属详情编号
        /// </summary>
        public string detailcode { get; set; }
        /// <summary>
        /// 附加编码
        /// </summary>
        public string chargescode { get; set; }
        /// <summary>
        /// 附加名称
        /// </summary>
        public string chargesname { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public string addtime { get; set; }
        /// <summary>
        /// 操作内容（历史记录内容为空会记录）
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 操作来源
        /// </summary>
        public string source { get; set; }
        /// <summary>
        /// 用餐开始时间
        /// </summary>
        public string newstarttime { get; set; }
        /// <summary>
        /// 冲销标记
        /// </summary>
        public string salebilloffsetflag { get; set; }
        /// <summary>
        /// 操作员--是当前登录的账号
        /// </summary>
        public string user { get; set; }

        /// <summary>
        /// 用餐计费方式
        /// </summary>
        public string chargetype { get; set; }

    }
}
