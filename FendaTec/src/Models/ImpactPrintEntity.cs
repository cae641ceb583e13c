using System.Data;
using System.Drawing;

namespace FendaTec.Models
{
    /// <summary>
    /// 针式打印的一张表格及其画法
    /// </summary>
    public class ImpactPrintEntity
    {
        public DataTable dataTable { get; set; }

        /// <summary>
        /// 各列宽度
        /// </summary>
        public int[] Width { get; set; }

        public bool isDrawColumnName { get; set; }

        public bool isDrawLine { get; set; }

        /// <summary>
        /// 是否画表名(DataTable.TableName)
        /// </summary>
        public bool isDrawHeadName { get; set; }

        public StringFormat stringFormat { get; set; }

        /// <summary>
        /// 行高倍数
        /// </summary>
        public double tableUnit { get; set; }

        /// <summary>
        /// 表名行高倍数
        /// </summary>
        public double HeadUnit { get; set; }

        public int topHeight { get; set; }
    }
}
