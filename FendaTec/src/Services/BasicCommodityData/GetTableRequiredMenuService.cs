/*
 * Returns the table-required menu entries by passing an empty string to GetDataList, and reports
 * success whatever comes back.
 */
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.BasicCommodityData
{
    [ServiceMapper(Mapper = "getTableRequiredMenulist")]
    public class GetTableRequiredMenuService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun()
        {
            var result = new ServiceResult();
            var manager = new TableRequiredMenuManager();
            var data = manager.GetDataList("");
            // The list is wrapped in an object, so the response data has the shape { data: [...] }
            // rather than a bare list.
            result.Data = new { data = data };
            result.IsSuccess = true;
            result.ErrorMessge = "查询成功";
            return result;
        }
    }
}
