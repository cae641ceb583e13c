using System;

namespace FendaTec.Utils
{
    /// <summary>
    /// 十六进制文本转换
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// 每两位十六进制(大小写均可)转一个字节,如 "0aFF" 得 {0x0A, 0xFF};奇数长度时末位略去
        /// </summary>
        public static byte[] HexToByte(string hex)
        {
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return result;
        }
    }
}
