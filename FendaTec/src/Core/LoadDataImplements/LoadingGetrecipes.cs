/*
 * Downloads recipe data for the logged-in shop from a remote action and writes it to the local
 * database. Action builds the request from the login user's access code and shop code, plus a
 * lastrequesttime cursor. The cursor comes from the locally stored commodity rows, or is empty
 * when _LoginUserManager.isall is 1. After a successful reply, an empty cursor clears the shop's
 * local recipe tables before the new rows are saved through RecipesEntityManager. The cursor and
 * the server's all-uid strings are then left on _LoginUserManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using FendaTec.Dao;
using Newtonsoft.Json;
using SqlSugar;

namespace FendaTec.Core.LoadDataImplements
{
    /// <summary>
    /// 弃用，做法放在商品里
    /// </summary>
    [Obsolete("弃用，做法放在商品里")]
    class LoadingGetrecipes : ILoadDataFactory
    {
        /// <summary>
        /// 加载做法
        /// </summary>
        /// <param name="state"></param>
        public override void Action(Object state)
        {
            // A null state falls back to the default action URL built from EnvUrlHead. Any other
            // state is passed on through "as string", so a non-string state reaches RequestData as
            // null.
            if (state == null)
            {
                state = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.zl.pos.data.getrecipes.v5/1.0.0/action");
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            var loginUser = _LoginUserManager.UserEntity;
            dic.Add("access_code", loginUser.access_code);
            dic.Add("shopcode", loginUser.shopcode);
            dynamic obj;
            using (SqlSugarClient db = SugarDao.Instance)
            {
                string lastIndateTime = "";
                var shopcode = loginUser.shopcode;
                var branchcode = loginUser.branchcode;
                // The cursor is the requesttime of the last row in this unordered query for the
                // shop and branch. With no rows it stays empty, which makes the request a full
                // sync.
                var commodityInfoList = db.Queryable<CommodityInfoVM>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode).ToList();
                if (commodityInfoList != null && commodityInfoList.Count > 0)
                {
                    CommodityInfoVM commodityInfo = commodityInfoList[commodityInfoList.Count - 1];
                    if (commodityInfo != null)
                    {
                        lastIndateTime = commodityInfo.requesttime;
                    }
                }
                // An isall of 1 forces an empty cursor, and so a full reload with local deletion,
                // whatever commodities are stored.
                if (_LoginUserManager.isall == 1)
                {
                    dic.Add("lastrequesttime", "");
                }
                else
                {
                    dic.Add("lastrequesttime", lastIndateTime);
                }
                // Any success value other than "1" aborts with the server's errorMsg, before anything
                // is deleted or saved.
                obj = JsonConvert.DeserializeObject(RequestData(state as string, dic));
                if (!"1".Equals(obj.success.ToString()))
                {
                    throw new Exception(obj.errorMsg.ToString());
                }
                // An empty cursor means full sync, so this shop's local recipes and their contents
                // are cleared once the download has succeeded.
                if (string.IsNullOrEmpty(dic["lastrequesttime"]))
                {
                    //不是增量的情况下 删除本地做法 , 全量
                    db.Ado.ExecuteCommand("DELETE from RecipesEntity where shopcode = @shopcode", new SugarParameter("@shopcode", _LoginUserManager.UserEntity.shopcode));
                    db.Ado.ExecuteCommand("DELETE from RecipesContentEntity where shopcode = @shopcode", new SugarParameter("@shopcode", _LoginUserManager.UserEntity.shopcode));
                }
                // The cursor actually sent is recorded, including when it was empty.
                _LoginUserManager.lastrequesttime = dic["lastrequesttime"];
            }
            //重置
            string allrecipeuids = obj.data.allrecipeuids;
            string allrecipecontentuids = obj.data.allcontentuids;
            List<RecipesEntity> recipes = obj.data.recipes.ToObject<List<RecipesEntity>>();
            // Recipes are saved first. Then every recipe's content list is flattened into one list
            // and saved in a second call.
            RecipesEntityManager recipesEntityManager = new RecipesEntityManager();
            recipesEntityManager.SaveOrUpdateRecipesEntity(recipes);
            List<RecipesContentEntity> lst = new List<RecipesContentEntity>();
            recipes.ForEach(i =>
            {
                lst.AddRange(i.content);
            });
            recipesEntityManager.SaveOrUpdateRecipesContentEntity(lst);
            // The uid strings are stored as received in data and are not applied to the local
            // tables here.
            _LoginUserManager.allRecipeuids = allrecipeuids;
            _LoginUserManager.allRecipecontentuids = allrecipecontentuids;
        }
    }
}
