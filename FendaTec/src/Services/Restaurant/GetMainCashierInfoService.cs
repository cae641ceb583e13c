/*
 * Describes this main cashier to other clients: shop and branch identity from the logged-in user,
 * HTTP and WebSocket endpoints built from the local IP and configured ports, the device code,
 * current time, program version, online sub-device count and duty code. Any failure while
 * gathering these, such as no logged-in user or an unreadable version, is logged and returned as a
 * failed result with the exception message.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Reflection;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    /// <summary>  
    /// 获取主收银台信息
    /// </summary>  
    [ServiceMapper(Mapper = "getMainCashierInfo")]
    public class GetMainCashierInfoService : ServiceSupplyLogic
    {
        /// <summary>
        /// 执行方法
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public Entity.ServiceResult Fun()
        {
            ServiceResult ret = new ServiceResult();
            try
            {
                var userEntity = LoginUserManager.Instance.UserEntity;
                ret.Data = new
                {
                    shopCode = userEntity.shopcode,
                    shopName = userEntity.shopname,
                    branchName = userEntity.branchname,
                    branchCode = userEntity.branchcode,
                    httpUrl = $"http://{AppContext.Instance.Ip}:{RuntimeContext.Instance.MainPosHttpPort}/mainposapi",
                    sockeUrl = $"ws://{AppContext.Instance.Ip}:{RuntimeContext.Instance.MainPosSocketPort}/mainposwebsocket",
                    uniqueCode = EnvironmentCache.Instance.DeviceUniqueCode,
                    ip = AppContext.Instance.Ip,
                    datetime = DateUtils.TimeString2Long(StringHelper.ToDateTimeStr(DateTime.Now)),
                    version = new System.Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion).ToString(),
                    onlinedevicecount = new DeviceInfoManager().GetOnlineSubDeviceCount().ToString(),
                    duty= RuntimeContext.Instance.ChangeDutyCode
                };
                ret.IsSuccess = true;
                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.Error("getMainCashierInfo err", ex);
                ret.IsSuccess = false;
                ret.ErrorMessge = "系统异常:" + ex.Message;
            }
            return ret;
        }
    }
}
