using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// 本机设置:快捷键、通用、支付、消息四组
    /// </summary>
    public class SettingsEntity
    {
        public List<ConfigCenterEntity> shortcutkey { get; set; } = new List<ConfigCenterEntity>();

        public List<ConfigCenterEntity> common { get; set; } = new List<ConfigCenterEntity>();

        public List<ConfigCenterEntity> payment { get; set; } = new List<ConfigCenterEntity>();

        public List<ConfigCenterEntity> message { get; set; } = new List<ConfigCenterEntity>();
    }
}
