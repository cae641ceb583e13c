/*
 * Turns loosely typed input into a DutyRecordEntity and passes it to
 * DutyRecordEntityManager.EditDutyRecord. Success is flagged only after that call returns, and any
 * exception is logged and reported as a system error.
 */
using System;

using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Utils;
using FendaTec.Config;
using Newtonsoft.Json;
using FendaTec.Models;
using FendaTec.Dao;

namespace FendaTec.Services.Bill
{
    [FendaTec.Actions.ServiceMapper(Mapper = "SetDutyRecord")]
    public class SetDutyRecordService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                LogHelper.Info(string.Format("SetDutyRecord{0}", JsonConvert.SerializeObject(param)), "SetDutyRecord");
                // Serializing the dynamic param and then deserializing it maps its properties onto
                // the typed entity. A JSON null yields a null entity.
                DutyRecordEntity recordEntity = JsonConvert.DeserializeObject<DutyRecordEntity>(JsonConvert.SerializeObject(param));
                // When the entity is null, the edit is skipped and the result returns with
                // IsSuccess false and no errorCode set.
                if ( recordEntity!=null)
                { 
                    DutyRecordEntityManager recordEntityManager = new DutyRecordEntityManager();
                    recordEntityManager.EditDutyRecord(recordEntity); 
                    serviceResult.IsSuccess = true;
                }

            }
            catch (Exception ex)
            {
                serviceResult.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("setDutyRecord err", ex);
            }
            return serviceResult; 
        }
    }
}
