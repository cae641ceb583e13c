using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// 驱动模板打印任务:每页一组打印项
    /// </summary>
    public class PrintTempletDriveEntity
    {
        public List<List<DrivePrintModelEntity>> template { get; set; }

        /// <summary>
        /// 份数
        /// </summary>
        public string printnum { get; set; }

        /// <summary>
        /// "1"横向
        /// </summary>
        public string landscape { get; set; }

        public string documentname { get; set; }
    }
}
