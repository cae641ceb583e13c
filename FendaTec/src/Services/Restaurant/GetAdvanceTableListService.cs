/*
 * Serves queryAdvanceTableList. After logging the request, it has AdvanceTableManager mark due
 * pre-orders as expired, then deserializes the filter and returns the matching list, so the
 * results reflect expiry as of this call.
 */
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    // 获取预点菜列表
    [ServiceMapper(Mapper = "queryAdvanceTableList")]
    public class GetAdvanceTableListService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("queryAdvanceTableList",obj.ToString());
            var serviceResult = new ServiceResult();
            //每次查询时需要先查询预点菜到期自动变成已过期
            var manager = new AdvanceTableManager();
            manager.UpdateExpireEndTime();
            // There is no try/catch, so malformed request JSON or a data error propagates to the
            // caller of Fun.
            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<QueryAdvanceTableListRequest>(obj.ToString());
            serviceResult.Data = new AdvanceTableManager().GetDataList(request);
            serviceResult.IsSuccess = true;
            return serviceResult;
        }
    }
}
