/*
 * Sends restaurant table and main-order status changes to the online service, and does nothing
 * unless the network status flag is "1". Each method builds its payload and waits on the
 * EvderiaManager call. It then reads the JSON reply dynamically and logs errorMsg when success is
 * not "1". UpdateMianOrderStatus first loads the bill by ticket code. Neither method reports the
 * outcome to its caller.
 */
using FendaTec.Common;
using FendaTec.Manager;
using FendaTec.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using FendaTec.Dao;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
  public partial class SyncOnlineService
    {
        /// <summary>
        ///  同台桌状态
        /// </summary>
        /// <param name="ticketCode"></param>
        /// <param name="tableno"></param>
        /// <param name="appointmentStatus"></param>
        public static void UpdateTableStatus(string ticketCode,string tableno, string appointmentStatus)
        {
            // Only the text "1" counts as online; any other value, null included, returns without
            // a request.
            if (RuntimeContext.Instance.NetworkStatus != "1")
            {
                return;
            }
            UpdateTableStatusRequest request = new UpdateTableStatusRequest {
                tableno = tableno,
                appointmentStatus = appointmentStatus,
                ticketcode= ticketCode
            };
            // Reading .Result blocks the calling thread until the reply arrives.
            var lst = new EvderiaManager().UpdateTableStatus(JsonConvert.SerializeObject(request)).Result;
            dynamic results = JsonConvert.DeserializeObject(lst);
            // success is compared as text, so both a numeric 1 and the string "1" pass.
            if (!"1".Equals(results.success.ToString()))
            {
                LogHelper.Error(string.Format("UpdateTableStatus异常： {0} ", results.errorMsg.ToString()), "【UpdateTableStatus】");
                return;
            }
        }
        public static void UpdateMianOrderStatus(string ticketcode, string tableno, string autoCleanTable, string ordermsgtype = "",string totablename="")
        {
            if (RuntimeContext.Instance.NetworkStatus != "1")
            {
                return;
            }
            // A null or empty ticket code skips both the bill lookup and the remote call.
            if (!string.IsNullOrEmpty(ticketcode))
            {
                BillEntityManager _billManage = new BillEntityManager(LoginUserManager.Instance.UserEntity);
                var billInfo = _billManage.GetBillInfoByTicketCode(ticketcode);
             
                // autoCleanTable is logged under the label appointmentStatus.
                LogHelper.Info("UpdateMianOrderStatus：ticketcode: "+ ticketcode + ",tableno:"+ tableno + ",appointmentStatus:"+ autoCleanTable, "");
                var lst = new EvderiaManager().UpdateMianOrderStatus(billInfo, tableno, autoCleanTable, ordermsgtype, totablename).Result;
                dynamic results = JsonConvert.DeserializeObject(lst);
                if (!"1".Equals(results.success.ToString()))
                {
                    LogHelper.Error(string.Format("UpdateMianOrderStatus异常： {0} ", results.errorMsg.ToString()), "【UpdateMianOrderStatus】");
                    return;
                }
            }
        }
    }
}
