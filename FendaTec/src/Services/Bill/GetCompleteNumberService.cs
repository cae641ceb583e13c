/*
 * Counts completed bills between a start and an end time given as text, and returns the count as
 * num. Both times are parsed with a custom date pattern, converted to long values by DateUtils,
 * and passed to the bill manager bound to the logged-in user.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Common;
using FendaTec.Manager;
using FendaTec.Dao;
using FendaTec.Config;
using FendaTec.Utils;
using FendaTec.Models;
using FendaTec.Dao.DbManagers;
using System.Globalization;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 获取完成单据交易笔数
    /// </summary>
    [ServiceMapper(Mapper = "GetCompleteNumber")]
    public class GetCompleteNumberService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            string starttime = param.start;
            string endtime = param.end;
            ServiceResult result = new ServiceResult();
            long count = 0;

            // This check sits outside the try, so an empty bound returns a parameter error without
            // touching the database.
            if (string.IsNullOrEmpty(starttime) || string.IsNullOrEmpty(endtime))
            {
                LogHelper.Info("按时间区间查询单据，开始时间或结束时间为空：start:"+starttime+"end:"+endtime);
                result.errorCode = ErrorCode.ParamError.GetHashCode().ToString();
                return result;
            }

            DateTimeFormatInfo dtFormat = new DateTimeFormatInfo();
            // The full date-and-time pattern is set as the short date pattern of the format
            // provider used for both conversions below.
            dtFormat.ShortDatePattern = "yyyy-MM-dd HH:mm:ss";

            try
            {
                // Text that cannot be parsed throws here and is reported as a system error.
                DateTime st = Convert.ToDateTime(starttime, dtFormat);
                DateTime et = Convert.ToDateTime(endtime, dtFormat);
                long start = DateUtils.ConvertDataTimeToLong(st);            
                long end = DateUtils.ConvertDataTimeToLong(et);

                count = new BillEntityManager(LoginUserManager.Instance.UserEntity).GetCompleteNumber(start, end);

                result.Data = new { num = count };
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("GetCompleteNumber err", ex);
            }
            return result;
        }        
    }
}
