using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// 一张标签的各项及打印张数
    /// </summary>
    public class LabelTempEntity
    {
        public List<LabelTempPropertyEntity> labelTemplate { get; set; }

        public string printTicketNums { get; set; }
    }
}
