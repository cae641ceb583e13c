using FendaTec.Actions;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Dao.DbManagers;
using log4net;
using FendaTec.Utils;

namespace FendaTec.Services.Config
{
    [ServiceMapper(Mapper = "getConfig")]
    public class GetConfigService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter()]
        public ServiceResult GetData(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            result.IsSuccess = true;
            ConfigInfoEntityManager entityManager = new ConfigInfoEntityManager();
            // Returns the entry for param.key, wrapped as content. The manager's front read is the
            // same one changetemplate edits, and success is set without checking the result.
            result.Data = new { content = entityManager.getDataToCacheForFront((string)param.key) };
            return result;
        }
    }
}
