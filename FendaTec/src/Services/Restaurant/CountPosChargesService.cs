/*
 * Computes the time-based charge for a table bill from a JSON request and returns totals plus
 * per-segment detail rows. Fun loads the charge setting, its round rows and the bill's pause
 * records, and returns a flat first-round charge for short sessions. Otherwise it resolves the
 * member discount into the instance fields tablestrategy and tablediscount, then calls GetNewBjf.
 * GetNewBjf splits the period into daily pieces and sends each piece down one of two paths chosen
 * by chargesType. One path counts billable minutes per piece and prices their sum once through
 * GetBjfByShiChang. The other prices each piece directly against the round rows through
 * GetBjfScByShiDuan, GetBjfTotalAmount and GetRemainMinutesAmount, threading a running count of
 * free second-round minutes (useFreeMinutes) through the calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;
using FendaTec.Common;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 计算计费
    /// </summary>
    [ServiceMapper(Mapper = "countPosCharges")]
    public class CountPosChargesService : ServiceSupplyLogic
    {
        /// <summary>
        /// Discount switch read by GetBjfMemberTotalAmount, which applies a discount only when this
        /// is "1". Fun sets it before pricing starts, so the helper methods see the value chosen
        /// for the current request. Fun only overwrites it when roomdiscount or member level data
        /// supplies a value; otherwise the value already on the instance is used. If GetNewBjf is
        /// called without Fun, the default "0" leaves every amount unchanged.
        /// </summary>
        private string tablestrategy = "0";
        /// <summary>
        /// Discount percentage used as amount * value / 100. From roomdiscount it is that value
        /// times ten with two decimals, for example "8.5" becomes "85.00", so a 100.00 charge
        /// becomes 85.00. Empty until Fun or the member data fills it.
        /// </summary>
        private string tablediscount = "";
        /// <summary>
        /// Entry point for the "countPosCharges" service mapping. The incoming object's ToString()
        /// is treated as the request JSON. Any exception from parsing, lookups or arithmetic is
        /// caught at the end and reported as IsSuccess false with the exception message, so callers
        /// always get a ServiceResult back.
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult Fun(Object obj)
        {
            // The raw request text is logged before it is parsed, so input that later fails
            // deserialization is still recorded.
            LogHelper.AddTableLog("countPosCharges", obj.ToString());
            _ = LoginUserManager.Instance.UserEntity;
            PosChargesSetManager pcManager = new PosChargesSetManager();
            PosChargesSetRoundManager pcsrManager = new PosChargesSetRoundManager();
            TableBillPausesTimeManager tbpManager = new TableBillPausesTimeManager();
            ServiceResult resulst = new ServiceResult();
            try
            {
                var request = Newtonsoft.Json.JsonConvert.DeserializeObject<CountPosChargesRequest>(obj.ToString());
                // The response starts with an empty detail model, so the early returns below still
                // hand back a non-null bjfdetail with empty lists.
                CountPosChargesResponse companyConfig = new CountPosChargesResponse()
                {
                    bjfdetail = new BjfdetailModel
                    {
                        posCharges = new PosChargesSetEntity(),
                        posChargesList = new List<PosChargesSetRoundEntity>(),
                        bjfList = new List<BjfModel>()
                    }
                };
                //计费
                PosChargesSetEntity pcEntity = pcManager.GetEntity(request.chargesCode);
                List<PosChargesSetRoundEntity> pcsrList = pcsrManager.GetDataList(request.chargesCode);
                //获取暂停列表
                List<TableBillPausesTimeEntity> tbpList = tbpManager.GetDataList(request.ticketcode);
                // With no charge setting or no round list there is nothing to price. The call
                // still succeeds, but totals and times stay unset.
                if (pcEntity == null || pcsrList == null)
                {
                    resulst.Data = companyConfig;
                    resulst.IsSuccess = true;
                    return resulst;
                }
                // A zero-length session is stretched by one minute so later duration maths never
                // works on zero. For example, start and end both at 10:00:00 make the end
                // 10:01:00, and that adjusted end is also what the response reports.
                if (request.orderStartTime == request.orderEndTime)
                {
                    request.orderEndTime = StringHelper.ToDateTimeStr(StringHelper.ToDateTime(request.orderEndTime).AddMinutes(1));
                }
                //封顶判断
                if (pcEntity.costCap == "0")
                {
                    // A costCap of "0" forces upLimitAmount to "0". GetNewBjf only caps when the
                    // limit is above zero, so this disables capping, and the zero also appears in
                    // the response.
                    pcEntity.upLimitAmount = "0";
                }
                companyConfig.orderStartTime = request.orderStartTime;
                companyConfig.orderEndTime = request.orderEndTime;
                companyConfig.upLimitAmount = pcEntity.upLimitAmount;
                companyConfig.detailcode = request.detailcode;
                companyConfig.bjfdetail.posCharges = pcEntity;
                companyConfig.bjfdetail.posChargesList = pcsrList;
                var uplimitamount = StringHelper.ToDecimal(pcEntity.upLimitAmount);
                string start_time = request.orderStartTime; //开台时间
                string end_time = request.orderEndTime;//结账时间
                int current_time = 0;//继续按钮到现在结账时间
                int paused_time = 0; //暂停时间段
                // Pauses only shorten the displayed and first-round durations when iscurrent is
                // "1". GetNewBjf still receives tbpList either way, and its helpers apply pauses
                // on their own.
                if (request.iscurrent == "1")
                {
                    //如果在暂停状态下点账单打印
                    TableBillPausesTimeEntity tbpModel = tbpList.FirstOrDefault(t => t.status == "1");
                    // An entry with status "1" is treated as a pause still running, so billing
                    // stops at its start time.
                    if (tbpModel != null)
                    {
                        //当前时间减去开始时间
                        end_time = tbpModel.starttime;
                        // Seconds from the open pause's start to now. This value only feeds the
                        // reported pausetime and does not reduce the billed duration.
                        current_time = RestaurantUtils.TimeDifferenceFroSeconds(tbpModel.starttime, StringHelper.ToDateTimeStr(DateTime.Now));
                    }
                    paused_time = RestaurantUtils.GetPausesTimeSecond(tbpList);
                }
                // Net time is the gross seconds between start_time and the possibly clipped
                // end_time, minus the paused seconds. For example, 10:00 to 10:50 with 600 paused
                // seconds gives 3000 - 600 = 2400 seconds, which is 40 minutes for the first-round
                // test.
                var order_time = RestaurantUtils.TimeDifferenceFroSeconds(start_time, end_time);
                var order_time_minute = RestaurantUtils.ConvertSecondsToMinutes(order_time - paused_time);
                // The reported pause time adds finished pauses and the still-running one.
                // ordertimesecond and ordertimestr both use the net figure.
                companyConfig.pausetime = (paused_time + current_time).ToString();
                companyConfig.chargesName = pcEntity.chargesName;
                companyConfig.ordertimesecond = (order_time - paused_time).ToString();
                companyConfig.ordertimestr = RestaurantUtils.ConvertSecondsToTime(order_time - paused_time);
                // If the first-round interval in minutes is still longer than the net minutes,
                // only the flat first-round charge applies. For example, an interval of 30 with 20
                // net minutes bills fristRoundCharge. That charge is not multiplied by head count,
                // gets no member discount, and is not capped. A non-numeric interval reads as 0,
                // so this branch is never taken.
                if (StringHelper.ToInt(pcEntity.fristRoundInterval, 0) > order_time_minute)
                {
                    companyConfig.bjftotal = pcEntity.fristRoundCharge;
                    companyConfig.bjfsubtotal = pcEntity.fristRoundCharge;
                    companyConfig.discounttotal = "0";
                    companyConfig.bjfdetail.bjfList.Add(new BjfModel()
                    {
                        starttime = start_time,
                        endtime = end_time,
                        price = pcEntity.fristRoundCharge,
                        timestr = order_time_minute.ToString(),
                        twousetime = "0"
                    });
                    resulst.Data = companyConfig;
                    resulst.IsSuccess = true;
                    return resulst;
                }
                // When chargeUnit is "2" every amount in GetNewBjf is multiplied by the party
                // size. A missing or unparsable eatnum becomes 0, which zeroes the totals. Any
                // other unit multiplies by 1.
                var tableCountQty = pcEntity.chargeUnit == "2" ? StringHelper.ToInt(request.eatnum, 0) : 1; //台账计费人数
                //查询会员等级权益
                if (!string.IsNullOrEmpty(request.roomdiscount))
                {
                    // A room discount from the request takes priority over the member level, so
                    // the level lookup is skipped entirely.
                    tablestrategy = "1";
                    // The request value is scaled by ten to match the percentage form used by
                    // GetBjfMemberTotalAmount. For example, "9" becomes "90.00", which bills 90%.
                    tablediscount = (StringHelper.ToDecimal(request.roomdiscount) * 10).ToString("f2");
                }
                else if (!string.IsNullOrEmpty(request.levelcode))
                {
                    // The asynchronous member-level lookup is waited on synchronously through
                    // .Result, and the reply is JSON text.
                    var levelinfo = new EvderiaManager().GetMemberLevelInfo(request.levelcode).Result;
                    // An empty reply yields null, so the failure check and the data copy below are
                    // both skipped and the discount fields keep their values.
                    dynamic levelinfo_json = string.IsNullOrEmpty(levelinfo) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject(levelinfo);
                    // A reply whose success field is not "1" is only logged. Its data, if present,
                    // is still copied below.
                    if (levelinfo_json != null && !"1".Equals(levelinfo_json.success.ToString()))
                    {
                        LogHelper.Error(string.Format("GetMemberLevelInfo异常： {0} ", (object)levelinfo_json.errorMsg.ToString()), "【查询会员等级权益】", false);
                    }
                    //会员房价
                    if (levelinfo_json != null && levelinfo_json.data != null)
                    {
                        // Strategy and discount are copied as strings exactly as the member
                        // service returns them. Missing fields inside a non-null data object raise
                        // an exception through the dynamic access, which ends in Fun's catch.
                        tablestrategy = levelinfo_json.data.tablestrategy.ToString();
                        tablediscount = levelinfo_json.data.tablediscount.ToString();
                    }
                }
                if (string.IsNullOrEmpty(pcEntity.twoapplystarttime))
                {
                    // With no configured second-round window start, the window begins at midnight.
                    // Together with the default end below, every time of day falls inside the
                    // window.
                    pcEntity.twoapplystarttime = "00:00";
                }
                if (string.IsNullOrEmpty(pcEntity.twoapplyendtime))
                {
                    // "24:00" is the default end. The helpers replace it with 23:59:59 of the same
                    // day before comparing times.
                    pcEntity.twoapplyendtime = "24:00";
                }
                // The possibly pause-clipped end_time is passed on, while the response still
                // reports the request's orderEndTime.
                CountPosChargesResponse newResponse = GetNewBjf(start_time, end_time, pcEntity, pcsrList, tbpList, tableCountQty);
                companyConfig.bjftotal = newResponse.bjftotal;
                companyConfig.bjfsubtotal = newResponse.bjfsubtotal;
                companyConfig.discounttotal = newResponse.discounttotal;
                companyConfig.bjfdetail.bjfList = newResponse.bjfdetail.bjfList;
                resulst.Data = companyConfig;
                resulst.IsSuccess = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("getAppTableOpenDetails err", ex);
                resulst.IsSuccess = false;
                resulst.ErrorMessge = "系统异常:" + ex.Message;
            }

            return resulst;
        }


        /// <summary>
        /// 计算计费
        /// </summary>
        /// <param name="pcsrList"></param>
        /// <returns></returns>
        public CountPosChargesResponse GetNewBjf(string orderStartTime, string orderEndTime, PosChargesSetEntity pcsModel, List<PosChargesSetRoundEntity> pcsrList, List<TableBillPausesTimeEntity> ptList, int count)
        {
            // Builds the full charge for a start and end time. It splits the period into daily
            // pieces, prices or counts each one according to chargesType, and adds the
            // second-round charge once. The three totals are then multiplied by count and each is
            // capped by upLimitAmount. totalAmount is the list price, discountTotalAmount is the
            // price after any member discount, and discounttotal only gathers amounts that
            // actually went through the member discount.
            decimal totalAmount = 0;//当前总金额
            decimal discountTotalAmount = 0;//折扣金额
            decimal discounttotal = 0;//会员价金额
            int useFreeMinutes = 0;//二轮免费计时时长
            List<BjfModel> bjfList = new List<BjfModel>();
            // GetAcrossDays decides the split. Zero handles the whole period as one piece; a
            // positive value produces acrossDays + 1 daily pieces in the loops below.
            int acrossDays = RestaurantUtils.GetAcrossDays(orderStartTime, orderEndTime);
            // The second-round window is placed on the order's start date only for this ordering
            // test. The helpers rebuild it on each piece's own date.
            DateTime applystartDate = StringHelper.ToDateTime(StringHelper.ToDateTime(orderStartTime).ToString("yyyy-MM-dd " + pcsModel.twoapplystarttime + ":00"));
            DateTime applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(orderStartTime).ToString("yyyy-MM-dd " + pcsModel.twoapplyendtime + ":00"));
            // "24:00" is replaced by 23:59:59 of the same date so the window end stays on the
            // start date.
            if (pcsModel.twoapplyendtime == "24:00") //第二段结束时间24点 修改
            {
                applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(orderStartTime).ToString("yyyy-MM-dd 23:59:59"));
            }
            
            // For chargesType "2", each piece contributes net billable minutes, and their sum is
            // priced in one call to GetBjfByShiChang.
            if (pcsModel.chargesType == "2") //计时计费
            {
                int trueMinutes = 0;
                if (acrossDays > 0)
                {
                    // Piece i runs from the real start (i == 0) or midnight (i > 0) to 23:59:59 of
                    // that day, or to orderEndTime if that comes first. For example, day 1 22:00
                    // to day 3 02:00 with acrossDays 2 gives day 1 22:00–23:59:59, day 2
                    // 00:00–23:59:59 and day 3 00:00–02:00.
                    for (int i = 0; i <= acrossDays; i++)
                    {
                        string start_time = StringHelper.ToDateTimeStr(StringHelper.ToDateTime(orderStartTime).AddDays(i));
                        string end_time = StringHelper.ToDateTime(orderStartTime).AddDays(i).ToString("yyyy-MM-dd 23:59:59");
                        if (i > 0)
                        {
                            start_time = StringHelper.ToDateTime(orderStartTime).AddDays(i).ToString("yyyy-MM-dd 00:00:00");
                        }
                        if (StringHelper.ToDateTime(end_time) > StringHelper.ToDateTime(orderEndTime))
                        {
                            end_time = orderEndTime;
                        }
                        // A window start later than its end means the window runs past midnight,
                        // for example 22:00–06:00, so the wrap-aware counter is used.
                        if(applystartDate > applyendDate)//跨天
                        {
                            BjfTotalMinutes tmpModel = GetBjfShiChangKuaTian(start_time, end_time, pcsModel, pcsrList, ptList, useFreeMinutes);
                            trueMinutes += tmpModel.totalMinutes;
                            // These counters return only the free minutes used in their own piece,
                            // so they are summed here. The chargesType "1" path below assigns
                            // instead, because its helpers return a running total.
                            useFreeMinutes += tmpModel.useFreeMinutes;
                            bjfList.AddRange(tmpModel.bjfList);
                        }
                        else//没跨天
                        {
                            BjfTotalMinutes tmpModel = GetBjfTotalAmountByShiChang(start_time, end_time, pcsModel, pcsrList, ptList, useFreeMinutes);
                            trueMinutes += tmpModel.totalMinutes;
                            useFreeMinutes += tmpModel.useFreeMinutes;
                            bjfList.AddRange(tmpModel.bjfList);
                        }
                    }
                }

                if (acrossDays == 0)
                {
                    if (applystartDate > applyendDate)//跨天
                    {
                        BjfTotalMinutes tmpModel = GetBjfShiChangKuaTian(orderStartTime, orderEndTime, pcsModel, pcsrList, ptList, useFreeMinutes);
                        trueMinutes += tmpModel.totalMinutes;
                        useFreeMinutes += tmpModel.useFreeMinutes;
                        bjfList.AddRange(tmpModel.bjfList);
                    }
                    else//没跨天
                    {
                        BjfTotalMinutes tmpModel = GetBjfTotalAmountByShiChang(orderStartTime, orderEndTime, pcsModel, pcsrList, ptList, useFreeMinutes);
                        trueMinutes += tmpModel.totalMinutes;
                        useFreeMinutes += tmpModel.useFreeMinutes;
                        bjfList.AddRange(tmpModel.bjfList);
                    }
                }
                // Pricing is skipped when nothing is billable, because GetBjfByShiChang would
                // otherwise bill a minimum of one minute.
                if (trueMinutes > 0)
                {
                    BjfTotalAmountModel outPut = GetBjfByShiChang(trueMinutes, pcsModel, pcsrList);
                    totalAmount += outPut.totalAmount;
                    discountTotalAmount += outPut.discountTotalAmount;
                    discounttotal += outPut.discounttotal;
                }

            }
            // For chargesType "1", each piece is priced directly against the round rows, with the
            // free second-round minutes carried from piece to piece.
            if (pcsModel.chargesType == "1") //跨时间段计费
            {
                if (acrossDays > 0)//按时间段 日期大于一天
                {
                    for (int i = 0; i <= acrossDays; i++)
                    {
                        string start_time = StringHelper.ToDateTimeStr(StringHelper.ToDateTime(orderStartTime).AddDays(i));
                        string end_time = StringHelper.ToDateTime(orderStartTime).AddDays(i).ToString("yyyy-MM-dd 23:59:59");
                        if (i > 0)
                        {
                            start_time = StringHelper.ToDateTime(orderStartTime).AddDays(i).ToString("yyyy-MM-dd 00:00:00");
                        }
                        if (StringHelper.ToDateTime(end_time) > StringHelper.ToDateTime(orderEndTime))
                        {
                            end_time = orderEndTime;
                        }
                        // For a window that runs past midnight, the setting's window start and end
                        // are swapped, so 22:00–06:00 becomes 06:00–22:00. GetBjfShiDuanKuaTian
                        // then treats the daytime gap as the part priced without free minutes. The
                        // swap writes the same values on every loop pass because applystartDate
                        // and applyendDate are fixed above. It also changes the entity Fun placed
                        // in the response.
                        if (applystartDate > applyendDate) //时间大于第二段时间
                        {
                            pcsModel.twoapplystarttime = applyendDate.ToString("HH:mm");
                            pcsModel.twoapplyendtime = applystartDate.ToString("HH:mm");
                            BjfTotalAmountModel tmpModel = GetBjfShiDuanKuaTian(start_time, end_time, pcsModel, pcsrList, ptList, useFreeMinutes);
                            totalAmount += tmpModel.totalAmount;
                            discountTotalAmount += tmpModel.discountTotalAmount;
                            discounttotal += tmpModel.discounttotal;
                            useFreeMinutes = tmpModel.useFreeMinutes;
                            bjfList.AddRange(tmpModel.bjfList);
                        }
                        else
                        {
                            // Non-wrapping window: free minutes apply inside the window and the
                            // rest is priced in full. The returned useFreeMinutes is a running
                            // total and is carried into the next day's piece.
                            BjfTotalAmountModel tmpModel = GetBjfTotalAmountByShiDuan(start_time, end_time, pcsModel, pcsrList, ptList, useFreeMinutes);
                            totalAmount += tmpModel.totalAmount;
                            discountTotalAmount += tmpModel.discountTotalAmount;
                            discounttotal += tmpModel.discounttotal;
                            useFreeMinutes = tmpModel.useFreeMinutes;
                            bjfList.AddRange(tmpModel.bjfList);
                        }

                    }
                }
                if (acrossDays == 0)//按时间段 日期等于一天
                {
                    // Same swap as in the multi-day loop, applied to the single piece.
                    if (applystartDate > applyendDate)//时间大于第二段时间
                    {
                        pcsModel.twoapplystarttime = applyendDate.ToString("HH:mm");
                        pcsModel.twoapplyendtime = applystartDate.ToString("HH:mm");
                        BjfTotalAmountModel tmpModel = GetBjfShiDuanKuaTian(orderStartTime, orderEndTime, pcsModel, pcsrList, ptList, useFreeMinutes);
                        totalAmount += tmpModel.totalAmount;
                        discountTotalAmount += tmpModel.discountTotalAmount;
                        discounttotal += tmpModel.discounttotal;
                        useFreeMinutes = tmpModel.useFreeMinutes;
                        bjfList.AddRange(tmpModel.bjfList);
                    }
                    else
                    {
                        // A single non-wrapping piece starts its free-minute count at zero.
                        BjfTotalAmountModel tmpModel = GetBjfTotalAmountByShiDuan(orderStartTime, orderEndTime, pcsModel, pcsrList, ptList, 0);
                        totalAmount += tmpModel.totalAmount;
                        discountTotalAmount += tmpModel.discountTotalAmount;
                        discounttotal += tmpModel.discounttotal;
                        useFreeMinutes = tmpModel.useFreeMinutes;
                        bjfList.AddRange(tmpModel.bjfList);
                    }
                }
            }
            // The second-round charge is added once, not per piece. That happens when any free
            // minutes were consumed, or when the interval is 0 but a charge is still set. For
            // example, an interval of 0 with a charge of 20 adds 20 even though no free minutes
            // exist.
            if (useFreeMinutes > 0 || (StringHelper.ToInt(pcsModel.secondRoundInterval, 0) == 0 && StringHelper.ToDecimal(pcsModel.secondRoundCharge) > 0))//小于第二轮 或者 第二轮免费 却收费用了
            {
                totalAmount += StringHelper.ToDecimal(pcsModel.secondRoundCharge);
                bjfList.Add(new BjfModel()
                {
                    starttime = "",
                    endtime = "",
                    price = pcsModel.secondRoundCharge,
                    timestr = useFreeMinutes + "",
                    twousetime = useFreeMinutes + "",
                    remark = "第二轮计时的价格"
                });
                // The second-round amount goes into discountTotalAmount either way. It only
                // reaches discounttotal when the setting-level isdiscount is "1".
                decimal tmpRoundTotal = StringHelper.ToDecimal(pcsModel.secondRoundCharge);
                decimal tmpRoundDiscount = 0;
                if (pcsModel.isdiscount == "1")
                {
                    tmpRoundTotal = GetBjfMemberTotalAmount(tmpRoundTotal, tablestrategy, tablediscount); ;
                    tmpRoundDiscount = tmpRoundTotal;
                }
                discountTotalAmount += tmpRoundTotal;
                discounttotal += tmpRoundDiscount;
            }
            // Head count is applied after the second-round charge, so that charge is multiplied
            // too. For example, a total of 50 for 2 people becomes 100.
            totalAmount = totalAmount * count; //乘以人数
            discountTotalAmount = discountTotalAmount * count; //乘以人数
            discounttotal = discounttotal * count; //乘以人数

            //判断是否封顶传封顶金额
            decimal uplimitamount = StringHelper.ToDecimal(pcsModel.upLimitAmount);
            // Capping happens after the head-count multiplication, and each total is capped on its
            // own. For example, 150 with a limit of 120 becomes 120. A limit of 0, or one that
            // does not parse, means no cap.
            if (uplimitamount > 0 && totalAmount > uplimitamount)
            {
                totalAmount = uplimitamount;
            }
            if (uplimitamount > 0 && discountTotalAmount > uplimitamount)
            {
                discountTotalAmount = uplimitamount;
            }
            if (uplimitamount > 0 && discounttotal > uplimitamount)
            {
                discounttotal = uplimitamount;
            }
            CountPosChargesResponse resulst = new CountPosChargesResponse()
            {
                bjfdetail = new BjfdetailModel
                {
                    bjfList = new List<BjfModel>()
                },
                bjftotal = totalAmount.ToString("f2"),
                bjfsubtotal = discountTotalAmount.ToString("f2"),
                discounttotal = discounttotal.ToString("f2")
            };
            // Detail rows from all pieces and helpers are returned sorted by their start time.
            resulst.bjfdetail.bjfList = bjfList.OrderBy(t => StringHelper.ToDateTime(t.starttime)).ToList();
            return resulst;
        }

        /// <summary>
        /// 统一计时
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="pcsModel"></param>
        /// <param name="pcsrList"></param>
        /// <param name="useFreeMinutes"></param>
        /// <returns></returns>
        BjfTotalMinutes GetBjfTotalAmountByShiChang(string startTime, string endTime, PosChargesSetEntity pcsModel, List<PosChargesSetRoundEntity> pcsrList, List<TableBillPausesTimeEntity> pausesList, int useFreeMinutes)
        {
            // Counts billable minutes for one same-day piece when the second-round window does not
            // cross midnight. First it finds how much of the piece lies inside the window. That
            // overlap is capped at the remaining free allowance (secondRoundInterval -
            // useFreeMinutes) and becomes the free minutes used here. The billable minutes are the
            // piece's minutes minus those free minutes and, when any are used, the pause seconds.
            var applystartDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsModel.twoapplystarttime + ":00"));
            var applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsModel.twoapplyendtime + ":00"));
            if (pcsModel.twoapplyendtime == "24:00") //第二段结束时间24点 修改
            {
                applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd 23:59:59"));
            }
            int trueMinutes = 0;
            BjfTotalMinutes bjfresult = new BjfTotalMinutes();
            // secondRoundInterval is the free allowance in minutes. A missing or non-numeric value
            // reads as 0.
            int FreeMinutes = StringHelper.ToInt(pcsModel.secondRoundInterval, 0); //服务前两轮计时时长
            //继续按钮到现在结账时间：正在暂停时，计费截止到暂停开始
            var tbpModel = pausesList.FirstOrDefault(t => t.status == "1");
            // If a pause is still open and began before this piece ends, the piece is cut at the
            // pause start. It is never cut earlier than its own start, so a pause that began
            // earlier leaves a zero-length piece.
            if (tbpModel != null && StringHelper.ToDateTime(tbpModel.starttime) < StringHelper.ToDateTime(endTime))
            {
                endTime = StringHelper.ToDateTime(tbpModel.starttime) > StringHelper.ToDateTime(startTime) ? tbpModel.starttime : startTime;
            }
            //在时段内的
            if ((StringHelper.ToDateTime(startTime) <= applystartDate && StringHelper.ToDateTime(endTime) <= applystartDate) ||
                (StringHelper.ToDateTime(startTime) >= applyendDate && StringHelper.ToDateTime(endTime) >= applyendDate)
                )
            {
                // Piece lies wholly before or wholly after the window, so there is no overlap.
                trueMinutes = 0;
            }
            else if (StringHelper.ToDateTime(startTime) >= applystartDate && StringHelper.ToDateTime(endTime) <= applyendDate)
            {
                // Piece lies wholly inside the window, so the whole piece counts.
                trueMinutes = RestaurantUtils.TimeDifferenceFroMinutes(startTime, endTime);
            }
            else if (StringHelper.ToDateTime(startTime) >= applystartDate && StringHelper.ToDateTime(endTime) >= applyendDate)
            {
                // Piece starts in the window and ends after it, so only the part up to the window
                // end counts.
                trueMinutes = RestaurantUtils.TimeDifferenceFroMinutes(startTime, applyendDate);
            }
            else if (StringHelper.ToDateTime(startTime) < applystartDate && StringHelper.ToDateTime(endTime) <= applyendDate && StringHelper.ToDateTime(endTime) >= applystartDate)
            {
                // Piece starts before the window and ends inside it, so the part from the window
                // start counts.
                trueMinutes = RestaurantUtils.TimeDifferenceFroMinutes(applystartDate, endTime);
            }
            else if (StringHelper.ToDateTime(startTime) < applystartDate && StringHelper.ToDateTime(endTime) >= applyendDate)
            {
                // Piece covers the whole window, so the full window length counts.
                trueMinutes = RestaurantUtils.TimeDifferenceFroMinutes(applystartDate, applyendDate);
            }
            //结算的分钟大于0  并且免费时间要小于免费时间
            if (useFreeMinutes < FreeMinutes && trueMinutes > 0)
            {
                //扣除免费的时间
                if (trueMinutes > FreeMinutes - useFreeMinutes)
                {
                    // Overlap larger than the remaining allowance is cut down to it. For example,
                    // an allowance of 30 with 10 already used and an overlap of 120 gives 20 free
                    // minutes.
                    trueMinutes = FreeMinutes - useFreeMinutes;
                }
            }
            else if (FreeMinutes > 0)
            {
                // With the allowance already used up, nothing here is free. When
                // secondRoundInterval is 0 this branch is not reached, so the whole overlap counts
                // as free minutes and is removed from the billable time.
                trueMinutes = 0;
            }
            var order_time = RestaurantUtils.TimeDifferenceFroSeconds(startTime, endTime);
            //暂停时段
            var paused_time = RestaurantUtils.GetPausesTimeSecond(pausesList);
            // The incoming count is dropped; the value returned below covers this piece only.
            useFreeMinutes = 0;
            //计算免费时长时，暂停的时间不计算到里面  2022-08-11 修改
            if (trueMinutes > 0)
            {
                // Pause seconds from the entire pause list, not only those inside this piece, are
                // added to the free minutes. This happens only when some free minutes were used,
                // so pauses reduce the billable time only in that case.
                useFreeMinutes = RestaurantUtils.ConvertSecondsToMinutes(trueMinutes * 60 + paused_time);
            }
            var xiaofeiMinutes = RestaurantUtils.TimeDifferenceFroMinutes(startTime, endTime);
            // Billable minutes equal the raw piece minutes minus the free and paused minutes. For
            // example, 10:00–12:00 with 30 free minutes and no pauses gives 120 - 30 = 90.
            var jesunMinutes = xiaofeiMinutes - useFreeMinutes;
            List<BjfModel> bjfList = new List<BjfModel>();
            bjfList.Add(new BjfModel()
            {
                starttime = startTime,
                endtime = endTime,
                price = "0",
                timestr = jesunMinutes + "",
                twousetime = useFreeMinutes + "",
                remark = "未扣减前时间：" + xiaofeiMinutes
            });
            // GetNewBjf sums totalMinutes across pieces and prices the total once. The detail row
            // carries a price of "0" because pricing happens later.
            bjfresult.totalMinutes = jesunMinutes;
            bjfresult.bjfList = bjfList;
            bjfresult.useFreeMinutes = useFreeMinutes;
            return bjfresult;
        }

        /// <summary>
        /// 跨天统一计时
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="pcsModel"></param>
        /// <param name="pcsrList"></param>
        /// <param name="useFreeMinutes"></param>
        /// <returns></returns>
        BjfTotalMinutes GetBjfShiChangKuaTian(string startTime, string endTime, PosChargesSetEntity pcsModel, List<PosChargesSetRoundEntity> pcsrList, List<TableBillPausesTimeEntity> pausesList, int useFreeMinutes)
        {
            // Counts billable minutes for one piece when the second-round window crosses midnight.
            // The window is built on the piece's own date with its end earlier than its start, for
            // example 22:00 and 06:00. Free minutes are taken from the part before the window end
            // and from the part after the window start, within the remaining allowance. The rest
            // of the calculation matches GetBjfTotalAmountByShiChang.
            var applystartDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsModel.twoapplystarttime + ":00"));
            var applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsModel.twoapplyendtime + ":00"));
            // Both "24:00" and "23:59" are moved to 23:59:59 of the piece's date.
            if (pcsModel.twoapplyendtime == "24:00" || pcsModel.twoapplyendtime == "23:59") //第二段结束时间24点 修改
            {
                applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd 23:59:59"));
            }
            int FreeMinutes = StringHelper.ToInt(pcsModel.secondRoundInterval, 0); //服务前两轮计时时长
            int trueMinutes = 0;
            //继续按钮到现在结账时间：正在暂停时，计费截止到暂停开始
            var tbpModel = pausesList.FirstOrDefault(t => t.status == "1");
            if (tbpModel != null && StringHelper.ToDateTime(tbpModel.starttime) < StringHelper.ToDateTime(endTime))
            {
                // Same open-pause cut as in the non-wrapping counter: the piece ends at the pause
                // start, but never before the piece start.
                endTime = StringHelper.ToDateTime(tbpModel.starttime) > StringHelper.ToDateTime(startTime) ? tbpModel.starttime : startTime;
            }
            //判断开始日期在  第二段开始时间 做大于  判断结束时间 大于 第二段开始时间 小于 第一段结束（跨天）24:00 
            //在时段内的
            if (StringHelper.ToDateTime(startTime) < applyendDate && useFreeMinutes < FreeMinutes)
            {
                // Morning part: minutes from the piece start to the window end.
                int tmpMinutes = RestaurantUtils.TimeDifferenceFroMinutes(startTime, applyendDate);
                if (tmpMinutes > 0)
                {
                    if (tmpMinutes > FreeMinutes || (tmpMinutes + useFreeMinutes) >= FreeMinutes)
                    {
                        // When this part reaches or passes the remaining allowance, the free
                        // minutes are set to exactly that allowance, overwriting any earlier
                        // value.
                        trueMinutes = FreeMinutes - useFreeMinutes;
                    }
                    // Otherwise the part is added in full, because it stays below the allowance.
                    if ((tmpMinutes + useFreeMinutes) < FreeMinutes)
                    {
                        trueMinutes += tmpMinutes;
                    }
                }
            }
            // Evening part: used only when the piece ends after the window end. It counts from the
            // window start to the piece end, and a piece ending before the window start gives a
            // non-positive count that is skipped. For example, with an allowance of 60 and a piece
            // from 05:00 to 23:00, the morning part gives 60, and the evening part 22:00–23:00
            // sets it to 60 again.
            if(StringHelper.ToDateTime(endTime)> applyendDate && useFreeMinutes<FreeMinutes)
            {
                //第二段开始到结账时间
                int tmpMinutes = RestaurantUtils.TimeDifferenceFroMinutes(applystartDate, endTime);
                if (tmpMinutes > 0)
                {
                    if (tmpMinutes > FreeMinutes || (tmpMinutes + useFreeMinutes) >= FreeMinutes)
                    {
                        trueMinutes = FreeMinutes - useFreeMinutes;
                    }
                    if ((tmpMinutes + useFreeMinutes) < FreeMinutes)
                    {
                        trueMinutes += tmpMinutes;
                    }
                }
            }
            var order_time = RestaurantUtils.TimeDifferenceFroSeconds(startTime, endTime);
            //暂停时段
            var paused_time = RestaurantUtils.GetPausesTimeSecond(pausesList);
            // As in the non-wrapping counter, the returned free minutes cover this piece only and
            // include all paused seconds when any free minutes were used.
            useFreeMinutes = 0;
            //计算免费时长时，暂停的时间不计算到里面  2022-08-11 修改
            if (trueMinutes > 0)
            {
                useFreeMinutes = RestaurantUtils.ConvertSecondsToMinutes(trueMinutes * 60 + paused_time);
            }
            var xiaofeiMinutes = RestaurantUtils.TimeDifferenceFroMinutes(startTime, endTime);
            var jesunMinutes = xiaofeiMinutes - useFreeMinutes;
            List<BjfModel> bjfList = new List<BjfModel>();
            bjfList.Add(new BjfModel()
            {
                starttime = startTime,
                endtime = endTime,
                price = "0",
                timestr = jesunMinutes + "",
                twousetime = useFreeMinutes + "",
                remark = "未扣减前时间：" + xiaofeiMinutes
            });
            // totalMinutes is the billable remainder. GetNewBjf sums it over all pieces before
            // pricing.
            return new BjfTotalMinutes() { totalMinutes = jesunMinutes, useFreeMinutes = useFreeMinutes, bjfList = bjfList };
        }

        /// <summary>
        /// 按时长计费
        /// </summary>
        /// <param name="bjfMinutes">总时长</param>
        /// <param name="pcsModel"></param>
        /// <param name="pcsrList"></param>
        /// <returns></returns>
        BjfTotalAmountModel GetBjfByShiChang(int bjfMinutes, PosChargesSetEntity pcsModel, List<PosChargesSetRoundEntity> pcsrList)
        {
            // Prices a total minute count with one rate row. The minutes are split into whole
            // hours (days * 24 + hours) and leftover minutes. The row is chosen by tier: the row
            // with the largest intervalTime not above the hour count. Here intervalAmount is
            // treated as an hourly rate and is not divided by intervalTime.
            decimal totalAmount = 0;//总金额
            decimal discountTotalAmount = 0;//折扣总金额
            decimal discounttotal = 0;//会员价总金额
            if (bjfMinutes <= 0)
            {
                // Zero or negative input is billed as one minute, so a call always produces a
                // charge when the rows have a price.
                bjfMinutes = 1;
            }
            FormatTableTimeModel fttModel = RestaurantUtils.FormatTableTimeByMinutes(bjfMinutes);
            //按小时计算
            int hours = fttModel.Days * 24 + fttModel.Hours;
            PosChargesSetRoundEntity roundModel = new PosChargesSetRoundEntity();
            // For remainChargeUnit "1", the row with intervalTime 1 is the fallback, then the row
            // with the smallest intervalTime, then an empty entity that prices at 0.
            if (pcsModel.remainChargeUnit == "1")
            {
                //小于1的费用
                roundModel = pcsrList.FirstOrDefault(t => StringHelper.ToInt(t.intervalTime, 0) == 1) ?? pcsrList.OrderBy(t => StringHelper.ToInt(t.intervalTime, 0)).FirstOrDefault() ?? new PosChargesSetRoundEntity();

                if (hours > 0)
                {
                    //获取折扣金额

                    roundModel = pcsrList.Where(t => StringHelper.ToInt(t.intervalTime, 0) <= hours).OrderByDescending(t => StringHelper.ToInt(t.intervalTime, 0)).FirstOrDefault() ?? roundModel;
                    // Hours are billed at the tier row's amount. For example, 2 hours at a row
                    // amount of 30 gives 60.
                    totalAmount += StringHelper.ToDecimal(roundModel.intervalAmount) * hours;
                }
                if (fttModel.Minutes > 0)
                {
                    // Leftover minutes are billed in blocks of partTime minutes, each costing
                    // intervalAmount / 60 * partTime. A partial block counts once its remainder
                    // reaches partChargeTime. For example, 2 hours 30 minutes at a rate of 30 with
                    // partTime 15 and partChargeTime 5 gives 60 + 2 * 7.5 = 75. A partTime that
                    // reads as 0 throws DivideByZeroException, which ends in Fun's catch.
                    var minuteRowPrice = (StringHelper.ToDecimal(roundModel.intervalAmount) / 60) * StringHelper.ToInt(pcsModel.partTime, 0);
                    int minutes = fttModel.Minutes / StringHelper.ToInt(pcsModel.partTime, 0);
                    if (fttModel.Minutes % StringHelper.ToInt(pcsModel.partTime, 0) >= StringHelper.ToInt(pcsModel.partChargeTime, 0))
                    {
                        minutes++;
                    }
                    //剩余分钟计费
                    totalAmount += (minuteRowPrice * minutes);
                }

            }
            // For remainChargeUnit "2", leftover minutes are either dropped or round the hours up.
            // Nothing is billed per minute.
            if (pcsModel.remainChargeUnit == "2")
            {
                //非整点收费方式（按天收费）
                if (pcsModel.partTimeChargeType == "2" && fttModel.Minutes > 0)
                {
                    // With partTimeChargeType "2", any leftover minute rounds the hours up. For
                    // example, 2 hours 10 minutes bills 3 hours.
                    hours++;
                }
                // The tier row is chosen after rounding. If no row qualifies, the row with the
                // smallest intervalTime is used.
                roundModel = pcsrList.Where(t => StringHelper.ToInt(t.intervalTime, 0) <= hours).OrderByDescending(t => StringHelper.ToInt(t.intervalTime, 0)).FirstOrDefault() ?? pcsrList.OrderBy(t => StringHelper.ToInt(t.intervalTime, 0)).FirstOrDefault() ?? new PosChargesSetRoundEntity();
                totalAmount += StringHelper.ToDecimal(roundModel.intervalAmount) * hours;
            }
            // Unlike GetBjfTotalAmount, discounttotal here equals the full amount even when no
            // discount applies.
            discountTotalAmount = totalAmount;
            discounttotal = totalAmount;

            // The discount flag is read from the chosen rate row, not from the setting. If
            // remainChargeUnit is neither "1" nor "2", the empty row and a zero total are
            // returned.
            if (roundModel.isdiscount == "1")
            {
                discountTotalAmount = GetBjfMemberTotalAmount(totalAmount, tablestrategy, tablediscount);
                discounttotal = discountTotalAmount;
            }
            return new BjfTotalAmountModel() { totalAmount = totalAmount, discountTotalAmount = discountTotalAmount, discounttotal = discounttotal };
        }

        /// <summary>
        /// 跨天的按时段计算
        /// </summary>
        /// <param name="pcsModel"></param>
        /// <param name="pcsrList"></param>
        /// <returns></returns>
        BjfTotalAmountModel GetBjfShiDuanKuaTian(string startTime, string endTime, PosChargesSetEntity pcsModel, List<PosChargesSetRoundEntity> pcsrList, List<TableBillPausesTimeEntity> pausesList, int useFreeMinutes)
        {
            // Prices one piece whose caller has already swapped the window to the daytime gap
            // between the window's end and start. Time inside that gap is priced by
            // GetBjfTotalAmount with no free minutes. Time outside it goes through
            // GetBjfScByShiDuan, which spends free minutes first. For example, with 22:00–06:00
            // swapped to 06:00–22:00, a piece from 20:00 to 23:30 prices 20:00–22:00 in full and
            // 22:00–23:30 with free minutes.
            decimal totalAmount = 0;//总金额
            decimal discountTotalAmount = 0;//折扣总金额
            decimal discounttotal = 0;//会员价总金额
            List<BjfModel> bjfList = new List<BjfModel>();
            DateTime applystartDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsModel.twoapplystarttime + ":00"));
            DateTime applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsModel.twoapplyendtime + ":00"));
            // Both "24:00" and "23:59" become 23:59:59, so a gap that ends at midnight stays on
            // the same date.
            if (pcsModel.twoapplyendtime == "24:00" || pcsModel.twoapplyendtime == "23:59") //第二段结束时间24点 修改
            {
                applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd 23:59:59"));
            }
            BjfTotalAmountModel bjfResult = new BjfTotalAmountModel();
            // Piece lies wholly before or wholly after the gap, so all of it is eligible for free
            // minutes.
            if ((StringHelper.ToDateTime(startTime) <= applystartDate && StringHelper.ToDateTime(endTime) <= applystartDate) ||
                (StringHelper.ToDateTime(startTime) >= applyendDate && StringHelper.ToDateTime(endTime) >= applyendDate)
                )
            {//时间都小于或者都大于第二段时间
                //第一段
                bjfResult = GetBjfScByShiDuan(startTime, endTime, pcsModel, pcsrList, pausesList, useFreeMinutes);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                useFreeMinutes = bjfResult.useFreeMinutes;
                bjfList.AddRange(bjfResult.bjfList);
            }
            else if (StringHelper.ToDateTime(startTime) >= applystartDate && StringHelper.ToDateTime(endTime) <= applyendDate && StringHelper.ToDateTime(endTime) >= applystartDate)
            {//开始时间在时段内--结束时间小于二段时间
                //第二段
                bjfResult = GetBjfTotalAmount(startTime, endTime, pcsModel, pcsrList, pausesList);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                bjfList.AddRange(bjfResult.bjfList);
            }
            else if (StringHelper.ToDateTime(startTime) >= applystartDate && StringHelper.ToDateTime(endTime) >= applyendDate && StringHelper.ToDateTime(startTime) <= applyendDate)
            {//开始时间在时段内--结束时间大于第二段时间

                // Piece starts in the gap and runs past its end. The gap part is priced in full,
                // then the rest is priced after free minutes.
                bjfResult = GetBjfTotalAmount(startTime, StringHelper.ToDateTimeStr(applyendDate), pcsModel, pcsrList, pausesList);//第二段
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                bjfList.AddRange(bjfResult.bjfList);

                bjfResult = GetBjfScByShiDuan(StringHelper.ToDateTimeStr(applyendDate), endTime, pcsModel, pcsrList, pausesList, useFreeMinutes);//第一段
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                useFreeMinutes = bjfResult.useFreeMinutes;
                bjfList.AddRange(bjfResult.bjfList);
            }
            else if (StringHelper.ToDateTime(startTime) < applystartDate && StringHelper.ToDateTime(endTime) <= applyendDate && StringHelper.ToDateTime(endTime) >= applystartDate)
            {//开始时间小于时段--结束时间在时段内  
                // Piece starts before the gap and ends inside it. The gap part is priced in full
                // first, then the earlier part gets the free minutes.
                bjfResult = GetBjfTotalAmount(StringHelper.ToDateTimeStr(applystartDate), endTime, pcsModel, pcsrList, pausesList);//第二段
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                bjfList.AddRange(bjfResult.bjfList);

                bjfResult = GetBjfScByShiDuan(startTime, StringHelper.ToDateTimeStr(applystartDate), pcsModel, pcsrList, pausesList, useFreeMinutes);//第一段
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                useFreeMinutes = bjfResult.useFreeMinutes;
                bjfList.AddRange(bjfResult.bjfList);
            }
            else if (StringHelper.ToDateTime(startTime) < applystartDate && StringHelper.ToDateTime(endTime) >= applyendDate && StringHelper.ToDateTime(endTime) >= applystartDate)
            {//开始时间小于时段--结束时间大于时段结束时间  2023-03-23
                // Piece covers the whole gap. The gap is priced in full, and the free minutes go
                // first to the part before the gap, then whatever remains to the part after it.
                bjfResult = GetBjfTotalAmount(StringHelper.ToDateTimeStr(applystartDate), StringHelper.ToDateTimeStr(applyendDate), pcsModel, pcsrList, pausesList);//第二段
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                bjfList.AddRange(bjfResult.bjfList);


                bjfResult = GetBjfScByShiDuan(startTime, StringHelper.ToDateTimeStr(applystartDate), pcsModel, pcsrList, pausesList, useFreeMinutes);//第一段
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                useFreeMinutes = bjfResult.useFreeMinutes;
                bjfList.AddRange(bjfResult.bjfList);

                bjfResult = GetBjfScByShiDuan(StringHelper.ToDateTimeStr(applyendDate), endTime, pcsModel, pcsrList, pausesList, useFreeMinutes);//第一段
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                useFreeMinutes = bjfResult.useFreeMinutes;
                bjfList.AddRange(bjfResult.bjfList);
            }
            // useFreeMinutes is returned as a running total, and GetNewBjf assigns it straight
            // back.
            return new BjfTotalAmountModel() { totalAmount = totalAmount, discountTotalAmount = discountTotalAmount, discounttotal = discounttotal, useFreeMinutes = useFreeMinutes, bjfList = bjfList };
        }
        /// <summary>
        /// 第一段计费——计算有免费的
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="pcsModel"></param>
        /// <param name="pcsrList"></param>
        /// <param name="useFreeMinutes">二轮计费 消费了几分钟</param>
        /// <returns></returns>
        public BjfTotalAmountModel GetBjfScByShiDuan(string startTime, string endTime, PosChargesSetEntity pcsModel, List<PosChargesSetRoundEntity> pcsrList, List<TableBillPausesTimeEntity> pausesList, int useFreeMinutes)
        {
            // Prices a range in which free second-round minutes are spent first. The free span
            // starts at startTime and lasts for the smaller of the remaining allowance and the
            // range length. It is recorded as a zero-price row, and the rest of the range is
            // priced by GetBjfTotalAmount. For example, an allowance of 30 with 10 used and a
            // 60-minute range gives 20 free minutes, prices the remaining 40, and returns 30 as
            // the running total.
            decimal totalAmount = 0;//总金额
            decimal discountTotalAmount = 0;//折扣总金额
            decimal discounttotal = 0;//会员价总金额
            List<BjfModel> bjfList = new List<BjfModel>();
            int FreeMinutes = StringHelper.ToInt(pcsModel.secondRoundInterval, 0); //服务前两轮计时时长

            //计算是否有免费
            int minutes = RestaurantUtils.TimeDifferenceFroMinutes(startTime, endTime);
            // When there is no allowance left, the priced part starts at the range start.
            string tempEndTime = startTime;
            int isFreeMinutes = 0;
            // A zero-length or reversed range produces no rows and a zero charge, and the count
            // comes back unchanged.
            if (minutes > 0)
            {
                if (FreeMinutes > useFreeMinutes)
                {
                    isFreeMinutes = FreeMinutes - useFreeMinutes;
                    // The free span cannot run past the end of this range.
                    if (isFreeMinutes > minutes)
                    {
                        isFreeMinutes = minutes;
                    }
                    tempEndTime = StringHelper.ToDateTimeStr(StringHelper.ToDateTime(startTime).AddMinutes(isFreeMinutes));
                    // The running total is raised before the priced part, so the first priced row
                    // can report it.
                    useFreeMinutes += isFreeMinutes;
                    //免费时段时间插入
                    if (isFreeMinutes > 0)
                    {
                        bjfList.Add(new BjfModel()
                        {
                            starttime = startTime,
                            endtime = tempEndTime,
                            price = "0",
                            timestr = "",
                            twousetime = isFreeMinutes + "",
                            remark = "免费时段"
                        });
                    }
                }
                //还有免费优惠的时段
                if (StringHelper.ToDateTime(tempEndTime) < StringHelper.ToDateTime(endTime))
                {
                    // Only the time left after the free span is priced.
                    var tmpModel = GetBjfTotalAmount(tempEndTime, endTime, pcsModel, pcsrList, pausesList);
                    totalAmount += tmpModel.totalAmount;
                    discountTotalAmount += tmpModel.discountTotalAmount;
                    discounttotal += tmpModel.discounttotal;
                    if (tmpModel.bjfList.Count > 0)
                    {
                        // The first priced row carries the running free-minute total for display.
                        tmpModel.bjfList[0].twousetime = useFreeMinutes + "";
                    }
                    bjfList.AddRange(tmpModel.bjfList);
                }


            }
            return new BjfTotalAmountModel() { totalAmount = totalAmount, discountTotalAmount = discountTotalAmount, discounttotal = discounttotal, useFreeMinutes = useFreeMinutes, bjfList = bjfList };
        }


        /// <summary>
        /// 按时段计费
        /// </summary>
        /// <param name="pcsModel"></param>
        /// <param name="pcsrList"></param>
        /// <returns></returns>
        BjfTotalAmountModel GetBjfTotalAmountByShiDuan(string startTime, string endTime, PosChargesSetEntity pcsModel, List<PosChargesSetRoundEntity> pcsrList, List<TableBillPausesTimeEntity> pausesList, int useFreeMinutes)
        {
            // Prices one piece when the second-round window does not cross midnight. Time inside
            // the window goes through GetBjfScByShiDuan, which spends free minutes first. Time
            // outside it is priced in full by GetBjfTotalAmount. With the default 00:00–24:00
            // window set by Fun, every piece is inside, so free minutes always apply from the
            // piece start.
            decimal totalAmount = 0;//总金额
            decimal discountTotalAmount = 0;//折扣总金额
            decimal discounttotal = 0;//会员价总金额
            DateTime applystartDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsModel.twoapplystarttime + ":00"));
            DateTime applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsModel.twoapplyendtime + ":00"));
            // As in the other helpers, "24:00" and "23:59" are moved to 23:59:59 of the piece's
            // date.
            if (pcsModel.twoapplyendtime == "24:00" || pcsModel.twoapplyendtime == "23:59") //第二段结束时间24点 修改
            {
                applyendDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd 23:59:59"));
            }
            //在免费时段内
            BjfTotalAmountModel bjfResult = new BjfTotalAmountModel();
            List<BjfModel> bjfList = new List<BjfModel>();
            if ((StringHelper.ToDateTime(startTime) <= applystartDate && StringHelper.ToDateTime(endTime) <= applystartDate) ||
                (StringHelper.ToDateTime(startTime) >= applyendDate && StringHelper.ToDateTime(endTime) >= applyendDate)
                )
            {
                // Piece lies wholly before or wholly after the window, so it is priced in full and
                // the count passes through unchanged.
                bjfResult = GetBjfTotalAmount(startTime, endTime, pcsModel, pcsrList, pausesList);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                bjfList.AddRange(bjfResult.bjfList);
            }
            else if (StringHelper.ToDateTime(startTime) >= applystartDate && StringHelper.ToDateTime(endTime) <= applyendDate && StringHelper.ToDateTime(endTime) >= applystartDate)
            {
                // Piece lies wholly inside the window, so free minutes apply from its start.
                bjfResult = GetBjfScByShiDuan(startTime, endTime, pcsModel, pcsrList, pausesList, useFreeMinutes);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                useFreeMinutes = bjfResult.useFreeMinutes;
                bjfList.AddRange(bjfResult.bjfList);
            }
            else if (StringHelper.ToDateTime(startTime) >= applystartDate && StringHelper.ToDateTime(endTime) >= applyendDate && StringHelper.ToDateTime(startTime) <= applyendDate)
            {
                // Piece starts inside the window and ends after it. Free minutes are spent up to
                // the window end, and the rest is priced in full.
                bjfResult = GetBjfScByShiDuan(startTime, StringHelper.ToDateTimeStr(applyendDate), pcsModel, pcsrList, pausesList, useFreeMinutes);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                useFreeMinutes = bjfResult.useFreeMinutes;
                bjfList.AddRange(bjfResult.bjfList);

                bjfResult = GetBjfTotalAmount(StringHelper.ToDateTimeStr(applyendDate), endTime, pcsModel, pcsrList, pausesList);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                bjfList.AddRange(bjfResult.bjfList);
            }
            else if (StringHelper.ToDateTime(startTime) < applystartDate && StringHelper.ToDateTime(endTime) <= applyendDate && StringHelper.ToDateTime(endTime) >= applystartDate)
            {
                // Piece starts before the window and ends inside it. Free minutes start at the
                // window start, and the part before the window is priced in full.
                bjfResult = GetBjfScByShiDuan(StringHelper.ToDateTimeStr(applystartDate), endTime, pcsModel, pcsrList, pausesList, useFreeMinutes);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                useFreeMinutes = bjfResult.useFreeMinutes;
                bjfList.AddRange(bjfResult.bjfList);

                bjfResult = GetBjfTotalAmount(startTime, StringHelper.ToDateTimeStr(applystartDate), pcsModel, pcsrList, pausesList);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                bjfList.AddRange(bjfResult.bjfList);
            }
            else if (StringHelper.ToDateTime(startTime) < applystartDate && StringHelper.ToDateTime(endTime) >= applyendDate && StringHelper.ToDateTime(endTime) >= applystartDate)
            {
                // Piece covers the whole window, for example a window of 10:00–14:00 with a piece
                // from 09:00 to 15:00. Free minutes are spent inside 10:00–14:00, while
                // 09:00–10:00 and 14:00–15:00 are priced in full.
                bjfResult = GetBjfScByShiDuan(StringHelper.ToDateTimeStr(applystartDate), StringHelper.ToDateTimeStr(applyendDate), pcsModel, pcsrList, pausesList, useFreeMinutes);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                useFreeMinutes = bjfResult.useFreeMinutes;
                bjfList.AddRange(bjfResult.bjfList);


                bjfResult = GetBjfTotalAmount(startTime, StringHelper.ToDateTimeStr(applystartDate), pcsModel, pcsrList, pausesList);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                bjfList.AddRange(bjfResult.bjfList);

                bjfResult = GetBjfTotalAmount(StringHelper.ToDateTimeStr(applyendDate), endTime, pcsModel, pcsrList, pausesList);
                totalAmount += bjfResult.totalAmount;
                discountTotalAmount += bjfResult.discountTotalAmount;
                discounttotal += bjfResult.discounttotal;
                bjfList.AddRange(bjfResult.bjfList);
            }
            // The returned useFreeMinutes is the running total after this piece.
            return new BjfTotalAmountModel() { totalAmount = totalAmount, discountTotalAmount = discountTotalAmount, discounttotal = discounttotal, useFreeMinutes = useFreeMinutes, bjfList = bjfList };
        }

        /// <summary>
        /// 计算按时段 不免费
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="pcsModel"></param>
        /// <param name="pcsrList"></param>
        /// <returns></returns>
        BjfTotalAmountModel GetBjfTotalAmount(string startTime, string endTime, PosChargesSetEntity pcsModel, List<PosChargesSetRoundEntity> pcsrList, List<Models.Restaurant.TableBillPausesTimeEntity> pausesList)
        {
            // Prices a range against the round rows, which each cover a time-of-day span with its
            // own rate. Rows are visited in order of their startTime strings. Each row whose span
            // on the current date contains the current start bills from there to its own end or
            // the range end. startTime then moves to that row's end, so later rows continue the
            // range. Finished pauses inside each billed stretch are subtracted.
            BjfTotalAmountModel bjfResult = new BjfTotalAmountModel()
            {
                totalAmount = 0,
                discountTotalAmount = 0,
                discounttotal = 0,
                bjfList = new List<BjfModel>()
            };

            // Moving startTime forward only works if the rows are visited in clock order. The
            // string sort matches that only for zero-padded "HH:mm" values.
            foreach (PosChargesSetRoundEntity pcsrModel in pcsrList.OrderBy(t => t.startTime)) //遍历计费单元
            {
                DateTime startDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsrModel.startTime + ":00"));
                DateTime endDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd " + pcsrModel.endTime + ":00"));

                // "24:00" becomes 23:59:59 so a row ending at midnight stays on the current date.
                if (pcsrModel.endTime == "24:00") //截止时间修改
                {
                    endDate = StringHelper.ToDateTime(StringHelper.ToDateTime(startTime).ToString("yyyy-MM-dd 23:59:59"));
                }


                //已经过期的判断
                if (StringHelper.ToDateTime(startTime) < StringHelper.ToDateTime(endTime) && StringHelper.ToDateTime(startTime) >= startDate && StringHelper.ToDateTime(startTime) <= endDate)
                {
                    // A row is used only when the current start lies inside its span and time
                    // remains before the range end. Once startTime passes the range end, no
                    // further row qualifies.
                    PosChargesSetRoundEntity nowModel = pcsrModel;
                    string roundendTime = endTime;
                    // The billed stretch stops at the row's end when the row ends before the range
                    // does.
                    if (endDate < StringHelper.ToDateTime(endTime))
                    {
                        roundendTime = StringHelper.ToDateTimeStr(endDate);
                    }
                    int pausedtime = 0;
                    DateTime pauseStartDate = StringHelper.ToDateTime(startTime);
                    DateTime pauseEndDate = StringHelper.ToDateTime(roundendTime);
                    //判断暂停信息 在日期之间的
                    foreach (TableBillPausesTimeEntity tbpModel in pausesList.Where(t => t.status == "0"))
                    {
                        // Only finished pauses (status "0") that overlap this stretch are counted.
                        // An open pause has already cut the end time in the counters and is not
                        // repeated here.
                        if (StringHelper.ToDateTime(tbpModel.endtime) >= pauseStartDate && StringHelper.ToDateTime(tbpModel.starttime) <= pauseEndDate)
                        {
                            if (StringHelper.ToDateTime(tbpModel.starttime) >= pauseStartDate && StringHelper.ToDateTime(tbpModel.endtime) <= pauseEndDate)
                            {
                                // The pause lies wholly inside the stretch, so its full length
                                // counts.
                                pausedtime += RestaurantUtils.TimeDifferenceFroSeconds(tbpModel.starttime, tbpModel.endtime); //秒钟
                            }
                            else if (StringHelper.ToDateTime(tbpModel.starttime) >= pauseStartDate && StringHelper.ToDateTime(tbpModel.endtime) >= pauseEndDate)
                            {
                                // The pause starts inside the stretch and runs past its end, so it
                                // counts up to the stretch end.
                                pausedtime += RestaurantUtils.TimeDifferenceFroSeconds(tbpModel.starttime, StringHelper.ToDateTimeStr(pauseEndDate));
                            }
                            else if (StringHelper.ToDateTime(tbpModel.starttime) < pauseStartDate && StringHelper.ToDateTime(tbpModel.endtime) <= pauseEndDate)
                            {
                                // The pause began before the stretch and ends inside it, so it
                                // counts from the stretch start.
                                pausedtime += RestaurantUtils.TimeDifferenceFroSeconds(StringHelper.ToDateTimeStr(pauseStartDate), tbpModel.endtime);
                            }
                            else if (StringHelper.ToDateTime(tbpModel.starttime) < pauseStartDate && StringHelper.ToDateTime(tbpModel.endtime) >= pauseEndDate)
                            {
                                // The pause covers the whole stretch, so the entire stretch counts
                                // as paused.
                                pausedtime += RestaurantUtils.TimeDifferenceFroSeconds(StringHelper.ToDateTimeStr(pauseStartDate), StringHelper.ToDateTimeStr(pauseEndDate));
                            }
                        }


                    }

                    decimal totalPrice = 0;//正价

                    decimal discountPrice = 0;//折扣价
                    decimal discount_price = 0;//会员价

                    // Gross seconds of the stretch, reduced by the paused seconds before being
                    // split into days, hours and minutes.
                    int ordertime = RestaurantUtils.TimeDifferenceFroSeconds(startTime, roundendTime);

                    FormatTableTimeModel fttModel = RestaurantUtils.FormatTableTimeBySeconds(ordertime - pausedtime);

                    //最低收费
                    if ((ordertime - pausedtime) <= 0 && StringHelper.ToInt(pcsModel.secondRoundInterval, 0) == 0 && StringHelper.ToDecimal(pcsModel.secondRoundCharge) == 0)
                    {
                        // A fully paused or empty stretch is billed as one minute, but only when
                        // there is no second-round interval or charge.
                        fttModel.Days = 0;
                        fttModel.Hours = 0;
                        fttModel.Minutes = 1;
                    }

                    int hours = 0;//总时长小时
                    if (fttModel.Days > 0)
                    {
                        hours += fttModel.Days * 24;
                    }
                    if (fttModel.Hours > 0)
                    {
                        hours += fttModel.Hours;
                    }
                    // Whole hours are billed at intervalAmount / intervalTime per hour. For
                    // example, an amount of 60 over 2 hours is 30 per hour, so 3 hours cost 90. An
                    // intervalTime that reads as 0 throws DivideByZeroException, which ends in
                    // Fun's catch.
                    if (hours > 0)
                    {
                        totalPrice += (StringHelper.ToDecimal(nowModel.intervalAmount) / StringHelper.ToInt(nowModel.intervalTime, 0)) * hours;
                    }

                    //剩余分钟的算法
                    if (fttModel.Minutes > 0)
                    {
                        // Leftover minutes are priced by the setting's remainder rule together
                        // with this row's amount.
                        totalPrice += GetRemainMinutesAmount(pcsModel, nowModel, fttModel.Minutes);
                    }

                    //打折时减去会员折扣金额
                    discountPrice = totalPrice;
                    //打折扣 会员权益
                    if (nowModel.isdiscount == "1")
                    {
                        // discount_price stays 0 unless the row is discounted, so discounttotal
                        // only collects member-priced amounts.
                        discountPrice = GetBjfMemberTotalAmount(totalPrice, tablestrategy, tablediscount);
                        discount_price = discountPrice;
                    }

                    bjfResult.totalAmount += totalPrice;
                    bjfResult.discountTotalAmount += discountPrice;
                    bjfResult.discounttotal += discount_price;
                    // Here timestr holds net seconds, not minutes.
                    bjfResult.bjfList.Add(new BjfModel()
                    {
                        starttime = startTime,
                        endtime = endTime,
                        price = totalPrice.ToString("f2"),
                        timestr = (ordertime - pausedtime) + "",
                        twousetime = "0"
                    });
                    // The next row is tested from this row's end time.
                    startTime = StringHelper.ToDateTimeStr(endDate); //开始时间等于结束时间
                }
            }
            // When no row covers the start time, the result is all zeros with no detail rows.
            return bjfResult;
        }
        /// <summary>
        /// 本单元剩余时间计费
        /// </summary>
        /// <param name="pcsModel"></param>
        /// <param name="pcsrModel"></param>
        /// <param name="remainMinutes"></param>
        /// <returns></returns>
        decimal GetRemainMinutesAmount(Models.Restaurant.PosChargesSetEntity pcsModel, Models.Restaurant.PosChargesSetRoundEntity pcsrModel, int remainMinutes)
        {
            // Prices leftover minutes under the setting's remainder rule. Rule "1" bills blocks of
            // partTime minutes. Rule "2" with partTimeChargeType "2" bills one full row amount.
            // Any other combination adds nothing.
            decimal totalPrice = 0;
            if (pcsModel.remainChargeUnit == "1")
            {
                //当过了每分钟加收义务
                var minuteRowPrice = (StringHelper.ToDecimal(pcsrModel.intervalAmount) / 60) * StringHelper.ToInt(pcsModel.partTime, 0);

                // Full blocks of partTime minutes. For example, 40 minutes with a partTime of 15
                // gives 2 full blocks.
                var minutes = remainMinutes / StringHelper.ToInt(pcsModel.partTime, 0);

                // Minutes left after the full blocks, which is 10 in the same example.
                int last = remainMinutes % StringHelper.ToInt(pcsModel.partTime, 0);
                // A partial block is billed once it reaches partChargeTime. For example, 10 >= 5
                // makes 3 blocks, and at a row amount of 30 each block costs 30 / 60 * 15 = 7.5,
                // so the charge is 22.5. Zero leftover never adds a block, even when
                // partChargeTime is 0. A partTime that reads as 0 throws.
                if (last > 0 && last >= StringHelper.ToInt(pcsModel.partChargeTime, 0)) //当不到分钟时
                {
                    minutes++;
                }

                //剩余分钟计费
                totalPrice += (minuteRowPrice * minutes);
            }
            if (pcsModel.remainChargeUnit == "2" && pcsModel.partTimeChargeType == "2" && remainMinutes > 0)
            {
                // Any leftover minutes cost one full row amount, whatever the row's intervalTime.
                totalPrice += StringHelper.ToDecimal(pcsrModel.intervalAmount);
            }
            return totalPrice;
        }

        /// <summary>
        /// 获取会员价
        /// </summary>
        /// <param name="totalAmount"></param>
        /// <param name="tablestrategy"></param>
        /// <param name="tablediscount"></param>
        /// <returns></returns>
        public decimal GetBjfMemberTotalAmount(decimal totalAmount, string tablestrategy, string tablediscount)
        {
            // The parameters carry the same names as the instance fields, and the callers pass
            // those fields in. Strategy "1" applies amount * discount / 100. For example, 120 with
            // "85.00" gives 102. A discount that parses to 0 makes the charge 0. Any other
            // strategy returns the amount unchanged.
            if (!string.IsNullOrEmpty(tablestrategy) && tablestrategy == "1")
            {
                totalAmount = (totalAmount * (StringHelper.ToDecimal(tablediscount)) / 100);
            }
            return totalAmount;
        }
    }
}
