/*
 * Handles the queryAdvanceTableByTableNo service call by reading a table number and keyword from
 * the JSON request, looking up the charge codes configured for that table, and returning the
 * matching POS charge sites with their count. Any exception becomes a failed result instead of
 * propagating.
 */
using FendaTec.Actions;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 按台号查询预开台营业场所
    /// </summary>
    [ServiceMapper(Mapper = "queryAdvanceTableByTableNo")]
    public class QueryAdvanceTableByTableNoService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            // The raw request text is logged before parsing, so malformed input is still recorded.
            LogHelper.AddTableLog("queryAdvanceTableByTableNo", obj.ToString());
            var result = new ServiceResult();
            try
            {
                UpdateTableConfigByNoRequest requestEntity = JsonConvert.DeserializeObject<UpdateTableConfigByNoRequest>(obj.ToString());

                RestaurantTableConfigEntity rtce = new RestaurantTableConfigManager().GetTableConfigInfo(requestEntity.tableno);
                // Stays empty when the table has no config row.
                List<string> chargeCodes = new List<string>();
                //先查询设定的营业场所，若无设定则查询所有营业场所
                if (rtce != null)
                {
                    // chargesCodes holds a JSON array of strings, so ["01","02"] yields two codes.
                    chargeCodes = JsonConvert.DeserializeObject<List<string>>(rtce.chargesCodes);
                }
                List<PosChargesSetEntity> list = new PosChargesSetManager().GetPosChargesList(chargeCodes, requestEntity.keyword);

                result.Data = new { count = list.Count, list };
                result.IsSuccess = true;


            }
            catch (Exception ex)
            {
                LogHelper.Error("getAppTableOpenDetails err", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }

            return result;
        }
    }
}
