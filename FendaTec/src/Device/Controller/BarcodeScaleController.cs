/*
 * Drives a barcode scale through a brand-specific plug-in assembly, reached only by name through
 * DeviceDllServices. SetDevice must succeed first: it loads the plug-in, sets its Quantile and
 * intervaltime properties, connects with the address, port and optional barcode-style details, and
 * only then records the device. CancelSync and SyncCommodity throw until a plug-in is loaded.
 * SyncCommodity can clear the scale first, then forwards the plug-in's progress index to the
 * caller's listener. GetDepNum takes department numbers from the link maps when they know the
 * style, otherwise from BarcodeResolver.
 */
using System;
using System.IO.Ports;
using SqlSugar;

using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Models;
using FendaTec.Actions;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 条码秤控制器
    /// </summary>
    public class BarcodeScaleController : ServiceSupplyLogic, IDeviceProperty
    {
        /// <summary>
        /// Holds the device only after SetDevice has connected successfully.
        /// </summary>
        DeviceInstance _DeviceInfo;
        /// <summary>
        /// Null until SetDevice loads a plug-in; the sync methods check it before any call.
        /// </summary>
        DeviceDllServices _Device; //设备对象
        BarcodeStyleEntity _Style; 
        /// <summary>
        /// 本设备不能改变
        /// </summary>
        public DeviceInstance DeviceInfo
        {
            get { return _DeviceInfo; }
            set { _DeviceInfo = value; }
        }

        #region 构造函数
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public BarcodeScaleController()
        {
        }
        #endregion

        #region IDeviceProperty 接口实现
        public bool SetDevice(DeviceInstance device)
        {
            #region 加载设备
            //打开类库
            var instance = DeviceLoadUtils.CreateInstance("Device." + device.brand + "Dll.dll", "Device." + device.brand + "Dll." + device.brand);
            // A null instance means the brand's plug-in could not be created; the failure is
            // logged and no state is changed.
            if (instance == null) { LogHelper.Info("SetDevice 组件不存在", ""); return false; }
            _Device = new DeviceDllServices(instance);
            // Properties are set by name before connecting; if the plug-in has no property of that
            // name, SetValue does nothing.
            _Device.SetValue("Quantile", device.quantile, null);
            _Device.SetValue("intervaltime", Convert.ToInt32(device.intervaltime), null);
            #endregion

            //连接设备
            bool ret = false;
            // Without a barcode style, the department and style arguments are passed as null.
            if (string.IsNullOrEmpty(device.barcodestyle))
            {
                // These two brands take a fifth argument (null here, device.brandtype below) and
                // other plug-ins take four; the count must match the plug-in's SetDevice, since
                // the call is a reflection invoke.
                if (device.brand == "ACS_TM_TOLEDO" || device.brand == "ACS_TM_weltedor")
                {
                    // Operation returns null when the plug-in has no such method, and unboxing
                    // that null to bool throws.
                    ret = (bool)_Device.Operation("SetDevice", new object[] { device.ipaddress, null, null, device.portnum, null });
                }
                else
                {
                    ret = (bool)_Device.Operation("SetDevice", new object[] { device.ipaddress, null, null, device.portnum });
                }

            }
            else
            {
                if (device.brand == "ACS_TM_TOLEDO" || device.brand == "ACS_TM_weltedor")
                {
                    // Substring(4) drops the style's first four characters, e.g. "0123456" passes
                    // "456". It throws when the style is shorter than four characters.
                    ret = (bool)_Device.Operation("SetDevice", new object[] { device.ipaddress, GetDepNum(device.barcodestyle), device.barcodestyle.Substring(4), device.portnum, device.brandtype });
                }
                else
                {
                    ret = (bool)_Device.Operation("SetDevice", new object[] { device.ipaddress, GetDepNum(device.barcodestyle), device.barcodestyle.Substring(4), device.portnum });
                }
            }
            // A failed connection leaves any previously recorded device in place.
            if (ret)
            {
                DeviceInfo = device;
            }
            return ret;
        }
        /// <summary>
        /// 重要
        /// 注意  切勿重写
        /// </summary>
        /// <returns></returns>
        public bool CloseDevice()
        {
            // No plug-in call is made; closing always reports success.
            return true;
        }
        /// <summary>
        /// 重要
        /// 自检
        /// </summary>
        public void TestDevice()
        {
        }
        /// <summary>
        /// 取消下载
        /// </summary>
        public void CancelSync()
        {
            // The cancel request is forwarded by reflection with no arguments.
            if (_Device == null) { throw new Exception("设备不存在或未设置设备"); }
            _Device.Operation("CancelSync", new object[] { });
        }
        /// <summary>
        /// 同步商品
        /// </summary>
        /// <param name="obj">商品列表</param>
        /// <param name="token">取消标记</param>
        /// <param name="clean">是否清空已有的商品</param>
        /// <param name="listener">下载进度监听</param>
        /// <param name="brand">品牌 Toledo</param>
        /// <returns></returns>
        public bool SyncCommodity(object obj,System.Threading.CancellationToken token, int clean, Action<int> listener, string brand="")
        {
            if (_Device == null) { throw new Exception("设备不存在或未设置设备"); }
            // Only clean == 1 clears existing items, and the clear runs before the listener is
            // attached and before the sync.
            if (clean == 1)
            {
                _Device.Operation("ClearCommodity", new object[] { token });
            }
            // The progress callback is installed as the plug-in's ProcessListener property. A
            // plug-in without that property gets nothing, and the listener is never called.
            _Device.SetValue("ProcessListener", new Action<object>(i =>
            {
                // The plug-in's progress object goes through a JSON round trip so its index and
                // total can be read without knowing its type. The plug-ins name them differently:
                // current/total, msg/data, success/total or CurrentIndex/TotalNum.
                dynamic d = Newtonsoft.Json.JsonConvert.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(i));
                // ?? takes the first name present, e.g. {current:3, total:10} gives index 3.
                int index = d.index ?? d.current ?? d.msg ?? d.success ?? d.CurrentIndex;
                // total is read, but only index reaches the listener.
                int total = d.total ?? d.data ?? d.TotalNum;
                if (listener != null)
                {
                    listener(index);
                }
            }), null);


            // The plug-in's own bool is the result; the empty callback passed here means progress
            // arrives only through ProcessListener.
            return (bool)_Device.Operation("SyncCommodity", new object[] { obj, token, new Action<object>(i =>
            {

            }) });
        }
        /// <summary>
        /// Looks up the style in the link maps first; otherwise BarcodeResolver parses the string,
        /// given as both of its arguments.
        /// </summary>
        string GetDepNum(string barcode)
        {
            if (RootFac.Root.GetService<ILinkMaps>().HasBarcodeStyle(barcode))
            {
                return RootFac.Root.GetService<ILinkMaps>().GetBarcodeStyle(barcode).departmentnum;
            }
            else
            {
                return BarcodeResolver.Resolvestyle(barcode, barcode).departmentnum;
            }
        }
        public bool IsSortSync()
        {
            // Plug-ins without IsSortSync report false; SetDevice must have loaded a plug-in
            // first.
            if (_Device.HasMethod("IsSortSync"))
            {
              return (bool)_Device.Operation("IsSortSync", null);
            }
            return false;
        }
        #endregion
    }
}
