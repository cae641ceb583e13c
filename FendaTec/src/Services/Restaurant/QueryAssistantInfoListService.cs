/*
 * Serves the getAssistantList mapping by loading one AssistantEntity and returning its
 * assistantjson text parsed into a JSON object. When nothing is stored, it returns a failure with
 * errorCode "0".
 */
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Utils;
using FendaTec.Manager;
using Newtonsoft.Json;
using FendaTec.Models;
using FendaTec.Dao.DbManagers;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 查询服务员列表
    /// </summary>
    [ServiceMapper(Mapper = "getAssistantList")]
    public class QueryAssistantInfoListService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public ServiceResult Fun()
        {
            ServiceResult result = new ServiceResult();
            AssistantEntity entity = new AssistantManager().GetInfo();
            if (entity != null)
            {
                // Parsing happens outside any try/catch, so malformed assistantjson throws to the
                // caller instead of producing a failed result.
                result.Data = JsonConvert.DeserializeObject(entity.assistantjson);
                result.IsSuccess = true;
                result.errorCode = "1";
                result.ErrorMessge = "查询成功";
                return result;
            }
            result.errorCode = "0";
            result.ErrorMessge = "未获取到符合条件的记录";
            result.IsSuccess = false;
            return result;
        }
    }
}
