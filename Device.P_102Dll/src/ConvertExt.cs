using System;

namespace Device.P_102Dll
{
    public static class ConvertExt
    {
        /// <summary>
        /// Rounds to two decimals and scales by 100 to give whole hundredths, padded to at least
        /// three digits, e.g. "1.5" becomes "150" and "0.05" becomes "005".
        /// </summary>
        public static string StringFloatFormat(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return "000";
            else
                return (Math.Round(Convert.ToDouble(s), 2) * 100).ToString().PadLeft(3, '0');
        }
        public static string StringFloatFormat(this string s, int d)
        {
            if (string.IsNullOrEmpty(s))
                return "0";
            else
                return Math.Round(Convert.ToDouble(s), d).ToString();
        }
        public static double String2Double(this string s, int d)
        {
            if (string.IsNullOrEmpty(s))
                return 0;
            else
                return Math.Round(Convert.ToDouble(s), d);
        }
        public static double String2Double(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return 0;
            else
                return Math.Round(Convert.ToDouble(s), 2);
        }
    }
}
