/*
 * Downloads SKU data from the server and saves it locally, one request per entry in the logged-in
 * user's skuuids array. Each request posts the user's access code, branch code and that entry's
 * SKU uids, and each reply's SKU list is bulk-copied into the local database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using FendaTec.ModelsOld;
using FendaTec.Dao;
namespace FendaTec.Core.LoadDataImplements
{
    /// 加载商品属性数据
    class LoadingCommoditySKUByUIDSOld : ILoadDataFactory
    {
        //首次从服务区加载数据
        public override void Action(Object state)
        {
            if (state == null)
            {
                // With no state given, the default endpoint URL is built from the environment's
                // URL head.
                state = string.Format(EnvironmentCache.Instance.EnvUrlHead, "newestData/getLoadingCommoditySKUByUIDS");
            }

            ILoadDataFactory._LoginUserManager.skuuidsArray.ForEach(i =>
            {
                // Joining a one-element array returns that entry's skuuids string unchanged.
                string skuuids = string.Join(",", new[] { i["skuuids"] });
                Dictionary<string, string> dict = new Dictionary<string, string>();
                UserEntity user = _LoginUserManager.UserEntityOld;
                dict.Add("access_code", user.access_code);
                dict.Add("branchcode", user.branchcode);
                dict.Add("skuuids", skuuids);
                // Entries with empty skuuids are skipped without sending a request.
                if (string.IsNullOrEmpty(skuuids)) return;
                dynamic result = JsonConvert.DeserializeObject(RequestDataPost(state as string, dict));
                if (!"1".Equals(result.success.ToString()))
                {
                    // A failed reply throws, which stops the loop, so later entries are not
                    // loaded.
                    throw new Exception(result.errorMsg.ToString());
                }
                List<SKUEntity> tList = result.data.commodityskus.ToObject<List<SKUEntity>>();
                // The comma-separated uids are passed alongside the returned SKUs.
                DBUtils.Instance.DbManager.BulkCopy(tList, i["skuuids"].Split(',').ToList());
            });
        }
    }
}
