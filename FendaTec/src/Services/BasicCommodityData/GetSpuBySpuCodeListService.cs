/*
 * Looks up SPU records for the comma-separated codes passed in spucodelist and returns them as the
 * response data.
 */
using System;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    [ServiceMapper(Mapper = "getspubyspucodelist")]
    public class GetSpuBySpuCodeListService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetSpuBySpuCode(dynamic dyc)
        {
            var result = new ServiceResult();
            string spucodelist = dyc?.spucodelist ?? "";
            if (string.IsNullOrEmpty(spucodelist))
            {
                result.IsSuccess = false;
                result.ErrorMessge = "spucodelist为空";
                return result;
            }

            // Empty entries are dropped, so "A01,,B02," gives ["A01","B02"]; an input of only
            // commas yields an empty list, which is still passed to GetSpuBySpuCode.
            var arr = spucodelist.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var data = new SPUManager().GetSpuBySpuCode(arr);
            result.Data = data;
            result.ErrorMessge = "查询成功";
            result.errorCode = "0";
            return result;
        }
    }
}
