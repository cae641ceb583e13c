/*
 * Fetches commodity SPU records with one POST per entry of the login manager's SPU id list, and
 * bulk-copies each successful batch into the local database along with that entry's comma-split
 * ids. The URL comes from state, or from the environment URL head when state is null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Dao;
using FendaTec.ModelsOld;

namespace FendaTec.Core.LoadDataImplements
{
    class LoadingCommoditySPUByUIDSOld: ILoadDataFactory
    {
        public override void Action(object state)
        {
            if (state == null)
            {
                state = string.Format(EnvironmentCache.Instance.EnvUrlHead, "newestData/getLoadingCommoditySPUByUIDS");
            }
            _LoginUserManager.spuuidsArray.ForEach(i =>
            {
                // Joining a one-element array returns that value, or an empty string when it is
                // null, so a null entry is caught by the empty check below.
                string spuuids = string.Join(",", new string[] { i["spuuids"] });
                Dictionary<string, string> parameter = new Dictionary<string, string>();
                UserEntity userEntity = _LoginUserManager.UserEntityOld;
                parameter.Add("access_code", userEntity.access_code);    //授权码
                parameter.Add("branchcode", userEntity.branchcode);      //门店号
                parameter.Add("spuuids", spuuids);
                if (string.IsNullOrEmpty(spuuids))
                {
                    // Returns only from the lambda, so just this entry is skipped.
                    return;
                }
                dynamic responseModel = JsonConvert.DeserializeObject(RequestDataPost(state as string, parameter));
                if ("1".Equals(responseModel.success.ToString()))
                {
                    List<SPUEntity> spuentityArray = responseModel.data.commodityspus.ToObject<List<SPUEntity>>();
                    DBUtils.Instance.DbManager.BulkCopy<SPUEntity, string>(spuentityArray, i["spuuids"].Split(',').ToList());
                }
                else
                {
                    // Throwing inside ForEach stops it, so later entries are not requested.
                    throw new Exception(responseModel.errorMsg.ToString());
                }
            });
        }
    }
}
