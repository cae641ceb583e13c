/*
 * Reads the restaurant's paid-service expiry time through EvderiaManager and deserializes the JSON
 * result. When the call fails or returns an empty result, an empty entity is returned rather than
 * null.
 */
using System;
using FendaTec.Actions;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Entity;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 查询餐厅的收费到期时间
    /// </summary>
    class GetExpiresTime
    {
        [ServiceMethodExecuter]
        public ApplicationexpirestimeEntity Func()
        {
            var Zlbsm = new FendaTec.Manager.EvderiaManager();
            var rs = Zlbsm.Queryapplicationexpirestime();

            if (!rs.IsSuccess || string.IsNullOrEmpty(rs.Result))
            {
                return new ApplicationexpirestimeEntity();
            }

            var jsonMsg = JsonConvert.DeserializeObject<ApplicationexpirestimeEntity>(rs.Result);

            return jsonMsg;
        }
    }
}
