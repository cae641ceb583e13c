/*
 * Removes local recipe rows and recipe-content rows that belong to the logged-in user's shop but
 * whose uid is missing from the comma-separated uid lists held in _LoginUserManager. Nothing runs
 * if lastrequesttime is empty. Each table is handled on its own: read the local uids, subtract the
 * server list to get the leftovers, delete them with one In() call and log the count.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FendaTec.Core.LoadDataImplements;
using FendaTec.Dao;
using FendaTec.Models;

namespace FendaTec.Core.LoadDataImplements
{
    /// <summary>
    /// 删除本地配方残留
    /// </summary>
    [Obsolete("弃用，做法放在商品里")]
    class ClearRecipeByUIDS : ILoadDataFactory
    {
        public override void Action(object state)
        {
            // With no lastrequesttime the method returns before opening a database connection, so
            // nothing is deleted.
            if (String.IsNullOrEmpty(_LoginUserManager.lastrequesttime))
            {
                return;
            }
            using (var db = SugarDao.Instance)
            {


                // Splitting an empty string on ',' yields one empty entry, so an empty server list
                // matches no stored uid and every local uid becomes a deletion candidate.
                List<string> current = _LoginUserManager.allRecipeuids.Split(',').ToList();
                var currentContent = _LoginUserManager.allRecipecontentuids.Split(',').ToList();
                var user = _LoginUserManager.UserEntity;
                // Only uids of rows carrying the user's shopcode are read for comparison.
                var all = db.Queryable<RecipesEntity>().Where(i => i.shopcode == user.shopcode).Select(i => i.uid).ToList();
                var allContent = db.Queryable<RecipesContentEntity>().Where(i => i.shopcode == user.shopcode).Select(i => i.uid).ToList();
                if (all!=null && all.Any())
                {


                    //差集就是本地多余的删除

                    List<string> del = all.Except(current).ToList();
                    var count  = db.Deleteable<RecipesEntity>().In(del).ExecuteCommand();
                    ResponseBlz.logger.Info("RecipesEntity del:" + count);

                }
                if (allContent!=null && allContent.Any())
                {
                    // Content rows are checked against allRecipecontentuids, not the recipe uid
                    // list.
                    var ContentDel = allContent.Except(currentContent).ToList();
                    var count2 = db.Deleteable<RecipesContentEntity>().In(ContentDel).ExecuteCommand();
                    ResponseBlz.logger.Info("RecipesContentEntity del:" + count2);


                }


            }
        }
    }
}
