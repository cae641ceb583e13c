/*
 * Removes SPU and SKU rows of the logged-in user's shop and branch whose uids are missing from the
 * comma-separated uid lists in the request, so local data keeps only the listed items. Both tables
 * follow the same steps: read the local uids, take the set difference, delete those rows in one
 * command and log the count.
 */
using System;
using System.Linq;
using AutoMapper;
using SqlSugar;
using FendaTec.Config;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;

namespace FendaTec.Services.BasicCommodityData
{
    class ClearCommodityByUIDS
    {
        [MicroMethod]
        [ServiceMethodExecuter]
        public void Action(ResultLoadingCommodityUIDS user)
        {
            using (var db = SugarDao.Instance)
            {
                // Uids are compared as exact strings. An empty list string splits into one empty
                // entry, so every local uid of the branch counts as absent and is deleted.
                var allSpuuids = user.allSpuuids.Split(',').ToList();
                var allSkuuids = user.allSkuuids.Split(',').ToList();
                var userEntity=LoginUserManager.Instance.UserEntity;
                var allSpuuidsDb = db.Queryable<SPUEntity>().Where(i=>i.shopcode== userEntity.shopcode&&i.branchcode == userEntity.branchcode).Select(i=>i.uid).ToList();
                var allSkuuidsDb= db.Queryable<SKUEntity>().Where(i => i.shopcode == userEntity.shopcode && i.branchcode == userEntity.branchcode).Select(i=>i.uid).ToList();
                if (allSpuuidsDb !=null&&allSpuuidsDb.Any())
                {
                    var diffSpuUids = allSpuuidsDb.Except(allSpuuids).ToList();
                    var DeleteSpuResult= db.Deleteable<SPUEntity>().In(diffSpuUids).ExecuteCommand();
                    LogHelper.Info("spu del:"+ DeleteSpuResult);
                }
                if (allSkuuidsDb != null && allSkuuidsDb .Any())
                {
                    var diffSkuuids = allSkuuidsDb.Except(allSkuuids).ToList();
                    var DeleteSkuResult = db.Deleteable<SKUEntity>().In(diffSkuuids).ExecuteCommand();
                    LogHelper.Info("sku del:"+ DeleteSkuResult);
                }
            }
        }
    }
}
