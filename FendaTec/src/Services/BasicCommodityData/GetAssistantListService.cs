/*
 * Returns the assistant list from AssistantManager.GetInfo as the response data, unfiltered.
 */
using FendaTec.Actions;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.BasicCommodityData
{
    [ServiceMapper(Mapper = "queryassistantlist")]
    public class GetAssistantListService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun()
        {
            var result = new ServiceResult();
            var manager = new AssistantManager();
            var models = manager.GetInfo();
            // Only null counts as not found, with errorCode "0"; an empty but non-null result
            // still returns IsSuccess true with errorCode "1".
            if (models != null)
            {
                result.Data = models;
                result.IsSuccess = true;
                result.errorCode = "1";
                result.ErrorMessge = "查询成功";
                return result;
            }
            else
            {
                result.errorCode = "0";
                result.ErrorMessge = "未获取到符合条件的记录";
                result.IsSuccess = false;
                return result;
            }
        }
    }
}
