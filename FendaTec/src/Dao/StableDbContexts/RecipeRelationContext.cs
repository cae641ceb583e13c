/*
 * Keeps one recipe relation text for each shop, keyed by the logged-in user's shopcode. Save
 * inserts a row when the shop has none and otherwise updates the existing row. Query returns the
 * text of the first matching row, or an empty string. RecipeRelationEntity defines the table,
 * which the constructor creates when it is missing.
 */
using System;
using SqlSugar;
using System.Collections.Generic;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.StableDbContexts
{

    public class RecipeRelationContext : DbContext<RecipeRelationEntity>
    {
        public RecipeRelationContext()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(RecipeRelationEntity).Name, false))
            {
                Db.CodeFirst.InitTables(typeof(RecipeRelationEntity));
            }
        }

        public void Save(String reciperelationStr)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            //没有记录
            if (this.Db.Queryable<RecipeRelationEntity>().Where(i => i.shopcode == user.shopcode).Count() == 0)
            {
                // createtime and updatetime start with the same culture-formatted timestamp.
                String date = DateTime.Now.ToString();
                Db.Insertable<RecipeRelationEntity>(
                     new RecipeRelationEntity()
                     {
                         shopcode = user.shopcode,
                         updatetime = date,
                         createtime = date,
                         reciperelation = reciperelationStr
                     }
                ).ExecuteCommandAsync();
                return;
            }
            
            // The object sets only the relation text and the update time, and UpdateColumns
            // restricts the write to those two columns, so the null shopcode and createtime are
            // not written. The update runs synchronously and res holds the affected row count.
            var res = this.Db.Updateable<RecipeRelationEntity>(
                    new RecipeRelationEntity()
                    {
                        reciperelation = reciperelationStr,
                        updatetime = DateTime.Now.ToString()
                    })
                .UpdateColumns(i => new { reciperelation = i.reciperelation, updatetime = i.updatetime })
                .Where(i => i.shopcode == user.shopcode).ExecuteCommand();
        }

        public String Query()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;

            List<RecipeRelationEntity> list = Db.Queryable<RecipeRelationEntity>().Where(i => i.shopcode == user.shopcode).ToList();

            if (list.Count == 0)
            {
                return "";
            }

            // When several rows match, the first row returned is used.
            return list[0].reciperelation;

        }
    }


    /// <summary>
    /// The table is named after this class. Its id is an auto-incremented primary key.
    /// </summary>
    public class RecipeRelationEntity
    {

        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        private int id { get; set; }

        public String shopcode { get; set; }

        public String updatetime { get; set; }

        public String createtime { get; set; }

        public string reciperelation { get; set; }

    }
}
