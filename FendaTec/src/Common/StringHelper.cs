using System;

namespace FendaTec.Common
{
    /// <summary>
    /// 字符串与数值、时间的转换:不能转换时返回默认值
    /// </summary>
    public static class StringHelper
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime ToDateTime(this string s)
        {
            DateTime.TryParse(s, out DateTime value);
            return value;
        }

        public static string ToDateTimeStr(this DateTime d)
        {
            return d.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static int ToInt(this string s, int defaultValue = 0)
        {
            return int.TryParse(s, out int value) ? value : defaultValue;
        }

        public static decimal ToDecimal(this string s)
        {
            decimal.TryParse(s, out decimal value);
            return value;
        }

        public static double ToDouble(this string s)
        {
            double.TryParse(s, out double value);
            return value;
        }

        /// <summary>
        /// 时间字符串转时间戳(秒)
        /// </summary>
        public static long ToTimestamp(this string s)
        {
            return (long)(s.ToDateTime().ToUniversalTime() - Epoch).TotalSeconds;
        }

        /// <summary>
        /// 时间戳(秒)转时间字符串
        /// </summary>
        public static string TimestampToDateTimeStr(string timestamp)
        {
            long.TryParse(timestamp, out long seconds);
            return Epoch.AddSeconds(seconds).ToLocalTime().ToDateTimeStr();
        }

        public static long ToTimestampMilliseconds(this DateTime d)
        {
            return (long)(d.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        public static string Fmt(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
