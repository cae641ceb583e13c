using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// 三联单模板的一段文本项
    /// </summary>
    public class ParagraphEntity
    {
        public List<DriveTextEntity> list { get; set; }

        public string modeltype { get; set; }

        public string autopos { get; set; }

        public string alignment { get; set; }

        public string linealignment { get; set; }

        public string angle { get; set; }
    }
}
