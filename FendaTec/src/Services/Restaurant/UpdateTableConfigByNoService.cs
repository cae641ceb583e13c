/*
 * Updates a table's appointmentStatus on the local POS and tells listeners about it. Fun looks up
 * the table, writes the new status, and starts an online sync in the background. It then sends an
 * MSGCODE-188 message both to the embedded page, through msgCallback, and over the websocket
 * through MainPosEcho. UpdateTableStatus and UpdateTableStatusFor2or3 pair the local write with a
 * background sync. The two message handlers act only on the main POS. They read tableno from the
 * message's messageextras JSON and then either free a table that waits to be cleared or set a
 * merged table's status.
 */
using System;
using FendaTec.Actions;
using System.Threading.Tasks;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using Newtonsoft.Json;
using FendaTec.Entity;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Utils;
using System.Collections.Generic;

using FendaTec.Core;
using FendaTec.Dao.Restaurant;
using FendaTec.Common;
using FendaTec.Services.Restaurant.Request;
using static FendaTec.Services.HttpListener.WebSocketServerHost;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "updatePosTableConfigByNo")]
    public class UpdateTableConfigByNoService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter()]
        public ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("updatePosTableConfigByNo", obj.ToString());
            ServiceResult response = new ServiceResult();
            try
            {
                UpdateTableConfigByNoRequest requestModel = JsonConvert.DeserializeObject<UpdateTableConfigByNoRequest>(obj.ToString());
                RestaurantTableConfigManager manager = new RestaurantTableConfigManager();
                // The table's tableTicketcode is needed both by the online sync and by the
                // notification extras, so the config is read first.
                RestaurantTableConfigEntity model = manager.GetTableConfigInfo(requestModel.tableno);
                //更新状态
                UpdateTableStatus(model.tableTicketcode, requestModel.tableno, requestModel.appointmentStatus);
                // Success is set before the notification steps run. An exception in those steps
                // still reaches the catch and turns the result into a failure.
                response.IsSuccess = true;

                var userModel = LoginUserManager.Instance.UserEntity;

                // For example, shop "S1", branch "B2" and device "D3" give the device number
                // "S1_B2_D3_1".
                string deviceno = userModel.shopcode + "_" + userModel.branchcode + "_" + EnvironmentCache.Instance.DeviceUniqueCode + "_1";

                var extra = new
                {
                    tableticketcode = model.tableTicketcode,
                    tableno = model.tableno
                };

                MessageEntity messageEntity = new MessageEntity()
                {
                    deviceno = deviceno,
                    userid = userModel.userid,
                    messagetitle = "模拟桌台变动",
                    messageservicecode = "MSGCODE-188",
                    messageextras = JsonConvert.SerializeObject(extra)
                };

                // The serialized message is encoded before it is placed inside single quotes in
                // the JavaScript call text.
                var param = CefCoreServices.EncodeScriptParam(JsonConvert.SerializeObject(messageEntity));

                string scriptJsCode = $"msgCallback('{param}');";

                // The script is started without being awaited, so Fun can return before the page
                // has handled the message.
                CefCoreServices.Engine.EvaluateScriptAsync(scriptJsCode);

                // The same message is sent under the same code over the websocket, so both the
                // local page and websocket clients learn of the table change.
                new MainPosEcho().TransferServiceWs("MSGCODE-188", JsonConvert.SerializeObject(messageEntity));

                return response;

            }
            catch (Exception ex)
            {
                LogHelper.Error("updateTableConfigByNo err", ex);
                response.IsSuccess = false;
                response.ErrorMessge = "系统异常:" + ex.Message;
            }
            return response;
        }

        /// <summary>
        /// The local write finishes before this method returns. The online sync is queued with
        /// StartNew, so the caller does not wait for it, and any exception it throws never reaches
        /// the caller.
        /// </summary>
        public static void UpdateTableStatus(string ticketCode, string tableno, string appointmentStatus)
        {
            RestaurantTableConfigManager manager = new RestaurantTableConfigManager();
            manager.UpdateTableStatus(tableno, appointmentStatus);

            Task.Factory.StartNew(() =>
            {
                SyncOnlineService.UpdateTableStatus(ticketCode, tableno, appointmentStatus);
            });
        }
        /// <summary>
        /// All listed tables are written locally in one call. In the background, target status "3"
        /// is sent online as main-order status "1" and any other status as "0", one table at a time
        /// in list order.
        /// </summary>
        public static void UpdateTableStatusFor2or3(string ticketCode, List<string> tablenoList, string appointmentStatus,string ordermsgtype = "", string totablename = "")
        {
            RestaurantTableConfigManager manager = new RestaurantTableConfigManager();
            manager.UpdateTableStatusFor2or3(tablenoList, appointmentStatus);

            LogHelper.Info("更新线上数据:ticketcode:" + ticketCode + ",tableno:" + JsonConvert.SerializeObject(tablenoList));
            Task.Factory.StartNew(() =>
            {
                foreach (var item in tablenoList)
                {
                    SyncOnlineService.UpdateMianOrderStatus(ticketCode, item, appointmentStatus == "3" ? "1" : "0", ordermsgtype, totablename);
                }
            });
        }

        #region 更新桌台状态：待清状态变为未开台 日期变更的时候调用
        public static void UpdateTableStatusFree(string msg)
        {
            // Handlers on any POS other than the main one do nothing.
            if(!RuntimeContext.Instance.IsMainPos)
            {
                return;
            }

            var messageEntity = JsonConvert.DeserializeObject<MessageEntity>(msg);
            // tableno comes from the messageextras JSON. The null-conditional only covers a
            // deserialized value of null.
            string tableNo = JsonConvert.DeserializeObject<dynamic>(messageEntity.messageextras)?.tableno;
            RestaurantTableConfigManager tableConfigManager = new RestaurantTableConfigManager();

            var model = tableConfigManager.GetTableConfigInfo(tableNo);
            if (model == null)
            {
                LogHelper.Info("未查询到该桌台：" + tableNo);
                return;
            }

            // Only a table in status "2" is moved on. Any other status is logged and left
            // unchanged.
            if (model.appointmentStatus != "2")
            {
                LogHelper.Info("该桌台不是待清状态,桌台:" + tableNo);
                return;
            }

            UpdateTableConfigByNoRequest requestModel = new UpdateTableConfigByNoRequest()
            {
                tableno = tableNo,
                appointmentStatus = "3"
            };
            var service = new UpdateTableConfigByNoService();
            // Going through Fun gives this change the same local write, online sync and
            // MSGCODE-188 notification as an outside request.
            service.Fun(JsonConvert.SerializeObject(requestModel));
        }

        #endregion



        #region 更新桌台待清状态：当前状态已入座
        public static void UpdateMergerTableStatus(string msg)
        {
            if (!RuntimeContext.Instance.IsMainPos)
            {
                return;
            }

            var messageEntity = JsonConvert.DeserializeObject<MessageEntity>(msg);
            string tableNo = JsonConvert.DeserializeObject<dynamic>(messageEntity.messageextras)?.tableno;
            RestaurantTableConfigManager tableConfigManager = new RestaurantTableConfigManager();

            // When automatic table clearing is set to "1", the table goes straight to status "3".
            // Any other setting leaves it in status "2".
            string currentState = RuntimeContext.Instance.RestaurantAutoCleanTable == "1" ? "3" : "2";

            tableConfigManager.UpdateTurnTableOriginal(tableNo, currentState);

        }

        #endregion
    }
}
