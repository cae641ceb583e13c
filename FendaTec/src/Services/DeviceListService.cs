/*
 * Serves the device list with optional filtering, caching and timing. FuncWithCache starts a
 * stopwatch, hands the request to GetDeviceList and logs the elapsed milliseconds. GetDeviceList
 * reads up to six filter fields from the dynamic request and first tries the device cache. On a
 * miss it loads every device from ILinkMaps and narrows the list with each non-empty filter. It
 * then sorts the list newest first, stores it in the cache and wraps it in a successful
 * ServiceResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Cache;
using FendaTec.Common;
using System.Diagnostics;
using FendaTec.Utils;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Core;
namespace FendaTec.Services
{
    /// <summary>
    /// 设备列表操作服务
    /// </summary>
    [ServiceMapper(Mapper = "getDeviceList")]
    public class DeviceListService : ServiceSupplyLogic
    {
        #region IServiceEvent 成员
        

        /// <summary>
        /// 获取一个设备列表的实例包含缓存
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult FuncWithCache(dynamic obj)
        {
            #region 性能监控
            // The timing covers the whole of GetDeviceList, including a cache hit or a full
            // rebuild.
            Stopwatch watch = new Stopwatch();
            watch.Start();
            #endregion 
            ServiceResult result = new ServiceResult();
            result = GetDeviceList(obj);
            #region 性能监控记录执行时间
            watch.Stop();//记录结束时间
            var span = watch.ElapsedMilliseconds;
            // Elapsed time is logged in milliseconds.
            LogHelper.Info(string.Format(" -------------获取设备列表耗时：{0}",span), "",false);
            #endregion
            return result;
        }
        /// <summary>
        /// 获取设备列表
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public ServiceResult GetDeviceList(dynamic obj)
        {

            // A null field becomes an empty string, and an empty string skips that filter below.
            string devicetype = obj.devicetype ?? "";
            string isopen = obj.isopen ?? "";
            string usescene = obj.usescene ?? "";
            string barcodestyle = obj.barcodestyle ?? "";
            string brand = obj.brand ?? "";
            string autoSync = obj.autoSync ?? "";

            List<DeviceInstance> deviceInfoList = new List<DeviceInstance>();

            // The key is the enum name joined with the request's string form, so requests with the
            // same string form share one cache entry.
            var devicesCache = CacheTypeEnum.DeviceListService.ToString() + obj;
            // The entry is read with "as", so a null result means a miss, and the list is then
            // rebuilt from ILinkMaps.
            ServiceResult cacheARR = RuntimeContext.Instance.Cacher.GetDevicesCache(devicesCache) as ServiceResult;
            if (cacheARR != null)
            {                
                return cacheARR;
            }
            deviceInfoList = RootFac.Root.GetService<ILinkMaps>().GetDeviceList();
            // Both "100" and an empty value mean "all device types". Any other value is a
            // comma-separated set: "1,3" keeps only devices whose devicetype is exactly "1" or
            // "3".
            if (!"100".Equals(devicetype) && !string.IsNullOrEmpty(devicetype))
            {
                // RemoveEmptyEntries drops blanks, so "1,,3" splits into {"1","3"}. A lone ","
                // gives an empty set, and that set then matches no device.
                string[] devicelst = devicetype.Split(new char[] {','},StringSplitOptions.RemoveEmptyEntries);
                deviceInfoList = deviceInfoList.FindAll(i => devicelst.Contains(i.devicetype)).ToList();
            }

            // Each filter runs on the output of the one before it, so the filters combine with
            // AND. Within one filter, the listed values combine with OR.
            if (!string.IsNullOrEmpty(isopen))
            {
                string[] isopenlst = isopen.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceInfoList = deviceInfoList.FindAll(i => isopenlst.Contains(i.isopen)).ToList();
            }

            if (!string.IsNullOrEmpty(usescene))
            {
                string[] usescenelst = usescene.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceInfoList = deviceInfoList.FindAll(i => usescenelst.Contains(i.usescene)).ToList();
            }

            if (!string.IsNullOrEmpty(barcodestyle))
            {
                string[] barcodestylelst = barcodestyle.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceInfoList = deviceInfoList.FindAll(i => barcodestylelst.Contains(i.barcodestyle)).ToList();
            }

            if (!string.IsNullOrEmpty(brand))
            {
                string[] brandlst = brand.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceInfoList = deviceInfoList.FindAll(i => brandlst.Contains(i.brand)).ToList();
            }

            if (!string.IsNullOrEmpty(autoSync))
            {
                string[] autoSyncdlst = autoSync.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                deviceInfoList = deviceInfoList.FindAll(i => autoSyncdlst.Contains(i.autoSync)).ToList();
            }
            // The newest createtime comes first.
            deviceInfoList=deviceInfoList.OrderByDescending(i=>i.createtime).ToList();
            RuntimeContext.Instance.Cacher.SetDevicesCache(devicesCache, deviceInfoList);
            // Callers read the devices from Data.list.
            return new ServiceResult { Data = new { list = deviceInfoList }, IsSuccess = true };
        }

        #endregion
    }
}
