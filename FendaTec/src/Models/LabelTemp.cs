using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// 标签打印内容:纸张宽高(毫米)和各张标签
    /// </summary>
    public class LabelTemp
    {
        public string width { get; set; }

        public string height { get; set; }

        public List<LabelTempEntity> content { get; set; }
    }
}
