/*
 * Holds process-wide settings in one lazily created instance. The first read of Instance builds it
 * and loads AppName from the config file's appSettings, so later reads see that value or whatever
 * a caller assigns.
 */
using System.Configuration;

namespace SilentUpdate.Bizlogic
{
    /// <summary>
    /// Singleton pattern
    /// </summary>
    public sealed class AppContext
    {
        private static AppContext _instance;

        private string _AppName;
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
                    _instance.InitConfigParam();
                }

                return _instance;
            }
        }

        public string AppName
        {
            get { return _AppName; }
            set { _AppName = value; }
        }


        private void InitConfigParam()
        {
            // Reads the AppContextName key; AppSettings gives null when the key is absent, so
            // AppName is null then.
            AppName = ConfigurationManager.AppSettings["AppContextName"];
        }
    }
}
