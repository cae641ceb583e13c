/*
 * Fetches commodity property data (categories, category links, units and specs) from the server
 * for the logged-in user. It replaces the lists held in MemoryCache's vmold, deletes that user's
 * shop rows from each matching local table, then bulk-saves the fresh lists. A null state falls
 * back to a default URL, and a failed response aborts with an exception.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.ModelsOld;

namespace FendaTec.Core.LoadDataImplements
{
    /// <summary>
    /// 加载商品属性类
    /// </summary>
    class LoadingCommoditypropertyOld : ILoadDataFactory
    {
        /// <summary>
        /// state carries the request URL as a string; any other non-null type becomes null after
        /// the as-cast at the request.
        /// </summary>
        public override void Action(Object state)
        {
            if (state == null)
            {
                // The default endpoint is built by formatting EnvUrlHead with this path, so
                // EnvUrlHead needs a {0} placeholder to receive it.
                state = String.Format(EnvironmentCache.Instance.EnvUrlHead, "newestData/getLoadingCommodityproperty");
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();

            // The old-model login user supplies access_code and branchcode for the request, and
            // its shopcode scopes the local deletes below.
            UserEntity entity = _LoginUserManager.UserEntityOld;
            dic.Add("access_code", entity.access_code);
            dic.Add("branchcode", entity.branchcode);

            String result = RequestData(state as String, dic);

            // success is compared as text, so a JSON 1 or "1" both become "1" and pass, while true
            // becomes "True" and fails.
            dynamic results = JsonConvert.DeserializeObject(result);
            //加载商品属性数据
            if (!"1".Equals(results.success.ToString()))
            {
                // This is thrown before any cache or table is touched, so the earlier data stays
                // in place.
                throw new Exception(results.errorMsg.ToString());
            }
            //**************增量********************
            List<CategoryEntity> Categorylist = results.data.categorys.ToObject<List<CategoryEntity>>();
            List<LinkEntity> Linklist = results.data.links.ToObject<List<LinkEntity>>();
            List<UnitEntity> Unitlist = results.data.units.ToObject<List<UnitEntity>>();
            List<SpecEntity> Speclist = results.data.specs.ToObject<List<SpecEntity>>();
            //**************增量********************
            MemoryCache.Instance.vmold.categorys = Categorylist;
            // The cache is set before the database step, so a database failure leaves the cache
            // newer than the tables.
            MemoryCache.Instance.vmold.links =Linklist;
            MemoryCache.Instance.vmold.units = Unitlist;
            MemoryCache.Instance.vmold.specs = Speclist;

            //**************增量********************
            using (var db = SugarDao.Instance)
            {
                //判断表是否存在
                if (db.DbMaintenance.IsAnyTable(nameof(LinkEntity), false))
                {
                    //链接表
                    db.Deleteable<LinkEntity>().Where(it => it.shopcode == entity.shopcode).ExecuteCommand();
                }
                // The table checked is named after the entity class, and a missing table is
                // skipped rather than deleted from.
                if (db.DbMaintenance.IsAnyTable(nameof(CategoryEntity), false))
                {
                    //畅销分类表
                    db.Deleteable<CategoryEntity>().Where(it => it.shopcode == entity.shopcode).ExecuteCommand();
                }
                if (db.DbMaintenance.IsAnyTable(nameof(SpecEntity), false))
                {
                    //规格表 SpecEntity
                    db.Deleteable<SpecEntity>().Where(it => it.shopcode == entity.shopcode).ExecuteCommand();
                }
                // After these deletes only this shop's old rows are gone; the bulk saves that
                // follow write every fetched row, keyed on the id column.
                if (db.DbMaintenance.IsAnyTable(nameof(UnitEntity), false))
                {
                    //单位表 UnitEntity
                    db.Deleteable<UnitEntity>().Where(it => it.shopcode == entity.shopcode).ExecuteCommand();
                }
            }

            //修改分类信息
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(Categorylist, "id");
            //修改商品跟分类的关联
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(Linklist, "id");
            //修改商品单位
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(Unitlist, "id");
            //修改商品规格
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(Speclist, "id");
            //**************增量********************

        }
    }
}
