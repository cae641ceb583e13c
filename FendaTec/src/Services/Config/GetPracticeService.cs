/*
 * Returns the stored practice list to callers of the "GetPracticeList" mapping by reading all rows
 * through PracticeManager and wrapping them in a ServiceResult. On failure it logs the serialized
 * exception, reports a database error code and hands back an empty list instead of null.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Config
{
    [ServiceMapper(Mapper = "GetPracticeList")]
    public class GetPracticeService : ServiceSupplyLogic
    {
       
        [ServiceMethodExecuter]
        public ServiceResult GetPracticeList()
        {
            var service = new ServiceResult();
            try {
                var practices = new PracticeManager();
                List<PracticeEntity> entities = practices.GetPracticeList();
                service.IsSuccess = true;
                service.ErrorMessge = "获取做法成功";
                service.Data = entities;

                return service;
            }
            catch (Exception ex)
            {
                // The whole exception object is serialized to JSON so the log keeps its inner
                // details, not just the message.
                LogHelper.Error("GetPracticeList Ex： " + Newtonsoft.Json.JsonConvert.SerializeObject(ex) + " ", "【获取做法】", false);
                service.ErrorMessge = "获取做法异常";
                service.errorCode = ((int)ErrorCode.DbError).ToString();
                service.IsSuccess = false;
                service.Data = new List<PracticeEntity>();
                return service;
            }
            
        }
    }
}
