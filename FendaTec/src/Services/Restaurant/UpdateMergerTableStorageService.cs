/*
 * Handles the updateMergerTableStorage service call for a bill looked up by ticket code. It sets
 * the bill's order status, updates the status of each table listed on the bill, and then passes
 * the bill's commodities to the storage occupation and release service. The request JSON is logged
 * before it is parsed, and any exception is logged and turned into a failed result.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "updateMergerTableStorage")]
    public class UpdateMergerTableStorageService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(dynamic obj)
        {
            ServiceResult rs = new ServiceResult();
            try
            {
                LogHelper.AddTableLog("updateMergerTableStorage", obj.ToString());
                var model = JsonConvert.DeserializeObject<UpdateMergerTableStorageRequest>(obj.ToString());
                var billmgr = new BillEntityManager(LoginUserManager.Instance.UserEntity);
                // A null bill skips every update, so the method returns the default result.
                BillEntity entity = billmgr.GetBillByTicketCode(model.ticketcode);
                if (entity != null)
                {
                    //修改售卖状态
                    new BillEntityManager().UpdateBillOrderStatusColumns("20", model.ticketcode);
                    //修改餐桌状态
                    string businessType = "3";
                    // The comma-separated table list covers merged tables, so "A1,A2" updates both
                    // A1 and A2.
                    UpdateTableConfigByNoService.UpdateTableStatusFor2or3(model.ticketcode, entity.tableno.Split(',').ToList(), businessType);

                    //为防止传给服务端的数据之前有变动
                    foreach (BillCommodityEntity commodity in entity.commoditys)
                    {
                        // The quantity falls back to salenums only when actualstoragenum is null;
                        // for example, null and 3 give num 3.
                        commodity.num = commodity.actualstoragenum ?? commodity.salenums;
                        commodity.unitcode = commodity.actualstorageunitcode ?? commodity.unitcode;
                        commodity.unitname = commodity.actualstorageunitname ?? commodity.unitname;
                    }

                    OccupationReleaseStorageRequest req = new OccupationReleaseStorageRequest()
                    {
                        ticketcode = model.ticketcode,
                        saletime = entity.saletime,
                        orderno = entity.orderno,
                        businesstype = "4",
                        commoditys = entity.commoditys
                    };
                    // The release service's result is returned directly, and the local result is
                    // not used.
                    return OccupationReleaseStorageService.OccupationReleaseStorage(req);
                }
            }
            catch (Exception ex)
            {
                // The caller gets the exception message after a fixed prefix.
                LogHelper.Error($"updateMergerTableStorage err", ex);
                rs.IsSuccess = false;
                rs.ErrorMessge = "系统异常:" + ex.Message;
            }
            return rs;
        }
    }

}
