/*
 * Prunes the locally stored SPU and SKU rows for the logged-in user's shop and branch. Every row
 * whose uid is missing from the comma-separated keep lists held by _LoginUserManager is deleted.
 * Action opens a client from SugarDao.Instance, reads the local uids, takes the set difference,
 * deletes those rows and logs each delete count.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using FendaTec.ModelsOld;

namespace FendaTec.Core.LoadDataImplements
{
    class ClearCommodityByUIDSOld : ILoadDataFactory
    {
        public override void Action(Object state)
        {
            using (SqlSugarClient db = FendaTec.Dao.SugarDao.Instance)
            {
                //需要保留的spu
                List<string> keepSpuUids = _LoginUserManager.allSpuuids.Split(',').ToList();
                //需要保留的sku
                List<string> keepSkuUids = _LoginUserManager.allSkuuids.Split(',').ToList();
                UserEntity userEntity = _LoginUserManager.UserEntityOld;
                // Only uids of rows whose shopcode and branchcode match the current user are
                // candidates for deletion.
                List<string> localSpuUids = db.Queryable<SPUEntity>().Where(i => i.shopcode == userEntity.shopcode && i.branchcode == userEntity.branchcode).Select(i => i.uid).ToList();
                List<string> localSkuUids = db.Queryable<SKUEntity>().Where(i => i.shopcode == userEntity.shopcode && i.branchcode == userEntity.branchcode).Select(i => i.uid).ToList();
                if (localSpuUids != null && localSpuUids.Any())
                {
                    // Except yields the distinct local uids absent from the keep list; for example
                    // local a, b, c against keep "a,c" deletes only b.
                    List<string> delSpuUids = localSpuUids.Except(keepSpuUids).ToList();
                    int spuCount = db.Deleteable<SPUEntity>().In(delSpuUids).ExecuteCommand();
                    ResponseBlz.logger.Info("spu del:" + spuCount.ToString());
                }
                if (localSkuUids != null && localSkuUids.Any())
                {
                    List<string> delSkuUids = localSkuUids.Except(keepSkuUids).ToList();
                    int skuCount = db.Deleteable<SKUEntity>().In(delSkuUids).ExecuteCommand();
                    ResponseBlz.logger.Info("sku del:" + skuCount.ToString());
                }
            }
        }
    }
}
