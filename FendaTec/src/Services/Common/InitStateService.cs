/*
 * Counts the current user's bills whose status is "cached" or "failed" and returns the count as
 * the string billCount.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    [ServiceMapper(Mapper="initState")]
    public class InitStateService
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun()
        {
            ServiceResult serviceResult = new ServiceResult();

            // The manager is built outside the try, so an exception from its constructor is not
            // caught here.
            BillEntityManager billEntityManager = new BillEntityManager(LoginUserManager.Instance.UserEntity);
            try
            {
                List<BillEntity> unlist = billEntityManager.GetBillEntityByStatue2(new List<string>() { "cached", "failed" }, true);
                // If the query returns null, billCount is null rather than "0".
                var result = new
                {
                    billCount = unlist?.Count.ToString(),
                };
                if (unlist?.Count > 0)
                {
                    // Logging happens only when there is at least one such bill.
                    LogHelper.Info(string.Format("获取未上传订单的数量{0}", unlist?.Count), "initState");
                }
                serviceResult.Data = result;
                serviceResult.IsSuccess = true;
            }
            catch (Exception e)
            {
                // On failure no data is set, so the caller gets neither billCount nor a message.
                LogHelper.Error("subscribeUnUploadedCount:异常", e);
                serviceResult.IsSuccess = false;
            }

            return serviceResult;
        }

    }
}
