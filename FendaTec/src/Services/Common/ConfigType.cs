using FendaTec.Enums;

namespace FendaTec.Services.Common
{
    /// <summary>
    /// 恢复设置后要上传的本地配置类型(ConfigurationEntity.type的数值)
    /// </summary>
    public static class ConfigType
    {
        /// <summary>
        /// 系统设置
        /// </summary>
        public static readonly int SystemConfigTypeLocalKeys = (int)ConfigTypeEnums.Settings;

        /// <summary>
        /// 设备配置
        /// </summary>
        public static readonly int DeviceConfigTypeLocalKeys = (int)ConfigTypeEnums.DeviceConfig;
    }
}
