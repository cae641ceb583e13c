using System;

namespace FendaTec.Utils
{
    /// <summary>
    /// 时间与时间戳(毫秒)的转换
    /// </summary>
    public static class DateUtils
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ConvertDataTimeToLong(DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        public static DateTime ConvertLongToDateTime(long time)
        {
            return Epoch.AddMilliseconds(time).ToLocalTime();
        }

        public static long TimeString2Long(string time)
        {
            return ConvertDataTimeToLong(DateTime.Parse(time));
        }
    }
}
