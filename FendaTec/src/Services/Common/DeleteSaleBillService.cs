/*
 * Deletes sale bills by delegating entirely to NativeMethod.DeleteSaleBill. Any exception from it
 * is logged, and the caller receives a generic system error instead of the exception.
 */
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    [ServiceMapper(Mapper ="DeleteSaleBill")]
    public class DeleteSaleBillService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic obj)
        {
            var result = new ServiceResult();
            try
            {
                new NativeMethod().DeleteSaleBill();
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("删除90天前订单  数据库异常", ex);
                result.ErrorMessge = "系统异常！";
                result.IsSuccess = false;
            }
            return result;
        }
    }
}
