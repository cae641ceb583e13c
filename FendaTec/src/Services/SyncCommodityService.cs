/*
 * Accepts a request to push commodity PLU records to barcode scales: it parses the clean mode, can
 * reject duplicate PLU entries, and checks device connections before sending. Sending runs on a
 * background task, so the method returns success as soon as those checks pass, and progress
 * reaches the caller through Report.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Device.Controller;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "syncToBarcodeScale")]
    public class SyncCommodityService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter(Report = true, ReportRegistrationOption = ReportRegistrationOption.Once)]
        public ServiceResult SyncCommodity(dynamic obj)
        {
            #region 参数初始化
            var plus = obj.pluMessageEntityList;
            List<SyncToScaleDeviceRequest> list = (obj.guid).ToObject<List<SyncToScaleDeviceRequest>>();
            string clean = obj.clean;
            string checkplu = obj.checkplu;
            Action<SyncToScaleResponse> callback = (item) => Report(item);
            int cleanMode;
            // A clean value that is not an integer ends the call with a bare failure, carrying no
            // error code or message.
            if (!int.TryParse(clean, out cleanMode))
            {
                return new ServiceResult
                {
                    IsSuccess = false,
                };
            }
            #endregion
            var syncCommodityUtils = new SyncCommodityUtils();
            // The duplicate check runs only when checkplu is exactly "1".
            if ("1".Equals(checkplu))
            {
                List<PluMessageEntity> pluMessageEntities = plus.ToObject<List<PluMessageEntity>>();
                var repeatMessage = syncCommodityUtils.CheckRepeat(pluMessageEntities);
                if (!string.IsNullOrEmpty(repeatMessage))
                {
                    return new ServiceResult() { errorCode = ErrorCode.SyncPluRepeat.GetHashCode().ToString(), IsSuccess = false, ErrorMessge = repeatMessage };
                }
            }

            // 判断设备连接情况
            ServiceResult serviceResult = syncCommodityUtils.CheckDevice(list);
            if (!serviceResult.IsSuccess)
            {
                return serviceResult;
            }
            // 开始发送
            Task.Factory.StartNew(() => new SyncCommodityUtils().SyncCommoditySort(plus, (List<List<BarcodeScaleController>>)serviceResult.Data, cleanMode, callback, Token));
            return new ServiceResult
            {
                Data = new object(),
                IsSuccess = true,
            };
        }
    }
}
