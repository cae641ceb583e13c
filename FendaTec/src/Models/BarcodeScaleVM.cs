using System.Collections.Generic;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// 四合一设备的打印方法
    /// </summary>
   public  class BarcodeScaleVM
    {
        /// <summary>
        /// 四合一设备guid
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// VM实体集合
        /// </summary>
        public List<PluMessageEntity> pluMessageEntityList { get; set; }

        /// <summary>
        /// 清空标记0清空1不清空
        /// </summary>
        [SugarColumn (IsNullable =true)]
        public int clean { get; set; }

        /// <summary>
        /// 电子秤实体
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DeviceInstance deviceInstance { get; set; }

    }
}
