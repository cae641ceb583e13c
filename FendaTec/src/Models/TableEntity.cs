using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// 表格:列头、表体行与各列宽度
    /// </summary>
    public class TableEntity
    {
        public List<CellEntity> head { get; set; }

        public List<List<CellEntity>> body { get; set; }

        /// <summary>
        /// 表格总宽度(列宽之和)
        /// </summary>
        public string tablewidth { get; set; }

        public List<float> tablewidths { get; set; }
    }
}
