using FendaTec.Actions;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Dao.DbManagers;
using log4net;
using FendaTec.Utils;

namespace FendaTec.Services.Config
{
    [ServiceMapper(Mapper = "getDeviceLoginWay")]
    public class GetDeviceLoginWayService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter()]
        public ServiceResult GetDeviceLoginWay(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            result.IsSuccess = true;
            ConfigInfoEntityManager entityManager = new ConfigInfoEntityManager();
            // Returns the entry for param.key through the manager's GetConfig read, not the front
            // cache reads of the other config services. It is wrapped as content and always
            // reported as a success.
            result.Data = new { content = entityManager.GetConfig((string)param.key) };
            return result;
        }
    }
}
