/*
 * Starts or cancels a pause on a table bill's timing, identified by the ticket code in the
 * request. The open pause is the one record with status "1"; starting a pause requires none to be
 * open and checks the configured limits on pause count and total paused minutes, while cancelling
 * closes the open record and stores its length in minutes. The request is then sent to the online
 * sync service, and only if that succeeds are the pause record and the table's pause fields saved
 * locally. A notice is then pushed to the embedded browser and to connected WebSocket clients,
 * whatever the sync outcome.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;
using FendaTec.Common;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Core;
using FendaTec.Models;
using static FendaTec.Services.HttpListener.WebSocketServerHost;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "tablePausesTime")]
    public class PausesTimeService: ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("tablePausesTime", obj.ToString());
            ServiceResult result = new ServiceResult();
            TableBillPausesTimeManager tableBillPausesTimeManager = new TableBillPausesTimeManager();
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Deserialization runs before the try block, so a malformed payload throws out of Fun
            // instead of returning a failure result.
            PausesTimeRequest request = JsonConvert.DeserializeObject<PausesTimeRequest>(obj.ToString());
            try
            {
                //暂停计时
                var pausesTimeList = tableBillPausesTimeManager.GetDataList(request.ticketcode);
                //取正在进行的暂停计时
                var nowPauseTimeEntity = pausesTimeList.FirstOrDefault(t => t.status == "1");
                //开始暂停计时
                if (request.status == "1")
                {
                    if (nowPauseTimeEntity != null)
                    {
                        result.IsSuccess = false;
                        result.ErrorMessge = "当前桌台已暂停";
                        return result; 
                    }
                    // Both settings fall back to 0 when they are missing or not numeric, and 0 or
                    // less turns that limit off.
                    int sumNumber = StringHelper.ToInt(RuntimeContext.Instance.RestaurantTableSuspendNumber, 0);
                    int sumTime = StringHelper.ToInt(RuntimeContext.Instance.RestaurantTableSuspendTimes, 0);
                    if (sumNumber > 0)
                    {
                        // No pause is open at this point, so every record counted here is
                        // finished; with a limit of 3 and three earlier pauses, a fourth is
                        // rejected.
                        if (pausesTimeList.Count >= sumNumber)
                        {
                            result.IsSuccess = false;
                            result.ErrorMessge = "当前暂停已超过最大次数";
                            return result; 
                        }
                    }
                    if (sumTime > 0)
                    {
                        // Closed records hold their length in minutes, and empty values count as
                        // 0; with a 30-minute limit, earlier pauses of 10 and 25 minutes (35 in
                        // total) block a new one. The check runs only before a pause starts, so a
                        // running pause can go past the limit.
                        var pausedMinutesTotal = pausesTimeList.Sum(t => StringHelper.ToInt(t.pausestimes, 0));
                        if (pausedMinutesTotal >= sumTime)
                        {
                            result.IsSuccess = false;
                            result.ErrorMessge = "当前设置暂停累计时间已超过设定时间";
                            return result; 
                        }
                    }                  
                    nowPauseTimeEntity = new TableBillPausesTimeEntity()
                    {
                        shopcode = user.shopcode,
                        branchcode = user.branchcode,
                        ticketcode = request.ticketcode ,
                        starttime = request.starttime,
                        endtime = request.endtime ?? "",
                        pausestime=request.pausestime,
                        orderterminal = request.orderterminal,
                        pausestimes = "",
                        status = request.status,
                        createtime= StringHelper.ToDateTimeStr(DateTime.Now)
                    };
                    // pausestime is the planned length in minutes, so a start of 12:00 with "15"
                    // gives an estimated end of 12:15.
                    if (!string.IsNullOrEmpty(request.pausestime))
                    {
                        //暂停计时预估结束时间
                        nowPauseTimeEntity.eendtime = StringHelper.ToDateTimeStr(StringHelper.ToDateTime(request.starttime).AddMinutes(StringHelper.ToInt(request.pausestime,0)));
                    }
                }
                else if (request.status == "0")
                {
                    //取消暂停计时
                    if (nowPauseTimeEntity == null)
                    {
                        result.IsSuccess = false;
                        result.ErrorMessge = "当前桌台未开始暂停，无法取消暂停";
                        return result;
                    }
                   
                    else
                    {
                        nowPauseTimeEntity.status = "0";
                        nowPauseTimeEntity.endtime = request.endtime;
                        // The minutes stored here are the values that the total-time check sums on
                        // later start requests.
                        nowPauseTimeEntity.pausestimes = RestaurantUtils.TimeDifferenceFroMinutes(nowPauseTimeEntity.starttime, nowPauseTimeEntity.endtime).ToString();
                        nowPauseTimeEntity.updatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                // The table detail gets the request's status and planned length, so cancelling
                // also overwrites pausestime with whatever the cancel request carries.
                var tableInfo = new RestaurantTableConfigManager().GetTableDetailInfoByTicketcode(request.ticketcode);
                //更新桌台状态
                tableInfo.pausestatus = request.status;
                tableInfo.pausestime = request.pausestime;
                // The sync result replaces the local one and becomes the method's return value; on
                // failure nothing is saved locally.
                result = SyncOnlineService.PausesTime(request);
                if (result.IsSuccess)
                {
                    tableBillPausesTimeManager.SaveOrUpdateEntity(nowPauseTimeEntity);
                    new RestaurantTableConfigManager().UpdateEntity(tableInfo);
                }
                var payload = new
                {
                    deviceid = request.deviceid,
                    ticketcode = request.ticketcode
                };
                //自身websocket推送
                MessageEntity msgEntity = new MessageEntity() { deviceno = user.shopcode + "_" + user.branchcode + "_" + request.deviceid + "_1", userid = user.userid, messagetitle = "模拟暂停计时推送", messageservicecode = "MSGCODE-189", messageextras = JsonConvert.SerializeObject(payload)};
                //自身WebView接收
                string encodedMessage = CefCoreServices.EncodeScriptParam(JsonConvert.SerializeObject(msgEntity));
                // The script call goes to the local browser view only when the request came from a
                // different device than this one.
                if (request.deviceid != EnvironmentCache.Instance.DeviceUniqueCode)
                {
                    string javascriptCode = "msgCallback('" + encodedMessage + "');";
                    CefCoreServices.Engine.EvaluateScriptAsync(javascriptCode);
                }

                //推送给已链接的WS
                new MainPosEcho().TransferServiceWs("MSGCODE-189", JsonConvert.SerializeObject(msgEntity));
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("tablePausesTime err", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }
            return result;
        }
    }
}
