using System.Collections.Generic;
using System.Linq;
using FendaTec.Algorithm;
using FendaTec.Cache;
using FendaTec.Services.Network;

namespace FendaTec.Common
{
    /// <summary>
    /// 运行时状态:网络线路、主副收银机、配置版本
    /// </summary>
    public class RuntimeContext
    {
        public static RuntimeContext Instance { get; } = new RuntimeContext();

        private RuntimeContext() { }

        #region 网络
        /// <summary>
        /// "1"在线 "0"离线 "-1"未知
        /// </summary>
        public string NetworkStatus { get; set; }

        public GetLineStatusResponse CurrentNetworkStatus { get; set; }

        /// <summary>
        /// 当前线路(host:port)
        /// </summary>
        public string CurrentNetworkLine { get; set; }

        /// <summary>
        /// 线路号→host:port
        /// </summary>
        public Dictionary<int, string> HostList { get; set; } = new Dictionary<int, string>();

        /// <summary>
        /// 线路号→线路(旧网络层 NetworkWrapper 用),由 HostList 得出
        /// </summary>
        public Dictionary<int, PingStruct> map => HostList.ToDictionary(t => t.Key, t => new PingStruct { Name = "线路" + t.Key, HostNameOrAddress = t.Value, Timeout = Timeout });

        /// <summary>
        /// 切换线路(旧线路检查 NetworkJudge 用):重查全部线路,当前线路改为第一条通的
        /// </summary>
        public void SwitchLine() => NetworkService.GetAllLineStatus();

        public bool LanStatus { get; set; }

        public int Timeout { get; set; }

        public int Latency { get; set; }

        public int Countout { get; set; }

        public bool NetworkJudging { get; set; }

        public int CurrentStable { get; set; }

        public int CacheStable { get; set; }

        public int PollingCount { get; set; }

        public bool Fluctuating { get; set; }

        public string CacheErrStable { get; set; } = "";

        public Stack<string> UrlStack { get; set; } = new Stack<string>();
        #endregion

        #region 主副收银机
        public bool IsMainPos { get; set; }

        public string PosCashierRole { get; set; }

        public int PosCashierMode { get; set; }

        public string MainPosIp { get; set; }

        public int MainPosHttpPort { get; set; }

        public int MainPosSocketPort { get; set; }
        #endregion

        #region 配置版本
        public string DeviceVersion { get; set; }

        public string SettingsVersion { get; set; }

        public string ThemeSettingsVersion { get; set; }

        public string BillRemarkVersion { get; set; }

        public string SingleProductRemarkVersion { get; set; }
        #endregion

        public string ChangeDutyCode { get; set; }

        public Cacher Cacher { get; } = new Cacher();

        /// <summary>
        /// 商品分组树(登录或加载分组后才有)
        /// </summary>
        public GroupTree Group { get; set; }

        public int IsMaintain { get; set; }

        public string PosDataPushType { get; set; }

        public int PosDataPushTypeCount { get; set; }

        public System.Timers.Timer CheckKDStimer { get; set; }

        public System.Timers.Timer CheckUpdatetimer { get; set; }

        public bool KDSIsOpen { get; set; }

        public string KDSJson { get; set; }

        public int FirstState { get; set; }

        public int NextStartState { get; set; }

        public string RestaurantAutoCleanTable { get; set; }

        public string RestaurantTableSuspendNumber { get; set; }

        public string RestaurantTableSuspendTimes { get; set; }

        public string IsCashierOrPrepackaged { get; set; }

        public string IsForcedSuccession { get; set; }
    }
}
