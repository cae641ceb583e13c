/*
 * Fetches the main POS device list through EvderiaManager, parses the returned JSON text as a
 * dynamic object, and passes its data.list node to the caller inside a ServiceResult registered as
 * queryMainPosDeviceList. Any exception during the call or the parsing is logged and turned into a
 * failed result that carries the exception message.
 */
using System;
using FendaTec.Actions;
using FendaTec.Manager;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Utils;
using FendaTec.Services.Restaurant.Request;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 查询主收银设备列表
    /// </summary>
    [ServiceMapper(Mapper = "queryMainPosDeviceList")]
    public class GetMainPosDeviceListService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun()
        {
            ServiceResult result = new ServiceResult();

            try
            {
                //判断返回值是否成功
                dynamic restoMap = Newtonsoft.Json.JsonConvert.DeserializeObject(
                    new EvderiaManager().QueryMainPosHistoryDeviceList().Result
                    );
                // The success flag is compared as text against "1". Any other value only writes
                // errorMsg to the log and does not change the outcome below.
                if (!"1".Equals(restoMap.success.ToString()))
                {
                    LogHelper.Error(string.Format("queryMainPosDeviceList异常： {0} ", restoMap.errorMsg.ToString()), "【设备列表查询】");
                }
                if (restoMap != null && restoMap.data != null)
                {
                    result.Data = restoMap.data.list;
                }
                result.IsSuccess = true;

            }
            catch (Exception ex)
            {
                LogHelper.Error("queryMainPosDeviceList err", ex);

                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }

            return result;
        }
    }
}
