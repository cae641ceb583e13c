using System;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Services.Bill;
using FendaTec.Dao.ChangeDuty;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Common;
using FendaTec.Models.ChangeDuty;
using FendaTec.Bizlogic;

namespace FendaTec.Services.LoginExpand
{
    //检查交接状态
    [ServiceMapper(Mapper = "checkchangeduty")]
    public class CheckChangeDutyService : ServiceSupplyLogic
    {
        //存储交接班日志
        LoginContext loginContext = new LoginContext();

        //获取交接班配置
        ChangeDutyManager changeDutyManager = new ChangeDutyManager();

        /// <summary>
        /// Opens a new shift, used only when no open duty record exists.
        /// </summary>
        SetDutyRecordService setDutyRecordService = new SetDutyRecordService();

        /// <summary>
        /// Reads and inserts the order-first handover marker row that gates the old-version
        /// handover path.
        /// </summary>
        OrderFirstChangeDutyEntityManager orderFirstChangeDutyEntityManager = new OrderFirstChangeDutyEntityManager();
        /// <summary>
        /// 检查交接状态
        /// </summary>
        /// <param name="dyc"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult CheckChangeDuty(dynamic dyc)
        {
            // Also returned from the catch block, where only ErrorMessge is set on it.
            ServiceResult result = new ServiceResult();
            try
            {
                 #region 存储日志
                // Logged before parsing, so malformed requests are still recorded.
                loginContext.SaveLog("1", string.Format("请求参数:{0}", JsonConvert.SerializeObject(dyc)), "CheckChangeDuty");
                #endregion

                // Expects dyc.ToString() to be JSON for CheckChangeDutyModel; a parse failure
                // lands in the catch block.
                dynamic _dyc = JsonConvert.DeserializeObject<CheckChangeDutyModel>(dyc.ToString());
                // The three required fields are checked in this order and the first empty one is
                // reported, each with errorCode "1".
                if (string.IsNullOrEmpty(_dyc.shopcode))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "shopcode为空";
                    result.IsSuccess = false;
                    LogHelper.Error("shopcode为空", "CheckChangeDuty");
                    return result;
                }

                if (string.IsNullOrEmpty(_dyc.userid))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "userid为空";
                    result.IsSuccess = false;
                    LogHelper.Error("userid为空", "CheckChangeDuty");
                    return result; 
                }

                if (string.IsNullOrEmpty(_dyc.branchcode))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "branchcode为空";
                    result.IsSuccess = false;
                    LogHelper.Error("branchcode为空", "CheckChangeDuty");
                    return result;
                }

