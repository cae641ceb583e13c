/*
 * Returns every table area from RestaurantTableAreaManager under dataList, marked successful; with
 * no try/catch here, any exception from the manager goes up to the caller.
 */
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
	[ServiceMapper(Mapper= "queryTableAreaList")]
	public class RestaurantTableAreaService : ServiceSupplyLogic
	{
		[ServiceMethodExecuter]
		public ServiceResult Fun()
		{
			ServiceResult result = new ServiceResult();

			List<RestaurantTableAreaEntity> list = new RestaurantTableAreaManager().GetDataList();
			result.Data = new
			{
				dataList = list,
			};

			result.IsSuccess = true;

			return result;
		}
	}
}
