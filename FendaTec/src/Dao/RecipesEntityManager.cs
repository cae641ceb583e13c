/*
 * Reads and writes recipes scoped to the current user's shop. GetRecipes first collects recipe ids
 * linked to a product code, then loads those recipes and attaches their content rows. The save
 * methods upsert recipes and content separately, so a caller stores both lists to keep them
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaTec.Dao {
    using SqlSugar;
    using FendaTec.Models;

    /// <summary>
    /// 商品特征管理
    /// </summary>
    public class RecipesEntityManager : DbContext<RecipesEntity> {
        private UserEntity _UserEntity;

        #region 构造

        public RecipesEntityManager() {
            if (Db.DbMaintenance.IsAnyTable(typeof(RecipesEntity).Name) == false) {
                Db.CodeFirst.InitTables<RecipesEntity>();
            }
        }

        /// <summary>
        /// Only this constructor sets the user whose shopcode GetRecipes filters on; it does not
        /// check or create the table.
        /// </summary>
        public RecipesEntityManager(UserEntity userEntity) {
            _UserEntity = userEntity;
        }

        #endregion

        #region 查询处方
        public object GetRecipes(string spucode) {
            // Step one: the ids of every recipe linked to this product code in the user's shop,
            // which bound both later queries.
            var idlst = Db.Queryable<RecipesLinksEntity>().Where(i => i.spucode == spucode && i.shopcode == _UserEntity.shopcode).Select(i => i.recipeid).ToList();

            return Db.Queryable<RecipesEntity>()
                .In(re => re.recipeid, idlst)
                .Where(re => re.shopcode == _UserEntity.shopcode)
                .Mapper((re, c) => {
                    // The Get callback loads all content rows for the collected ids in a single
                    // query shared across the mapped recipes, rather than one query per recipe.
                    var contents = c.Get<List<RecipesContentEntity>>(it => {
                        return Db.Queryable<RecipesContentEntity>().Where(r => idlst.Contains(r.recipeid)).ToList();
                    });
                    // Each recipe keeps only the content rows carrying its own recipeid and the
                    // user's shopcode.
                    re.content = contents.Where(content => content.recipeid == re.recipeid && content.shopcode == _UserEntity.shopcode).ToList();
                })
                .ToList();
        }
        #endregion

        #region 保存或更新处方
        public int SaveOrUpdateRecipesEntity(List<RecipesEntity> recipes) {
            return Db.Saveable(recipes).ExecuteCommand();
        }

        public int SaveOrUpdateRecipesContentEntity(List<RecipesContentEntity> content) {
            // An empty list returns 0 without sending a command; a null list would throw on Count.
            if (content.Count == 0) {
                return 0;
            }
            return Db.Saveable(content).ExecuteCommand();
        }
        #endregion

    }
}
