/*
 * Looks up the order summary stored for a shift code taken from a dynamic request and returns that
 * record's shift code and standby cash in the result's Data. An empty code, a lookup that finds
 * nothing and any exception each produce a failure result with errorCode "0". Only a found record
 * gives IsSuccess true and errorCode "1".
 */
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.ChangeDuty;
using FendaTec.Entity;
using FendaTec.Models.ChangeDuty;
using FendaTec.Utils;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.ChangeDutyExpand
{
    [ServiceMapperAttribute(Mapper = "getordersummary")]
    public class GetOrderSummaryService:ServiceSupplyLogic
    {
        private OrderSummaryManager orderSummaryManager = new OrderSummaryManager();

        [ServiceMethodExecuter]
        public ServiceResult GetOrderSummary(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();

            try
            {
                // This is read inside the try, so an exception raised while reading changedutycode is
                // turned into the failure result by the catch below.
                string changedutycode = dyc.changedutycode?.ToString();
                // The ?. above turns a missing changedutycode member into null, so absent and
                // empty codes both stop here.
                if (string.IsNullOrEmpty(changedutycode))
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.ErrorMessge = "班次号有误";
                    serviceResult.errorCode = "0";
                    return serviceResult;
                }

                // A null result is reported as a normal failure with its own message, not as an
                // exception.
                OrderSummaryEntity orderSummaryEntity = orderSummaryManager.GetOrderSummaryEntity(changedutycode);
                if (orderSummaryEntity != null)
                {
                    // Only these two fields go into Data, as an anonymous object, so callers never
                    // see the rest of the entity.
                    serviceResult.Data = new {
                        changedutycode = orderSummaryEntity.changedutycode,
                        standbycash = orderSummaryEntity.standbycash
                    };
                    serviceResult.IsSuccess = true;
                    serviceResult.errorCode = "1";
                    serviceResult.ErrorMessge = "获取备用金成功";
                    return serviceResult;
                }
                else
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.errorCode = "0";
                    serviceResult.ErrorMessge = "未获取到备用金信息";
                    return serviceResult;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and the caller gets only the generic failure message.
                LogHelper.Error("getordersummary异常", ex);
                serviceResult.IsSuccess = false;
                serviceResult.errorCode = "0";
                serviceResult.ErrorMessge = "获取备用金信息异常";
                return serviceResult;
            }
        }
    }
}
