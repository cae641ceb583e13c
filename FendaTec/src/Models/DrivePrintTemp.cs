/*
 * Pairs a piece of label text with the System.Drawing font used to draw it.
 */
using System.Drawing;

namespace FendaTec.Models
{
    /// <summary>
    /// 标签打印模板参数
    /// </summary>
    class DrivePrintTemp
    {
        public string content { get; set; }

        public Font font { get; set; }
    }
}
