/*
 * Moves an order from one table to another. The online sync must succeed first; after that the
 * source table is reset and its config is copied to the target. Cart, bill and lock-table data
 * then follow the move, and finally a simulated transfer message is pushed to the embedded page
 * and over the WebSocket. GetLineTurnTableData handles an incoming transfer message on the main
 * POS by resetting only the source table.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;
using static FendaTec.Services.HttpListener.WebSocketServerHost;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.Restaurant
{
	[ServiceMapper(Mapper = "updateRestaurantTurnTable")]
	public class RestaurantTurnTableService : ServiceSupplyLogic
	{
		[ServiceMethodExecuter]
		public ServiceResult Fun(object obj)
		{
			// The raw request is logged before parsing, so input that fails to parse is still
			// recorded.
			LogHelper.AddTableLog("updateRestaurantTurnTable", obj.ToString());

			ServiceResult result = new ServiceResult();
			RestaurantTableConfigManager manager = new RestaurantTableConfigManager();
			try
			{
				UpdateRestaurantTurnTableRequest request = JsonConvert.DeserializeObject<UpdateRestaurantTurnTableRequest>(obj.ToString());
				// Source config read before any change; this object is later written onto the
				// target table.
				var entity = manager.GetTableConfigInfo(request.fromtableno);
				if (entity == null)
				{
					result.IsSuccess = false;
					result.ErrorMessge = "未查询到该桌台信息";
					return result;
				}

				// The online result replaces the local one; on failure it returns before any local
				// data is touched.
				result = SyncOnlineService.TurnTable(request);
				if(!result.IsSuccess)
				{
					result.IsSuccess=false;
					result.ErrorMessge=result.ErrorMessge;
					return result;
				}

				// Status "3" when the auto-clean setting is "1", otherwise "2";
				// GetLineTurnTableData uses the same choice.
				var newTableStatus = RuntimeContext.Instance.RestaurantAutoCleanTable == "1" ? "3" : "2";
				//将之前的桌台状态改为空闲，并清除相关的订单信息
				manager.UpdateTurnTableOriginal(request.fromtableno, newTableStatus);

				// Keeps the dining time from before the move, so the target table's timer does not
				// restart.
				entity.diningTime = request.orderStartTime; //设置为转台前的用餐时间
				manager.UpdateTurnTableNew(request.totableno, entity); //把购物车信息转到新桌

				new RestaurantShopCarManager().UpdateShopCarByTurnTable(request); //更新购物车对应数据

				new BillEntityManager().UpdateBillByTurnTable(request);

				//清除锁台订单
				new LockTableOrderManager().Delete(request.fromtableno, request.deviceid);

				#region 模拟下发公共推送
				var user = LoginUserManager.Instance.UserEntity;
				// These are read again after the updates; only the table names are used from them.
				var oldTableInfo = manager.GetTableConfigInfo(request.fromtableno);
				var newTableInfo = manager.GetTableConfigInfo(request.totableno);

				var logger = new
				{
					deviceid = request.deviceid,
					ticketcode = request.ticketcode,
					fromtablename = oldTableInfo.tablename,
					totablename = newTableInfo.tablename,
					type = "6",
				};
				var message = new MessageEntity
				{
					deviceno = user.shopcode + "_" + user.branchcode + "_" + request.deviceid + "_1",
					userid = user.userid,
					messagetitle = "模拟APP转台推送",
					messageservicecode = "MSGCODE-189",
					messageextras = JsonConvert.SerializeObject(logger)
				};

				// Encoded because the JSON is placed inside a single-quoted script argument.
				string message2 = CefCoreServices.EncodeScriptParam(JsonConvert.SerializeObject(message));
				// The page callback runs only when the move came from another device; the
				// WebSocket forward below runs in every case.
				if (request.deviceid != EnvironmentCache.Instance.DeviceUniqueCode)
				{
					string script = "msgCallback('" + message2 + "');";
					CefCoreServices.Engine.EvaluateScriptAsync(script);
				}
				new MainPosEcho().TransferServiceWs("MSGCODE-189", JsonConvert.SerializeObject(message));
				#endregion

				result.IsSuccess = true;
			}
			catch (Exception ex)
			{
				// Any failure, including one after the online transfer succeeded, returns the 系统异常
				// message.
				LogHelper.Error("updateTableConfigByNo err", ex);
				result.IsSuccess = false;
				result.ErrorMessge = "系统异常:" + ex.Message;
			}
            return result;
        }

		/// <summary>
		/// 本机转台，立即清空原桌台的订单
		/// </summary>
		public static void GetLineTurnTableData(string msg)
		{
			// 只有主机接收处理
			if (!RuntimeContext.Instance.IsMainPos)
			{
				return;
			}
			var recData = JsonConvert.DeserializeObject<MessageEntity>(msg);
			var logger = JsonConvert.DeserializeObject<dynamic>(recData.messageextras);
			RestaurantTableConfigManager manager = new RestaurantTableConfigManager();
			// Only fromtableno is acted on; if it is missing or empty, nothing changes.
			string fromtableno = logger.fromtableno;
			string totableno = logger.tableno;

			if (!string.IsNullOrEmpty(fromtableno))
			{
				var newTableStatus = RuntimeContext.Instance.RestaurantAutoCleanTable == "1" ? "3" : "2";
				//将之前的桌台状态改为空闲，并清除相关的订单信息
				manager.UpdateTurnTableOriginal(fromtableno, newTableStatus);
			}
		}

	}
}
