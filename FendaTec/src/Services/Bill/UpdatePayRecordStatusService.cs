/*
 * Forwards the raw param to PayRecordDetailEntityManager.UpdatePayRecordDetailStatus_stable and
 * returns whatever that call yields as Data, with IsSuccess true. An exception is logged and
 * turned into a SysError code, with IsSuccess left false.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "UpdatePayRecordStatus")]
    public class UpdatePayRecordStatusService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult serviceResult = new ServiceResult();

            try
            {
                PayRecordDetailEntityManager context = new PayRecordDetailEntityManager();
                // param is passed on untouched, so its shape must match what the manager reads;
                // nothing is validated here.
                serviceResult.Data = context.UpdatePayRecordDetailStatus_stable(param);
                serviceResult.IsSuccess = true;

            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdatePayRecordStatus err", ex);
                serviceResult.errorCode = ErrorCode.SysError.GetHashCode().ToString();
            }

            return serviceResult;
        }
    }
}
