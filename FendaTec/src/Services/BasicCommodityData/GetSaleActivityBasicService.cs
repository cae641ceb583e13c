/*
 * Returns the promotion activity snapshot list and its count. When the request JSON has isonline
 * equal to "1", it first runs LoadingSaleActivity to reload the activity data, then reads the
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FendaTec.Actions;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Dao;
using FendaTec.Dao.DbContexts;
using FendaTec.Utils;
using FendaTec.Services;

namespace FendaTec.Services.BasicCommodityData
{
    //获取促销活动数据
    [ServiceMapper(Mapper = "getsaleactivitybasic")]
    class GetSaleActivityBasicService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func(Object obj)
        {
            // obj.ToString() must be JSON. Any other isonline value, including a missing field,
            // skips the reload and returns whatever snapshot is already stored.
            if (JsonConvert.DeserializeObject< SaleActivityRequest>(
                obj.ToString()).isonline== "1")
            {
                LoadingSaleActivity loadingSaleActivity = new LoadingSaleActivity();
                loadingSaleActivity.Func(new { msg = "", full = true });
            }
            ServiceResult result = new ServiceResult();
            // Only this list is returned.
            List<SaleActivityBasicShotEntity> list = new SaleActivityBasicShotContext().GetSaleActivityBasicShot();
            LogHelper.Info(string.Format("促销活共：{0}条", list.Count), "");
            // Data holds the rows plus their count, so a caller can read the total without
            // counting rows.
            result.Data = new { data = list, count = list.Count }; 
            result.IsSuccess = true;
            return result;
        }
    }
    public class SaleActivityRequest
    {
        public string isonline { get; set; }
    }
}
