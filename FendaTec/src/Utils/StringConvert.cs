using System;
using System.Text;

namespace FendaTec.Utils
{
    /// <summary>
    /// 条码秤与串口设备用的文本转换
    /// </summary>
    public static class StringConvert
    {
        /// <summary>
        /// 每字节两位大写十六进制,如 {0x0A, 0xFF} 得 "0AFF"
        /// </summary>
        public static string ByteArrayToHexString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 区位码:GBK 字节不小于 0xA0 的取其减 160 的值(两位),0x20 至 0x83 的取减 32 的值并加前缀 "03",
        /// 控制字符略去。如 'A' 得 "0333"。出错时返回已得部分
        /// </summary>
        public static string getWordCode(string word)
        {
            string returnWord = "";
            try
            {
                byte[] byStr = Encoding.GetEncoding("GBK").GetBytes(word);
                for (int i = 0; i < byStr.Length; i++)
                {
                    int x = Convert.ToInt32(byStr[i]);
                    int y = x - 160;
                    if (y < 0)
                    {
                        y = x - 32;
                        if (y < 0)
                        {
                            continue;
                        }
                        if (y < 10)
                        {
                            returnWord = returnWord + "030" + y;
                        }
                        if (y >= 10 && y < 100)
                        {
                            returnWord = returnWord + "03" + y;
                        }
                    }
                    else
                    {
                        if (y > 0 && y < 10)
                        {
                            returnWord = returnWord + "0" + y;
                        }
                        else
                        {
                            returnWord = returnWord + y;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnWord;
        }
    }
}
