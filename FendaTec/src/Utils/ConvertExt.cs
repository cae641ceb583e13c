/*
 * String and double extensions that parse text to double and round it, treating null or empty text
 * as zero.
 */
using System;

namespace FendaTec.Utils
{
   public static class ConvertExt
    {
        /// <summary>
        /// 参数s转化成double
        /// </summary>
        /// <param name="s"></param>
        /// <param name="d">保留多少位小数点</param>
        /// <returns></returns>
       public static double String2Double(this string s, int d)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            return Math.Round(Convert.ToDouble(s), d);
        }

        /// <summary>
        /// 参数s转化成double，默认保留两位小数点
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static double String2Double(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            return Math.Round(Convert.ToDouble(s), 2);
        }

        public static string StringFloatFormat(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "0";
            }
            // The result keeps no trailing zeros, e.g. "3.10" gives "3.1", unlike the double
            // overload.
            return Math.Round(Convert.ToDouble(s), 2).ToString();
        }

        public static string StringFloatFormat(this string s, int d)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "0";
            }
            return Math.Round(Convert.ToDouble(s), d).ToString();
        }

        public static string StringFloatFormat(this double s)
        {
            // The "0.00" format always shows two decimals, e.g. 3 becomes "3.00".
            return Math.Round(s, 2).ToString("0.00");
        }
    }
}
