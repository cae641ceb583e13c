/*
 * Deletes one stored order by the request's uid and, only when the delete reports a positive
 * result, releases the tag number held for that order in the shared global context; otherwise a
 * database error code is returned and the tag number stays held.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Common;
using FendaTec.Config;
using FendaTec.Dao.DbManagers;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 删除挂起单
    /// </summary>
    [ServiceMapper(Mapper = "DeleteOrderPreStored")]
    public class DeleteOrderPreStoredService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                string orderno = param.uid;
                PreOrderStoredEntityManager manager = new PreOrderStoredEntityManager();
                var ret = manager.Del(orderno);
                // Freeing the tag only after a successful delete keeps a number from being reused
                // while its order still exists.
                if (ret > 0)
                {
                    result.IsSuccess = true;
                    //释放QueueID 
                    GlobalContext.Instance.Tagno.FreeTagno(orderno, false);
                }
                else
                {
                    result.errorCode = ErrorCode.DbError.GetHashCode().ToString();
                }
                // Skipped when an exception is thrown.
                LogHelper.Info("请求参数:" + JsonConvert.SerializeObject(param) + " 响应：" + JsonConvert.SerializeObject(result), "DeleteOrderPreStored");
            }
            catch (Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("setDutyRecord err", ex);
            }
            return result;
        }
    }
}
