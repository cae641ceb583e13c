/*
 * Looks up SPU records for the comma-separated SPU and SKU codes in the request JSON. Both code
 * strings must be present, and an empty one returns a failure. Both are split into lists and
 * passed together to SPUManager.GetSpuBySpuCode. Its result is returned unchanged as Data, with
 * errorCode "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 通过spucode获取商品激活状态
    /// </summary>
    [ServiceMapper(Mapper = "getspuentitylistbyspucode")]
    public class GetSpuBySpuCodeService :ServiceSupplyLogic
    {
        /// <summary>
        /// ServiceMethodExecuter
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult GetSpuBySpuCode(Object dyc)
        {
            ServiceResult result = new ServiceResult();
            GetSpuBySpuCodeRequest model=JsonConvert.DeserializeObject<GetSpuBySpuCodeRequest>(dyc.ToString());//参数
            // Appending "" turns a missing (null) property into an empty string, so it fails the
            // check below instead of throwing.
            string spucodelist = model.spucodelist + "";//1条：”031328239162“，前台传入的spu
            string skucodelist = model.skucodelist + "";//1条：”本地数据库无数据“，前台传入的sku

            if (string.IsNullOrEmpty(spucodelist))
            {
                result.IsSuccess = false;
                result.ErrorMessge = "spucodelist为空";
                return result;
            }
            // The SPU code is checked first, so if both are missing only the spucodelist message
            // is returned.
            if (string.IsNullOrEmpty(skucodelist))
            {
                result.IsSuccess = false;
                result.ErrorMessge = "skucodelist为空";
                return result;
            }           
            // RemoveEmptyEntries drops blank items, so "a,,b," becomes ["a","b"]. A string of only
            // commas passes the empty check but yields an empty list.
            List<string> spucodelisttemp = spucodelist.Split(new string[] { "," },StringSplitOptions.RemoveEmptyEntries).ToList();
            List<string> skucodelisttemp = skucodelist.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            
            SPUManager manager = new SPUManager();
            // Both lists go in together, with SPU codes first and SKU codes second.
            var tempprice = manager.GetSpuBySpuCode(spucodelisttemp,skucodelisttemp);//1条：{"state":true}
            result.Data = tempprice;
            result.ErrorMessge = "查询成功";
            result.errorCode = "0";

            return result;
        }
    }
    public class GetSpuBySpuCodeRequest
    {
        public string spucodelist { get; set; }
        public string skucodelist { get; set; }
    }
}
