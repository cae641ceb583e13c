using FendaTec.Actions;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Dao.DbManagers;
using log4net;
using FendaTec.Utils;

namespace FendaTec.Services.Config
{
    [ServiceMapper(Mapper = "getConfigPure")]
    public class GetConfigPureService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter()]
        public ServiceResult GetData(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            result.IsSuccess = true;
            ConfigInfoEntityManager entityManager = new ConfigInfoEntityManager();
            // Returns the entry for the given key, wrapped as content, through the manager's
            // "Pure" read rather than the getDataToCacheForFront read used by getConfig; success
            // is set without checking the result. The cast binds the call statically.
            result.Data = new { content = entityManager.getDataToCacheForFrontPure((string)param.key) };
            return result;
        }
    }
}
