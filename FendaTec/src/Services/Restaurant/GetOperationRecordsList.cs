/*
 * Serves queryOperationRecords. It deserializes a paging request, fills in the logged-in user's
 * shop code when none was sent, and returns a page of table operation records.
 */
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "queryOperationRecords")]
    public class GetOperationRecordsList : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            var serviceResult = new ServiceResult();
            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<GetOperationRecordsRequest>(obj.ToString());
            // Null and empty shop codes both fall back to the current user's, so a client can omit
            // the field to query its own shop.
            if (string.IsNullOrEmpty(request.shopcode))
            {
                request.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
            }
            var manager = new TableOperationRecordsManager();
            serviceResult.Data = manager.GetOperationRecordsPageList(request);
            serviceResult.IsSuccess = true;
            return serviceResult;
        }
    }
}
