/*
 * Reports how many bills have status cached or failed and the sum of their pay totals, using the
 * logged-in user's bill manager; any exception yields a system error code and no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 获取失败/缓存的单据数量，总和
    /// </summary>
    [ServiceMapper(Mapper = "getCachedAndFailedBill")]
    public class GetCachedAndFailedBillService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetCachedAndFailedBill()
        {
            ServiceResult result = new ServiceResult();
            int count = 0;
            double payTotalSum = 0;
            BillEntityManager man = new BillEntityManager(LoginUserManager.Instance.UserEntity);
            try
            {
                List<string> pramas = new List<string>() { "cached", "failed" };
                count = man.GetBillEntityByStatue(pramas).Count;
                // The status query runs a second time here, so the count and the sum come from
                // separate reads.
                payTotalSum = man.GetBillEntityByStatue(pramas).Sum(m => GetDouble(m.paytotal));

                result.Data = new { count, num = payTotalSum.ToString() };
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("GetCachedAndFailedBill err", ex);
            }
            return result;
        }
        /// <summary>
        /// Unparsable text becomes 0, and each value is rounded to two places before summing:
        /// "12.346" gives 12.35 and "abc" gives 0.
        /// </summary>
        private double GetDouble(string  num)
        {
            double value=0;
            double.TryParse(num,out value);
            return Math.Round(value,2);
        }
    }
}
