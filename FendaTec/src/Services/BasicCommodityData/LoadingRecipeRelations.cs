/*
 * Fetches recipe relation data through EvderiaManager, checks the response's success flag, stores
 * the relevant JSON lists through the recipe database contexts and loads typed lists into the
 * shared RecipeBizlogic on GlobalContext. GetJson handles relations only, throws on failure and
 * returns the raw response. FuncV2 also loads recipe contents and logs any failure instead of
 * throwing. In each path a list is saved before it is handed to RecipeBizlogic.
 */
using System;
using System.Collections.Generic;
using FendaTec.Utils;
using FendaTec.Manager;
using FendaTec.Common;
using Newtonsoft.Json;
using FendaTec.Bizlogic;
using FendaTec.Entity;
using FendaTec.Actions;
using FendaTec.Dao.StableDbContexts;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 加载经典做法关系对象
    /// </summary>
    public class LoadingRecipeRelations
    {
        /// <summary>
        /// 获取josn格式做法关系数据 
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public string GetJson()
        {
            IActionResult ret = new EvderiaManager().GetRecipeRelations();
            dynamic d = JsonConvert.DeserializeObject(ret.Result);
            // Proceeds only when success reads as "1"; otherwise the server's errorMsg becomes the
            // exception message.
            if (!"1".Equals(d.success.ToString()))
            {
                throw new Exception(d.errorMsg.ToString());
            }

            RecipeRelationContext db = new RecipeRelationContext();
            // Only the reciperelationlist subtree is re-serialized and saved, not the whole
            // response envelope.
            db.Save(JsonConvert.SerializeObject(d.data.reciperelationlist));
            var list = d.data.reciperelationlist.ToObject<List<FendaTec.Bizlogic.RecipeRelation>>();

            GlobalContext.Instance.RecipeBizlogic.SetRecipeRelations(list);

            // Returns the full response text, envelope included, not just the list.
            return ret.Result;
        }

        /// <summary>
        /// 从ZLBS获取做法Json字符串（新的做法数据）
        /// </summary>
        [ServiceMethodExecuter]
        public void FuncV2()
        {
            // Every exception here, including a non-"1" success, is caught below and logged, so
            // callers of FuncV2 never see a failure.
            try
            {
                var result = new EvderiaManager().GetRecipeRelationsV2();
                dynamic d = JsonConvert.DeserializeObject(result.Result);
                if (!"1".Equals(d.success.ToString()))
                {
                    throw new Exception(d.errorMsg.ToString());
                }

                RecipeRelationContext relationDb = new RecipeRelationContext();
                relationDb.Save(JsonConvert.SerializeObject(d.data?.reciperelationlist));
                List<RecipeRelationV2> recipeRelations = d.data?.reciperelationlist.ToObject<List<RecipeRelationV2>>();
                GlobalContext.Instance.RecipeBizlogic.SetRecipeRelationsV2(recipeRelations);
              // Contents follow the same save-then-load order as relations.
              RecipeContentContext  contentDb = new RecipeContentContext();
                contentDb.Save(JsonConvert.SerializeObject(d.data?.recipecontentlist));
                List<RecipeContent> recipeContents = d.data?.recipecontentlist.ToObject<List<RecipeContent>>();
                GlobalContext.Instance.RecipeBizlogic.SetRecipeContent(recipeContents);
                LogHelper.Info("加载常用做法成功");
            }
            catch (Exception ex)
            {
                LogHelper.Error("加载常用做法成功异常", ex);
            }
        }
    }
}
