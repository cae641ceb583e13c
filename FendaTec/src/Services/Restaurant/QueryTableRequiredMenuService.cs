/*
 * Collects the required menu items for a table under the queryTableRequiredMenulist mapping. The
 * table number from the request selects rows through TableRequiredMenuManager, and each row's JSON
 * array is merged into one flat list that is returned as datalist.
 */
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Utils;
using FendaTec.Manager;
using Newtonsoft.Json;
using FendaTec.Models;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Dao.DbManagers;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "queryTableRequiredMenulist")]
    public class QueryTableRequiredMenuService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public ServiceResult Fun(dynamic obj)
        {
            ServiceResult result = new ServiceResult();
            TableRequiredMenuManager manager = new TableRequiredMenuManager();
            string tableNo = "";
            // A null request leaves tableNo as an empty string, and that value is still passed to
            // GetDataList.
            if (obj != null)
            {
                QueryTableRequiredMenuRequest request = JsonConvert.DeserializeObject<QueryTableRequiredMenuRequest>(obj.ToString());
                tableNo = request.tableno;
            }
            var requiredList = manager.GetDataList(tableNo);
            List<object> itemList = new List<object>();
            foreach (TableRequiredMenuEntity entity in requiredList)
            {
                // Arrays are joined in row order, so rows holding [a,b] and [c] give datalist
                // [a,b,c].
                var list = JsonConvert.DeserializeObject<List<object>>(entity.requiredmenulistjson);
                itemList.AddRange(list);
            }
            result.Data = new { datalist = itemList };
            result.IsSuccess = true;
            result.ErrorMessge = "查询成功";
            return result;
        }
    }
}
