/*
 * Records a table operation for a detail code. Duplicates are ignored, and open-time updates and
 * offset bills are handled as special cases. Otherwise it stores a record whose duration is
 * measured from an earlier record chosen by GetRecordListCreatetime. For some operation types,
 * earlier records are removed through DelOperationRecordTo6, and the list is read again before the
 * duration lookup so the removal is reflected. Normal records are also sent online when network
 * status is "1"; no exception is caught here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "saveOperationRecords")]
    public class SaveOperationRecordsService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(Object obj)
        {
            LogHelper.AddTableLog("saveOperationRecords", obj.ToString());
            ServiceResult result = new ServiceResult();
            TableOperationRecordsManager dal = new TableOperationRecordsManager();
            UserEntity user = LoginUserManager.Instance.UserEntity;
            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<TableOperationRecordsRequest>(obj.ToString());
            // A null chargetype becomes "0", so later comparisons with "1" treat it as not "1".
            request.chargetype = request.chargetype ?? "0";
            var list = dal.GetOperationRecordsList(user.shopcode, request.detailcode);
            
            // A record with the same operation type and add time already exists for this detail
            // code, so the call succeeds without writing anything.
            if (list.Count(t => t.operatetype == request.operatetype && t.addtime==request.addtime) > 0)
            {
                result.IsSuccess = true;
                return result;
            }
            // Type "7" only updates the open time; no record is added and nothing is sent online.
            if (request.operatetype == "7")
            {
                dal.UpdateOpenTime(user.shopcode, request.newstarttime, request.detailcode, request.ticketcode, request.salebilloffsetflag);
                result.IsSuccess = true;
                return result;
            }
            
            
            TableOperationRecordsEntity entity = new TableOperationRecordsEntity() { shopcode = user.shopcode, branchcode = user.branchcode, tableno = request.tableno, tablename = request.tablename, ticketcode = request.ticketcode,
                operatetype = request.operatetype, operatename = request.operatename, detailcode = request.detailcode, chargescode = request.chargescode, chargesname = request.chargesname, addtime = request.addtime, content = request.content, source = request.source, createtime = request.addtime, createusername = request.user, chargetype = request.chargetype};

            // Offset bills of type "6" get a "/" duration and zero seconds, are written after
            // DelOperationRecordTo6, and are not synced online.
            if (request.salebilloffsetflag == "1" && request.operatetype == "6")
            {
                entity.durationtime = "/";
                entity.durationsecond = 0;
                dal.DelOperationRecordTo6(user.shopcode, request.detailcode, request.ticketcode);
                dal.Add(entity);
                result.IsSuccess = true;
                return result;
            }
            if (request.operatetype == "1" || request.operatetype == "2" || request.operatetype == "4" || request.operatetype == "6")
            {
                dal.DelOperationRecordTo6(user.shopcode, request.detailcode, request.ticketcode);
            }

            //插入新数据
             list = dal.GetOperationRecordsList(user.shopcode, request.detailcode);

            var createtime = GetRecordListCreatetime(list, request.operatetype, request.chargetype);
            string durationtime = "0";
            int durationsecond = 0;

            // A createtime of "0" means no start record was found, leaving duration "0" and 0
            // seconds; e.g. a start of 10:00:00 and an addtime of 10:01:30 give 90 seconds, which
            // is passed to ConvertSecondsToHHMMss.
            if (createtime != "0")
            {
                //计算时间

                durationsecond = StringHelper.ToInt((StringHelper.ToDateTime(request.addtime) - StringHelper.ToDateTime(createtime)).TotalSeconds.ToString(),0);
                durationtime = RestaurantUtils.ConvertSecondsToHHMMss(durationsecond);
            }
            entity.durationtime = durationtime;
            entity.durationsecond = durationsecond;

            dal.Add(entity);

            if (RuntimeContext.Instance.NetworkStatus == "1")
            {
                SyncOnlineService.SaveOperationRecords(request);
            }
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 获取上个记录
        /// </summary>
        private string GetRecordListCreatetime(List<TableOperationRecordsEntity> list,string operatetype,string chargetype)
        {
            // Scans the list in the order the DAO returns it and yields the createtime of the
            // first record that counts as the start for operatetype, or "0"; type "1" with
            // chargetype "1" never has a start.
            if (chargetype == "1" && operatetype == "1")
            {
                return "0";
            }
            foreach (var t in list)
            {
                // For type "1", type-"8" records with chargetype "1" are skipped. A type-"4"
                // record ends the search with "0", and the first type "0", "3" or "5" record is
                // the start; other types are passed over.
                if (operatetype == "1")
                {
                    if (t.operatetype == "8" && t.chargetype=="1")
                    {
                        continue;
                    }
                    if (t.operatetype == "4")
                    {
                        return "0";
                    }
                    else if (t.operatetype == "0" || t.operatetype == "3" || t.operatetype == "5")
                    {
                        return t.createtime;
                    }
                }
                if (operatetype == "2")
                {
                    if (t.operatetype == "0" || t.operatetype == "5")
                    {
                        return t.createtime;
                    }
                }
                // Type "4" takes the first record in the list whatever its type; only an empty
                // list gives "0".
                if (operatetype == "4")
                {
                    return t.createtime;
                }
                if (operatetype == "5")
                {
                    if (t.operatetype == "4")
                    {
                        return t.createtime;
                    }
                }
                // For type "6", type-"8" records with chargetype "1" are skipped. A type-"4"
                // record met first gives "0"; otherwise the first type-"5" record, or any record
                // with durationtime "0", is the start.
                if (operatetype == "6")
                {
                    if (t.operatetype == "8" && t.chargetype == "1")
                    {
                        continue;
                    }
                    else if (t.operatetype == "4")
                    {
                        return "0";
                    }
                    else if (t.operatetype == "5")
                    {
                        return t.createtime;
                    }
                    else if (t.durationtime == "0")
                    {
                        return t.createtime;
                    }
                }


            }
            // Reached when the list is empty, no record matched, or operatetype has no rule above
            // (such as "0", "3" or "8").
            return "0";
        }

    }
}
