/*
 * Keeps one recipes text per shop in the main database, keyed by the logged-in user's shopcode. It
 * uses the same insert-then-update pattern and string timestamps as RecipeRelationContext. Save
 * starts its writes asynchronously without waiting, and Query returns the stored text or an empty
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;
using SqlSugar;
using System;

namespace FendaTec.Dao.Contexts
{
    public class RecipesEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        private int id { get; set; }
        /// <summary>
        /// 商家编号
        /// </summary>
        public string shopcode { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string updatetime { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createtime { get; set; }
        /// <summary>
        /// 菜谱
        /// </summary>
        public string recipes { get; set; }

    }
    public class RecipesContext : DbContext<RecipesEntity>
    {
        public RecipesContext()
        {
            if (!(Db.DbMaintenance.IsAnyTable(typeof(RecipesEntity).Name, false)))
            {
                Db.CodeFirst.InitTables(typeof(RecipesEntity));
            }
        }
        public void Save(string recipesStr)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // A zero count means this shop has no row yet, so one is inserted with createtime
            // equal to updatetime; otherwise the existing row is updated.
            if (Db.Queryable<RecipesEntity>().Where(i => i.shopcode == user.shopcode).Count() == 0)
            {
                string now = DateTime.Now.ToString();
                Db.Insertable<RecipesEntity>(new RecipesEntity() { 
                    shopcode=user.shopcode,
                    updatetime=now,
                    createtime=now,
                    recipes=recipesStr
                }).ExecuteCommandAsync();
                // Returning here stops the update below from also running against a row whose
                // insert may still be in progress.
                return;
            }
            // Writes only recipes and updatetime, for this shop's row.
            Db.Updateable<RecipesEntity>().SetColumns(
                i => new RecipesEntity() { recipes = recipesStr,updatetime= DateTime.Now.ToString() }
                ).Where(i => i.shopcode == user.shopcode).ExecuteCommandAsync();
        }

        /// <summary>
        /// Returns "" when the shop has no row; otherwise it returns the recipes of the first row
        /// returned.
        /// </summary>
        public string Query()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            List<RecipesEntity> l = Db.Queryable<RecipesEntity>().Where(i => i.shopcode == user.shopcode).ToList();
            if (l.Count == 0)
                return "";
            return l[0].recipes;
        }
    }
}
