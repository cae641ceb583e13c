/*
 * Stores one key/value pair through ConfigInfoEntityManager.SetDataToCache under the "setConfig"
 * mapping and returns that call's boolean as IsSuccess.
 */
using System;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;

namespace FendaTec.Services.Config
{
    [ServiceMapper(Mapper = "setConfig")]
    public class SetConfigService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult SetData(dynamic param)
        {
            var service = new ServiceResult();
            try
            {
                string key = param.key;
                string value = param.value;
                // No ErrorMessge is set on this path, even when SetDataToCache returns false; only
                // an exception fills errorCode and the message.
                service.IsSuccess = new ConfigInfoEntityManager().SetDataToCache(key, value);
                return service;
            }
            catch (Exception ex)
            {
                service.IsSuccess = false;
                service.errorCode = ((int)ErrorCode.DbError).ToString();
                service.ErrorMessge = ex.Message;
                return service;
            }
        }
    }
}
