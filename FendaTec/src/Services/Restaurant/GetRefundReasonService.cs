/*
 * Serves queryRefundReasonList by returning the refund reasons from RefundReasonManager, wrapped
 * in an anonymous object. The input argument is never read.
 */
using System;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "queryRefundReasonList")]
    public class GetRefundReasonService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            var resutl = new ServiceResult();
            try
            {
                var list = new RefundReasonManager().GetDataList();
                // The wrapper gives the serialized Data a named reasonlist property rather than a
                // bare array.
                resutl.Data = new
                {
                    reasonlist = list
                };
                resutl.IsSuccess = true;
                return resutl;
            }
            catch (Exception ex)
            {
                LogHelper.Error("getAppTableOpenDetails err", ex, "", false);
                // On failure the result carries IsSuccess false and the exception message after a
                // fixed prefix.
                resutl.IsSuccess = false;
                resutl.ErrorMessge = "系统异常:" + ex.Message;
            }
            return resutl;
        }
    }
}
