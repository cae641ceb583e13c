using System;

namespace FendaTec.Models
{
    /// <summary>
    /// 电子秤增后处理缓存:上次毛重及其开始时间(判断稳定),软件去皮与置零的重量(克)
    /// </summary>
    public class EScaleReceiveCacheEntity
    {
        public int weight { get; set; }

        public int tare { get; set; }

        public int zero { get; set; }

        public DateTime time { get; set; }
    }
}
