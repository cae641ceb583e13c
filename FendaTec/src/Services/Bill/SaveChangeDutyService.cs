/*
 * Records a cashier's shift handover. It builds a handover JSON either from data the caller sends
 * or from the current shift's order summary, then stores it as a "cached" duty record. When that
 * store succeeds, it clears each listed cashier's change-duty config error, resets the order
 * number and starts a new shift config. Whatever happens, it then starts a background pass that
 * posts failed or cached duty records to the server while the network status is "1". Each upload
 * result is written back as "updated" or "failed", so failed records are retried on a later pass.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Dao.ChangeDuty;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.ChangeDuty;
using FendaTec.Services.LoginExpand;
using FendaTec.Actions;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// Exposes Action under the service name "SaveChangeDuty"; the ServiceMethodExecuter attribute
    /// marks the method that is run.
    /// </summary>
    [ServiceMapper(Mapper = "SaveChangeDuty")]
    public class SaveChangeDutyService
    {
        /// <summary>
        /// IsSuccess stays false if any step throws, because the catch only logs. On success, Data
        /// carries the new shift code, or an empty string when the record was not saved.
        /// </summary>
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                // 处理交班数据
                Utils.LogHelper.Info(string.Format("SaveChangeDuty：{0}", JsonConvert.SerializeObject(param)));
                string abnormal = param.abnormal;
                string cashierChangeDuty = param.changedutycash;//当班钱箱现金（兼容老包）
                string changeDutyCode = param.changedutyshopcode;
                // If local is "1", the caller supplies the handover data itself; any other value,
                // including a missing one, rebuilds it from local records. The three retention and
                // cash values default to empty strings.
                string retention = param?.local ?? "";
                string lastRetention = param.lastretention ?? "";
                string currentRetention = param?.currentretention ?? "";
                string surrenderCash = param?.surrendercash ?? "";
                string jsonResult;
                if (retention == "1")
                {
                    // Serializes param.handoverdata as sent, so its shape must match the array
                    // read after the record is saved.
                    jsonResult = JsonConvert.SerializeObject(param.handoverdata);
                }
                else
                {
                    // 取开班信息
                    var dutyEntity = new DutyRecordEntityManager().GetLastDutyRecord();

                    OrderSummaryManager osm = new OrderSummaryManager();
                    // Looks up the summary by the current shift code in RuntimeContext, not by the
                    // changedutyshopcode the caller sent.
                    OrderSummaryEntity orderSummary = osm.GetOrderSummaryEntity(RuntimeContext.Instance.ChangeDutyCode, "");
                    if (orderSummary != null)
                    {
                        // For an existing summary, only the three retention and cash fields are
                        // overwritten; the stored sales totals are left as they are.
                        orderSummary.lastretention = lastRetention;
                        orderSummary.currentretention = currentRetention;
                        orderSummary.surrendercash = surrenderCash;
                        osm.UpdateOrderSummaryEntity(orderSummary);
                    }
                    else
                    {
                        // With no summary yet, a zeroed one is inserted for the logged-in cashier
                        // with status "2" and billsource "1". If there is no opening record,
                        // starttime falls back to the default DateTime.
                        var loginInfo = Manager.LoginUserManager.Instance.UserEntity;
                        OrderSummaryEntity orderSummaryEntity = new OrderSummaryEntity()
                        {
                            changedutycode = RuntimeContext.Instance.ChangeDutyCode
                            ,
                            shopcode = loginInfo.shopcode
                            ,
                            branchcode = loginInfo.branchcode
                            ,
                            cashierid = loginInfo.userid
                            ,
                            cashiername = loginInfo.fullname
                            ,
                            starttime = dutyEntity != null ? dutyEntity.creattime : default
                            ,
                            saletotal = "0"
                            ,
                            ordernums = "0"
                            ,
                            returntotal = "0"
                            ,
                            returnordernums = "0"
                            ,
                            status = "2"
                            ,
                            createtime = DateTime.Now
                            ,
                            standbycash = "0"
                            ,
                            salebilldiscountsum = "0"
                            ,
                            billsource = "1"
                            ,
                            lastretention = lastRetention
                            ,
                            currentretention = currentRetention
                            ,
                            surrendercash = surrenderCash
                        };
                        osm.InsertOrderSummaryEntity(orderSummaryEntity);
                    }

                    if (dutyEntity != null)
                    {
                        // Summarises the shift against its opening record. It passes the cashbox
                        // cash from the older package field and the three retention values, and
                        // the result becomes the handover JSON.
                        var summary = new SubmitChangEdutyService()
                            .SummaryDuty(RuntimeContext.Instance.ChangeDutyCode, dutyEntity, 1, cashierChangeDuty, lastRetention, currentRetention, surrenderCash);
                        jsonResult = JsonConvert.SerializeObject(summary);
                    }
                    else
                    {
                        // Without an opening record there is nothing to summarise, but the empty
                        // string still goes on to storage.
                        jsonResult = string.Empty;
                    }
                }

                Utils.LogHelper.Info("json：" + JsonConvert.SerializeObject(jsonResult), "SaveChangeDuty");
                string changedutid = string.Empty;
                var dutyRepository = new DutyEntityManager();
                // Reuses a cached record that already holds the same JSON, so a repeated submit
                // does not add a second row; otherwise a new cached record is built.
                DutyEntity duty = dutyRepository.GetDutyEntityByParams(jsonResult, "cached");
                if (duty == null)
                {
                    duty = new DutyEntity()
                    {
                        changedutyshopcode = changeDutyCode,
                        dutyjson = jsonResult,
                        status = "cached"
                    };
                }
                // The clean-up and new-shift steps run only when EditDutyEntity reports exactly 1;
                // any other return leaves changedutid empty.
                if (dutyRepository.EditDutyEntity(duty) == 1)
                {
                    // The handover JSON must be a top-level array, because each element is read
                    // for the shopcode, branchcode and cashierid of one cashier.
                    // With no shift record the handover JSON is empty and deserializes to null.
                    dynamic data = JsonConvert.DeserializeObject<List<dynamic>>(jsonResult) ?? new List<dynamic>();
                    foreach (var item in data)
                    {
                        if (item != null && item.shopcode != null && item.branchcode != null && item.cashierid != null)
                        {
                            // The key is the plain concatenation of shop code, branch code and
                            // cashier id, so "S01", "B2" and "u7" give "S01B2u7".
                            string currentKey = item.shopcode + item.branchcode + item.cashierid;
                            new ChangeDutyManager().ClearChangeDutyConfigError(currentKey);
                            Utils.LogHelper.Info(" changedutycode：key" + currentKey, "班次号ClearChangeDutyConfigError异常交接班需要重新初始化");
                        }
                    }
                    // The order number is reset first, then a new shift config is created; the
                    // code InitChangeDutyConfig returns is what the caller receives.
                    OrderNoService.ResetCurrentOrderNo("");
                    changedutid = new ChangeDutyManager().InitChangeDutyConfig();
                }

                serviceResult.IsSuccess = true;
                serviceResult.Data = new { changedutyShopCode = changedutid };
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the result keeps IsSuccess false and no Data.
                Utils.LogHelper.Error("SaveChangeDuty err ", ex);
            }

          

            // The upload pass starts even when saving failed, and Action returns without waiting
            // for it, so uploads may finish after the response is sent.
            Task.Factory.StartNew(() =>
            {
                CheckLocalDuty();
            });


            return serviceResult;
        }

        /// <summary>
        /// 检查本地交接班上传
        /// </summary>
        public void CheckLocalDuty()
        {
            try
            {
                var dutyRepository = new DutyEntityManager();
                // 获取未上传交接班
                var dutyModels = dutyRepository.GetFailedOrCachedDutyList();
                if (dutyModels != null)
                {
                    // Records are uploaded one after another on this background thread. A record
                    // whose dutyjson is null is never sent and stays in the list.
                    dutyModels.ForEach(i =>
                    {
                        // Records are sent only while the line is up (NetworkStatus "1"; CacheStable
                        // was kept by the old NetworkJudge, which is not in the build). Skipped
                        // records keep their status and are picked up by a later check.
                        if (i.dutyjson != null && RuntimeContext.Instance.NetworkStatus == "1")
                        {
                            UploadDuty(i);
                        }
                    });

                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, because nothing awaits this task.
                Utils.LogHelper.Error("上传交接班异常：", ex);
            }
        }

        /// <summary>
        /// 上传交接班
        /// </summary>
        public void UploadDuty(DutyEntity duty)
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Each list holds at most the one record passed in; they are passed to the list
            // overload of EditDutyEntity.
            List<DutyEntity> failedUploadDuty = new List<DutyEntity>();
            List<DutyEntity> successUploadDuty = new List<DutyEntity>();

            try
            {
                var evderia = new EvderiaManager();
                // A record counts as uploaded only when the call succeeds and the reply's success
                // field reads "1". A failed call, any other success value, or an exception (such
                // as a missing success field) marks it "failed".
                var result = evderia.PostSavechangedutynew(duty);
                if (result.IsSuccess)
                {
                    dynamic rj = JsonConvert.DeserializeObject(result.Result);
                    if ("1".Equals(rj.success.ToString()))
                    {
                        duty.status = "updated";
                        successUploadDuty.Add(duty);
                    }
                    else
                    {
                        duty.status = "failed";
                        failedUploadDuty.Add(duty);
                    }
                }
                else
                {
                    duty.status = "failed";
                    failedUploadDuty.Add(duty);
                }

                Utils.LogHelper.Info("上传交接班", $"param:{duty.dutyjson}\nresult:{result.Result}\n");
            }
            catch (Exception ex)
            {
                Utils.LogHelper.Error("上传交接班失败", ex);
                duty.status = "failed";
                failedUploadDuty.Add(duty);
            }

            // The status is written back once per record, so a failed record stays in what
            // GetFailedOrCachedDutyList returns on the next check.
            DutyEntityManager dutyRepository = new DutyEntityManager();
            if (failedUploadDuty.Any()) dutyRepository.EditDutyEntity(failedUploadDuty);
            if (successUploadDuty.Any()) dutyRepository.EditDutyEntity(successUploadDuty);
        }
    }
}
