/*
 * A StringWriter whose Encoding property reports UTF-8 instead of StringWriter's default UTF-16.
 */
using System.IO;
using System.Text;

namespace FendaTec.Dao
{
    /// <summary>
    /// data写UTF-8的编码文件流，防止生成的UTF-8编码文件流变成UTF-8BOM编码
    /// </summary>
    public class StringUTF8Writer : StringWriter
    {
        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }
    }

}
