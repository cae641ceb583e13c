/*
 * Registers a long-running listener that reports the number of bills not yet uploaded each time
 * the global bill-change event fires. A count of -1 makes it recount from stored bills for the
 * logged-in user, and any other value is reported as given. The method returns at once, and each
 * later count goes out through the inherited Report.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Common;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "subscribeUnUploadedCount")]
    class SubscribeUnUploadedCount : ServiceSupplyLogic
    {
        [ServiceMethodExecuter(Report = true, Multiple = false, LongRun = true)]
        public ServiceResult Listener()
        {
            var result = new ServiceResult();
            GlobalContext.Instance.BillChanageEvent += count =>
            {
                var serviceResult = new ServiceResult();
                try
                {
                    // For example, an event count of 3 is reported as "3" without any query.
                    if (count == -1)
                    {
                        //防止频繁查询按单号统计数量
                        var unUploadedCount = new BillEntityManager(LoginUserManager.Instance.UserEntity).GetBillCountByStructure();
                        serviceResult.Data = new { count = unUploadedCount.ToString() };
                    }
                    else
                    {
                        serviceResult.Data = new { count = count.ToString() };
                    }
                    serviceResult.IsSuccess = true;
                }
                catch (Exception ex)
                {
                    LogHelper.Error("subscribeUnUploadedCount report:异常", ex);
                    // Failures are still reported, with IsSuccess false and no Data.
                    serviceResult.IsSuccess = false;
                }

                Report(serviceResult);
            };
            // This returned result carries no data, because counts arrive only through Report.
            return result;
        }
    }
}
