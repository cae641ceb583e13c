/*
 * Returns the most recent duty-change record, with its creation time rewritten as yyyy-MM-dd
 * HH:mm:ss. When no record exists, it falls back to this machine's order summary for the current
 * duty-change code and copies its fields into a new record. When that is also missing, it returns
 * an empty record. All three outcomes count as success; only an exception gives a system error.
 */
using System;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Models;
using FendaTec.Models.ChangeDuty;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Dao.DbManagers;
using FendaTec.Utils;
using FendaTec.Common;
using FendaTec.Dao.ChangeDuty;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 获取最近一条交班记录
    /// </summary>
    [ServiceMapper(Mapper = "GetLastDutyRecord")]
    public class GetLastDutyRecordService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            UserEntity user= LoginUserManager.Instance.UserEntity;
            try
            {
                DutyRecordEntity newestDutyRecord = new DutyRecordEntityManager().GetLastDutyRecord();
                // The summary is read before the record is checked, so this query runs even when
                // its result is not used.
                OrderSummaryEntity orderSummary=new OrderSummaryManager().GetOrderSummaryEntity(RuntimeContext.Instance.ChangeDutyCode, "");
                if (newestDutyRecord != null)
                {
                    // creattime is parsed and reformatted so both paths return it in the same
                    // layout.
                    newestDutyRecord.creattime = Convert.ToDateTime(newestDutyRecord.creattime).ToString("yyyy-MM-dd HH:mm:ss");
                    result.Data = newestDutyRecord;
                    result.IsSuccess = true;
                }
                else
                {
                    //没有获取到最近一次交班记录，但是存在改班记录，就用本机单据汇总的改班时间
                    result.Data = new DutyRecordEntity();
                    if (orderSummary != null)
                    {
                        DutyRecordEntity dutyTime = new DutyRecordEntity();
                        dutyTime.id = orderSummary.id;
                        dutyTime.shopcode = orderSummary.shopcode;
                        dutyTime.branchcode = orderSummary.branchcode;
                        // The summary's cashier fields fill the record's user id and full name,
                        // and the branch name comes from the logged-in user.
                        dutyTime.userid = orderSummary.cashierid;
                        dutyTime.creattime = orderSummary.createtime.ToString("yyyy-MM-dd HH:mm:ss");
                        dutyTime.endtime = orderSummary.endtime;
                        dutyTime.fullname = orderSummary.cashiername;
                        dutyTime.branchname = LoginUserManager.Instance.UserEntity.branchname;

                        result.Data = dutyTime;
                    }
                    result.IsSuccess = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetLastDutyRecord err", ex);
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
            }
            return result;
        }
    }
}
