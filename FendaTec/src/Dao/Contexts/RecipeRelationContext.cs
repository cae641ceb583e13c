/*
 * Keeps one reciperelation text per shop, chosen by the logged-in user's shopcode. Save inserts
 * the row on first use and afterwards rewrites only reciperelation and updatetime; Query returns
 * the stored text or an empty string. Timestamps are stored as DateTime.Now.ToString() text, whose
 * format follows the current culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;
using SqlSugar;

namespace FendaTec.Dao.Contexts
{
    public class RecipeRelationEntity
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
        /// 其他数据
        /// </summary>
        public string reciperelation { get; set; }

    }
    public class RecipeRelationContext : DbContext<RecipeRelationEntity>
    {
        public RecipeRelationContext()
        {
            if (!(Db.DbMaintenance.IsAnyTable(typeof(RecipeRelationEntity).Name, false)))
            {
                Db.CodeFirst.InitTables(typeof(RecipeRelationEntity));
            }
        }
        /// <summary>
        /// Both writes use ExecuteCommandAsync without awaiting, so Save can return before the row
        /// is written, and a Query right after may still see the old value.
        /// </summary>
        public void Save(string reciperelationStr)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            if (Db.Queryable<RecipeRelationEntity>().Where(i => i.shopcode == user.shopcode).Count() == 0)
            {
                // The same text goes into createtime and updatetime, so the two match on a new
                // row.
                string now = DateTime.Now.ToString();
                Db.Insertable<RecipeRelationEntity>(new RecipeRelationEntity()
                {
                    shopcode = user.shopcode,
                    updatetime = now,
                    createtime = now,
                    reciperelation = reciperelationStr
                }).ExecuteCommandAsync();
                return;
            }
            // This update is limited to the current shop's row.
            Db.Updateable<RecipeRelationEntity>(
                new RecipeRelationEntity() { reciperelation = reciperelationStr, updatetime = DateTime.Now.ToString() }
                ).UpdateColumns(i => new { i.reciperelation, i.updatetime }).Where(i => i.shopcode == user.shopcode).ExecuteCommandAsync();
        }

        /// <summary>
        /// With no row for the shop this returns ""; if several exist, the first one listed wins.
        /// </summary>
        public string Query()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            List<RecipeRelationEntity> l = Db.Queryable<RecipeRelationEntity>().Where(i => i.shopcode == user.shopcode).ToList();
            if (l.Count == 0)
                return "";
            return l[0].reciperelation;
        }
    }
}
