using System.Collections.Generic;

namespace FendaTec.Models
{
   /// <summary>
   /// Scales selected for sync plus the category filter. selectedlist is null unless the caller
   /// sets it.
   /// </summary>
   public  class SyncScaleVMSelectedAll
    {
        /// <summary>
        /// 已经选中的同步电子秤集合
        /// </summary>
       public List<SelectedDeviceInfo> selectedlist { get; set; }
       /// <summary>
       /// 分类所属层级
       /// </summary>
       public int level { get; set; }
        /// <summary>
        /// 查询关键词
        /// </summary>
       public string keyword { get; set; }

        /// <summary>
        /// 分类编码
        /// </summary>
       public string categorycode { get; set; }
    }

    /// <summary>
    /// clean follows the same rule as BarcodeScaleVM: 0 clears, 1 keeps.
    /// </summary>
    public  class SelectedDeviceInfo
    {
        /// <summary>
        /// 电子秤设备guid
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// 清空标记0清空1不清空
        /// </summary>
        public int clean { get; set; }
    }
}
