using System;

namespace Device.PrintDll
{
    /// <summary>
    /// 16进制字符串工具
    /// </summary>
    public static class HexStringUtils
    {
        /// <summary>
        /// 将16进制的字符串转换为字节数组
        /// </summary>
        public static byte[] HexStringToByte(string hex)
        {
            byte[] array = new byte[hex.Length / 2];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return array;
        }
    }
}
