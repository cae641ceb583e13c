using FendaTec.Forms;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// 应用配置(启动时从App.config的appSettings读取,键名同属性名)
    /// </summary>
    public class AppContext
    {
        public static AppContext Instance { get; } = new AppContext();

        private AppContext() { }

        /// <summary>
        /// 产品编码,同时是行业编码
        /// </summary>
        public string Productcode { get; set; }

        /// <summary>
        /// 环境:dev/sit/pre/uat/sim/pet/vip/pro/fat/gray
        /// </summary>
        public string Environment { get; set; }

        public string Ip { get; set; }

        /// <summary>
        /// 推送服务地址(ws://host:port/websocket/),空时按Environment取
        /// </summary>
        public string WsHost { get; set; }

        public string PackageOrigin { get; set; }

        public string AppName { get; set; }

        public string ServiceCode { get; set; }

        public string AppCode { get; set; }

        public string Servercode { get; set; }

        public string Servername { get; set; }

        public string Servertel { get; set; }

        public string BrowserDomain { get; set; }

        public string HTML5FileName { get; set; }

        public string H5Version { get; set; }

        public string FileVersion { get; set; }

        public string Versioninfo { get; set; }

        public bool Debug { get; set; }

        public bool OpenInjectJavascript { get; set; }

        public bool PrintPriview { get; set; }

        public bool isUpdateData { get; set; }

        #region 数据库文件名
        public string CurrentDbNameV5 { get; set; }

        public string CurrentConfigDbName { get; set; }

        public string LogDbName { get; set; }

        public string OrderDbName { get; set; }

        public string LastDbName { get; set; }

        public string DebugDbName { get; set; }
        #endregion

        #region OEM
        public string OemUpdateuri { get; set; }

        public string OemUpdatefile { get; set; }

        public string OemH5Updateuri { get; set; }

        public string OemH5Updatefile { get; set; }
        #endregion

        #region AI
        public bool AiStatus { get; set; }

        public string AIType { get; set; }

        public int AiTriggerMode { get; set; }

        public bool IsAiCompleted { get; set; } = true;
        #endregion

        #region 窗口
        public MainForm MainForm { get; set; }

        public bool HasSecondScreen { get; set; }

        public int SecondScreenWidth { get; set; }

        public int SecondScreenHeight { get; set; }

        public float SecondScreenDpiX { get; set; }

        /// <summary>
        /// 退出程序
        /// </summary>
        public void OnExit()
        {
            MainForm?.Invoke(new System.Action(MainForm.Close));
        }

        /// <summary>
        /// 显示桌面(最小化主窗口)
        /// </summary>
        public void OnDesktop()
        {
            MainForm?.Invoke(new System.Action(() => MainForm.WindowState = System.Windows.Forms.FormWindowState.Minimized));
        }
        #endregion
    }
}
