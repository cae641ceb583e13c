/*
 * Handles the findOrderNo service call. It logs the raw request, deserializes it as a
 * QueryTableOrderRequest, and returns the bill info that BillEntityManager finds for the request's
 * ticket code. Any exception is logged and becomes a failed ServiceResult instead of propagating.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
	[ServiceMapper(Mapper = "findOrderNo")]
	public class FindOrderNoService : ServiceSupplyLogic
	{
		[ServiceMethodExecuter]
		public ServiceResult Fun(object obj)
		{
			ServiceResult serviceResult = new ServiceResult();
			try
			{
				LogHelper.AddTableLog("findOrderNo", obj.ToString());
				UserEntity userEntity = LoginUserManager.Instance.UserEntity;
				QueryTableOrderRequest queryTableOrderRequest = JsonConvert.DeserializeObject<QueryTableOrderRequest>(obj.ToString());
				// There is no null check here: whatever the lookup returns is placed in Data, with
				// IsSuccess set to true.
				var entity = new BillEntityManager().GetBillInfoByTicketCode(queryTableOrderRequest.ticketcode);

				serviceResult.Data = entity;
				serviceResult.IsSuccess = true;
				return serviceResult;
			}
			catch (Exception ex)
			{
				LogHelper.Error("findOrderNo err", ex, "", false);
				serviceResult.IsSuccess = false;
				serviceResult.ErrorMessge = "系统异常:" + ex.Message;
			}
			return serviceResult;
		}
	}
}
