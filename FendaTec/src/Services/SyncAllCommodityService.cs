/*
 * Handles the "syncToBarcodeScaleSelectAll" call, which pushes the full weighed-commodity list to
 * a set of barcode scales. It checks and converts the request fields, loads the commodities for
 * the user level, keyword and category, and optionally rejects duplicate PLUs. It then has
 * SyncCommodityUtils check the target devices. Only after every check passes does it start the
 * sync on a background task and return success at once. Progress arrives later through Report,
 * with registration set to Once.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Config;
using FendaTec.Entity;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Models;
using System.Threading.Tasks;
using FendaTec.Core.InterFaces;
using FendaTec.Device.Controller;

namespace FendaTec.Services
{
    /// <summary> 
    /// 全量商品同步
    /// </summary>
    [ServiceMapper(Mapper = "syncToBarcodeScaleSelectAll")]
    class SyncAllCommodityService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter(Report = true, ReportRegistrationOption = ReportRegistrationOption.Once)]
        public ServiceResult SyncAllCommodity(dynamic obj)
        {
            // The guid field carries a list of device requests here, not a single id; it is later
            // handed to CheckDevice.
            List<SyncToScaleDeviceRequest> reqDt = obj.guid.ToObject<List<SyncToScaleDeviceRequest>>();
            string clean = (string)obj.clean;
            string userLevel = (string)obj.level;
            string keyword = (string)obj.keyword;
            string categoryCode = (string)obj.categorycode;
            string checkplu = (string)obj.checkplu;

            // Both clean and level must parse as integers. For example, clean "abc" returns a
            // failed result before any data is queried.
            int cleanPlu;
            if (!int.TryParse(clean, out cleanPlu))
            {
                return new ServiceResult() { IsSuccess = false };
            }

            int ULevel;
            if (!int.TryParse(userLevel, out ULevel))
            {
                return new ServiceResult() { IsSuccess = false };
            }

            // The final null argument leaves that filter unset. The query returns every matching
            // item in one list, without paging.
            List<PluMessageEntity> SPUList = new SPUManager(LoginUserManager.Instance.UserEntity).GetWeightCommodityWithNoPage(ULevel, keyword, categoryCode, null);
            //查询为空，则不可提交
            if (SPUList.Count == 0)
            {
                // The error code is the enum's hash code as a string, which for an int-based enum
                // is its numeric value.
                return new ServiceResult
                {
                    errorCode = ErrorCode.SyncNoCommodity.GetHashCode().ToString(),
                    IsSuccess = false,
                    ErrorMessge = "同步失败，未查询到商品！"
                };
            }

            var syncControllerUtile = new SyncCommodityUtils();

            // The duplicate-PLU check runs only when checkplu is exactly "1". Any other value,
            // including null, skips it.
            if ("1".Equals(checkplu))
            {
                //检查plu重复 是否同步
                var result_repeat = syncControllerUtile.CheckRepeat(SPUList);
                // CheckRepeat returns a non-empty message when it finds duplicates, and that
                // message becomes the error text.
                if(!string.IsNullOrEmpty(result_repeat))
                {
                    return new ServiceResult
                    {
                        errorCode = ErrorCode.SyncPluRepeat.GetHashCode().ToString(),
                        IsSuccess = false,
                        ErrorMessge = result_repeat
                    };
                }
            }
            
            // Wraps Report so the background sync can push each SyncToScaleResponse back to the
            // caller after this method has returned.
            Action<SyncToScaleResponse> backResult = i =>
           {
               Report(i);
           };
            // Round-trips the entities through JSON to get a dynamic JSON object, which is the
            // form SyncCommoditySort takes.
            dynamic jsonStr = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(SPUList));

            // On success, CheckDeviceResp.Data holds the devices grouped as lists of
            // BarcodeScaleControllers. That grouping is cast and passed to the sync.
            var CheckDeviceResp = syncControllerUtile.CheckDevice(reqDt);

            if (!CheckDeviceResp.IsSuccess)
            {
                // A failed device check is returned unchanged, so its own error code and message
                // reach the caller.
                return CheckDeviceResp;
            }

            // The sync is not awaited, so the success below only means the sync was started.
            // Results come through backResult, and Token is passed in so the sync can observe it.
            Task.Factory.StartNew(() =>
            {
                new SyncCommodityUtils().SyncCommoditySort(jsonStr, (List<List<BarcodeScaleController>>)CheckDeviceResp.Data, cleanPlu, backResult, Token, true);
            });

            return new ServiceResult
            {
                Data = new object(),
                IsSuccess = true
            };
        }
    }
}
