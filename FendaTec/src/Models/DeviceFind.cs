namespace FendaTec.Models
{
    /// <summary>
    /// 用于条件查询
    /// </summary>
    public class DeviceFind
    {
        /// <summary>
        /// devicetype 设备类型
        /// </summary>
        public string devicetype { get; set; }

        /// <summary>
        /// isopen 是否已经开启1是2否
        /// </summary>
        public string isopen { get; set; }

        /// <summary>
        /// 设备用途：1收银设备2小票打印机3标签打印机
        /// </summary>
        public string usescene { get; set; }

       

        /// <summary>
        /// 条码类型：1.编码；2.条码
        /// </summary>
        public string barcodestyle { get; set; }

        /// <summary>
        /// Each filter field is a string code in the same form as the matching DeviceInstance
        /// column.
        /// </summary>
        public string brand { get; set; }
    }
}
