/*
 * Saves table reservations for the restaurant POS. Fun takes a JSON request and either updates or
 * cancels every row that shares an existing reservecode, or builds one row per comma-separated
 * table number under a fresh code. It then refuses time slots already taken and stores the rows
 * locally through AdvanceTableManager. When NetworkStatus is "1", the online service is called
 * first and its result decides whether anything is stored. GetAdvanceTableDetail handles a pushed
 * message on the main POS by fetching one booking and replacing the local rows for its code.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "saveAdvanceTable")]
    public class SaveAdvanceTableService : ServiceSupplyLogic
    {
        /// <summary>
        /// Returns a ServiceResult whose Data carries the reservecode on every path that gets past
        /// the lookup. Exceptions are not thrown to the caller; they become a failed result with
        /// the message attached.
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult Fun(dynamic obj)
        {
            LogHelper.AddTableLog("saveAdvanceTable", obj.ToString());

            ServiceResult sr = new ServiceResult();
            try
            {
                var advanceTableManager = new AdvanceTableManager();


                var request = (AdvanceTableRequest)JsonConvert.DeserializeObject<AdvanceTableRequest>(obj.ToString());
                if (request.status == null)
                {
                    request.status = "1";//不传status就默认是1；1预约中；-1已经取消
                }

                List<AdvanceTableEntity> advance_entities = new List<AdvanceTableEntity>();
                // A non-empty reservecode means the request acts on an existing booking, which may
                // hold several table rows.
                if (!string.IsNullOrEmpty(request.reservecode))//修改预定
                {
                    advance_entities = advanceTableManager.GetTableAdvanceInfo(request.reservecode);

                    if (advance_entities == null || advance_entities.Count == 0)
                    {
                        sr.ErrorMessge = "未找到该预定信息，无法修改";
                        sr.IsSuccess = false;
                        return sr;
                    }
                    foreach (var advance_entity in advance_entities)
                    {
                        advance_entity.status = request.status;
                        // The end time is always pushed to 23:59:59 on the day of the requested
                        // start, whatever end the caller sent. For example, a start at 18:30 gives
                        // an end at 23:59:59 that same day.
                        advance_entity.advanceEndtime = request.advanceStarttime.ToDateTime().ToString("yyyy-MM-dd 23:59:59");
                        // Any status other than "1", such as "-1", takes the cancel branch, which
                        // keeps the guest fields and only stamps the times.
                        if (request.status == "1")//修改
                        {
                            advance_entity.advanceStarttime = request.advanceStarttime;
                            advance_entity.guest = request.guest;
                            advance_entity.guestNum = request.guestNum;
                            advance_entity.eatnum = request.guestNum;
                            advance_entity.guestSex = request.guestSex;
                            advance_entity.guestTel = request.guestTel;
                            advance_entity.remark = request.remark;
                            advance_entity.usercode = request.usercode;
                            advance_entity.expiredtime = request.expiredtime;
                            advance_entity.minPay = request.minPay;
                            advance_entity.updateTime = StringHelper.ToDateTimeStr(DateTime.Now);
                        }
                        else//取消
                        {
                            advance_entity.advancetime = StringHelper.ToDateTimeStr(DateTime.Now);
                            advance_entity.updateTime = StringHelper.ToDateTimeStr(DateTime.Now);
                        }
                    }
                }
                else//新存
                {
                    // One code is shared by every table row of this booking, so later edits and
                    // cancels find them all together.
                    string newReservecode = GetReserveCode();
                    foreach (var item in request.tableno.Split(','))
                    {
                        // Each row is deserialized afresh from the raw request, so every table
                        // gets its own object carrying all request fields before the overrides
                        // below.
                        AdvanceTableEntity advance_entitie = JsonConvert.DeserializeObject<AdvanceTableEntity>(obj.ToString());

                        advance_entitie.tableno = item;
                        advance_entitie.status = request.status;
                        advance_entitie.advanceEndtime = request.advanceStarttime.ToDateTime().ToString("yyyy-MM-dd 23:59:59");
                        advance_entitie.eatnum = request.guestNum;
                        advance_entitie.advancetime = StringHelper.ToDateTimeStr(DateTime.Now);
                        advance_entitie.createTime = StringHelper.ToDateTimeStr(DateTime.Now);
                        advance_entitie.updateTime = StringHelper.ToDateTimeStr(DateTime.Now);
                        advance_entitie.reservecode = newReservecode;
                        advance_entities.Add(advance_entitie);

                    }
                }

                // The rows returned here are compared against the request to find clashes; updates
                // and cancels pass through the same check.
                var list = advanceTableManager.IsTableAdvance(request);
                if (list != null && list.Count > 0)
                {
                    //判断当前预定桌台是否预定
                    DateTime reqStart = request.advanceStarttime.ToDateTime();//传入的开始时间
                    DateTime reqEnd = request.advanceEndtime.ToDateTime();//传入结束时间
                    // For "smdd", any overlap of time ranges refuses the booking. For example, a
                    // request for 12:00–14:00 against a stored 13:00–15:00 fails the first test
                    // (12:00 < 13:00) but meets the second (12:00 ≤ 13:00 and 14:00 ≥ 13:00), so
                    // it is refused.
                    if (request.advanceposplatform == "smdd")
                    {
                        sr.ErrorMessge = "预订失败！该时间已被占用";
                        sr.IsSuccess = false;
                        foreach (var item in list)
                        {
                            DateTime start = item.advanceStarttime.ToDateTime();//查询出来的开始时间
                            DateTime end = item.advanceEndtime.ToDateTime();//查询出来的结束时间
                            if (reqStart >= start && reqStart <= end)
                            {
                                return sr;
                            }
                            else if (reqStart <= start && reqEnd >= start)
                            {
                                return sr;
                            }
                            else if (reqEnd > start && reqEnd < end)
                            {
                                return sr;
                            }
                            else if (end > reqStart && end < reqEnd)
                            {
                                return sr;
                            }
                            else if (reqStart == start && reqEnd == end)
                            {
                                return sr;
                            }
                        }
                    }
                    else
                    {
                        // Other platforms only refuse an exact match of the start-time string, so
                        // overlapping but different starts are allowed.
                        int count = list.Count(t => t.advanceStarttime == request.advanceStarttime);
                        if (count > 0)
                        {
                            sr.ErrorMessge = "预订失败！该时间已被占用";
                            sr.IsSuccess = false;
                            return sr;
                        }
                    }
                }

                // Offline, this success stands and the rows are saved locally without any
                // back-office call.
                sr.IsSuccess = true;

                if (RuntimeContext.Instance.NetworkStatus == "1")
                {
                    if (string.IsNullOrEmpty(request.reservecode))
                    {
                        // For a new booking, the result of the back office replaces sr entirely,
                        // including its success flag.
                        sr = SyncOnlineService.SavePosAdvanceTable(request);

                        if (sr.IsSuccess)
                        {
                            dynamic onlineBooking = sr.Data;
                            // Online, every table row of a new booking takes the one reservecode
                            // the back office returns, replacing the code made locally.
                            advance_entities.ForEach(t => t.reservecode = onlineBooking.reservecode);
                        }
                    }
                    else
                    {
                        // The update sends the table numbers of the stored rows, so every table of
                        // the booking is included whatever tableno the caller passed.
                        request.tableno = string.Join(",", advance_entities.Select(t => t.tableno));
                        sr = SyncOnlineService.UpdatePosAdvanceTableById(request);
                    }
                }

                if (sr.IsSuccess)
                {
                    // Rows are written only after the clash check and any back-office call have
                    // succeeded.
                    advanceTableManager.SaveOrUpdate(advance_entities);
                }
                // Setting Data marks the result successful: a refusal of the back office is kept.
                var saved = sr.IsSuccess;
                // Index 0 exists on these paths: an update has at least one row by the check
                // above, and Split always yields at least one piece.
                sr.Data = new { reservecode = advance_entities[0].reservecode };
                sr.IsSuccess = saved;
                return sr;
            }
            catch (Exception e)
            {
                // Both deserialization errors and storage errors end here, and the message is
                // prefixed for the caller.
                LogHelper.Error("saveAdvanceTable err", e);
                sr.IsSuccess = false;
                sr.ErrorMessge = "系统异常:" + e.Message;
                return sr;
            }
        }

        /// <summary>
        /// Takes the first eight bytes of a new GUID as a signed 64-bit number. The decimal string
        /// may therefore start with a minus sign.
        /// </summary>
        public static string GetReserveCode()//获取一个唯一值
        {
            byte[] buffer = Guid.NewGuid().ToByteArray();

            return (BitConverter.ToInt64(buffer, 0)).ToString();
        }

        //获取预订桌台详细信息(服务端发送消息到门店服务端：{"action":"getAdvanceTableDetail","messageecontent":"F8AAC65EBECE42FAB82D44565CF5C942"})
        public static void GetAdvanceTableDetail(string msg)
        {
            // Only the main POS acts on this message, so other terminals return at once without
            // touching storage.
            dynamic data;
            if (RuntimeContext.Instance.IsMainPos != true)
            {
                return;
            }

            MessageEntity messageEntity = JsonConvert.DeserializeObject<MessageEntity>(msg);
            EvderiaManager manager = new EvderiaManager();
            // messageecontent is passed as the booking key, and .Result blocks until the manager's
            // task completes.
            data = JsonConvert.DeserializeObject(manager.GetAdvanceTableDetail(messageEntity.messageecontent).Result);
            // The reply must carry success "1"; anything else is logged with its errorMsg and
            // nothing is changed.
            if (!("1".Equals(data.success.ToString())))
            {
                LogHelper.Error(string.Format("GetAdvanceTableDetail异常： {0} ", (object)data.errorMsg.ToString()), "【GetAdvanceTableDetail】");
                return;
            }
            AdvanceTableEntity entity = JsonConvert.DeserializeObject<AdvanceTableEntity>(data.data.ToString());
            if (entity != null && !string.IsNullOrEmpty(entity.reservecode))
            {
                AdvanceTableManager advanceTableManager = new AdvanceTableManager();
                // Deleting by reservecode before saving replaces every local row of the booking
                // with the single fetched entity rather than merging into it.
                advanceTableManager.Delete(entity.reservecode);
                advanceTableManager.SaveOrUpdate(entity);
            }
        }
    }
}
