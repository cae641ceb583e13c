using System.Configuration;

namespace RalviLin
{
    /// <summary>
    /// Singleton pattern
    /// </summary>
    public sealed class AppContext
    {
        private static AppContext _instance;

        private AppContext()
        {
        }

        public static AppContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppContext();
                    _instance.AppName = ConfigurationManager.AppSettings["AppContextName"];
                }
                return _instance;
            }
        }

        /// <summary>
        /// 日志仓库名(宿主 appSettings AppContextName)
        /// </summary>
        public string AppName { get; set; }
    }
}
