/*
 * Helpers that turn numbers and text into fixed-width hex fields for the scale packets. Hex text
 * is converted to bytes by HexStringToByte and back by ByteArrayToHexString. Because of this, the
 * byte-order reversal and the XOR checksum both take and return text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Device.ACS_TM_zalrivanDll
{
    /// <summary>
    /// Hex进制操作
    /// </summary>
    public class HexUtils
    {
        /// <summary>
        /// 格式化字符串：以右对齐方式返回指定字符串，方式是在左侧填充字符"0"
        /// 以左对齐方式返回指定字符串，方式是在右侧填充字符"0"
        /// </summary>
        /// <param name="right">true的话，代表右对齐</param>
        /// <param name="code"></param>
        /// <param name="count">整个字符串的长度</param>
        /// <returns></returns>
        public static string Format(bool right, string code, int count)
        {
            // A null input becomes an empty string, so the result is count zeros.
            if (code == null)
            {
                code = "";
            }
            StringBuilder stringBuilder = new StringBuilder(code);
            // Example: Format(true, "12C", 8) inserts five zeros in front, giving "0000012C".
            // Format(false, "18", 4) gives "1800".
            if (count > code.Length)
            {
                if (right)
                {
                    for (int i = 0; i < count - code.Length; i++)
                    {
                        stringBuilder.Insert(0, "0");
                    }
                }
                else
                {
                    for (int i = 0; i < count - code.Length; i++)
                    {
                        // Inserting at the original length puts each zero right after the text, so
                        // the padding ends up on the right.
                        stringBuilder.Insert(code.Length, "0");
                    }
                }
            }
            else
            {
                // Text longer than count loses characters from the left and keeps the rightmost
                // count, e.g. Format(true, "1234567", 6) gives "234567". Equal length removes
                // nothing.
                stringBuilder.Remove(0, code.Length - count);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// 异或校验计算
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string CRC16(string s)
        {
            string result = "";
            var data = HexStringToByte(s);

            // Input of two bytes or fewer yields an empty string instead of a checksum.
            if (data.Length > 2)
            {
                // Every byte is XORed into one value, e.g. bytes 01 02 04 give 07. The result fits
                // in one byte, so Integer2HexString returns it as two digits.
                int checksum = data[0];
                for (int i = 1; i < data.Length; i++)
                {
                    checksum ^= data[i];
                }
                result = Integer2HexString(checksum);
            }

            return result;
        }

        /// <summary>
        /// 整数转16进制
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static string Integer2HexString(int b)
        {
            string result = "";
            string text = b.ToString("X");
            // An odd digit count gets a leading zero, so 0 gives "00", 255 gives "FF" and 256
            // gives "0100".
            if (text.Length % 2 == 1)
            {
                text = "0" + text;
            }
            result = text.ToUpper();
            return result;
        }

        /// <summary>
        /// 将16进制的字符串转换layId高低位
        /// 如004000；响应layId变为000040
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static string SmallPort(string hexString)
        {
            byte[] array = HexStringToByte(hexString);
            byte[] reversedBytes = new byte[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // Whole bytes are reversed, not digits: "0000012C" becomes "2C010000".
                reversedBytes[array.Length - 1 - i] = array[i];
            }
            return ByteArrayToHexString(reversedBytes);
        }

        /// <summary>
        /// 将16进制的字符串转换为16进制的字节数组
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static byte[] HexStringToByte(string hex)
        {
            // byteCount rounds down, so a trailing odd character is ignored.
            int byteCount = hex.Length / 2;
            byte[] array = new byte[byteCount];
            char[] hexChars = hex.ToCharArray();
            for (int i = 0; i < byteCount; i++)
            {
                int charIndex = i * 2;
                // The first character is the high nibble, e.g. "2C" gives 2 << 4 | 12 = 44.
                array[i] = (byte)(toByte(hexChars[charIndex]) << 4 | toByte(hexChars[charIndex + 1]));
            }
            return array;
        }

        /// <summary>
        /// 将数组转换为16进制的字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] data)
        {
            StringBuilder stringBuilder = new StringBuilder(data.Length * 3);
            byte[] array = data;
            foreach (byte b in array)
            {
                // PadLeft keeps each byte at exactly two digits, so 0x0A gives "0A". The whole
                // result is then upper-cased.
                stringBuilder.Append(Convert.ToString((int)b, 16).PadLeft(2, '0'));
            }
            return stringBuilder.ToString().ToUpper();
        }

        /// <summary>
        /// 将指定字符表示的16进制数转换应该10进制
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private static int toByte(char c)
        {
            // The characters 0 to 9 and A to F map to the values 0 to 15 by their position in the
            // lookup text.
            byte b = (byte)"0123456789ABCDEF".IndexOf(c);
            return b;
        }
    }
}
