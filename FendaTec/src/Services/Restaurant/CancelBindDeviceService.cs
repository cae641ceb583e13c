/*
 * Handles a device unbind request. A logout request only marks the stored device offline and
 * notifies it. Any other request unbinds the device, deletes its local record and reports the
 * change to a remote service.
 */
using System;
using FendaTec.Actions;
using System.Web;
using FendaTec.Entity;
using FendaTec.Common;
using FendaTec.Models.Restaurant;
using Newtonsoft.Json;
using FendaTec.Utils;
using FendaTec.Services.Restaurant;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Dao.Restaurant;
using FendaTec.Bizlogic;
using static FendaTec.Services.HttpListener.WebSocketServerHost;
namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "cancelBindDevice")]
    public class CancelBindDeviceService : ServiceSupplyLogic
    {
        /// <param name="dyc">
        /// {"devicecode":"","islogout":"1"}
        /// </param>
        [ServiceMethodExecuter]
        public ServiceResult Fun(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            DeviceInfoManager deviceinfoManager = new DeviceInfoManager();
            try
            {
                // A missing devicecode or islogout becomes an empty string, so a request without
                // islogout takes the unbind branch.
                string devicecode = dyc.devicecode ?? "";
                string islogout = dyc.islogout ?? "";
                DeviceInfoEntity info = deviceinfoManager.GetDeviceInfoByDevicecode(devicecode);
                // An unknown device code is not an error: the method skips both branches and
                // reports success without changing anything.
                if(info != null)
                {
                    if(islogout == "1")//退出登录
                    {
                        // Logout keeps the device record, setting status "0" and stamping both the
                        // update and heartbeat times with the current time.
                        info.status = "0";
                        info.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                        info.beattime = StringHelper.ToDateTimeStr(DateTime.Now);
                        deviceinfoManager.Update(info);
                        new MainPosEcho().Logout(info.clientip);
                        serviceResult.IsSuccess = true;
                        return serviceResult;
                    }
                    else
                    {
                        // The device at the stored client IP is told of the unbind first, and then
                        // its local record is deleted.
                        new MainPosEcho().CancelBind(info.clientip);
                        deviceinfoManager.DelDeviceInfo(devicecode);
                        // This blocks on the remote update through .Result. A response whose
                        // success is not "1" is only logged, and the method still reports success.
                        dynamic res = JsonConvert.DeserializeObject(new EvderiaManager().UpdateDeviceInfo(devicecode, info.devicename, ("0")).Result);
                        if (!"1".Equals(res.success.ToString())) {
                            LogHelper.Error(string.Format("updateDeviceInfo异常： {0} ", res.errorMsg.ToString()), "【设备信息更新】");
                        }
                    }
                }

                serviceResult.IsSuccess = true;
                return serviceResult;
            }
            catch (Exception ex)
            {
                LogHelper.Error("canceBindDevice err", ex);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "系统异常:" + ex.Message;
            }
            return serviceResult;
        }
    }
}
