/*
 * Configures a networked device connection and then either pushes a barcode style to it or syncs a
 * commodity list to it. SetDevice stores the address, port and type name, then hands off to
 * SetBarcodestyle. SetBarcodestyle resolves the style through BarcodeResolve and sends it with a
 * throwaway ToledoUtils. SyncCommodity keeps its ToledoUtils in a field for the length of the run,
 * so CancelSync can reach it. The one-shot clear flag set by ClearCommodity is consumed by the
 * next sync. SetDevice must be called before either operation, or they throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Threading;

namespace Device.ACS_TM_TOLEDODll
{
    /// <summary>
    /// 提供收银生鲜秤通用接口
    /// </summary>
    public class ACS_TM_TOLEDO
    {
        #region 字段
        /// <summary>
        /// Non-null only while SyncCommodity runs; the finally block clears it, so CancelSync
        /// outside a sync does nothing.
        /// </summary>
        private ToledoUtils toledoUtils;//业务逻辑处理

        /// <summary>
        /// Copied into the helper's ClearData by the next SyncCommodity and reset in its finally
        /// block whatever the outcome.
        /// </summary>
        private bool clearcommodity = false;

        #region 外部参数

        private int portnum = 3001;
        private string departmentnum = "21";
        private string barcodestyle = "W500E520C100";
        private string typeName = "bPlus";
        /// <summary>
        /// 下发数据间隔
        /// </summary>
        private int _intervaltime = 100;//默认100ms
        /// <summary>
        /// Stays null until SetDevice or SetIpaddress assigns it; SetBarcodestyle and SyncCommodity
        /// test this null to detect an uninitialised device.
        /// </summary>
        private IPAddress ipaddress;
        #endregion

        #region 回调事件
        /// <summary>
        /// 进度条监听
        /// </summary>
        private Action<object> _ProcessListener;
        #endregion
        #endregion

        #region 公共方法

        /// <summary>
        /// 设备设置
        /// </summary>
        /// <param name="ipadress">服务器IP地址</param>
        /// <param name="department">设备门店号</param>
        /// <param name="portnum">端口号tcp(默认端口3001)</param>
        /// <param name="typeName">枚举名词</param>
        /// <returns>是否设置成功</returns>
        public virtual bool SetDevice(string ipadress, string department, string barcodestyle, string portnum, string typeName)
        {
            // An empty port or type name keeps the current value (3001 and "bPlus" by default); a
            // non-numeric port makes int.Parse throw before anything else is set.
            if (!string.IsNullOrEmpty(portnum))
                this.portnum = int.Parse(portnum);
            if (!string.IsNullOrEmpty(typeName))
                this.typeName = typeName;
            // IPAddress.Parse throws on a null or malformed address, leaving any port and type
            // changes above already applied.
            ipaddress = IPAddress.Parse(ipadress);
            return SetBarcodestyle(barcodestyle, department);
        }

        /// <summary>
        /// 设置连接的服务器以及设备的门店号和条码类型
        /// </summary>

        public bool SetBarcodestyle(string barcodestyle, string department)
        {
            if (ipaddress == null)
                throw new Exception("请先初始化设备，先调用SetDevice方法");
            // An empty department keeps the previous number, "21" by default.
            if (!string.IsNullOrEmpty(department))
                departmentnum = department;
            // Only exact BarcodeStyleEnums member names pass; any other name returns false without
            // contacting the device and leaves barcodestyle unchanged.
            if (Enum.GetNames(typeof(BarcodeStyleEnums)).ToList().Contains(barcodestyle))
            {
                // A fresh GUID serves as both the job id and the name of its working folder under
                // the system temp path, so repeated jobs never share a directory.
                string jobGuid = Guid.NewGuid().ToString();
                string tempPath = Path.Combine(Path.GetTempPath(), jobGuid);
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                // Kept local rather than in toledoUtils, so CancelSync cannot interrupt this
                // operation.
                ToledoUtils utils = new ToledoUtils(ipaddress.ToString(), portnum.ToString(), tempPath, jobGuid,
                    typeName);
                var barcodeentity = new BarcodeResolve().Resolvestyle(barcodestyle);
                // Parts the style does not define are sent as "0"; "W500E520C100" sets no weight
                // or count, so both go out as "0".
                var amount = string.IsNullOrEmpty(barcodeentity.amount) ? "0" : barcodeentity.amount;
                var weight = string.IsNullOrEmpty(barcodeentity.weight) ? "0" : barcodeentity.weight;
                var count = string.IsNullOrEmpty(barcodeentity.count) ? "0" : barcodeentity.count;
                // The department number is prefixed to the resolved pattern, giving "21" +
                // "AAAAABBBBBC" for the default style.
                utils.ChangeBarcodeStyle(departmentnum + barcodeentity.barcode, amount, weight, count);
                // Recorded only after ChangeBarcodeStyle returns without throwing.
                this.barcodestyle = barcodestyle;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 清除缓存数据
        /// </summary>
        /// <param name="token">结束任务</param>
        public void ClearCommodity(CancellationToken token)
        {
            clearcommodity = true;
        }

        /// <summary>
        /// 取消设备任务
        /// </summary>
        /// <returns></returns>
        public bool CancelSync()
        {
            // Reaches the helper only during a running sync, and reports true either way.
            if (toledoUtils != null)
            {
                toledoUtils.CancelTask();
            }
            return true;
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="obj">实例化数据列表(CommodityEntity)</param>
        /// <param name="token">结束任务</param>
        /// <param name="fail">返回执行失败的商品(有接口返回导致商品无法添加)</param>
        /// <returns>同步是否成功</returns>
        public virtual bool SyncCommodity(object obj, CancellationToken token, Action<object> fail)
        {
            if (ipaddress == null)
                throw new Exception("请先初始化设备，先调用SetDevice方法");
            // obj is bound at run time and must offer ToObject<List<CommodityEntity>>(); failures
            // here happen before the try block, so the clear flag stays set.
            List<CommodityEntity> ls = ((dynamic)obj).ToObject<List<CommodityEntity>>();
            try
            {
                string jobGuid = Guid.NewGuid().ToString();
                string tempPath = Path.Combine(Path.GetTempPath(), jobGuid);
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                toledoUtils = new ToledoUtils(ipaddress.ToString(), portnum.ToString(), tempPath, jobGuid,
                    typeName);//新建任务
                // Copied before the data is built, so the clear request applies to this job only.
                toledoUtils.ClearData = clearcommodity;//是否删除原先的数据
                toledoUtils.BuildData();//新建数据
                toledoUtils.BuildTask();//新建任务
                toledoUtils.AddData(ls, fail);
                // Cancellation is checked once, after data is added and before files are sent; a
                // cancelled run returns true without sending.
                if (token.IsCancellationRequested) return true;
                toledoUtils.ExecuteTaskInFile(false);//下发文件
                // Success depends on QueryTask reporting the sent task as done.
                if (toledoUtils.QueryTask())
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success, failure and cancellation, so one attempt consumes the clear
                // request and leaves nothing for CancelSync.
                clearcommodity = false;
                if (toledoUtils != null)
                {
                    toledoUtils = null;
                }
            }
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// Getters are public but setters protected, so only subclasses can change these settings
        /// without going through SetDevice.
        /// </summary>
        public IPAddress GetIpaddress()
        {
            return ipaddress;
        }

        protected void SetIpaddress(IPAddress value)
        {
            ipaddress = value;
        }

        public int GetPortnum()
        {
            return portnum;
        }

        protected void SetPortnum(int value)
        {
            portnum = value;
        }

        public string GetDepartmentnum()
        {
            return departmentnum;
        }

        protected void SetDepartmentnum(string value)
        {
            departmentnum = value;
        }

        public string GetBarcodestyle()
        {
            return barcodestyle;
        }

        #endregion

        #region 回调事件
        public Action<object> ProcessListener
        {
            get { return _ProcessListener; }
            set { _ProcessListener = value; }
        }

        public int intervaltime
        {
            get { return _intervaltime; }
            set { _intervaltime = value; }
        }

        #endregion
    }
}
