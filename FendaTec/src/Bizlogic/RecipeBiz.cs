/*
 * Keeps recipes, recipe relations and recipe contents in memory and answers lookups by product
 * code, filtered to the logged-in user's shop. The lists are filled either through the Set methods
 * or, for contents and V2 relations, from the local store by InitFromLocalCache. The queries read
 * whatever was set last.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Dao.StableDbContexts;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Bizlogic
{
    public class RecipeBiz
    {
        /// <summary>
        /// All four lists start null, and each setter replaces its list rather than merging into
        /// it.
        /// </summary>
        List<Recipe> recipes;
        List<RecipeRelation> recipeRelations;
        List<RecipeRelationV2> recipeRelationsV2;
        List<RecipeContent> recipeContents;
        public RecipeBiz()
        {
        }

        /// <summary>
        /// 保存配方数据
        /// </summary>
        /// <param name="relations"></param>
        public void SetRecipeRelations(List<RecipeRelation> relations)
        {
            recipeRelations = relations;
        }

        /// <summary>
        /// 保存配方数据
        /// </summary>
        /// <param name="recipelst"></param>
        public void SetRecipes(List<Recipe> recipelst)
        {
            recipes = recipelst;
        }

        /// <summary>
        /// 根据商品编号查询关联的配方
        /// </summary>
        /// <param name="spucode"></param>
        /// <returns></returns>
        public List<Recipe> QueryRecipesBySpucode(string spucode)
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Requires SetRecipeRelations and SetRecipes to have been called. Relation rows map
            // the product to recipe ids, and those ids then select the recipes.
            var rels = recipeRelations.Where(i => i.shopcode == user.shopcode && i.spucode == spucode).Select(i => i.recipeid).ToList();
            return recipes.Where(i => rels.Contains(i.recipeid)).ToList();
        }
        public void SetRecipeRelationsV2(List<RecipeRelationV2> relations)
        {
            recipeRelationsV2 = relations;
        }
        /// <summary>
        /// 查询获取指定产品关联的配方名称
        /// </summary>
        /// <param name="spucode"></param>
        /// <returns></returns>
        [Obsolete]
        public string QueryRecipeNamesBySpucodeJson(string spucode)
        {
            var user = LoginUserManager.Instance.UserEntity;

            var rels = recipeRelationsV2.Where(i => i.shopcode == user.shopcode && i.spucode == spucode).FirstOrDefault();

            return rels?.contentids;
        }
        /// <summary>
        /// 查询获取指定产品关联的配方技能
        /// </summary>
        /// <param name="spucode"></param>
        /// <returns></returns>
        public object QueryRecipeContexts(string spucode)
        {
            var user = LoginUserManager.Instance.UserEntity;

            var rels = recipeRelationsV2?.FirstOrDefault(i => i.shopcode == user.shopcode && i.spucode == spucode);
            string contextIds = rels?.contentids;
            // contentids is a comma-separated id list. For example, "12,15" becomes ["12","15"]
            // and selects the contents with those ids, while an empty string splits into one empty
            // id.
            string[] idArr = contextIds?.Split(',');
            if (idArr != null && idArr.Count() > 0)
            {
                return recipeContents.Where(i => idArr.Contains(i.contentid)).ToArray();
            }

            // null, not an empty array, means no relation was found for this product in this shop.
            return null;
        }

        internal void SetRecipeContent(List<RecipeContent> recipeContents)
        {
            this.recipeContents = recipeContents;
        }

        public void InitFromLocalCache()
        {
            try
            {
                // Each context returns a JSON string that is then deserialized. If a step throws,
                // the error is logged and the load stops, so any list not yet assigned keeps its
                // earlier value.
                recipeContents = JsonConvert.DeserializeObject<List<RecipeContent>>(new RecipeContentContext().Query());
                recipeRelationsV2 = JsonConvert.DeserializeObject<List<RecipeRelationV2>>(new RecipeRelationContext().Query());
            }
            catch (Exception ex)
            {
                LogHelper.Error("InitFromLocalCache", ex);
            }
        }
    }
}
