/*
 * Picks the device for data recovery. It asks GetMainPosDeviceListService for the main POS
 * devices, takes the one with the latest updatetime and returns its uniquecode. The result is a
 * success even when no device or no code is found; Data then stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 获取数据恢复设备
    /// </summary>
    [ServiceMapper(Mapper = "getDataRecoveryDevice")]
    public class GetDataRecoveryDeviceService : ServiceSupplyLogic
    {
        /// <summary>
        /// 方法执行
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult Fun()
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                ServiceResult serviceResult1 = new GetMainPosDeviceListService().Fun();

                if (serviceResult1.IsSuccess && serviceResult1.Data != null)
                {
                    // Data is round-tripped through JSON so that whatever shape the list service
                    // returned is mapped onto MainPosDeviceModel by matching property names.
                    var mainlist = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MainPosDeviceModel>>(Newtonsoft.Json.JsonConvert.SerializeObject(serviceResult1.Data));
                    // updatetime is a string, so the latest device is chosen by text order, which
                    // matches time order only for fixed-width timestamps.
                    var datalist = mainlist.OrderByDescending(t => t.updatetime).FirstOrDefault();
                    if (datalist != null && !string.IsNullOrEmpty(datalist.uniquecode))
                    {
                        serviceResult.Data = new { uniquecode = datalist.uniquecode };
                    }
                }
                serviceResult.IsSuccess = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("getDataRecoveryDevice err", ex);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "系统异常:" + ex.Message;
            }
            return serviceResult;
        }
    }

    public class MainPosDeviceModel
    {
        public string uniquecode { set; get; }
        public string updatetime { set; get; }
    }

}
