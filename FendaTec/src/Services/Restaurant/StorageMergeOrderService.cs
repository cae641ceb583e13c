/*
 * Merges several orders into one target order. The request names a target ticket code and the
 * ticket codes of the orders to fold into it. The method looks up the stored bills for all of
 * these codes and builds a merge request from their order numbers and the logged-in user's branch.
 * It sends that request as JSON through EvderiaManager and reports success only when the reply's
 * success field reads "1".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Services.Restaurant.Request;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 订单合并
    /// </summary>
    [ServiceMapper(Mapper = "storageMergeOrder")]
    public class StorageMergeOrderService : ServiceSupplyLogic
    {
        /// <summary>
        /// 合并订单
        /// </summary>
        [ServiceMethodExecuter]
        public FendaTec.Entity.ServiceResult Fun(object obj)
        {
            FendaTec.Entity.ServiceResult serviceResult = new FendaTec.Entity.ServiceResult();
            try
            {
                FendaTec.Utils.LogHelper.AddTableLog("storageMergeOrder", obj.ToString());
                var userModel = FendaTec.Manager.LoginUserManager.Instance.UserEntity;
                var apiRequest = Newtonsoft.Json.JsonConvert.DeserializeObject<StorageMergeOrderRequest>(obj.ToString());
                //读取本地账单信息
                var dbManager = new FendaTec.Dao.BillEntityManager(FendaTec.Manager.LoginUserManager.Instance.UserEntity);
                // The target code goes first, followed by each original order's code, so one
                // lookup fetches every bill involved.
                var findList = new List<string>();
                findList.Add(apiRequest.ticketcode);
                findList.AddRange(apiRequest.originalorderinfo.Select(t => t.ticketcode));
                var dbList = dbManager.GetBillListByTicketCode(findList);
                // If no stored bill carries the target code, dbBill is null, and reading its
                // fields below throws into the catch block, which returns a failed result.
                var dbBill = dbList.FirstOrDefault(t => t.ticketcode == apiRequest.ticketcode);
                // Every other returned bill counts as an original order, so a requested code with
                // no stored bill is simply left out of the merge request.
                var originDbList = dbList.Where(t => t.ticketcode != apiRequest.ticketcode);
                var request = new StorageMergeOrderApiRequest()
                {
                    orderno = dbBill.orderno,
                    ticketcode = dbBill.ticketcode,
                    shopcode = dbBill.shopcode,
                    loginuserbranchcode = FendaTec.Manager.LoginUserManager.Instance.UserEntity.branchcode,
                    loginuserbranchname = FendaTec.Manager.LoginUserManager.Instance.UserEntity.branchname,
                    originalorderinfo = new List<StorageMergeOrder>(),

                };
                foreach (var item in originDbList)
                {
                    request.originalorderinfo.Add(new StorageMergeOrder
                    {
                        orderno = item.orderno,
                        ticketcode = item.ticketcode
                    });
                }
                var evderiaManager = new FendaTec.Manager.EvderiaManager();
                // Blocks on the asynchronous call until the reply text arrives.
                var result = evderiaManager.StorageMergeOrder(Newtonsoft.Json.JsonConvert.SerializeObject(request)).Result;
                dynamic resultObj = JsonConvert.DeserializeObject(result);
                // success is compared as text, so a numeric 1 and the string "1" both pass;
                // anything else logs errorMsg.
                if ("1".Equals(resultObj.success.ToString()) == false)
                {
                    FendaTec.Utils.LogHelper.Error(string.Format("storageMergeOrder异常： {0} ", resultObj.errorMsg.ToString()), "【合并订单】");
                }
                serviceResult.IsSuccess = resultObj.success.ToString().Equals("1");

                return serviceResult;
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result carrying its message.
                FendaTec.Utils.LogHelper.Error("findOrderNo err", ex);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "系统异常:" + ex.Message;
                return serviceResult;
            }
        }
    }
}
