/*
 * Builds the device list for the queryMainDeputyDeviceList call. It merges the remote device list
 * from EvderiaManager into the locally stored device records, matching them by uniquecode. Names
 * are refreshed, and the local rows are saved and returned. Failures are logged and reported in a
 * failed ServiceResult.
 */
using FendaTec.Actions;
using FendaTec.Services.HttpListener;
using FendaTec.Core;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 查询设备列表
    /// </summary>
    [ServiceMapper(Mapper = "queryMainDeputyDeviceList")]
    public class QueryDeviceListService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult Fun()
        {
            var result = new ServiceResult();
            try
            {
                WebSocketServerHost.UpdateDeviceInfo();
                List<DeviceInfoEntity> DeviceList = new List<DeviceInfoEntity>();
                // The remote query is waited on synchronously through Result.
                var res = new EvderiaManager().GetMainDeputyDeviceList().Result;

                dynamic resultFromServer = JsonConvert.DeserializeObject(res);
                // A success flag other than "1" is only logged, and any data that is present is
                // still used.
                if (!"1".Equals(resultFromServer.success.ToString()))
                {
                    LogHelper.Error(string.Format("queryMainPosDeviceList异常： {0} ", resultFromServer.errorMsg.ToString()), "【设备列表查询】", false);
                }
                if (resultFromServer != null && resultFromServer.data != null)
                {
                    // Only data.list is read; it is turned back into text and parsed into typed
                    // entities.
                    DeviceList = JsonConvert.DeserializeObject<List<DeviceInfoEntity>>(resultFromServer.data.list.ToString());
                }
                DeviceInfoManager deviceInfoManager = new DeviceInfoManager();
                var deviceinfolist = deviceInfoManager.GetDataList();
                // If the remote list is empty, local rows are returned as they are and nothing is
                // written back.
                if (DeviceList.Count > 0)
                {
                    foreach (DeviceInfoEntity device in deviceinfolist)
                    {
                        // If codes repeat remotely, the first matching entry is used.
                        DeviceInfoEntity deviceInfo = DeviceList.FirstOrDefault(t => t.uniquecode == device.uniquecode);
                        if (deviceInfo != null && !string.IsNullOrEmpty(deviceInfo.devicename) && deviceInfo.devicename != device.devicename)
                        {
                            device.devicename = deviceInfo.devicename;
                        }
                        // Every local row gets this, even one without a remote match.
                        device.devicecode = device.uniquecode;
                        // Applies only to this machine's own record when the remote entry has
                        // cashier role "1" and a blank name, so the local name is pushed out.
                        if (deviceInfo != null && deviceInfo.cashierrole == "1" && string.IsNullOrEmpty(deviceInfo.devicename) && deviceInfo.uniquecode == EnvironmentCache.Instance.DeviceUniqueCode)
                        {
                            //未设置设备名称的主设备，给主设备设置名称
                            var updateResult = new UpdateDeviceInfoService().Fun(new { devicecode = deviceInfo.uniquecode, devicename = device.devicename, cashierrole = "1" });
                        }
                    }
                    // Saves all rows together, including the devicecode changes.
                    deviceInfoManager.Update(deviceinfolist);
                }

                result.Data = new { list = deviceinfolist };
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {

                LogHelper.Error("queryDeviceList err", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }

            return result;
        }
    }
}
