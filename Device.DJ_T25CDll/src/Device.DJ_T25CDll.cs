/*
 * Builds byte commands for the DJ_T25C device. ConvertOrder normalises the amount with the
 * StringFloatFormat extension, turns its text into hex with StringToHex16String, and wraps it in a
 * fixed prefix chosen by the type code plus a trailing 0D. HexToByte then parses the whole hex
 * string into bytes. ConvertExt also supplies string-to-double helpers that parse and round in the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Device.DJ_T25CDll
{
    /// <summary>
    /// 设备指令构建类
    /// </summary>
    public class DJ_T25C
    {
        #region 构建指令
        /// <summary>
        /// 构建指令
        /// </summary>
        /// <param name="type">显示类型</param>
        /// <param name="amount">金额</param>
        /// <returns>命令字节码</returns>
        public byte[] ConvertOrder(string type, string amount)
        {
            List<byte> order = new List<byte>();
            string cmdHexString = string.Empty;
            // Formatting runs before the switch, so an unparsable amount throws even when the type
            // falls to the default case; "12.5" becomes "12.50" here.
            amount = amount.StringFloatFormat();
            switch (type)
            {
                // Types "1" to "4" differ only in their fixed prefix; for "12.50" the payload is
                // 31322E3530, so the command is prefix + 31322E3530 + 0D.
                case "1": cmdHexString = "1B73311B5141" + StringToHex16String(amount) + "0D";
                    break;
                case "2": cmdHexString = "1B73341B5141" + StringToHex16String(amount) + "0D";
                    break;
                case "3": cmdHexString = "1B73321B5141" + StringToHex16String(amount) + "0D";
                    break;
                case "4": cmdHexString = "1B73331B5141" + StringToHex16String(amount) + "0D";
                    break;
                // Any other type, null included, yields the single byte 0C and ignores the amount.
                default: cmdHexString = "0C";
                    break;
            }
            return HexToByte(cmdHexString);
        }
        #endregion

        #region 字符转Hex
        /// <summary>
        /// 字符转Hex
        /// </summary>
        /// <param name="_str">字符串</param>
        /// <returns>字符串的Hex值</returns>
        public string StringToHex16String(string _str)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(_str);
            string text = string.Empty;
            for (int i = 0; i < buffer.Length; i++)
            {
                // Convert.ToString with base 16 writes no leading zero, so a byte below 0x10
                // yields one digit; the digits and separator of a formatted amount are all 0x10 or
                // above, so each gives two digits.
                text += Convert.ToString(buffer[i], 16);
            }
            // Upper-casing is cosmetic for HexToByte, which parses either case.
            return text.ToUpper();
        }
        #endregion

        #region Hex转Byte
        /// <summary>
        /// 将Hex转换成Byte数组
        /// </summary>
        /// <param name="hexString">Hex数值</param>
        /// <returns>byte数组</returns>
        public byte[] HexToByte(string hexString)
        {
            // The length is halved with integer division, so an odd trailing character is dropped;
            // a non-hex pair makes Convert.ToByte throw.
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }
        #endregion
    }
    /// <summary>
    /// 转换扩展类
    /// </summary>
    public static class ConvertExt
    {
        #region 金额格式化
        /// <summary>
        /// 金额格式化
        /// </summary>
        /// <param name="s">金额字符串</param>
        /// <returns>格式化结果</returns>
        public static string StringFloatFormat(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "0.00";
            }
            else
                return Math.Round(Convert.ToDouble(s), 2).ToString("0.00");
        }

        /// <summary>
        /// 金额格式化(带精度)
        /// </summary>
        /// <param name="s">金额字符串</param>
        /// <param name="d">精度</param>
        /// <returns>格式化结果</returns>
        public static string StringFloatFormat(this string s, int d)
        {
            // Unlike the two-decimal overload, the plain ToString keeps no trailing zeros, so
            // "3.10" with d = 2 gives "3.1"; empty input gives "0".
            if (string.IsNullOrEmpty(s))
            {
                return "0";
            }
            else
                return Math.Round(Convert.ToDouble(s), d).ToString();
        }
        #endregion

        #region 字符串ToDouble

        /// <summary>
        /// 字符串ToDouble
        /// </summary>
        /// <param name="s"></param>
        /// <param name="d">精度</param>
        /// <returns></returns>
        public static double String2Double(this string s, int d)
        {
            // Null or empty input returns 0 rather than throwing; otherwise the parsed value is
            // rounded to d places.
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            else
                return Math.Round(Convert.ToDouble(s), d);
        }

        /// <summary>
        /// 字符串ToDouble
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static double String2Double(this string s)
        {
            // Same as the overload above, with the precision fixed at 2.
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            else
                return Math.Round(Convert.ToDouble(s), 2);
        }
        #endregion
    }
}
