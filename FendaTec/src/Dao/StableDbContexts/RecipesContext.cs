/*
 * Keeps one recipes text for each shop, keyed by the logged-in user's shopcode. Save inserts a row
 * when the shop has none and otherwise updates the existing row. Query returns the text of the
 * first matching row, or an empty string. RecipesEntity defines the table, which the constructor
 * creates when it is missing.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.StableDbContexts
{

    public class RecipesContext:DbContext<RecipesEntity>
    {
        public RecipesContext()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(RecipesEntity).Name, false))
            {
                Db.CodeFirst.InitTables(typeof(RecipesEntity));
            }

        }

        public void Save(String recipesStr)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            //没有记录
            if (this.Db.Queryable<RecipesEntity>().Where(i => i.shopcode == user.shopcode).Count() == 0)
            {
                String date = DateTime.Now.ToString();
                Db.Insertable<RecipesEntity>(
                     new RecipesEntity()
                     {
                         shopcode = user.shopcode,
                         recipes = recipesStr,
                         updatetime = date,
                         createtime = date,
                     }
                ).ExecuteCommandAsync();
                return;
            }

            // Only recipes and updatetime are written. The null shopcode and createtime on the new
            // object are left out, so the existing row keeps its shop and creation time.
            var res = this.Db.Updateable<RecipesEntity>(
                   new RecipesEntity()
                   {
                       recipes = recipesStr,
                       updatetime = DateTime.Now.ToString()
                   }).UpdateColumns(i => new { recipes = i.recipes, updatetime = i.updatetime }).Where(i => i.shopcode == user.shopcode).ExecuteCommandAsync();
        }

        public String Query()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            List<RecipesEntity> list = Db.Queryable<RecipesEntity>().Where(i => i.shopcode == user.shopcode).ToList();
            // A shop with no stored row gets an empty string rather than null.
            if (list.Count == 0)
            {
                return "";
            }

            return list[0].recipes;
        }
    }

    /// <summary>
    /// The table is named after this class. Its id is an auto-incremented primary key.
    /// </summary>
    public class RecipesEntity
    {

        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        private int id { get; set; }

        public String shopcode { get; set; }

        public String updatetime { get; set; }

        public String createtime { get; set; }

        public string recipes { get; set; }

    }
}
