/*
 * Renames a device in the database and then in the cache, looking it up by the request's
 * devicecode and passing the cashier role along to the cache update. Cache failures reported in
 * the JSON reply are only logged; only a thrown exception makes the result fail.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "updateMainDeputyDeviceInfo")]
    public class UpdateDeviceInfoService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(dynamic dyc)
        {
            ServiceResult rr = new ServiceResult();
            try
            {
                //1. 修改设备名
                DeviceInfoManager deviceMg = new DeviceInfoManager();

                //获取设备Id
                string devicecode = dyc.devicecode;

                //获取设备名称
                string devicename = dyc.devicename;

                //修改数据库设备名
                DeviceInfoEntity deviceInfoEntity = deviceMg.GetDeviceInfoByDevicecode(devicecode);
                // When no device matches, the database is untouched and the cache call below still
                // runs with the name exactly as received, even if it is empty.
                if (deviceInfoEntity != null)
                {
                    if (!string.IsNullOrEmpty(devicename))
                    {
                        deviceInfoEntity.devicename = devicename;
                    }
                    deviceMg.Update(deviceInfoEntity);
                    // Reading the name back means an empty request name sends the stored name to
                    // the cache instead of an empty one.
                    devicename = deviceInfoEntity.devicename;
                }

                //2. 修改缓存里的设备名
                dynamic value = new EvderiaManager().UpdateDeviceInfo(devicecode, devicename, dyc.cashierrole.ToString());

                dynamic devEntity = JsonConvert.DeserializeObject(value.Result);
                // Only a success value that prints as "1" counts as success.
                if (!"1".Equals(devEntity.success.ToString()))
                {
                    LogHelper.Error(string.Format("updateDeviceInfo异常： {0} ", devEntity.errorMsg.ToString()), "【设备信息更新】", false);
                }
                rr.IsSuccess = true;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing field on the dynamic request or reply, ends
                // here.
                LogHelper.Error("queryDeviceList err", ex, "", false);
                rr.IsSuccess = false;
                rr.ErrorMessge = "系统异常:" + ex.Message;
            }
            return rr;
        }

    }
}
