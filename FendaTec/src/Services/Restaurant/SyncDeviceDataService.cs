/*
 * Synchronises POS device data. When the request carries a device code, it saves that device's
 * configuration items as the main POS config through the container's ILinkMaps service, then
 * refreshes the device list from the server. Whether or not a device code was given, it then
 * records today's date on download config entry 6. Exceptions are logged and returned as a
 * failure.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Common;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "syncDeviceData")]
    public class SyncDeviceDataService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                // A missing devicecode becomes an empty string, which skips the config and device
                // sync but still updates the sync date.
                string deviceCode = dyc.devicecode ?? "";
                if (!string.IsNullOrEmpty(deviceCode))
                {
                    //同步pos机配置
                    List<ConfigDataItem> dataItems = new ConfigInfoService().QueryConfigList("", deviceCode);
                    RootFac.Root.GetService<ILinkMaps>().SaveMainPosConfig(dataItems);
                    //从服务器查询pos机
                    new QueryDeviceListService().Fun();

                }
                //更新同步日期
                DataDownloadConfigManager dataDownloadConfigManager = new DataDownloadConfigManager();
                // The same key, 6, is used to read the entry and to save it.
                DataDownloadConfig config = dataDownloadConfigManager.GetDataDownloadConfig(6);
                // ToLongDateString keeps only the date, formatted in the current culture, and
                // drops the time of day.
                dataDownloadConfigManager.SaveOrUpdate(config, DateTime.Now.ToLongDateString(), 6);
                serviceResult.IsSuccess = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("syncDeviceData err", ex, "", false);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "系统异常:" + ex.Message;
            }
            return serviceResult;
        }

    }
}
