/*
 * Records the standby cash for a shift. It reads changedutycode and standbycash from the dynamic
 * request, then either inserts a new order summary for the shift or updates the standby cash of
 * the existing one. A new record takes shop, branch and cashier details from the logged-in user,
 * starts with zero totals and has status "2", which is the state UpdateOrderSummary needs before
 * it closes the shift. The row count returned by the write decides success. Validation failures, a
 * zero count and exceptions inside the try each return errorCode "0".
 */
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.ChangeDuty;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models.ChangeDuty;
using FendaTec.Models;
using FendaTec.Utils;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.ChangeDutyExpand
{
    [ServiceMapperAttribute(Mapper = "saveordersummary")]
    public class SaveOrderSummaryService:ServiceSupplyLogic
    {
        private OrderSummaryManager orderSummaryManager = new OrderSummaryManager();

        [ServiceMethodExecuter]
        public ServiceResult SaveOrderSummary(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            // These two reads run before the try, so an exception raised while reading them is not
            // turned into a result by the catch below.
            string changedutycode = dyc.changedutycode.ToString();
            string standbycash = dyc.standbycash.ToString();

            try
            {
                if (string.IsNullOrEmpty(changedutycode))
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.ErrorMessge = "班次号有误";
                    serviceResult.errorCode = "0";
                    return serviceResult;
                }

                // A value that is present but not numeric passes this check; only null or empty is
                // rejected.
                if (string.IsNullOrEmpty(standbycash))
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.ErrorMessge = "备用金有误";
                    serviceResult.errorCode = "0";
                    return serviceResult;
                }

                OrderSummaryEntity orderSummaryEntity = orderSummaryManager.GetOrderSummaryEntity(changedutycode);
                // The user is dereferenced only in the insert branch, so updating an existing
                // record does not read any user fields.
                UserEntity user = LoginUserManager.Instance.UserEntity;
                // starttime gets this formatted string, while createtime gets a separate
                // DateTime.Now value, so the two can differ by the time between the calls.
                String createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                int rowsWritten = 0;
                if (orderSummaryEntity == null)
                {
                    OrderSummaryEntity model = new OrderSummaryEntity();
                    model.changedutycode = changedutycode;
                    model.shopcode = user.shopcode;
                    model.branchcode = user.branchcode;
                    model.cashierid = user.userid;
                    model.cashiername = user.fullname;
                    model.starttime = createDate;
                    // Totals and order counts start at "0" for a new shift record.
                    model.saletotal = "0";
                    model.ordernums = "0";
                    model.returntotal = "0";
                    model.returnordernums = "0";
                    // Status "2" marks the shift as open, which is the value UpdateOrderSummary
                    // checks before it closes the shift.
                    model.status = "2";
                    model.createtime = DateTime.Now;
                    model.standbycash = standbycash;
                    rowsWritten = orderSummaryManager.InsertOrderSummaryEntity(model);
                }
                else
                {
                    // Only standbycash changes on an existing record. Status and times are kept,
                    // so saving again after the shift is closed leaves status "1".
                    orderSummaryEntity.standbycash = standbycash;
                    rowsWritten = orderSummaryManager.UpdateOrderSummaryEntity(orderSummaryEntity);
                }
                
                // rowsWritten is the number of rows written. 0 is reported as a failed save.
                if (rowsWritten > 0)
                {
                    serviceResult.IsSuccess = true;
                    serviceResult.errorCode = "1";
                    serviceResult.ErrorMessge = "保存备用金成功";
                    return serviceResult;
                }
                else
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.errorCode = "0";
                    serviceResult.ErrorMessge = "保存备用金失败";
                    return serviceResult;
                }
            }
            catch (Exception ex)
            {
                // The try covers both the lookup and the write, so a failing manager call ends
                // here with errorCode "0".
                LogHelper.Error("saveordersummary异常", ex);
                serviceResult.IsSuccess = false;
                serviceResult.errorCode = "0";
                serviceResult.ErrorMessge = "保存备用金异常";
                return serviceResult;
            }
        }

    }
}
