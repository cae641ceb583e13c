namespace FendaTec.Services
{
    /// <summary>
    /// 一台条码秤的下发进度或结果(推送给页面)
    /// </summary>
    public class SyncToScaleResponse
    {
        /// <summary>
        /// 条码秤设备guid
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// 条码秤名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 秤驱动报告的进度
        /// </summary>
        public int index { get; set; }

        /// <summary>
        /// 下发商品总数
        /// </summary>
        public int total { get; set; }

        /// <summary>
        /// 0 下发中 1 完成 2 失败
        /// </summary>
        public string status { get; set; }

        public string msg { get; set; }
    }
}
