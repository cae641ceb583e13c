using System;
using System.Configuration;

namespace SelleVan
{
    /// <summary>
    /// 升级配置:从宿主程序(POS)的 appSettings 读取,键名即属性名;RootPath 默认为宿主程序目录,
    /// Handle 由 CommunicateUtils 写入
    /// </summary>
    public sealed class AppContext
    {
        private static AppContext _instance;
        private static readonly object obj = new object();

        private AppContext()
        {
        }

        public static AppContext Instance
        {
            get
            {
                lock (obj)
                {
                    if (_instance == null)
                    {
                        _instance = new AppContext();
                        _instance.InitConfigParam();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// 客户端升级地址(map 文件所在目录)
        /// </summary>
        public string UpdateUrl { get; set; }

        public string Environment { get; set; }

        /// <summary>
        /// 客户端升级 map 文件名
        /// </summary>
        public string UpdateFile { get; set; }

        public string H5UpdateUrl { get; set; }

        public string H5UpdateFile { get; set; }

        public string H5Version { get; set; }

        public string RootPath { get; set; }

        /// <summary>
        /// 接收升级工具消息的窗口句柄
        /// </summary>
        public string Handle { get; set; }

        private void InitConfigParam()
        {
            foreach (var property in typeof(AppContext).GetProperties())
            {
                if (property.CanWrite)
                {
                    property.SetValue(this, ConfigurationManager.AppSettings[property.Name]);
                }
            }
            if (string.IsNullOrEmpty(RootPath))
            {
                RootPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            }
        }
    }
}