                // The role is optional; when given it overwrites the process-wide value, and only
                // role "2" with a non-empty connectedmainip also replaces MainPosIp.
                if (!string.IsNullOrEmpty(_dyc.cashierrole))
                {
                    RuntimeContext.Instance.PosCashierRole = _dyc.cashierrole;
                    if (_dyc.cashierrole == "2" && !string.IsNullOrEmpty(_dyc.connectedmainip))
                    {
                        RuntimeContext.Instance.MainPosIp = _dyc.connectedmainip; 
                    }
                }

                
                // Only the latest record is considered; it counts as open when endtime is null or
                // empty.
                DutyRecordEntity DutyRecordEntity = new DutyRecordEntityManager().GetLastDutyRecord();
                if (DutyRecordEntity != null && string.IsNullOrEmpty(DutyRecordEntity.endtime))
                {
                    //获取交接班的情况下,所挑选的交接班方式是什么
                    string model = changeDutyManager.GetChangeDutyConfig(DutyRecordEntity.shopcode + DutyRecordEntity.branchcode + DutyRecordEntity.userid);

                    if (DutyRecordEntity.shopcode.Equals(_dyc.shopcode) && DutyRecordEntity.userid.Equals(_dyc.userid) && DutyRecordEntity.branchcode.Equals(_dyc.branchcode))
                    {
                        // With forced handover on, nothing is submitted here: a copy of the open
                        // record flagged ischangeduty "1" is returned so the caller can submit it.
                        if (RuntimeContext.Instance.IsForcedSuccession == "1")
                        {
                            result.IsSuccess = true;
                            DutyRecordExpandEntity entit = new DutyRecordExpandEntity();
                            entit.id = DutyRecordEntity.id;
                            entit.shopcode = DutyRecordEntity.shopcode;
                            entit.branchcode = DutyRecordEntity.branchcode;
                            entit.userid = DutyRecordEntity.userid;
                            entit.creattime = DutyRecordEntity.creattime;
                            entit.endtime = DutyRecordEntity.endtime;
                            entit.fullname = DutyRecordEntity.fullname;
                            entit.branchname = DutyRecordEntity.branchname;
                            entit.ischangeduty = "1";
                            result.Data = entit;
                            result.ErrorMessge = "存在需要待提交交接班记录";
                            LogHelper.Info("强制交接班 存在需要待提交交接班记录", "CheckChangeDuty");
                            return result;
                        }

                        // If the marker exists, or the version check below fails, control falls
                        // through and the open shift simply continues.
                        OrderFirstChangeDutyEntity listOrderFirstChangeDutyEntity = orderFirstChangeDutyEntityManager.GetOrderFirstChangeDuty();
                        if (listOrderFirstChangeDutyEntity == null)
                        {
                            if (new Version("1.1.0.82") > new Version(AppContext.Instance.FileVersion)) {
                                // Shop and branch for the marker come from the logged-in user, not
                                // the request, and the marker is written before submitting so
                                // later logins skip this branch.
                                var _UserEntity = LoginUserManager.Instance.UserEntity;
                                OrderFirstChangeDutyEntity OrderFirstChangeDutyEntity = new OrderFirstChangeDutyEntity();
                                OrderFirstChangeDutyEntity.state = "1";
                                OrderFirstChangeDutyEntity.createtime = DateTime.Now;
                                OrderFirstChangeDutyEntity.branchcode = _UserEntity.branchcode;
                                OrderFirstChangeDutyEntity.shopcode = _UserEntity.shopcode;
                                orderFirstChangeDutyEntityManager.InsertOrderFirstChangeDutyEntity(OrderFirstChangeDutyEntity);

                                // remark carries the handover mode read from config under the old
                                // record's shopcode + branchcode + userid key.
                                var CheckDuty = new
                                {
                                    shopcode = _dyc.shopcode,
                                    userid = _dyc.userid,
                                    branchcode = _dyc.branchcode,
                                    fullname = _dyc.fullname,
                                    branchname = _dyc.branchname,
                                    remark = model,                                                                                                                                  
                                };
                                // Round-tripping through JSON turns the anonymous object into a
                                // dynamic JSON object shaped like an incoming request, which
                                // SubmitChangEduty reads.
                                dynamic checkDuty = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(CheckDuty));
                                result = new SubmitChangEdutyService().SubmitChangEduty(checkDuty);
                                // Success is forced true whatever the submission reported; the
                                // submit result's other fields are kept.
                                result.IsSuccess = true;
                                LogHelper.Info("之前老版本升级提交交接班", "CheckChangeDuty");
                                return result;
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(model))
                    {
                        //将新登录的门店信息和老的班次号给交接班
                        var postData = new
                        {
                            shopcode = _dyc.shopcode,
                            userid = _dyc.userid,
                            branchcode = _dyc.branchcode,
                            fullname = _dyc.fullname,
                            branchname = _dyc.branchname,
                            remark = model,                                                                                                                                    
                        };
                        // The new login's shop and user details are sent with the previous shift's
                        // handover mode, closing the old shift and starting the new one.
                        dynamic checkDuty = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(postData));
                        result = new SubmitChangEdutyService().SubmitChangEduty(checkDuty);
                        // As in the same-user branch, success is forced true and the submit result
                        // is returned as is.
                        result.IsSuccess = true;
                        LogHelper.Info("判断上次登录和本次是不是同一个人 将老的班次交掉 开启新的班次;将新登录的门店信息和老的班次号给交接班", "CheckChangeDuty");
                        return result; 
                    }
                    else
                    {
                        //存在老的未交接班记录 但是交接班方式为空 
                        loginContext.SaveLog("1", "登录和本次是不是同一个人交接班记录 班次号为空 ", "CheckChangeDuty");
                    }
                }
                else
                {
                    // creattime is stamped now as "yyyy-MM-dd HH:mm:ss", e.g. "2000-01-02
                    // 03:04:05", and remark starts empty.
                    var CreateNewChangeDuty = new
                    {
                        shopcode = _dyc.shopcode,
                        branchcode = _dyc.branchcode,
                        userid = _dyc.userid,
                        creattime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        remark = "",
                        fullname = _dyc.fullname,
                        branchname = _dyc.branchname,
                    };
                    //开一个新的班次
                    dynamic createNewChangeDuty = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(CreateNewChangeDuty));
                    result = setDutyRecordService.Action(createNewChangeDuty);
                    // The Data and message from Action are replaced just below, so the caller only
                    // sees the generic no-handover reply.
                    result.IsSuccess = true;
                    LogHelper.Info("创建新的班次成功 班次开始时间: "+ CreateNewChangeDuty.creattime, "CheckChangeDuty");
                }

                // Reached after opening a new shift or when an open shift continues, including the
                // case of an empty handover mode; Data is an empty entity so callers see no
                // pending handover.
                result.Data = new DutyRecordExpandEntity();
                result.IsSuccess = true;
                result.ErrorMessge = "无需交接班";
                LogHelper.Info("无需交接班", "CheckChangeDuty");
                return result;
            }
            catch (Exception er)
            {
                // Any exception, including null fields in the loaded record or a bad version
                // string, ends here, with IsSuccess not set in this block.
                LogHelper.Error("检查是否存在交接班异常 异常",er); 
                result.ErrorMessge = "检查是否存在交接班异常";
                return result;
            }
        }


    }
}
