/*
 * Deletes local recipe link rows for the user's shop whose uid no longer appears in the
 * comma-separated allReciperelationuid list, then logs how many were removed. Unlike the recipe
 * cleanup, it runs without first checking lastrequesttime.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FendaTec.Dao;
using FendaTec.Models;

namespace FendaTec.Core.LoadDataImplements
{
    /// <summary>
    /// 删除本地配方残留
    /// </summary>
    [Obsolete("弃用，做法放在商品里")]
    class ClearRelationByUIDS : ILoadDataFactory
    {
        public override void Action(object state)
        {
            using (var db = SugarDao.Instance)
            {


                // An empty allReciperelationuid splits into a single empty string, which matches
                // no stored uid, so every local link row of the shop would be selected.
                List<string> current = _LoginUserManager.allReciperelationuid.Split(',').ToList();
                var user = _LoginUserManager.UserEntity;
                var all = db.Queryable<RecipesLinksEntity>().Where(i => i.shopcode == user.shopcode).Select(i=>i.uid).ToList();
                if (all!=null && all.Any())
                {
                    
                    
                    //差集就是本地多余的删除

                    List<string> del = all.Except(current).ToList();

                    
                    // del is the local uids minus the server uids; for example, local {x,y} and
                    // server {y} delete x. The returned row count is what gets logged.
                    var count  = db.Deleteable<RecipesLinksEntity>().In(del).ExecuteCommand();
                    ResponseBlz.logger.Info("RecipesLinksEntity del:" + count);
                }


            }
        }
    }
}
