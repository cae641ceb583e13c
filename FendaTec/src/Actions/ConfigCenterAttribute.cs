using System;
using FendaTec.Enums;

namespace FendaTec.Actions
{
    /// <summary>
    /// 配置中心默认值:每个行业一份
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ConfigCenterAttribute : Attribute
    {
        public string name { get; set; }

        public string value { get; set; }

        public IndustryEnums industry { get; set; }

        public bool show { get; set; }

        public int max { get; set; }
    }
}
