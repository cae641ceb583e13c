/*
 * Builds the table list shown to the client. Fun first calls UpdateExpireData so that pauses past
 * their limit are closed before any data is read. It then loads the table configs and attaches
 * each table's advance bookings. For tables with a dining time, it works out the dining duration
 * and the pause duration from that ticket's pause records. The static UpdateExpireData closes
 * pause records that have reached their end time or the configured suspend limit, writes a resume
 * record for each one, and updates the affected tables.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
	[ServiceMapper(Mapper = "queryRestaurantTableConfigList")]
	public class QueryTableConfigListService : ServiceSupplyLogic
	{
		[ServiceMethodExecuter]
		public ServiceResult Fun(object obj)
		{
			ServiceResult result = new ServiceResult();
			try
			{
				var restaurantTableBillTransferManager = new TableBillPausesTimeManager();
				var restaurantTableAdvanceManager = new AdvanceTableManager();
				// The request is whatever text obj.ToString() returns, parsed as JSON.
				QueryRestaurantTableConfigRequest request = JsonConvert.DeserializeObject<QueryRestaurantTableConfigRequest>(obj.ToString());

				// Runs before the table read so that tables whose pause has just expired are
				// listed as resumed.
				UpdateExpireData();

				int totalCount = 0;
				List<RestaurantTableConfigEntity> list = new RestaurantTableConfigManager().GetDataList(request, out totalCount);
				// An empty page still counts as success, but Data is left unset rather than
				// holding an empty tablelist.
				if (list == null || list.Count == 0)
				{
					result.IsSuccess = true;
					return result;
				}

				// A JSON round trip copies the entity fields into the response type wherever the
				// property names match.
				var dataList = JsonConvert.DeserializeObject<List<QueryRestaurantTableConfigResponse>>(JsonConvert.SerializeObject(list));

				//预定信息
				var advanceList = restaurantTableAdvanceManager.GetTableAdvanceList();
				foreach (var table in dataList)
				{
					//预定信息
					table.advanceTableList = advanceList.Where(t => t.tableno == table.tableno).ToList();
					// isadvance is the string flag "1" when the table has at least one booking and
					// "0" otherwise.
					table.isadvance = table.advanceTableList.Count > 0 ? "1" : "0";

					//计时时长
					if (!string.IsNullOrEmpty(table.diningTime))
					{
						// Default duration before any pause data is applied, from diningTime up to
						// now.
						int seconds = RestaurantUtils.TimeDifferenceFroSeconds(table.diningTime, StringHelper.ToDateTimeStr(DateTime.Now));
						table.ordertimestr = RestaurantUtils.ConvertSecondsToTime(seconds);

						if (!string.IsNullOrEmpty(table.tableTicketcode))
						{
							// Starts as the current time and is moved back to the pause start when
							// a pause is in progress, so dining time stops counting during the
							// pause.
							var nowTime = StringHelper.ToDateTimeStr(DateTime.Now);
							//暂停的订单计算
							var tablePauseTimeList = restaurantTableBillTransferManager.GetDataList(table.tableTicketcode);
							if (tablePauseTimeList.Count > 0)
							{
								// Sums only the closed pauses (status "0") that have an end time.
								int pausesTimeSecond = RestaurantUtils.GetPausesTimeSecond(tablePauseTimeList);

								// A record with status "1" is a pause still in progress; only the
								// first one found is used.
								var pausingInfo = tablePauseTimeList.FirstOrDefault(t => t.status == "1");
								if (pausingInfo != null)
								{
									nowTime = pausingInfo.starttime;
									if (!string.IsNullOrEmpty(pausingInfo.eendtime))
									{
										// With a planned end time, the pause figure is the time
										// from now until eendtime.
										int pauseSeconds = RestaurantUtils.TimeDifferenceFroSeconds(StringHelper.ToDateTimeStr(DateTime.Now), pausingInfo.eendtime);
										table.pausetimestr = RestaurantUtils.ConvertSecondsToHoursMinutes(pauseSeconds);
									}
									else
									{
										// With no planned end, the pause figure is the time
										// elapsed since the pause began.
										int pauseSeconds = RestaurantUtils.TimeDifferenceFroSeconds(pausingInfo.starttime, StringHelper.ToDateTimeStr(DateTime.Now));
										table.pausetimestr = RestaurantUtils.ConvertSecondsToHoursMinutes(pauseSeconds);
									}
								}
								else
								{
									// nowTime is still the current time here, so this difference
									// is about zero and the result is close to the total of the
									// closed pauses.
									int pauseSeconds = RestaurantUtils.TimeDifferenceFroSeconds(nowTime, StringHelper.ToDateTimeStr(DateTime.Now));
									pauseSeconds += pausesTimeSecond;
									table.pausetimestr = RestaurantUtils.ConvertSecondsToHoursMinutes(pauseSeconds);
								}
							
								// Example: dining 12:00, current pause began 12:40, earlier closed
								// pauses 5 min: 40 min minus 5 min gives 35 min of dining time.
								seconds = RestaurantUtils.TimeDifferenceFroSeconds(table.diningTime, nowTime);
								seconds -= pausesTimeSecond;
								table.ordertimestr = RestaurantUtils.ConvertSecondsToTime(seconds);
					        }
						}

					}						
				}

				// Sorted by ordernum descending, with a non-numeric value counted as 0, then by
				// createTime; allcount comes from the manager's count.
				result.Data = new
				{
					allcount = totalCount,
					tablelist = dataList.OrderByDescending(t => StringHelper.ToInt(t.ordernum, 0)).ThenBy(t => t.createTime).ToList()
				};

				result.IsSuccess = true;
				return result;
			}
			catch (Exception ex)
			{
				LogHelper.Error("queryRestaurantTableConfigList err", ex);
				result.IsSuccess = false;
				// The exception text is returned to the caller after the 系统异常 prefix.
				result.ErrorMessge = "系统异常:" + ex.Message;
			}
			return result;
		}

		/// <summary>
		/// 更新过期数据
		/// </summary>
		public static void UpdateExpireData()
		{
			// Every failure is logged and swallowed, so Fun carries on even if expiry processing
			// fails.
			try
			{
				new AdvanceTableManager().UpdateExpireEndTime();
				new LockTableOrderManager().DeleteExpireData();

				var manager = new TableBillPausesTimeManager();
				var configManager = new RestaurantTableConfigManager();
				var list = manager.GetPausesingList();

				var recordMgr = new TableOperationRecordsManager();
				// Suspend limit in minutes; a value of 0 or one that does not parse turns off the
				// automatic end below.
				int restaurantTableSuspendTimes = StringHelper.ToInt(RuntimeContext.Instance.RestaurantTableSuspendTimes, 0);
				if (list != null && list.Count > 0)
				{
					var tables = new List<string>();
					foreach (var item in list)
					{
						var pauseList = manager.GetDataList(item.ticketcode);
						// Total of the stored pausestimes minutes across every pause record of
						// this ticket.
						int pausesTimes = pauseList.Sum(t => StringHelper.ToInt(t.pausestimes, 0));
						bool isUpdate = false;
						if (string.IsNullOrEmpty(item.eendtime))
						{
							// Minutes are rounded up, so 20 min 10 s counts as 21.
							int minutes = RestaurantUtils.TimeDifferenceFroMinutes(item.starttime, StringHelper.ToDateTimeStr(DateTime.Now));
							if (restaurantTableSuspendTimes > 0 && pausesTimes + minutes >= restaurantTableSuspendTimes)
							{
								isUpdate = true;
								// Example: limit 30, earlier pauses 10, start 12:00, now 12:21:
								// 10+21 ≥ 30, so the end time is set to 12:20, the start plus the
								// 20 minutes that remained.
								item.endtime = StringHelper.ToDateTimeStr(StringHelper.ToDateTime(item.starttime).AddMinutes(restaurantTableSuspendTimes - pausesTimes));
								item.eendtime = item.endtime;
							}
						}
						else if (!string.IsNullOrEmpty(item.eendtime))
						{
							// A pause that already had a planned end is closed once that time has
							// passed.
							if (StringHelper.ToDateTime(item.eendtime) <= DateTime.Now)
							{
								isUpdate = true;
							}
						}
						if (isUpdate)
						{
							item.status = "0";
							item.endtime = item.eendtime;
							item.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
							// Stored duration is the whole minutes from start to end, rounded up.
							item.pausestimes = RestaurantUtils.TimeDifferenceFroMinutes(item.starttime, item.eendtime).ToString();
							tables.Add(item.ticketcode);

							//添加操作流水
							var record = recordMgr.GetOperationRecordsList(item.shopcode, item.branchcode, item.ticketcode).Where(t => t.operatetype == "4").FirstOrDefault();
							if (record != null)
							{
								record.operatetype = "5";
								record.operatename = "恢复计时";
								record.durationtime = "0";
								record.durationsecond = 0;
								record.addtime = StringHelper.ToDateTimeStr(DateTime.Now);
								record.createtime = StringHelper.ToDateTimeStr(DateTime.Now);
								record.createusername = "系统";
								record.content = record.tablename + "恢复计时，暂停时长" + item.pausestimes;
								recordMgr.Add(record);
							}
						}

					}
					// Writes back every item in the list, including the ones that were left
					// unchanged.
					manager.UpdateEntity(list);
					// Only tickets whose pause was closed in this pass are sent, possibly none.
					configManager.UpdateTablePausesExpireTimeStatus(tables);
				}

			}
			catch (Exception ex)
			{
				LogHelper.Error("UpdateExpireData err", ex);
			}
		}

	}
}
