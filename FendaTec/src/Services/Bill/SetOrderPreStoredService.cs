/*
 * Stores a pre-stored order record. The JSON text of param becomes a PreOrderStoredEntity, gets a
 * creation timestamp if none was given, and is saved through the manager held in context. Nothing
 * in this class assigns context; when the service runs through HttpListenerMethod.InvokeCore, that
 * method fills null fields via GetInstance before calling Action.
 */
using System;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Models;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 储值存款服务
    /// </summary>
    [ServiceMapper(Mapper = "SetOrderPreStored")]
    public class SetOrderPreStoredService
    {
        private PreOrderStoredEntityManager context;

        /// <summary>
        /// 储值存款服务
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                PreOrderStoredEntity entity = null;

                entity = JsonConvert.DeserializeObject<PreOrderStoredEntity>(param.ToString());

                // The format yyyyMMddHHmmss gives a 14-digit local-time string.
                if (String.IsNullOrEmpty(entity.createtime)) entity.createtime = DateTime.Now.ToString("yyyyMMddHHmmss");
                    context.SaveOrUpdateEmployee(entity);
                    serviceResult.IsSuccess = true;
                
            }

            catch (Exception ex)
            {
                serviceResult.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                LogHelper.Error("SetOrderPreStored err", ex);
            }
            return serviceResult;
        }


    }
}
