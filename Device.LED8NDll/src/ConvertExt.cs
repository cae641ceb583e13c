using System;

namespace Device.LED8NDll
{
    public static class ConvertExt
    {
        public static string StringFloatFormat(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "0.00";
            }
            // Math.Round uses banker's rounding by default, so "0.125" becomes 0.12, not 0.13; the
            // format string keeps two decimals, so "5" gives "5.00".
            return Math.Round(Convert.ToDouble(s), 2).ToString("0.00");
        }

        public static string StringFloatFormat(this string s, int d)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "0";
            }
            // Plain ToString drops trailing zeros: "1.50" with d = 2 gives "1.5".
            return Math.Round(Convert.ToDouble(s), d).ToString();
        }

        public static double String2Double(this string s, int d)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            return Math.Round(Convert.ToDouble(s), d);
        }

        public static double String2Double(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            return Math.Round(Convert.ToDouble(s), 2);
        }
    }
}
