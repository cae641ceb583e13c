/*
 * Returns every table category from local storage as datalist in a successful result; it takes no
 * input and has no failure path of its own.
 */
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "queryCategoryList")]
    public class QueryCategoryListService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun()
        {
            ServiceResult result = new ServiceResult();
            var list = new RestaurantTableCategoryManager().GetDataList();
            result.Data = new { datalist = list };
            result.IsSuccess = true;
            return result;
        }
    }
}
