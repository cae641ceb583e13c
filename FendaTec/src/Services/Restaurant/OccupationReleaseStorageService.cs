/*
 * Handles the "occupationreleasestorage" service call. It logs and parses the payload, finds the
 * bill for the ticket code, or creates and saves one with a new order number, and copies that
 * order number onto the request. The static method then adds the logged-in user's credentials and
 * sends the request through the remote manager, but only when the network status is "1".
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
	/// <summary>
	/// 占用释放库存
	/// </summary>
	[ServiceMapper(Mapper = "occupationreleasestorage")]
	public class OccupationReleaseStorageService : ServiceSupplyLogic
	{
		[ServiceMethodExecuter]
		public ServiceResult Fun(dynamic obj)
		{
			// The raw payload is logged before parsing, so input that fails to deserialize is
			// still recorded.
			LogHelper.AddTableLog("occupationreleasestorage", obj.ToString());
			var request = JsonConvert.DeserializeObject<OccupationReleaseStorageRequest>(obj.ToString());
			BillEntityManager billEntityManager = new BillEntityManager(LoginUserManager.Instance.UserEntity);
			var billInfo = billEntityManager.GetBillInfoByTicketCode(request.ticketcode);
			// When no bill exists, a minimal bill is built from the request and the logged-in shop
			// and branch so that an order number can be generated and stored.
			if (billInfo == null)
			{
				//堂食再入库（因为没有出单等一些原因，导致后厨无单）
				UserEntity mUserEntity = LoginUserManager.Instance.UserEntity;
				BillEntity billEntity = new BillEntity()
				{
					ticketcode = request.ticketcode,
					shopcode = mUserEntity.shopcode,
					branchcode = mUserEntity.branchcode,
					saletime = StringHelper.ToDateTimeStr(DateTime.Now),
					billsource = request.billsource,
					devicecode = request.devicecode
				};
				billInfo = billEntity;
				billInfo.orderno = SaveTableOrderService.GetOrderNo(billInfo);
				billEntityManager.SaveOrUpdateBillEntity(billInfo);
			}

			// The remote call needs the order number, whether it came from an existing bill or one
			// just created.
			request.orderno = billInfo.orderno;

			return OccupationReleaseStorage(request);
		}

		/// <summary>
		/// 占用释放库存
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public static ServiceResult OccupationReleaseStorage(OccupationReleaseStorageRequest request)
		{
			ServiceResult oResult = new ServiceResult { IsSuccess = false };

			// Any status other than "1" is reported as success without contacting the remote
			// service.
			if (RuntimeContext.Instance.NetworkStatus != "1")
			{
				oResult.IsSuccess = true;
				return oResult;
			}

			try
			{
				//授权信息
				UserEntity userEntity = LoginUserManager.Instance.UserEntity;

				request.appcode = "stableposv5_h5-1";
				request.access_code = userEntity.access_code;
				request.account_id = userEntity.account_id;
				request.mt_shop_id = userEntity.access_code;
				request.shopcode = userEntity.shopcode;
				request.branchcode = userEntity.branchcode;

				EvderiaManager pManager = new EvderiaManager();

				// The call blocks on the task's Result, and the reply is read dynamically.
				dynamic ResultInfo = JsonConvert.DeserializeObject(pManager.OccupationReleaseStorage(JsonConvert.SerializeObject(request)).Result);
				// The success field is compared as the string "1". If the remote service reports
				// failure, its errorMsg is returned as the error message.
				if (!"1".Equals(ResultInfo.success.ToString()))
				{
					LogHelper.Error(string.Format("OccupationReleaseStorage异常： {0} ", ResultInfo.errorMsg.ToString()), "【库存操作】", false);
					oResult.IsSuccess = false;
					oResult.ErrorMessge = ResultInfo.errorMsg.ToString();

					return oResult;
				}

				oResult.IsSuccess = true;
				return oResult;
			}
			catch (Exception ex)
			{
				LogHelper.Error("OccupationReleaseStorage err", ex, "", false);
				oResult.IsSuccess = false;
				oResult.ErrorMessge = "系统异常:" + ex.Message;
				return oResult;
			}
		}
	}
}
