/*
 * Keeps one recipe content text for each shop, keyed by the logged-in user's shopcode. Save
 * inserts a row when the shop has none and otherwise rewrites the text and the update time. Query
 * returns the text of the first matching row, or an empty string. RecipeContentEntity defines the
 * table, which the constructor creates when it is missing.
 */
using System;
using SqlSugar;
using System.Collections.Generic;
using FendaTec.Manager;
using FendaTec.Models;
using System.Diagnostics;

namespace FendaTec.Dao.StableDbContexts
{
    public class RecipeContentContext:DbContext<RecipeContentEntity>
    {
        public RecipeContentContext()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(RecipeContentEntity).Name, false))
            {
                Db.CodeFirst.InitTables(typeof(RecipeContentEntity));
            }
        }

        public void Save(String context) 
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            // The timestamp is stored as text from DateTime.ToString, so its format follows the
            // machine's culture settings.
            String date = DateTime.Now.ToString();
            // Counts the rows for this shop to choose between inserting and updating.
            if (this.Db.Queryable<RecipeContentEntity>().Where(i => i.shopcode == user.shopcode).Count() == 0)
            {                
                Db.Insertable<RecipeContentEntity>(
                    new RecipeContentEntity()
                    {
                        shopcode = user.shopcode,
                        updatetime = date,
                        createtime = date,
                        recipecontext = context
                    }
                ).ExecuteCommandAsync();
                return;
            }

            // UpdateColumns limits the write to recipecontext and updatetime. The createtime set
            // on this object is ignored, so the original creation time is kept.
            var result = Db.Updateable<RecipeContentEntity>(
                    new RecipeContentEntity()
                    {
                        shopcode = user.shopcode,
                        updatetime = date,
                        createtime = date,
                        recipecontext = context
                    }
                ).UpdateColumns(i => new { recipecontext = i.recipecontext, updatetime = i.updatetime }).Where(i => i.shopcode == user.shopcode).ExecuteCommandAsync();

            // Result blocks until the update finishes and yields the number of affected rows,
            // which is then traced.
            Trace.TraceInformation(string.Format("{0} update ans : {1}", typeof(RecipeContentEntity).Name, result.Result));
        }

        public String Query() 
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            List<RecipeContentEntity> list = Db.Queryable<RecipeContentEntity>().Where(i => i.shopcode == user.shopcode).ToList();

            // A shop with no stored row gets an empty string.
            if (list.Count == 0) 
            {
                return "";
            }

            // When several rows match, the first row returned is used.
            return list[0].recipecontext;

        }


    }



    /// <summary>
    /// The table is named after this class. Its id is an auto-incremented primary key, so inserts
    /// leave it unset.
    /// </summary>
    public class RecipeContentEntity
    {

        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        private int id { get; set; }

        public String shopcode { get; set; }

        public String updatetime { get; set; }

        public String createtime { get; set; }

        public string recipecontext { get; set; }

    }
}
