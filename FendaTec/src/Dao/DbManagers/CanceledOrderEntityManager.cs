/*
 * Keeps locally stored cancelled-order records and retries uploading them. CheckLocalCanceledOrder
 * picks up the rows still "cached" or "failed" and sends each through UploadDuty while the
 * committed line state, CacheStable, is 1. UploadDuty posts the stored JSON with the logged-in
 * user's access code. It then marks the row "updated" when the success flag is "1", or "failed"
 * otherwise, and saves it, so failed rows are retried on the next check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao.DbManagers
{
    public class CanceledOrderEntityManager : DbContext<CanceledOrderEntity>
    {
        public CanceledOrderEntityManager() { }

        /// <summary>
        /// 获取缓存或上传失败的撤单数据
        /// </summary>
        /// <returns></returns>
        public List<CanceledOrderEntity> GetFailedOrCachedCanceledOrderList()
        {
            // Rows already marked "updated" are excluded, so a record leaves the retry set only
            // after a successful upload.
            return Db.Queryable<CanceledOrderEntity>().Where(it => it.status == "cached" || it.status == "failed").ToList();
        }


        /// <summary>
        /// 按内容和状态获取撤单记录
        /// </summary>
        /// <param name="dutyjson"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public CanceledOrderEntity GetCanceledOrderEntityByParams(string dutyjson, string status)
        {
            // Matches on the exact stored JSON text together with the status.
            return Db.Queryable<CanceledOrderEntity>().Where(it => it.status == status && it.json == dutyjson).First();
        }

        public int EditCanceledOrderEntity(CanceledOrderEntity d)
        {
            return Db.Saveable<CanceledOrderEntity>(d).ExecuteCommand();
        }

        /// <summary>
        /// This list overload lets UploadDuty persist its status changes as a collection.
        /// </summary>
        public int EditCanceledOrderEntity(List<CanceledOrderEntity> lst)
        {
            return Db.Saveable<CanceledOrderEntity>(lst).ExecuteCommand();
        }

        /// <summary>
        /// 检查缓存订单
        /// </summary>
        public void CheckLocalCanceledOrder()
        {
            // An exception escaping the query or an upload is logged and ends the whole pass; the
            // remaining records wait for the next call.
            try
            {
                List<CanceledOrderEntity> localCanceledOrderList = GetFailedOrCachedCanceledOrderList();
                LogHelper.Info("CheckLocalDuty", "in");
                if (localCanceledOrderList != null)
                {
                    LogHelper.Info("CheckLocalDuty", localCanceledOrderList.Count().ToString() + "条");
                    localCanceledOrderList.ForEach(i =>
                    {
                        // The network check is made for each record, so if the committed state
                        // drops to 0 mid-pass, the remaining records are skipped. Records with
                        // null json are never sent and stay in the retry set.
                        if (i.json != null && RuntimeContext.Instance.CacheStable == 1)
                        {
                            UploadDuty(i);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("CheckLocalDuty err", ex, "");
            }
        }

        /// <summary>
        /// 上传缓存的单据
        /// </summary>
        public void UploadDuty(CanceledOrderEntity duty)
        {
            // UserEntity is read outside the try but dereferenced inside it, so a missing login is
            // caught below and marks the record failed.
            var userEntity = LoginUserManager.Instance.UserEntity;
            var failedList = new List<CanceledOrderEntity>();
            var updatedList = new List<CanceledOrderEntity>();
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("access_code", userEntity.access_code);
                dic.Add("json", duty.json);
                // EnvUrlHead is used as a format template, with the service path inserted as
                // argument {0}.
                var uri = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.mts.order.save/1.0.0/action");
                String result = new Responser().RequestDataPost(uri, dic);
                LogHelper.Info("UploadCanceledOrder", "\nparam:" + duty.json + "\nresult:" + result + "\n");
                dynamic res = Newtonsoft.Json.JsonConvert.DeserializeObject(result);
                // Only a success field whose text is "1" counts as success. A missing field or an
                // unparsable response throws and is handled as a failure below.
                if ("1".Equals(res.success.ToString()))
                {
                    duty.status = "updated";
                    updatedList.Add(duty);
                }
                else
                {
                    duty.status = "failed";
                    failedList.Add(duty);
                }
                LogHelper.Info("UploadDuty", "param:" + duty.json + "\nresult:" + Newtonsoft.Json.JsonConvert.SerializeObject(res) + "\n");
            }
            catch (Exception ex)
            {
                LogHelper.Error("duty 上传失败", ex, "");
                duty.status = "failed";
                failedList.Add(duty);
            }
            // Only one record is processed, so at most one of the two lists is non-empty; the
            // in-memory status change reaches the database only through these saves.
            if (failedList.Any())
            {
                EditCanceledOrderEntity(failedList);
            }
            if (updatedList.Any())
            {
                EditCanceledOrderEntity(updatedList);
            }
        }
    }
}
