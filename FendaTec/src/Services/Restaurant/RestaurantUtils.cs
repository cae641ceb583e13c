/*
 * Time and text helpers for table timing. They split minute or second counts into days, hours and
 * minutes, with rounding up to the next minute, and format them as Chinese duration strings. They
 * also take differences between timestamp strings parsed by StringHelper.ToDateTime, convert
 * between base64 and text, and total closed pause durations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FendaTec.Common;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Response;

namespace FendaTec.Services.Restaurant
{
    public class RestaurantUtils
    {
        /// <summary>
        /// 将分钟转换为天、小时、分钟
        /// </summary>
        /// <param name="minutes">分钟数</param>
        public static FormatTableTimeModel FormatTableHours(int minutes)
        {
            // Integer division; example 1500 minutes gives 1 day, 1 hour, 0 minutes, and a
            // negative input gives negative parts.
            int day = minutes / (60 * 24);
            int hour = (minutes % (60 * 24) / 60);
            int minute = (minutes % (60 * 24) % 60);

            return new FormatTableTimeModel
            {
                Days = day,
                Hours = hour,
                Minutes = minute
            };
        }

        /// <summary>
        /// 将分钟转换为天、小时、分钟
        /// </summary>
        /// <param name="minutes">分钟数</param>
        public static FormatTableTimeModel FormatTableTimeByMinutes(int minutes)
        {
            // Same arithmetic as FormatTableHours.
            int day = minutes / (60 * 24);
            int hour = (minutes % (60 * 24) / 60);
            int minute = (minutes % (60 * 24) % 60);

            return new FormatTableTimeModel
            {
                Days = day,
                Hours = hour,
                Minutes = minute
            };
        }

        /// <summary>
        /// 将秒数转换为天、小时、分钟
        /// </summary>
        /// <param name="seconds">秒数</param>
        public static FormatTableTimeModel FormatTableTimeBySeconds(int seconds)
        {
            int day = seconds / (60 * 60 * 24);
            int hour = (seconds % (60 * 60 * 24) / 3600);
            int minute = (seconds % (60 * 60 * 24) % 3600 / 60);
            int second = (seconds % (60 * 60 * 24) % 3600 % 60);
            // Leftover seconds round the minute up: 1 h 1 min 1 s gives 2 minutes, and 59 min 30 s
            // becomes the next hour with 0 minutes.
            if (minute > 0)
            {
                if (second > 0)
                {
                    minute++;
                }
                if (minute == 60)
                {
                    // Days are not carried, so 23 h 59 min 30 s comes out as hour 24 with the same
                    // day count.
                    hour++;
                    minute = 0;
                }
            }
            else if (minute == 0 && second > 0)
            {
                // Under a full minute, for example 1 h 0 min 30 s, this counts as 1 minute.
                minute = 1;
            }
            return new FormatTableTimeModel
            {
                Days = day,
                Hours = hour,
                Minutes = minute
            };
        }

        /// <summary>
        /// 将秒数转换为天、时、分、秒
        /// </summary>
        /// <param name="seconds">秒数</param>
        public static FormatTableTimeModel FormatDDHHMMssBySeconds(int seconds)
        {
            int day = seconds / (60 * 60 * 24);
            int hour = (seconds % (60 * 60 * 24) / 3600);
            int minute = (seconds % (60 * 60 * 24) % 3600 / 60);
            int second = (seconds % (60 * 60 * 24) % 3600 % 60);
            if (minute > 0 && minute == 60)
            {
                hour++;
                minute = 0;
            }

            return new FormatTableTimeModel
            {
                Days = day,
                Hours = hour,
                Minutes = minute,
                Seconds = second
            };
        }

        /// <summary>
        /// 将秒转换为时间（带天）
        /// </summary>
        public static string ConvertSecondsToTime(int seconds)
        {
            // Uses the rounded-up minutes, so 90061 s gives "1天 1小时 2分钟"; when there are no days,
            // the text starts with a space.
            var model = FormatTableTimeBySeconds(seconds);

            StringBuilder builder = new StringBuilder();
            if (model.Days > 0)
            {
                builder.Append(string.Format("{0}天", model.Days));                
            }
            if (model.Hours > 0)
            {
                builder.Append(string.Format(" {0}小时", model.Hours));                
            }
            if (model.Minutes > 0)
            {
                builder.Append(string.Format(" {0}分钟", model.Minutes));
            }
            if (string.IsNullOrEmpty(builder.ToString()))
            {
                // Zero or negative input yields "1分钟" rather than an empty string.
                return "1分钟";
            }

            return builder.ToString();
        }

        public static string ConvertSecondsToHHMMss(int seconds)
        {
            // Keeps exact seconds with no rounding, and returns an empty string for zero.
            var model = FormatDDHHMMssBySeconds(seconds);

            StringBuilder builder = new StringBuilder();
            if (model.Days > 0)
            {
                builder.Append(string.Format("{0}天", model.Days));
            }
            if (model.Hours > 0)
            {
                builder.Append(string.Format(" {0}小时", model.Hours));
            }
            if (model.Minutes > 0)
            {
                builder.Append(string.Format(" {0}分钟", model.Minutes));
            }
            if (model.Seconds > 0)
            {
                builder.Append(string.Format(" {0}秒", model.Seconds));
            }

            return builder.ToString();
        }

        /// <summary>
        /// 秒转换为时间
        /// </summary>
        public static string ConvertSecondsToHoursMinutes(int seconds)
        {
            var model = FormatTableTimeBySeconds(seconds);

            StringBuilder builder = new StringBuilder();
            if (model.Days > 0)
            {
                // Days are folded into hours, so 90000 s gives " 25小时" and no day unit ever
                // appears.
                model.Hours = model.Hours + model.Days * 24;
            }
            if (model.Hours > 0)
            {
                builder.Append(string.Format(" {0}小时", model.Hours));
            }
            if (model.Minutes > 0)
            {
                builder.Append(string.Format(" {0}分钟", model.Minutes));
            }
            if (string.IsNullOrEmpty(builder.ToString()))
            {
                return "1分钟";
            }

            return builder.ToString();
        }

        /// <summary>
        /// 将秒数转化为分钟
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static int ConvertSecondsToMinutes(int seconds)
        {
            // Adds up the rounded parts; zero or negative input returns 1.
            var model = FormatTableTimeBySeconds(seconds);

            int minutes = 0;
            if (model.Days > 0)
            {
                minutes += model.Days * 24 * 60;
            }
            if (model.Hours > 0)
            {
                minutes += model.Hours * 60;
            }
            if (model.Minutes > 0)
            {
                minutes += model.Minutes;
            }
            if (minutes == 0)
            {
                minutes = 1;
            }

            return minutes;
        }

        /// <summary>
        /// 计算两个时间的时间差，单位秒
        /// </summary>
        public static int TimeDifferenceFroSeconds(string startTime, string endTime)
        {
            // Casting drops the fraction of a second; the result is negative when endTime comes
            // before startTime.
            return (int)(StringHelper.ToDateTime(endTime) - StringHelper.ToDateTime(startTime)).TotalSeconds;
        }

        /// <summary>
        /// 计算两个时间的时间差，单位分钟
        /// </summary>
        public static int TimeDifferenceFroMinutes(string startTime, string endTime)
        {
            // Rounded up, so 61 seconds counts as 2 minutes.
            return (int)Math.Ceiling((StringHelper.ToDateTime(endTime) - StringHelper.ToDateTime(startTime)).TotalMinutes);
        }

        /// <summary>
        /// 计算两个时间的时间差，单位分钟
        /// </summary>
        public static int TimeDifferenceFroMinutes(DateTime startTime, string endTime)
        {
            return (int)Math.Ceiling((StringHelper.ToDateTime(endTime) - (startTime)).TotalMinutes);
        }

        /// <summary>
        /// 计算两个时间的时间差，单位分钟
        /// </summary>
        public static int TimeDifferenceFroMinutes(string startTime, DateTime endTime)
        {
            return (int)Math.Ceiling((endTime - (StringHelper.ToDateTime(startTime))).TotalMinutes);
        }

        /// <summary>
        /// 计算两个时间的时间差，单位分钟
        /// </summary>
        public static int TimeDifferenceFroMinutes(DateTime startTime, DateTime endTime)
        {
            return (int)Math.Ceiling((endTime - (startTime)).TotalMinutes);
        }

        /// <summary>
        /// base64转换字符
        /// </summary>
        public static string Base64ToString(string base64str)
        {
            // Throws FormatException when the input is not valid base64.
            byte[] mbyte = Convert.FromBase64String(base64str);
            return Encoding.UTF8.GetString(mbyte);
        }

        /// <summary>
        /// 字符串转换为base64
        /// </summary>
        public static string StringToBase64(string str)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// 获取跨天数量
        /// </summary>
        public static int GetAcrossDays(string startTime, string endTime)
        {
            // Counts calendar date changes and ignores the clock times, so 23:50 to 00:10 the next
            // day is 1.
            TimeSpan timespan = StringHelper.ToDateTime(endTime).Date - StringHelper.ToDateTime(startTime).Date;
            return timespan.Days;
        }

        /// <summary>
        /// 获取暂停时长
        /// </summary>
        public static int GetPausesTimeSecond(List<TableBillPausesTimeEntity> pausesTimes)
        {
            int second = 0;
            // Only closed pauses (status "0") that have an end time count; a pause in progress
            // adds nothing.
            foreach (var item in pausesTimes.Where(t => t.status == "0"))
            {
                if (!string.IsNullOrEmpty(item.endtime))
                {
                    second += RestaurantUtils.TimeDifferenceFroSeconds(item.starttime, item.endtime);
                }
            }

            return second;
        }

    }
}
