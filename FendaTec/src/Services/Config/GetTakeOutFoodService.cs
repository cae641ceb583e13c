/*
 * Reads every takeout food entry through TakeOutFoodManager and returns it under the
 * "GetTakeOutFood" mapping; the param argument is never read.
 */
using System;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Config
{
    [ServiceMapper(Mapper = "GetTakeOutFood")]
    public class GetTakeOutFoodService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetTakeOutFood(dynamic param)
        {
            var service = new ServiceResult();
            try
            {
                var managerDao = new TakeOutFoodManager();
                var getTakeOutFood = managerDao.GetTakeOutFoodEntityList();
                var result = 0;
                // A null list from the manager is reported as a database error with no Data, which
                // is separate from the empty-list case below.
                if (getTakeOutFood == null)
                {
                    service.IsSuccess = false;
                    service.errorCode = ((int)ErrorCode.DbError).ToString();
                    service.ErrorMessge = "未查到符合条件的记录";
                    return service;
                }
                service.ErrorMessge = "查询成功";
                service.Data=getTakeOutFood;
                result = getTakeOutFood.Count;
                // An empty list still gets Data and the query-succeeded message but IsSuccess
                // false, so 0 rows gives false and 3 rows gives true.
                service.IsSuccess = result > 0;
                return service;
            }
            catch (Exception ex)
            {
                // Any exception returns its raw message as ErrorMessge along with the database
                // error code.
                service.IsSuccess = false;
                service.errorCode = ((int)ErrorCode.DbError).ToString();
                service.ErrorMessge = ex.Message;
                return service;
            }
        }
    }
}
