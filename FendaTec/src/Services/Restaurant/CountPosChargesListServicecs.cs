using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 批量统计服务费
    /// </summary>
    [ServiceMapper(Mapper = "newCountPosChargesList")]
    public class CountPosChargesListServicecs : ServiceSupplyLogic
    {
        /// <summary>
        ///  执行方法
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public FendaTec.Entity.ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("newCountPosChargesList", obj.ToString());
            var userEntity = LoginUserManager.Instance.UserEntity;
            PosChargesSetManager posChargesSetManager = new PosChargesSetManager();
            PosChargesSetRoundManager posChargesSetRoundManager = new PosChargesSetRoundManager();
            TableBillPausesTimeManager tableBillPausesTimeManager = new TableBillPausesTimeManager();
            FendaTec.Entity.ServiceResult ret = new FendaTec.Entity.ServiceResult();
            try
            {
                CountPosChargesListRequest req = JsonConvert.DeserializeObject<CountPosChargesListRequest>(obj.ToString());
                List<CountPosChargesResponse> posChargesResponselist = new List<CountPosChargesResponse>();
                var tasks = new List<Task>();
                // Items run one after another in request order, so the response list lines up
                // index for index with chargescountlist.
                foreach (var item in req.chargescountlist)
                {
                    // Each item is turned back into JSON because CountPosChargesService.Fun takes
                    // the same string input as a single call. A null Data is added as a null
                    // entry, and any other non-matching type throws.
                    // One service per item: it keeps the member's table price of the item it counted.
                    var data = new CountPosChargesService().Fun(JsonConvert.SerializeObject(item)).Data;
                    posChargesResponselist.Add((CountPosChargesResponse)data);
                }
                ret.Data = posChargesResponselist;
                ret.IsSuccess = true;
                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.Error("newCountPosChargesList err", ex);
                ret.IsSuccess = false;
                ret.ErrorMessge = "系统异常:" + ex.Message;
            }
            return ret;
        }
    }

}
