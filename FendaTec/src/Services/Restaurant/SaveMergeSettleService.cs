/*
 * Handles the saveMergeSettle call. It decodes a Base64 JSON bill from the request and checks it
 * against the stored bill with the same ticket code. It can lock the bill's table, then copies
 * identity and offset fields from the stored bill and saves the bill online and locally. After a
 * successful save it marks the bill's tables, sends a MSGCODE-189 message to the browser engine
 * and the WebSocket host, and can occupy or release storage online. It notifies a detection
 * channel when the bill came from another device, and any exception becomes a failed
 * ServiceResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "saveMergeSettle")]
    public class SaveMergeSettleService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(Object obj)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                LogHelper.AddTableLog("saveMergeSettle",obj.ToString());
                // The raw payload is logged before parsing, so malformed JSON still leaves a log
                // entry; the parse error itself ends up in the catch block below.
                SaveMergeSettleRequest request = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveMergeSettleRequest>(obj.ToString());
                var user = LoginUserManager.Instance.UserEntity;

                LockTableOrderManager lockTableOrderDal = new LockTableOrderManager();
                BillEntityManager billdal = new BillEntityManager(LoginUserManager.Instance.UserEntity);

                // billInfo carries Base64-encoded JSON; pbillEntity is the incoming bill and
                // obillEntity the stored one found by the same ticket code.
                BillEntity pbillEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<BillEntity>(RestaurantUtils.Base64ToString(request.billInfo));
                BillEntity obillEntity = billdal.GetBillInfoByTicketCode(pbillEntity.ticketcode);

                // A failed check returns at once, before any lock, save or push is attempted.
                result = SaveTableOrderService.CheckOrderWithLock(pbillEntity, obillEntity);
                if (!result.IsSuccess) return result;

                // Table locking is skipped when the incoming bill has no table number; a failed
                // online lock aborts before a local lock row is written.
                if (!String.IsNullOrEmpty(pbillEntity.tableno))
                {
                    result = SyncOnlineService.LockTablOrder(new LockTablOrderRequest()
                    {
                        tableno = pbillEntity.tableno
                        ,deviceid = pbillEntity.deviceuniquecode
                    });
                    if (!result.IsSuccess) return result;

                    LockTableOrderEntity tableLockEntity = new LockTableOrderEntity() { shopcode = user.shopcode, branchcode = user.branchcode, tableno = pbillEntity.tableno, deviceid = pbillEntity.deviceuniquecode, createtime = DateTime.Now };
                    var insertedLockRows = lockTableOrderDal.Add(tableLockEntity);
                }

                // Order number, table, offset fields and order status always come from the stored
                // bill, so this call cannot change them; pay details are cleared.
                pbillEntity.orderno = obillEntity.orderno;
                pbillEntity.tableno = obillEntity.tableno;
                pbillEntity.tablename = obillEntity.tablename;
                pbillEntity.updatetime = StringHelper.ToDateTimeStr(DateTime.Now); 
                pbillEntity.offsetticketcode = obillEntity.offsetticketcode; 
                pbillEntity.offsetreason = obillEntity.offsetreason; 
                pbillEntity.salebilloffsetflag = obillEntity.salebilloffsetflag;
                pbillEntity.orderstatus = obillEntity.orderstatus;
                pbillEntity.paydetails = new List<PayDetailEntity>();
                // Reset to success because the online save below is skipped for offset bills
                // (salebilloffsetflag "1"), and the save-and-notify block must still run for them.
                result.IsSuccess = true;



                if (pbillEntity.salebilloffsetflag != "1")
                {
                    result = SyncOnlineService.SaveTableOrder(pbillEntity);
                }
                
                if (result.IsSuccess)
                {
                    // For a normal bill the online save returns the check-sale time in Data; for
                    // an offset bill the incoming bill's own checksaletime is returned instead.
                    if (pbillEntity.salebilloffsetflag != "1")
                    {
                        pbillEntity.checksaletime = result.Data.ToString();
                    }
                    else {
                        result.Data = pbillEntity.checksaletime;
                    }
                    SaveTableOrderService.SaveTableOrderWithLock(pbillEntity);
                    // iscanyc is "0" when at least one commodity has a spucode other than the two
                    // listed codes, and "1" otherwise; e.g. a cart holding only those two codes,
                    // or no commodities, gives "1".
                    var iscanyc = pbillEntity.commoditys.Count(t=>t.spucode!= "bjf00000001" && t.spucode != "cjf00000001") > 0 ? "0" : "1";
                    // The stored table number may list several comma-separated tables, e.g.
                    // "A1,A2" updates both.
                    List<string> tablenoList =  obillEntity.tableno.Split(',').ToList();
                    new RestaurantTableConfigManager().UpdateTableIsmeal(tablenoList,iscanyc);
                    var lockusername = SaveTableOrderService.GetLockUserName(pbillEntity);
                    var extras = new {
                        deviceuniquecode = pbillEntity.deviceuniquecode,
                        ticketcode = pbillEntity.ticketcode,
                        tableno = pbillEntity.tableno,
                        billsource = pbillEntity.billsource,
                        ordermsgtype = pbillEntity.ordermsgtype,
                        lockusername = lockusername
                    };

                    WebSocketHost.MessageEntity message = new WebSocketHost.MessageEntity()
                    {
                        deviceno = user.shopcode + "_" + user.branchcode + "_" + pbillEntity.deviceuniquecode+ "_1",
                        userid = user.userid,
                        messagetitle = "模拟APP点单推送",
                        messageservicecode = "MSGCODE-189",
                        messageextras = Newtonsoft.Json.JsonConvert.SerializeObject(extras)
                    };
                    var parmstr = Core.CefCoreServices.EncodeScriptParam(Newtonsoft.Json.JsonConvert.SerializeObject(message));
                    // The script callback runs only when the bill came from a device other than
                    // this one; the WebSocket transfer below is sent in every case.
                    if (pbillEntity.deviceuniquecode != Core.EnvironmentCache.Instance.DeviceUniqueCode)
                    {
                        var js = "msgCallback('" + parmstr + "');";
                        Core.CefCoreServices.Engine.EvaluateScriptAsync(js);
                    }
                    new HttpListener.WebSocketServerHost.MainPosEcho().TransferServiceWs("MSGCODE-189", Newtonsoft.Json.JsonConvert.SerializeObject(message));
                }
                // Runs only when a business type was sent and network status is "1". On success it
                // returns early with the check-sale time and skips the detection push; on failure
                // its result replaces the save result and is returned after the push.
                if (result.IsSuccess && !String.IsNullOrEmpty(request.businesstype) && RuntimeContext.Instance.NetworkStatus == "1")
                {
                    result = OccupationReleaseStorageService.OccupationReleaseStorage(new OccupationReleaseStorageRequest()
                    {
                        orderno = pbillEntity.orderno,
                        commoditys = request.commoditys,
                        ticketcode = pbillEntity.ticketcode,
                        saletime = request.saletime,
                        businesstype = request.businesstype,
                    });
                    if (result.IsSuccess)
                    {
                        result.Data = pbillEntity.checksaletime;
                        return result;
                    }

                }
              
                if(pbillEntity.deviceuniquecode!=Core.EnvironmentCache.Instance.DeviceUniqueCode)
                { 
                    AI.AICommonUtils.PushDetectMsg(Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        EventCode = "SYNC_CART_MODIFY",
                        Ticketcode = pbillEntity.ticketcode
                      }));
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including a deserialization error, yields IsSuccess false with
                // the exception message after a fixed prefix.
                LogHelper.Error("cancelBilling err", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }
            return result;
        }

    }
}
