using System;

namespace FendaTec.InnerService
{
    /// <summary>
    /// 消息派发类型
    /// </summary>
    [Flags]
    public enum DisPatchTarget
    {
        /// <summary>
        /// These are flag bits: main|slave is 3 and targets both. No member is 0, so an unset value
        /// names neither.
        /// </summary>
        main =1,
        slave=2
    }
    /// <summary>
    /// 配置的消息类型
    /// </summary>
    public enum DispatchTargetConfiguration
    {
        /// <summary>
        /// 加载商品
        /// </summary>
        LoadCommodity = 0x00,
        /// <summary>
        /// 上传日志
        /// </summary>
        UploadLog = 0x01,
        /// <summary>
        /// 变更交接班
        /// </summary>
        ChangeDutyData = 0x02,
        /// <summary>
        /// 库存更新推送
        /// </summary>
        UpdaatePushStock = 0x03,

        /// <summary>
        /// 营销活动推送
        /// </summary>
        PushActivity = 0x04
    }

}
