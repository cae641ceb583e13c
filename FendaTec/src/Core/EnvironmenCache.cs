/*
 * Keeps process-wide settings on one lazily created instance: device code, environment name, URL
 * prefix, OS version and two network flags. Every caller of Instance therefore reads and writes
 * the same values.
 */
namespace FendaTec.Core
{
    public class EnvironmenCache
    {
        private static EnvironmenCache _EnvironmenCache = null;
        private static object obj = new object();

        private EnvironmenCache()
        {
        }
        /// <summary>
        /// 全局的应用信息
        /// </summary>
        public static EnvironmenCache Instance
        {
            get
            {
                // Creating and returning the instance happen under the same lock, so threads
                // racing on first access still share one instance. The properties themselves are
                // set without any locking.
                lock (obj)
                {
                    if (_EnvironmenCache == null)
                    {
                        _EnvironmenCache = new EnvironmenCache();
                    }
                    return _EnvironmenCache;
                }
            }
        }

        /// <summary>
        /// 设备号
        /// </summary>    
        public string DeviceUniqueCode { get; set; }

        /// <summary>
        /// 运行环境 dev|test|release
        /// </summary>
        public string Env { get; set; }


        public string EnvUrlHead { get; set; }

        /// <summary>
        /// 网络探测中， true 表示正在连接网路
        /// </summary>
        public bool _NetworkChecking { get; set; }

        /// <summary>
        /// 网络的状态， false-断网了；
        /// </summary>
        public bool _NetworkStatus { get; set; }


        public string OSVer { get; set; }

    }
}
