/*
 * Fetches commodity property data through GetPropertys, fills each link's commodity name from
 * local SKU records, replaces the current shop's stored categories, links, specs and units with
 * the fetched rows, and returns the data. The shop's old rows are deleted first and the new lists
 * are then bulk saved by "id". The result pairs the typed links with raw JSON sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;


namespace FendaTec.Services.BasicCommodityData
{
    public class LoadingCommodityProperty : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public LoadingCommodityPropertyResult GetProperty()
        {
            var userEntity = LoginUserManager.Instance.UserEntity;
            var resultStr = GetInstance<EvderiaManager>().GetPropertys();
            dynamic result = JsonConvert.DeserializeObject(resultStr.Result);
            // The success flag is compared as the text "1", so any other value throws with the
            // response's errorMsg.
            if (!"1".Equals(result.success.ToString()))
            {
                throw new Exception(result.errorMsg.ToString());
            }
            List<CategoryEntity> categorys = result.data.categorys.ToObject<List<CategoryEntity>>();
            List<CategoryEntity> categoryTree = result.data.categorytree.ToObject<List<CategoryEntity>>();
            List<LinkEntity> links = result.data.links.ToObject<List<LinkEntity>>();
            List<UnitEntity> units = result.data.units.ToObject<List<UnitEntity>>();
            List<SpecEntity> specs = result.data.specs.ToObject<List<SpecEntity>>();
            if (links != null && links.Count>0)
            {
                var skuDao = new SKUManager(LoginUserManager.Instance.UserEntity);
                // One batch lookup covers every link's lessskucode instead of a query per link.
                var skuList = skuDao.GetSkuListBySkucodes(links.Select(t => t.lessskucode).ToList());
                if (skuList!=null&& skuList.Count>0)
                {
                    foreach (var link in links)
                    {
                        // Names are cleared only when the lookup returned rows, so an unmatched
                        // link ends up with "" here. If the lookup is empty, each link keeps the
                        // name it was deserialized with. For example, with links A and B and only
                        // SKU A found, A gets A's name and B gets "".
                        link.commodityname = "";
                        var sku=skuList.FirstOrDefault(k => k.skucode==link.lessskucode);
                        if (sku!=null)
                        {
                            link.commodityname = sku.commodityname;
                        }
                    }
                }
            }
          
            using (var db = SugarDao.Instance)
            {
                // The table check means a table that has not been created yet is skipped rather
                // than deleted from.
                if (db.DbMaintenance.IsAnyTable("LinkEntity", false))
                {
                    // Only the current shop's rows are removed, so other shops' data survives the
                    // refresh.
                    db.Deleteable<LinkEntity>().Where(i => i.shopcode == userEntity.shopcode).ExecuteCommand();
                }
                if (db.DbMaintenance.IsAnyTable("CategoryEntity", false))
                {
                    db.Deleteable<CategoryEntity>().Where(i => i.shopcode == userEntity.shopcode).ExecuteCommand();
                }
                if (db.DbMaintenance.IsAnyTable("SpecEntity", false))
                {
                    db.Deleteable<SpecEntity>().Where(i => i.shopcode == userEntity.shopcode).ExecuteCommand();
                }
                if (db.DbMaintenance.IsAnyTable("UnitEntity", false))
                {
                    db.Deleteable<UnitEntity>().Where(i => i.shopcode == userEntity.shopcode).ExecuteCommand();
                }
              
            }

            // These saves run after the deletes, so they write fresh rows rather than merging with
            // the old ones.
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(categorys, "id");
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(links, "id");
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(units, "id");
            DBUtils.Instance.DbManager.BulkSaveOrUpdate(specs, "id");
            return new LoadingCommodityPropertyResult
            {
                links = links,
                specList = result.data?.specs,
                units = result.data?.units,
                categoryTree = result.data?.categorytree,
                groups = result.data?.groups
            };
        }
    }
}
