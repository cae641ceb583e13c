namespace FendaTec.Models
{
    /// <summary>
    /// printTicket的一个打印任务
    /// </summary>
    public class TicketEntity
    {
        /// <summary>
        /// 打印记录id,大于0时重打该记录
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 设备guid
        /// </summary>
        public string guid { get; set; }

        public string devicetype { get; set; }

        public string linktype { get; set; }

        public string modeltype { get; set; }

        public string name { get; set; }

        public string extrainfo { get; set; }

        /// <summary>
        /// 打印内容,原样交给打印机
        /// </summary>
        public object template { get; set; }

        /// <summary>
        /// 不为空时先按它设置设备(DeviceInstance的JSON)
        /// </summary>
        public object device { get; set; }

        /// <summary>
        /// "1"或空:已连接
        /// </summary>
        public string isopen { get; set; }

        /// <summary>
        /// 1:测试打印
        /// </summary>
        public int isTest { get; set; }
    }
}
