/*
 * Ends the current cashier shift and starts a new one. The request is checked first, and the
 * running shift code is read from RuntimeContext. If a last duty record exists, SummaryDuty builds
 * the ending shift's handover totals, which SaveChangeDutyService stores. Only if that save
 * succeeds does the method close the old duty record, open a new one for the incoming cashier and
 * store a fresh shift code in RuntimeContext. The code depends on the shared RuntimeContext values
 * ChangeDutyCode, PosCashierRole and MainPosIp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Dao.ChangeDuty;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Entity;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Enums;
using FendaTec.Common;
using FendaTec.Manager;

using FendaTec.Services.ChangeDutyExpand;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Services.Bill;
using FendaTec.Core;
using FendaTec.Models;

namespace FendaTec.Services.LoginExpand
{
    #region 提交交接班
    /// <summary>
    /// Service exposed under the mapper name "submitchangeduty".
    /// </summary>
    [ServiceMapper(Mapper = "submitchangeduty")]
    public class SubmitChangEdutyService : ServiceSupplyLogic
    {
        #region 变量
        /// <summary>
        /// Used here only to write request and outcome logs through SaveLog.
        /// </summary>
        private LoginContext loginContext = new LoginContext();

        /// <summary>
        /// A single instance serves both calls: one that closes the old duty record and one that
        /// opens the new one.
        /// </summary>
        private SetDutyRecordService setDutyRecordService = new SetDutyRecordService();
        OrderSummaryManager orderSummaryManager = new OrderSummaryManager();
        DutyEntityManager dutyEntityMgt = new DutyEntityManager();
        #endregion

        #region
        /// <summary>
        /// Each failed precondition returns at once with errorCode "1" and IsSuccess false. The
        /// checks run in order: shopcode, userid, branchcode, then the running shift code.
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult SubmitChangEduty(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                // Logs the raw request before parsing, so requests that fail to parse are still
                // recorded.
                loginContext.SaveLog("1", string.Format("请求参数:{0}", JsonConvert.SerializeObject(dyc)), "SubmitChangEduty");
                // The parsed model is held as dynamic, so member access such as dy.shopcode is
                // resolved at runtime.
                dynamic dy = JsonConvert.DeserializeObject<CheckChangeDutyModel>(dyc.ToString());
                if (string.IsNullOrEmpty(dy.shopcode))
                {
                    serviceResult.errorCode = "1";
                    serviceResult.ErrorMessge = "shopcode为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("shopcode为空", "SubmitChangEduty", false);
                    return serviceResult;
                }
                if (string.IsNullOrEmpty(dy.userid))
                {
                    serviceResult.errorCode = "1";
                    serviceResult.ErrorMessge = "userid为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("userid为空", "SubmitChangEduty", false);
                    return serviceResult;
                }

                if (string.IsNullOrEmpty(dy.branchcode))
                {
                    serviceResult.errorCode = "1";
                    serviceResult.ErrorMessge = "branchcode为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("branchcode为空", "SubmitChangEduty", false);
                    return serviceResult;
                }

                // A running shift code is required because it is the fallback handover code
                // whenever the request carries none.
                if (string.IsNullOrEmpty(RuntimeContext.Instance.ChangeDutyCode))
                {
                    serviceResult.errorCode = "1";
                    serviceResult.ErrorMessge = "交接班号为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("交接班号为空", "SubmitChangEduty", false);
                    return serviceResult;
                }
                // The cashier role is updated only when the request supplies one. The main POS IP
                // is replaced only for role "2" with a non-empty IP; otherwise the earlier
                // MainPosIp stays.
                if (!string.IsNullOrEmpty(dy.cashierrole))
                {
                    RuntimeContext.Instance.PosCashierRole = dy.cashierrole;

                    if (dy.cashierrole == "2" && !string.IsNullOrEmpty(dy.connectedmainip))
                    {
                        RuntimeContext.Instance.MainPosIp = dy.connectedmainip;
                    }
                }
                //老的交接班号
                string strchangedutycode = RuntimeContext.Instance.ChangeDutyCode;
                // A code supplied in the request takes priority over the running shift code.
                string handoverDutyCode = dy.changedutycode;

                // The last duty record decides whether there is a shift to end. When it is null,
                // no handover happens and the result reports failure.
                var entity = new DutyRecordEntityManager().GetLastDutyRecord();
                // 已经加入交接班了
                if (entity != null)
                {
                    // An empty or missing request code falls back to the running shift code.
                    if (string.IsNullOrEmpty(handoverDutyCode) || handoverDutyCode == "")
                    {
                        handoverDutyCode = strchangedutycode;
                    }
                    // The save service takes the shift's handover list as handoverdata (local "1")
                    // and the shift code as changedutyshopcode; the round trip turns the anonymous
                    // object into a generic JSON object.
                    var strJson = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new { local = "1", changedutyshopcode = handoverDutyCode, handoverdata = SummaryDuty(handoverDutyCode, entity, 1) }));


                    // The save result becomes the method's return value, and every later step
                    // depends on its IsSuccess.
                    serviceResult = new SaveChangeDutyService().Action(strJson);

                    if (serviceResult.IsSuccess)
                    {


                        // Closes the old record by copying its fields and stamping endtime with
                        // the current time. Keeping creattime preserves the old shift's span.
                        var strJson1 = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new
                        {
                            shopcode = entity.shopcode,
                            branchcode = entity.branchcode,
                            userid = entity.userid,
                            creattime = entity.creattime,
                            endtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            fullname = entity.fullname,
                            branchname = entity.branchname
                        }));
                        // This result is only written to the log below; it does not affect the
                        // returned result.
                        var setOldDutyRecord = setDutyRecordService.Action(strJson1);
                        // The new record takes the incoming user's data from the request. It gets
                        // creattime now and an empty endtime, which leaves the shift open.
                        var strJson2 = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new
                        {
                            shopcode = dy.shopcode,
                            branchcode = dy.branchcode,
                            userid = dy.userid,
                            creattime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            endtime = "",
                            fullname = dy.fullname,
                            branchname = dy.branchname
                        }));
                        // This result is ignored.
                        setDutyRecordService.Action(strJson2);
                        //获取新的交接班号  名称不变
                        string newchangedutycode = new ChangeDutyManager().InitChangeDutyConfig();
                        RuntimeContext.Instance.ChangeDutyCode = newchangedutycode;
                        loginContext.SaveLog("1", "结束老的交接班 oldstrJson:{0} setOldDutyRecord:{1} changedutycode{2} ".Fmt(strJson1, JsonConvert.SerializeObject(setOldDutyRecord), newchangedutycode), "SubmitChangEduty");
                    }
                    else
                    {
                        // The save reported failure, so no records are changed and the code stays
                        // the same.
                        serviceResult.IsSuccess = false;
                        loginContext.SaveLog("1", "无需交接班" + JsonConvert.SerializeObject(serviceResult), "SubmitChangEduty");
                    }
                }
                else
                {
                    serviceResult.IsSuccess = false;
                    loginContext.SaveLog("1", "老交接班无需交接班", "SubmitChangEduty");
                }
                return serviceResult;
            }
            catch (Exception ex)
            {
                // Any exception is logged and a message is set. Fields already assigned, including
                // a result replaced by the save step, are returned as they are.
                LogHelper.Error("交接班异常", ex);
                serviceResult.ErrorMessge = "交接班异常";
                return serviceResult;
            }
        }
        #endregion

        #region 数据处理

        /// <summary>
        /// Loads the shift's figures through GetChangeDuty with mode "upload" and packs them into a
        /// single handoverdata entry. With type 1 it returns the bare list; otherwise it wraps the
        /// list in an object. The optional cash parameters default to "0".
        /// </summary>
        public dynamic SummaryDuty(string strchangedutycode, DutyRecordEntity duty, int type = 0, string changedutycash = "0", string lastretention = "0", string currentretention = "0", string surrendercash = "0")
        {
            var serviceresult = new ChangeDutyExpand.GetChangeDutyServive().GetChangeDuty(strchangedutycode, duty.shopcode, duty.branchcode, duty.userid, "upload", "");

            // If Data is not a ChangeDutyModel, the 'as' cast yields null and this member access
            // throws.
            List<countdetail> countdetail = (serviceresult.Data as ChangeDutyModel).countdetail;
            List<PaydetailCountNew> paydetail = (serviceresult.Data as ChangeDutyModel).paydetail;
            string receipts = (serviceresult.Data as ChangeDutyModel).receipts;
            string cash = (serviceresult.Data as ChangeDutyModel).cash;
            string standbycash = (serviceresult.Data as ChangeDutyModel).standbycash;
            string salebilldiscountsum = (serviceresult.Data as ChangeDutyModel).salebilldiscountsum;
            decimal saleamount = 0;
            int salenum = 0;
            decimal returnamount = 0;
            int returnnum = 0;
            // With a null or empty countdetail, all four totals stay zero.
            if (countdetail != null && countdetail.Count > 0)
            {
                // Each row's amount is parsed and rounded to two places before summing.
                saleamount = countdetail.Sum(x => GetDouble(x.saleamount));
                // ordernums counts sales plus returns. For example, rows (salenum 5, returnnum 1)
                // and (salenum 3, returnnum 0) give ordernums 9 and returnordernums 1.
                salenum = countdetail.Sum(x => x.salenum + x.returnnum);
                returnamount = countdetail.Sum(x => GetDouble(x.returnamount));
                returnnum = countdetail.Sum(x => x.returnnum);
            }

            // A single timestamp is used for endtime, recordtime and the end of the dutytime span,
            // so the three always match.
            string dutytime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var hlist = new List<handoverdata>();
            // Only an exactly empty code falls back to the running code; a null code is kept as
            // null.
            var billcode = strchangedutycode == "" ? RuntimeContext.Instance.ChangeDutyCode : strchangedutycode;
            // compulsory is "0" for type 1, the path SubmitChangEduty uses, and "1" otherwise.
            string isCompulsory = type == 1 ? "0" : "1";
            var entity = new handoverdata
            {
                deviceuniquecode = EnvironmentCache.Instance.DeviceUniqueCode,
                shopcode = duty.shopcode,
                branchcode = duty.branchcode,
                branchname = duty.branchname,
                cashierid = duty.userid,
                cashiername = duty.fullname,
                dutytime = duty.creattime + " ~ " + dutytime,
                starttime = duty.creattime,
                endtime = dutytime,
                recordtime = dutytime,
                changedutysource = "1",
                billcode = billcode,
                saletotal = saleamount,
                ordernums = salenum,
                returntotal = returnamount,
                returnordernums = returnnum,
                countdetail = countdetail,
                paydetail = paydetail,
                standbycash = standbycash,
                realtakecash = receipts,
                shouldhavecash = cash,
                salebilldiscountsum = salebilldiscountsum,
                compulsory = isCompulsory,
                changedutycash = changedutycash,
                lastretention = lastretention,
                currentretention = currentretention,
                surrendercash = surrendercash
            };

            hlist.Add(entity);



            if (type == 1)
            {
                return hlist;
            }
            // For callers other than type 1: shopcode is fixed to "0", and branchcode carries the
            // duty's shopcode.
            return new
            { shopcode = "0", branchcode = duty.shopcode, body = hlist, type = "1" };
        }




        /// <summary>
        /// Returns a decimal, not a double. Null or unparsable text gives 0, because TryParse sets
        /// the out value to 0 on failure. Parsing uses the current culture. Math.Round on a decimal
        /// rounds midpoints to even, so "12.345" becomes 12.34.
        /// </summary>
        public decimal GetDouble(string num)
        {
            decimal decimalNum = 0;
            decimal.TryParse(num, out decimalNum);
            return Math.Round(decimalNum, 2);
        }
        #endregion

    }
    #endregion
}
