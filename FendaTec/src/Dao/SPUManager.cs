/*
 * Reads and writes commodity SPU rows through SqlSugar. Nearly every query is limited to the shop
 * and branch of a UserEntity, taken either from the constructor or from the logged-in user in
 * LoginUserManager. Lookups that need variants also load SKUEntity rows and hang them on
 * recskulist, mostly through Mapper callbacks whose MapperCache fetches one SKU batch per result.
 * Paged searches return an anonymous object with total, data, pageindex, pagesize and keyword, and
 * most list results copy stock sellclearstorage into each SKU's selloutnum. Weighed-goods lists
 * rescale prices to a per-kilogram basis with unitStr, and the remaining members save, update,
 * delete or index SPU rows.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using System;
using System.Data;
using SqlSugar;
using System.Linq.Expressions;
using FendaTec.Dao.DbManagers;
using FendaTec.Utils;
using FendaTec.Manager;
using FendaTec.Common;
using Newtonsoft.Json;
using FendaTec.Services.SellingGoods;

namespace FendaTec.Dao
{
    /// <summary>
    /// 简版的商品资料数据的操作类
    /// </summary>
    public class SPUManager : DbContext<SPUEntity>
    {
        /// <summary>
        /// Supplies shopcode and branchcode to the query filters. Only the constructor that takes a
        /// UserEntity assigns it, so any method that reads it must be called on an instance built
        /// that way.
        /// </summary>
        UserEntity _UserEntity;
        /// <summary>
        /// Creates the SPUEntity table from the entity mapping when the database does not have it.
        /// This constructor leaves _UserEntity unset, so it suits table setup and the members that
        /// take the user from LoginUserManager or need no user.
        /// </summary>
        public SPUManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(SPUEntity).Name, false))
            {
                Db.CodeFirst.InitTables<SPUEntity>();
            }
        }

        /// <summary>
        /// Stores the user whose shop and branch scope later queries. Unlike the parameterless
        /// constructor, it neither checks for the table nor creates it.
        /// </summary>
        public SPUManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        /// <summary>
        /// 根据名称查询商品
        /// </summary>
        /// <param name="names"></param>
        public List<SPUEntity> GetCommodityByNames(List<string> names)
        {
            try
            {
                // Each name adds one OR branch, so a row matches when its commodityname contains
                // any of the names and it belongs to the user's shop. Branch is not filtered here.
                var strSql = new Expressionable<SPUEntity>();
                foreach (var item in names)
                {
                    strSql.Or(i => (i.commodityname.Contains(item) || SqlFunc.StartsWith(i.commodityname, item) || SqlFunc.EndsWith(i.commodityname, item) || SqlFunc.Equals(i.commodityname, item)) && i.shopcode == _UserEntity.shopcode);
                }

                // Mapper runs after the SPU rows are fetched and issues one SKU query per returned
                // SPU, matched on spucode and shop. Take caps the result at 100 SPUs.
                var list = Db.Queryable<SPUEntity>().Where(strSql.ToExpression()).Mapper<SPUEntity>((i, c) =>
                {
                    i.recskulist = Db.Queryable<SKUEntity>().Where(sku => sku.spucode == i.spucode && sku.shopcode == this._UserEntity.shopcode).ToList();
                }).Take(100).ToList();

                return list;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获取称重商品
        /// </summary>
        /// <param name="s"></param>
        public object GetWeightCommodity(string s, ref int totalcount)
        {
            // The JSON text must carry level, keyword, categorycode, pageindex and pagesize. Each
            // dynamic value is converted to int or string when it is assigned below.
            dynamic obj = JsonConvert.DeserializeObject(s);
            int level = obj.level; // 1 表示一级菜单
            string keyword = obj.keyword;// 搜索关键字
            string categorycode = obj.categorycode;// 菜单编码
            int pageindex = obj.pageindex;// 分页显示的返回数据,第几页
            int pagesize = obj.pagesize;// 每行数据

            var shopcode = this._UserEntity.shopcode;
            var branchcode = this._UserEntity.branchcode;

            // Inner-joins each SKU to its SPU in the user's shop and branch, using the status
            // values as written and SKU pricing "1" or "2". The keyword is matched by substring
            // against name, mnemonic, plu, spucode, barcode and extbarcodes. Level 1 to 4 picks
            // the category column that must contain categorycode; any other level adds no category
            // filter. Grouping by skucode gives one row per SKU, sorted by plu read as an integer.
            // ToPageList writes the unpaged match count into totalcount.
            var r = Db.Queryable<SKUEntity, SPUEntity>((sku, spu) => new JoinQueryInfos(JoinType.Inner, sku.spucode == spu.spucode && spu.shopcode == shopcode && spu.branchcode == branchcode && spu.commoditystatus == "0"))
                 .Where((sku, spu) => sku.shopcode == shopcode && sku.branchcode == branchcode && sku.commoditystatus == "0" && sku.updownstatus == "1" && spu.updownstatus == "1" && (sku.pricing == "1" || sku.pricing == "2") && (sku.commodityname.Contains(keyword) || sku.mnemonic.Contains(keyword) || sku.plu.Contains(keyword) || spu.spucode.Contains(keyword) || sku.barcode.Contains(keyword) || sku.extbarcodes.Contains(keyword)))
                 .WhereIF(level == 1, (sku, spu) => spu.category1code.Contains(categorycode))
                 .WhereIF(level == 2, (sku, spu) => spu.category2code.Contains(categorycode))
                 .WhereIF(level == 3, (sku, spu) => spu.category3code.Contains(categorycode))
                 .WhereIF(level == 4, (sku, spu) => spu.category4code.Contains(categorycode))
                 .GroupBy((sku, spu) => sku.skucode)
                 .OrderBy((sku, spu) => int.Parse(sku.plu), OrderByType.Asc)
                 .Select((sku, spu) => new
                 {
                     skucode = sku.skucode,
                     spucode = sku.spucode,
                     barcode = sku.barcode,//条码
                     commodityname = spu.commodityname,//名称
                     speclevel = spu.speclevel,
                     categoryname = spu.categoryname,
                     saleprice = sku.saleprice,
                     pricing = spu.pricing,
                     uid = sku.uid,
                     plu = sku.plu,
                     validtime = spu.validtime,//有效期
                     mnemonic = spu.mnemonic,//助记符
                     categorycode = spu.categorycode,
                     commoditypic = spu.commoditypic,//存储多个图片路径（英文逗号分隔）
                     originplace = spu.originplace,//产地
                     unitname = spu.unitname
                 })
                 .ToPageList(pageindex, pagesize, ref totalcount);///分页返回查询结果

            // The page holds anonymous objects, so callers see only the projected fields above.
            return r;
        }

        /// <summary>
        /// 获取称重商品，无分页
        /// </summary>
        /// <param name="level"></param>
        ///  <param name="keyword"></param>
        ///  <param name="categorycode"></param>
        public List<PluMessageEntity> GetWeightCommodityWithNoPage(int level, string keyword, string categorycode, List<string> uids = null)
        {
            var shopcode = this._UserEntity.shopcode;
            var branchcode = this._UserEntity.branchcode;

            // Uses the same join and status filters as GetWeightCommodity but has no keyword. A
            // non-empty uids list limits the result to those SKU uids; null or an empty list
            // leaves it open. In each PluMessageEntity, type is "0" when the SPU pricing is "1"
            // and "1" otherwise. indate falls back to "0" when validtime is empty, and tare is
            // always "0".
            List<PluMessageEntity> lst = this.Db.Queryable<SKUEntity, SPUEntity>((sku, spu) => new JoinQueryInfos(JoinType.Inner, sku.spucode == spu.spucode && spu.shopcode == shopcode && spu.branchcode == branchcode && spu.commoditystatus == "0"))
                 .Where((sku, spu) => sku.shopcode == shopcode && sku.branchcode == branchcode && sku.commoditystatus == "0" && sku.updownstatus == "1" && spu.updownstatus == "1" && (sku.pricing == "1" || sku.pricing == "2"))
                 .WhereIF(level == 1, (sku, spu) => spu.category1code.Contains(categorycode))
                 .WhereIF(level == 2, (sku, spu) => spu.category2code.Contains(categorycode))
                 .WhereIF(level == 3, (sku, spu) => spu.category3code.Contains(categorycode))
                 .WhereIF(level == 4, (sku, spu) => spu.category4code.Contains(categorycode))
                 .WhereIF(uids != null && uids.Count > 0, (sku, spu) => uids.Contains(sku.uid))
                 .GroupBy((sku, spu) => sku.skucode)
                 .OrderBy((sku, spu) => int.Parse(sku.plu), OrderByType.Asc)
                 .Select((sku, spu) => new PluMessageEntity()
                 {
                     plu = sku.plu,
                     barcode = sku.barcode,//条码
                     price = sku.saleprice,
                     commodityName = spu.commodityname,//名称
                     commoditycode = spu.categorycode,
                     type = spu.pricing == "1" ? "0" : "1",// 0普通码商品，1称重码商品
                     indate = string.IsNullOrEmpty(spu.validtime) ? "0" : spu.validtime,//有效期
                     tare = "0",
                     unitname = spu.unitname,
                     unitcodesconfig = sku.unitcodesconfig,
                     unitlevel = spu.unitlevel,
                     unitcode = spu.unitcode,
                     uid = sku.uid,
                     skucode = sku.skucode,
                     spucode = sku.spucode
                 })
                 .ToList();///返回查询结果
            // Only entries of type "0" get their price rewritten below. All other entries keep the
            // SKU sale price from the query.
            if (lst != null && lst.Count > 0)
            {
                foreach (var item in lst)
                {
                    if (item.type == "0") //类型判定
                    {
                        // When the SPU unitlevel is "1", the price comes from the unit
                        // configuration JSON. Any other unit level rescales the queried price by
                        // the SPU's own unitname instead.
                        if (item.unitlevel == "1") //大单位商品
                        {
                            // An empty or missing unitcodesconfig leaves the queried price as it
                            // is.
                            if (!string.IsNullOrEmpty(item.unitcodesconfig)) //单位配置
                            {
                                // unitcodesconfig holds a JSON array of UnitCodesConfigModel
                                // entries. A null or empty array also leaves the price untouched.
                                List<UnitCodesConfigModel> listModel = JsonConvert.DeserializeObject<List<UnitCodesConfigModel>>(item.unitcodesconfig); //反序列化
                                if (listModel != null && listModel.Count > 0) // 如果有设置单位换算
                                {
                                    //规格里面如果找到千克规格
                                    UnitCodesConfigModel spec = listModel.Where(p => p.unittype == "2" && (p.unitname.ToLower() == "kg" || p.unitname.Contains("千克") || p.unitname.Contains("公斤"))).FirstOrDefault();
                                    // A unittype "2" entry named as kilograms carries a
                                    // per-kilogram price, which is copied as is. Such an entry is
                                    // kg in any letter case, or a name containing 千克 or 公斤.
                                    if (spec != null) // 如果找到规格
                                    {
                                        item.price = spec.saleprice;
                                    }
                                    else
                                    {
                                        //使用大单位对应换算
                                        UnitCodesConfigModel baseConfigBig = listModel.Where(p => p.unittype == "2" && p.unitflag == "0").FirstOrDefault(); //基本单位
                                        // Without a kilogram entry, the unittype "2" entry with
                                        // unitflag "0" supplies a package price and its unitrule.
                                        // If no such entry exists, the price is left unchanged.
                                        var daSalePrice = baseConfigBig?.saleprice;
                                        var daRule = baseConfigBig?.unitrule;
                                        if (baseConfigBig != null)
                                        {
                                            // 转换单位
                                            UnitCodesConfigModel unitSmall = listModel.Where(p => p.unittype == "0").FirstOrDefault();
                                            // Dividing the package price by unitrule gives the
                                            // price of one smaller unit. For example, saleprice 30
                                            // with unitrule 6 gives 5. A unitrule of 0 makes the
                                            // decimal division throw DivideByZeroException.
                                            decimal bigPrice = Convert.ToDecimal(daSalePrice) / Convert.ToDecimal(daRule);
                                            // The name of the entry with unittype "0", if any,
                                            // picks the weight rate applied to the base-unit
                                            // price.
                                            double rate = unitStr(unitSmall?.unitname, item.unitlevel);
                                            // Multiplying by the rate gives a per-kilogram price,
                                            // rounded half away from zero to two decimals. With a
                                            // unittype "0" entry named 斤 the rate is 2, so 5
                                            // becomes 10.00. A missing or unrecognised name gives
                                            // rate 1 and leaves 5.00.
                                            item.price = Math.Round(Convert.ToDecimal(bigPrice) * Convert.ToDecimal(rate), 2, MidpointRounding.AwayFromZero).ToString();

                                        }
                                    }


                                }
                            }


                        }
                        else
                        {
                            // Here the SKU sale price is treated as a price per the SPU's unitname
                            // and scaled the same way. For example, 3.2 per 两 times rate 20 gives
                            // 64.00.
                            double rate = unitStr(item.unitname, "0");
                            item.price = Math.Round(Convert.ToDouble(item.price) * rate, 2, MidpointRounding.AwayFromZero).ToString();
                        }
                    }

                }
            }

            // Entries are changed in place and the same list is returned, including when it is
            // empty.
            return lst;
        }

        /// <summary>
        /// 根据skucode获取商品数据
        /// </summary>
        /// <param name="skucode"></param>
        /// <returns></returns>
        public string getCommodityBySKUCodeJson(string skucode)
        {
            // "{}" is what callers get when either the SKU or its SPU is not found in the user's
            // shop and branch.
            string json = "{}";
            try
            {
                // First returns null rather than throwing when no row matches, and the null checks
                // below rely on that. No status or listing filter applies to the SKU.
                var sku = Db.Queryable<SKUEntity>().Where(i => i.shopcode == this._UserEntity.shopcode && i.branchcode == this._UserEntity.branchcode && i.skucode == skucode).First();
                if (sku == null)
                {
                    return json;
                }
                // The SPU is found through the SKU's spucode, again with no status or listing
                // filter.
                var lst = Db.Queryable<SPUEntity>().Where(i => i.shopcode == this._UserEntity.shopcode && i.branchcode == this._UserEntity.branchcode && i.spucode == sku.spucode).First();
                if (lst == null)
                {
                    return json;
                }
                // The serialized SPU carries only the requested SKU, not the other variants of the
                // same SPU.
                lst.recskulist = new List<SKUEntity> { sku };
                json = JsonConvert.SerializeObject(lst);
            }
            catch (Exception e)
            {
                throw e;
            }
            return json;
        }

        /// <summary>
        /// 根据spucode获取spu数据
        /// </summary>
        /// <param name="spuCode"></param>
        /// <returns></returns>
        public string GetCommodityBySPUCodeJson(string spuCode)
        {
            // Unlike the SKU-code lookup, a missing SPU here yields an empty string, not "{}".
            string json = "";
            SPUEntity lst = new SPUEntity();
            try
            {
                // Only SPUs with commoditystatus "0" and updownstatus "1" qualify. The Mapper
                // attaches SKUs in the same shop and branch, except those whose commodityclassify
                // is "3". First leaves lst null when nothing matches.
                lst = Db.Queryable<SPUEntity>().Where(spu => spu.shopcode == this._UserEntity.shopcode && spu.branchcode == this._UserEntity.branchcode && spu.commoditystatus == "0" && spu.updownstatus == "1" && spu.spucode == spuCode).Mapper<SPUEntity>((i, cache) =>
                {
                    i.recskulist = Db.Queryable<SKUEntity>().Where(sku => sku.shopcode == this._UserEntity.shopcode && sku.branchcode == this._UserEntity.branchcode && sku.spucode == i.spucode && sku.commodityclassify != "3").ToList();
                }).First();
                if (lst == null)
                {
                    return json;
                }
                // Recipe contexts are added only after the SPU is known to exist, looked up by its
                // code through GlobalContext's recipe logic.
                lst.recipecontexts = GlobalContext.Instance.RecipeBizlogic.QueryRecipeContexts(lst.spucode);
                json = JsonConvert.SerializeObject(lst);
            }
            catch (Exception e)
            {
                throw e;
            }
            return json;
        }

        /// <summary>
        /// List form of GetCommodityBySPUCodeJson that returns entities rather than JSON. Each
        /// listed code that passes the status filters comes back, and each one runs its own SKU
        /// query and recipe lookup inside the Mapper. Codes that are missing or filtered out are
        /// simply absent.
        /// </summary>
        public List<SPUEntity> GetCommodityListBySPUCodeJson(List<string> spuCode)
        {
            List<SPUEntity> lst = new List<SPUEntity>();
            try
            {
                lst = Db.Queryable<SPUEntity>().Where(spu => spu.shopcode == this._UserEntity.shopcode && spu.branchcode == this._UserEntity.branchcode && spu.commoditystatus == "0" && spu.updownstatus == "1" && spuCode.Contains(spu.spucode)).Mapper<SPUEntity>((i, cache) =>
                {
                    i.recskulist = Db.Queryable<SKUEntity>().Where(sku => sku.shopcode == this._UserEntity.shopcode && sku.branchcode == this._UserEntity.branchcode && sku.spucode == i.spucode && sku.commodityclassify != "3").ToList();
                    i.recipecontexts = GlobalContext.Instance.RecipeBizlogic.QueryRecipeContexts(i.spucode);
                }).ToList();
            }
            catch (Exception e)
            {
                throw e;
            }

            return lst;
        }

        /// <summary>
        /// 根据spucode获取spu数据
        /// </summary>
        /// <param name="spuCode"></param>
        /// <returns></returns>
        public SPUEntity GetCommodityBySPUCodeInner(string spuCode)
        {
            // Returns the bare SPU row without recskulist, or null when the row is missing,
            // inactive or not listed.
            var json = Db.Queryable<SPUEntity>().Where(spu => spu.shopcode == this._UserEntity.shopcode && spu.branchcode == this._UserEntity.branchcode && spu.commoditystatus == "0" && spu.updownstatus == "1" && spu.spucode == spuCode).First();
            return json;
        }

        public List<SPUEntity> GetCommodityBySPUCodeInnerList(string spucodes)
        {
            // spucodes is a single string, so the condition asks whether that string contains each
            // row's spucode. Several codes joined into one string therefore all match.
            return Db.Queryable<SPUEntity>().Where(spu => spu.shopcode == this._UserEntity.shopcode && spu.branchcode == this._UserEntity.branchcode && spu.commoditystatus == "0" && spu.updownstatus == "1" && spucodes.Contains(spu.spucode)).ToList();
        }

        public string GetGroupGoodsBySPUCodeJson(string spuCode)
        {
            // Package rows are scoped by the logged-in user from LoginUserManager, while the SPU
            // itself is scoped by _UserEntity, so both users must be available.
            var user = LoginUserManager.Instance.UserEntity;
            string json = "";
            SPUEntity lst = new SPUEntity();
            try
            {
                // For the matching SPU, the Mapper loads in turn its package groups, the detail
                // rows of those groups, and the SKUs those details name. It then gives each group
                // its own details by packagegroupid. When no SPU matches, First returns null and
                // SerializeObject produces the text "null".
                json = JsonConvert.SerializeObject(Db.Queryable<SPUEntity>().Where(spu => spu.shopcode == this._UserEntity.shopcode && spu.branchcode == this._UserEntity.branchcode && spu.commoditystatus == "0" && spu.updownstatus == "1" && spu.spucode == spuCode).Mapper<SPUEntity>((i, cache) =>
                {
                    i.packagegoodsprops = Db.Queryable<PackageGroupEntity>().Where(j => j.packagegroupspucode == i.spucode && j.shopocode == user.shopcode && j.branchcode == user.branchcode).ToList();
                    // Each group found has packagegroupspucode equal to this SPU's code. The array
                    // therefore repeats that code once per group, and is empty when the SPU has no
                    // groups.
                    var spucodes = i.packagegoodsprops.Select(x => x.packagegroupspucode).ToArray();
                    var pgds = Db.Queryable<PackageGroupDetailEntity>().Where(x => spucodes.Contains(x.packagegroupspucode) && x.branchcode == user.branchcode).ToList();
                    var skus = pgds.Select(x => x.skucode).ToArray();
                    // recskulist here holds the component SKUs named by the package details,
                    // filtered by branch only, not the SPU's own variants.
                    i.recskulist = Db.Queryable<SKUEntity>().Where(x => skus.Contains(x.skucode)).Where(x => x.branchcode == user.branchcode).ToList();
                    i.packagegoodsprops.ForEach(x =>
                    {
                        // Runs one detail query per package group, filtered by packagegroupid and
                        // branch.
                        x.packagegroupdetails = Db.Queryable<PackageGroupDetailEntity>().Where(_ => _.packagegroupid == x.packagegroupid && _.branchcode == user.branchcode).ToList();
                    });
                }).First());
            }
            catch (Exception e)
            {
                throw e;
            }

            return json;
        }

        public List<SPUEntity> GetGroupGoodsListBySPUCodeJson(List<string> spuCode)
        {
            var user = LoginUserManager.Instance.UserEntity;
            List<SPUEntity> lst = new List<SPUEntity>();
            try
            {
                // Does the same loading as GetGroupGoodsBySPUCodeJson for every listed SPU, so
                // each returned SPU costs three queries plus one per package group.
                lst = Db.Queryable<SPUEntity>().Where(spu => spu.shopcode == this._UserEntity.shopcode && spu.branchcode == this._UserEntity.branchcode && spu.commoditystatus == "0" && spu.updownstatus == "1" && spuCode.Contains(spu.spucode)).Mapper<SPUEntity>((i, cache) =>
                {
                    i.packagegoodsprops = Db.Queryable<PackageGroupEntity>().Where(j => j.packagegroupspucode == i.spucode && j.shopocode == user.shopcode && j.branchcode == user.branchcode).ToList();
                    var spucodes = i.packagegoodsprops.Select(x => x.packagegroupspucode).ToArray();
                    var pgds = Db.Queryable<PackageGroupDetailEntity>().Where(x => spucodes.Contains(x.packagegroupspucode) && x.branchcode == user.branchcode).ToList();
                    var skus = pgds.Select(x => x.skucode).ToArray();
                    i.recskulist = Db.Queryable<SKUEntity>().Where(x => skus.Contains(x.skucode)).Where(x => x.branchcode == user.branchcode).ToList();
                    i.packagegoodsprops.ForEach(x =>
                    {
                        x.packagegroupdetails = Db.Queryable<PackageGroupDetailEntity>().Where(_ => _.packagegroupid == x.packagegroupid && _.branchcode == user.branchcode).ToList();
                    });
                }).ToList();
            }
            catch (Exception e)
            {
                throw e;
            }

            return lst;
        }

        /// <summary>
        /// 分页获取基础商品数据
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="pagesize"></param>
        public object GetBasicCommodity(int pageindex, int pagesize, string keyword, string type, int level, string categoryCode, string model, string unitlevel = "", string groupcodes = "", string ismodifyprice = "0")
        {
            // totalAll receives the unpaged match count from ToPageList.
            var totalAll = 0;
            // A saleprice search compares strings exactly, so a keyword without a dot gets ".00"
            // appended: "12" becomes "12.00". A keyword that already has a dot is used as typed.
            if ("saleprice".Equals(type) && keyword.Contains(".") == false)
            {
                keyword = keyword + ".00";
            }


            // Page sizes above 500 are cut to 500; smaller values pass unchanged.
            pagesize = pagesize > 500 ? 500 : pagesize;

            List<string> groups = new List<string>();
            var exp = new Expressionable<SPUEntity>();
            // Each code from SearchGroups adds an OR branch that matches it as one element of the
            // comma-separated groupcodes column. Code A1 matches "A1", "A1,B2", "B2,A1" and
            // "B2,A1,C3", but not "A12". With no groupcodes or no Group service, groups stays
            // empty and no group filter applies.
            if (!string.IsNullOrEmpty(groupcodes) && RuntimeContext.Instance.Group != null)
            {
                groups = RuntimeContext.Instance.Group.SearchGroups(groupcodes);
                groups.ForEach(item =>
                {
                    exp.Or(p => p.groupcodes.StartsWith($"{item},") || p.groupcodes.EndsWith($",{item}") || p.groupcodes.Contains($",{item},") || p.groupcodes.Equals(item));
                });
            }
            // Keeps active, listed SPUs of the user's shop and branch, except code dbh-0000-0001,
            // whose combineexptype is "0" or "1", or "2" when commodityclassify is not "5". type
            // picks the one column the keyword is matched against; an unknown type adds no keyword
            // filter. ismodifyprice "1" drops SPUs whose required, speclevel or unitlevel is "1".
            // Results are ordered by cashordernum, highest first.
            var list = this.Db.Queryable<SPUEntity>().Where(p => p.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && p.commoditystatus == "0" && p.updownstatus == "1" && p.spucode != "dbh-0000-0001" && (p.combineexptype == "1" || p.combineexptype == "0" || (p.combineexptype == "2" && p.commodityclassify != "5")))
                .WhereIF(groups.Count() > 0, exp.ToExpression())
                .WhereIF(level == 1, p => p.category1code == categoryCode)
                .WhereIF(level == 2, p => p.category2code == categoryCode)
                .WhereIF(level == 3, p => p.category3code == categoryCode)
                .WhereIF(level == 4, p => p.category4code == categoryCode)
                .WhereIF("spucode".Equals(type), p => p.spucode.Contains(keyword))
                .WhereIF("commodityname".Equals(type), p => p.commodityname.Contains(keyword))
                .WhereIF("mnemonic".Equals(type), p => p.mnemonic.Contains(keyword))
                .WhereIF("saleprice".Equals(type), p => p.saleprice == keyword)
                .WhereIF(!string.IsNullOrEmpty(unitlevel), p => p.unitlevel == unitlevel)
                .WhereIF(ismodifyprice == "1", p => p.required != "1")
                .WhereIF(ismodifyprice == "1", p => p.speclevel != "1")
                .WhereIF(ismodifyprice == "1", p => p.unitlevel != "1")
                .OrderBy(p => p.cashordernum, OrderByType.Desc)
                .Mapper<SPUEntity>((p, c) =>
                {
                    //绑定sku数据
                    if ("1".Equals(model))
                    {
                        // With model "1", c.Get runs its loader once for the whole page, fetching
                        // all SKUs of the page's SPU codes in one query. Later rows get the cached
                        // list back. Any other model leaves recskulist unset.
                        var skus = c.Get(it =>
                        {
                            var spucodes = it.Select(spu => spu.spucode).ToList();
                            return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                        });
                        // The batch SKU query has no shop or branch filter, so each SPU keeps only
                        // its own SKUs in the user's shop and branch.
                        p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
                    }
                })
                .ToPageList(pageindex, pagesize, ref totalAll);
            //绑定单品销售量
            var stocks = new StockManager().GetAllStockList();
            // Stock rows are matched by skucode, and only a found row with id above 0 overwrites
            // selloutnum with sellclearstorage. Other SKUs keep their value, and an empty stock
            // list skips the step.
            if (stocks != null && stocks.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.recskulist != null && item.recskulist.Count > 0)
                    {
                        foreach (var sku in item.recskulist)
                        {
                            var stock = stocks.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }
                }
            }

            LogHelper.Info($"GetBasicCommodity return totalAll: {totalAll}");
            // keyword is echoed as it was used, so a padded saleprice keyword comes back as, for
            // example, "12.00".
            return new { total = totalAll, data = list, pageindex, pagesize, keyword };
        }

        /// <summary>
        /// 按条码(type为barcode、accuratebarcode)或条码/编码/名称/助记码(type为all)分页查商品:
        /// 先按SPU分组分页取编码,再取这些SPU,model为"1"时带上SKU
        /// </summary>
        public object GetBasicCommoditySKU(int pageindex, int pagesize, string keyword, string type, int level, string categoryCode, string model, string unitlevel = "", string groupcodes = "", string ismodifyprice = "0", string transmaingoods = "0")
        {
            var totalAll = 0;
            // These patterns find keyword as a whole element of the comma-separated extbarcodes.
            // For "690", ",690," matches in the middle, ",690" at the end and "690," at the start.
            // Plain equality covers a one-element list.
            string containsStr = $",{keyword},";
            string endsWithStr = $",{keyword}";
            string startsWithStr = $"{keyword},";
            pagesize = pagesize > 500 ? 500 : pagesize;
            // GroupExpression returns null when no group filter applies, and WhereIF then skips
            // it.
            var groupExp = GroupExpression(groupcodes);

            // This first query only chooses SPU codes. The SKU join lets barcode and extbarcodes
            // take part in matching, and grouping by spucode counts each SPU once, so totalAll is
            // the number of matching SPUs. type "all" matches five columns by substring, "barcode"
            // matches the two barcode columns, and "accuratebarcode" matches whole elements. Any
            // other type adds no keyword filter. A transmaingoods value other than "1" drops SKUs
            // with commodityclassify "3".
            var codes = this.Db.Queryable<SPUEntity, SKUEntity>((p, k) => new JoinQueryInfos(JoinType.Inner, p.spucode == k.spucode && p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode && k.commoditystatus == "0" && p.updownstatus == "1"))
                .Where((p, k) => p.commoditystatus == "0" && p.spucode != "dbh-0000-0001" && (p.combineexptype == "1" || p.combineexptype == "0" || (p.combineexptype == "2" && p.commodityclassify != "5")))
                .WhereIF(transmaingoods != "1", (p, k) => k.commodityclassify != "3")
                .WhereIF(level == 1, (p, k) => p.category1code == categoryCode)
                .WhereIF(level == 2, (p, k) => p.category2code == categoryCode)
                .WhereIF(level == 3, (p, k) => p.category3code == categoryCode)
                .WhereIF(level == 4, (p, k) => p.category4code == categoryCode)
                .WhereIF(!string.IsNullOrEmpty(unitlevel), (p, k) => p.unitlevel == unitlevel)
                .WhereIF(groupExp != null, groupExp)
                .WhereIF(ismodifyprice == "1", (p, k) => p.required != "1" && p.speclevel != "1" && p.unitlevel != "1")
                .WhereIF("all".Equals(type), (p, k) => SqlFunc.Contains(k.barcode, keyword) || SqlFunc.Contains(k.extbarcodes, keyword) || SqlFunc.Contains(p.spucode, keyword) || SqlFunc.Contains(p.commodityname, keyword) || SqlFunc.Contains(p.mnemonic, keyword))
                .WhereIF("barcode".Equals(type), (p, k) => SqlFunc.Contains(k.barcode, keyword) || SqlFunc.Contains(k.extbarcodes, keyword))
                .WhereIF("accuratebarcode".Equals(type), (p, k) => k.barcode == keyword || k.extbarcodes.Contains(containsStr) || SqlFunc.EndsWith(k.extbarcodes, endsWithStr) || SqlFunc.StartsWith(k.extbarcodes, startsWithStr) || k.extbarcodes == keyword)
                .OrderBy((p, k) => p.cashordernum, OrderByType.Desc)
                .GroupBy((p, k) => p.spucode)
                .Select((p, k) => p.spucode)
                .ToPageList(pageindex, pagesize, ref totalAll);

            // The second query loads the full SPU rows for that page of codes. It sorts them again
            // by cashordernum because an IN lookup carries no order of its own.
            var list = Db.Queryable<SPUEntity>().Where(spu => spu.shopcode == this._UserEntity.shopcode && spu.branchcode == this._UserEntity.branchcode).In(spu => spu.spucode, codes)
                .OrderBy(p => p.cashordernum, OrderByType.Desc)
                .Mapper<SPUEntity>((p, c) =>
                {
                    if ("1".Equals(model))
                    {
                        // model "1" attaches every SKU of the SPU through the page-wide cache, not
                        // just the SKUs that matched the keyword.
                        p.recskulist = GetPageSkus(p, c);
                    }
                }).ToList();
            // Fills selloutnum on the attached SKUs. Without model "1" there are none, and the
            // list is left as is.
            BindSellOutNum(list);
            return new { total = totalAll, data = list, pageindex, pagesize, keyword };
        }

        /// <summary>
        /// 模糊匹配:条码、编码、助记码(pricing非空时只限这些计价方式)包含关键字,iscommodityname为"1"时也查名称;
        /// 关键字像金额(showDefaultRequired)时带出必选(无码)商品。codetype非"0"时只按该类编码查
        /// </summary>
        public object GetBasicCommodityFuzzyMatching(int pageindex, int pagesize, string keyword, int level, string categorycode, string unitlevel, string groupcodes, string pricing, bool showDefaultRequired, string ismodifyprice = "0", string iscommodityname = "0", string codetype = "0", string transmaingoods = "0")
        {
            // pricing is a comma-separated list of pricing codes with empty segments dropped, so
            // "" or "," gives an empty list.
            string[] priclist = pricing.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // A codetype other than "0" hands the search to the private overload. With
            // isExactMatching false, it searches one kind of code by substring and ignores level,
            // category, unit level, groups and showDefaultRequired.
            if (!string.IsNullOrEmpty(codetype) && codetype != "0")
            {
                return GetBasicCommodityExactMatching(pageindex, pagesize, keyword, priclist, codetype);
            }
            // The branches are ORed together. A barcode, extbarcodes or spucode containing keyword
            // always counts. A mnemonic match counts for any pricing when priclist is empty,
            // otherwise only for the listed pricing codes. iscommodityname "1" adds the name, and
            // showDefaultRequired adds every SPU with required "1" whatever the keyword.
            var keywordExp = new Expressionable<SPUEntity, SKUEntity>()
                .OrIF(true, (p, k) => SqlFunc.Contains(k.barcode, keyword) || SqlFunc.Contains(k.extbarcodes, keyword) || SqlFunc.Contains(p.spucode, keyword))
                .OrIF(priclist.Length == 0, (p, k) => SqlFunc.Contains(p.mnemonic, keyword))
                .OrIF(priclist.Length > 0, (p, k) => SqlFunc.Contains(p.mnemonic, keyword) && priclist.Contains(p.pricing))
                .OrIF(iscommodityname == "1", (p, k) => SqlFunc.Contains(p.commodityname, keyword))
                .OrIF(showDefaultRequired, (p, k) => p.required == "1")
                .ToExpression();
            return GetBasicCommodityMatching(pageindex, pagesize, keyword, level, categorycode, unitlevel, groupcodes, ismodifyprice, transmaingoods, keywordExp);
        }

        /// <summary>
        /// 精确匹配:条码(含附加条码)、编码、助记码(pricing非空时只限这些计价方式)等于关键字,iscommodityname为"1"时也比名称;
        /// 关键字像金额(showDefaultRequired)时带出必选(无码)商品。codetype非"0"时只按该类编码查
        /// </summary>
        public object GetBasicCommodityExactMatching(int pageindex, int pagesize, string keyword, int level, string categorycode, string unitlevel, string groupcodes, string pricing, bool showDefaultRequired, string iscommodityname = "0", string codetype = "0", string transmaingoods = "0")
        {
            string[] priclist = pricing.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (!string.IsNullOrEmpty(codetype) && codetype != "0")
            {
                // Calls the same private overload as the fuzzy search, now with isExactMatching
                // true, which first tries a SKU-only equality search.
                return GetBasicCommodityExactMatching(pageindex, pagesize, keyword, priclist, codetype, true);
            }
            // Uses the same whole-element extbarcodes patterns as GetBasicCommoditySKU.
            string containsStr = $",{keyword},";
            string endsWithStr = $",{keyword}";
            string startsWithStr = $"{keyword},";
            // Equality counterpart of the fuzzy branches. The keyword must equal the barcode, the
            // spucode or one extbarcodes element. It may also equal the mnemonic (only for listed
            // pricing codes when priclist is not empty) or, with iscommodityname "1", the name.
            var keywordExp = new Expressionable<SPUEntity, SKUEntity>()
                .OrIF(true, (p, k) => k.barcode == keyword || p.spucode == keyword || k.extbarcodes.Contains(containsStr) || SqlFunc.EndsWith(k.extbarcodes, endsWithStr) || SqlFunc.StartsWith(k.extbarcodes, startsWithStr) || k.extbarcodes == keyword)
                .OrIF(priclist.Length == 0, (p, k) => p.mnemonic == keyword)
                .OrIF(priclist.Length > 0, (p, k) => p.mnemonic == keyword && priclist.Contains(p.pricing))
                .OrIF(iscommodityname == "1", (p, k) => p.commodityname == keyword)
                .OrIF(showDefaultRequired, (p, k) => p.required == "1")
                .ToExpression();
            // ismodifyprice is passed as "0", so the price-modification filter never applies to
            // exact matching.
            return GetBasicCommodityMatching(pageindex, pagesize, keyword, level, categorycode, unitlevel, groupcodes, "0", transmaingoods, keywordExp);
        }

        /// <summary>
        /// 模糊/精确匹配共用的分页查询:上架在售的SPU与SKU关联,按关键字条件过滤,每个SPU一行并带上全部SKU
        /// </summary>
        private object GetBasicCommodityMatching(int pageindex, int pagesize, string keyword, int level, string categorycode, string unitlevel, string groupcodes, string ismodifyprice, string transmaingoods, Expression<Func<SPUEntity, SKUEntity, bool>> keywordExp)
        {
            var totalAll = 0;
            var groupExp = GroupExpression(groupcodes);
            // Joins every SPU to its SKUs in the user's shop and branch, requiring active SKUs and
            // listed SPUs, leaving out dbh-0000-0001, then applies keywordExp to both tables. With
            // transmaingoods other than "1", SKUs with commodityclassify "3" stay only when their
            // combineexptype is not "1". Grouping by spucode gives one row per SPU, paged by
            // cashordernum, highest first. totalAll is set to the count of matching SPUs.
            var list = this.Db.Queryable<SPUEntity, SKUEntity>((p, k) => new JoinQueryInfos(JoinType.Inner, p.spucode == k.spucode && p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode && k.commoditystatus == "0" && p.updownstatus == "1"))
                .Where((p, k) => p.commoditystatus == "0" && p.spucode != "dbh-0000-0001")
                .Where(keywordExp)
                .WhereIF(transmaingoods != "1", (p, k) => k.commodityclassify != "3" || (k.commodityclassify == "3" && k.combineexptype != "1"))
                .WhereIF(level == 1, (p, k) => p.category1code == categorycode)
                .WhereIF(level == 2, (p, k) => p.category2code == categorycode)
                .WhereIF(level == 3, (p, k) => p.category3code == categorycode)
                .WhereIF(level == 4, (p, k) => p.category4code == categorycode)
                .WhereIF(!string.IsNullOrEmpty(unitlevel), (p, k) => p.unitlevel == unitlevel)
                .WhereIF(groupExp != null, groupExp)
                .WhereIF(ismodifyprice == "1", (p, k) => p.required != "1" && p.speclevel != "1" && p.unitlevel != "1")
                .GroupBy((p, k) => p.spucode)
                .OrderBy((p, k) => p.cashordernum, OrderByType.Desc)
                .Mapper((p, c) =>
                {
                    // Each SPU gets all of its SKUs, not only the ones that satisfied keywordExp.
                    p.recskulist = GetPageSkus(p, c);
                })
                .ToPageList(pageindex, pagesize, ref totalAll);
            BindSellOutNum(list);
            return new { total = totalAll, data = list, pageindex, pagesize, keyword };
        }

        /// <summary>
        /// 商品分组条件(分组码逗号分隔,含下级分组);没有可用的分组时为null
        /// </summary>
        private Expression<Func<SPUEntity, bool>> GroupExpression(string groupcodes)
        {
            // Returns null when there are no codes, no Group service, or no groups found by
            // SearchGroups, so callers can skip the filter with a null check.
            if (string.IsNullOrEmpty(groupcodes) || RuntimeContext.Instance.Group == null)
            {
                return null;
            }
            List<string> groups = RuntimeContext.Instance.Group.SearchGroups(groupcodes);
            if (groups.Count == 0)
            {
                return null;
            }
            var exp = new Expressionable<SPUEntity>();
            groups.ForEach(item =>
            {
                // The same whole-element test as in GetBasicCommodity. Code A1 matches "A1,B2" or
                // "B2,A1" but not "A12".
                exp.Or(p => p.groupcodes.StartsWith($"{item},") || p.groupcodes.EndsWith($",{item}") || p.groupcodes.Contains($",{item},") || p.groupcodes.Equals(item));
            });
            return exp.ToExpression();
        }

        /// <summary>
        /// 本页各SPU的SKU一次查出(缓存在c里),再取属于p的
        /// </summary>
        private List<SKUEntity> GetPageSkus(SPUEntity p, MapperCache<SPUEntity> c)
        {
            // it is the full list of SPUs being mapped, so the loader runs once and every later
            // call returns the cached SKU list.
            var skus = c.Get(it =>
            {
                var spucodes = it.Select(spu => spu.spucode).ToList();
                return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
            });
            // The cached batch spans all shops and branches, so this keeps only SKUs of p in the
            // user's shop and branch.
            return skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
        }

        /// <summary>
        /// 给SKU填上估清库存数量(selloutnum)
        /// </summary>
        private void BindSellOutNum(List<SPUEntity> list)
        {
            // Loads the whole stock list once and searches it linearly for each SKU. SPUs without
            // recskulist are skipped.
            var stocks = new StockManager().GetAllStockList();
            foreach (var sku in list.Where(i => i.recskulist != null).SelectMany(i => i.recskulist))
            {
                var stock = stocks.FirstOrDefault(k => k.skucode == sku.skucode);
                // A stock row counts only when found with id above 0. Otherwise selloutnum keeps
                // its existing value.
                if (stock != null && stock.id > 0)
                {
                    sku.selloutnum = stock.sellclearstorage;
                }
            }
        }

        /// <summary>
        /// 获取无码商品
        /// </summary>
        /// <returns></returns>
        public object GetCodeFreeCommodity()
        {
            // Picks SPUs with required "1", other than dbh-0000-0001. Returns only the one with
            // the highest cashordernum, with all its SKUs, or null when none exists.
            return this.Db.Queryable<SPUEntity>().Where(p => p.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && p.commoditystatus == "0" && p.updownstatus == "1" && p.required == "1" && p.spucode != "dbh-0000-0001")
                .OrderBy(p => p.cashordernum, OrderByType.Desc)
                .Mapper<SPUEntity>((p, c) =>
                {
                    //绑定sku数据
                    var skus = c.Get(it =>
                    {
                        var spucodes = it.Select(spu => spu.spucode).ToList();
                        return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                    });
                    p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
                }).First();
        }

        /// <summary>
        /// 获取通过包框数据（商品编码为dbh-0000-0001）
        /// </summary>
        /// <returns></returns>
        public object GetPackboxCommodity()
        {
            // Same shape as GetCodeFreeCommodity, but for the single code dbh-0000-0001, which
            // must also have required "1", be active and be listed to be found.
            return this.Db.Queryable<SPUEntity>().Where(p => p.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && p.commoditystatus == "0" && p.updownstatus == "1" && p.required == "1" && p.spucode == "dbh-0000-0001")
                .OrderBy(p => p.cashordernum, OrderByType.Desc)
                .Mapper<SPUEntity>((p, c) =>
                {
                    //绑定sku数据
                    var skus = c.Get(it =>
                    {
                        var spucodes = it.Select(spu => spu.spucode).ToList();
                        return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                    });
                    p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
                }).First();
        }

        /// <summary>
        /// 获取基格栏的数据
        /// </summary>
        /// <param name="pageindex"></param>
        /// <param name="pagesize"></param>
        /// <param name="keyword"></param>
        /// <param name="priclist">计价方式列表</param>
        /// <param name="codetype">查询类型</param>
        /// <returns></returns>
        private object GetBasicCommodityExactMatching(int pageindex, int pagesize, string keyword, string[] priclist, string codetype = "0", bool isExactMatching = false)
        {

            // ToPageList below does not fill totalAll. It ends up as the number of SPUs actually
            // returned.
            var totalAll = 0;

            string containsStr = $",{keyword},";
            string endsWithStr = $",{keyword}";
            string startsWithStr = $"{keyword},";

            List<SKUEntity> listsku = new List<SKUEntity>();
            List<SPUEntity> list = new List<SPUEntity>();
            // In exact mode, a SKU-only query runs first. codetype "1" matches the barcode or an
            // extbarcodes element, "2" the spucode, and "3" the mnemonic, limited to priclist when
            // it is not empty. It leaves out dbh-0000-0001 and classify "3" SKUs whose
            // combineexptype is "1", but checks no status or listing.
            if (isExactMatching)
            {
                var strSql1 = new Expressionable<SKUEntity>()
                    .OrIF(codetype == "1", k => k.barcode == keyword || k.extbarcodes.Contains(containsStr) || SqlFunc.EndsWith(k.extbarcodes, endsWithStr) || SqlFunc.StartsWith(k.extbarcodes, startsWithStr) || k.extbarcodes == keyword)//条码搜索
                    .OrIF(codetype == "2", k => k.spucode == keyword)//编码搜索
                    .OrIF(codetype == "3" && !(priclist.Count() > 0), k => k.mnemonic == keyword)//助记符搜索
                    .OrIF(codetype == "3" && priclist.Count() > 0, k => k.mnemonic == keyword && priclist.Contains(k.pricing));//助记符搜索
                listsku = this.Db.Queryable<SKUEntity>().Where(k => k.shopcode == this._UserEntity.shopcode && k.branchcode == this._UserEntity.branchcode && (k.commodityclassify != "3" || (k.commodityclassify == "3" && k.combineexptype != "1")) && k.spucode != "dbh-0000-0001")
               .Where(strSql1.ToExpression()).ToList();
            }

            // 如果查到的单品数量不超过50
            if (isExactMatching && listsku.Count <= 50)
            {

                // When an exact search found at most 50 SKUs, including none, the result is built
                // here without paging. The fuzzy and joined query below is never reached. An empty
                // match returns an empty list with total 0.
                var spucodes = listsku.Select(i => i.spucode).Distinct().ToList();
                if (spucodes.Count > 0)
                {
                    // The stock list is loaded only when there are SPU codes to return.
                    List<StockEntity> stocks = new StockManager().GetAllStockList();
                    list = this.Db.Queryable<SPUEntity>().Where(k => k.shopcode == this._UserEntity.shopcode && k.branchcode == this._UserEntity.branchcode && spucodes.Contains(k.spucode)).ToList();
                    foreach (var item in list)
                    {
                        // Each SPU gets only the SKUs that matched, unlike the paged path below,
                        // which attaches all SKUs of the SPU.
                        item.recskulist = listsku.Where(k => k.spucode == item.spucode).ToList();
                        if (stocks != null && stocks.Count > 0 && item.recskulist != null && item.recskulist.Count > 0)
                        {
                            foreach (var sku in item.recskulist)
                            {
                                var stock = stocks.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                                if (stock != null && stock.id > 0)
                                {
                                    sku.selloutnum = stock.sellclearstorage;
                                }
                            }
                        }
                    }

                }

                if (list != null)
                {
                    // total is the list size here; pageindex and pagesize are echoed back but not
                    // applied.
                    totalAll = list.Count();
                }
                return new { total = totalAll, data = list, pageindex, pagesize, keyword };
            }


            // Substring conditions on the chosen kind of code. They are used as built only when
            // isExactMatching is false.
            var strSql = new Expressionable<SPUEntity, SKUEntity>()
                .OrIF(codetype == "1", (p, k) => SqlFunc.Contains(k.barcode, keyword) || SqlFunc.Contains(k.extbarcodes, keyword))//条码搜索
                .OrIF(codetype == "2", (p, k) => SqlFunc.Contains(p.spucode, keyword))//编码搜索
                .OrIF(codetype == "3" && !(priclist.Count() > 0), (p, k) => SqlFunc.Contains(p.mnemonic, keyword))//助记符搜索
                .OrIF(codetype == "3" && priclist.Count() > 0, (p, k) => SqlFunc.Contains(p.mnemonic, keyword) && priclist.Contains(p.pricing));//助记符搜索
            // In exact mode this path is reached only when more than 50 SKUs matched, and the
            // equality conditions replace the substring ones.
            if (isExactMatching)
            {
                strSql = new Expressionable<SPUEntity, SKUEntity>()
                .OrIF(codetype == "1", (p, k) => k.barcode == keyword || k.extbarcodes.Contains(containsStr) || SqlFunc.EndsWith(k.extbarcodes, endsWithStr) || SqlFunc.StartsWith(k.extbarcodes, startsWithStr) || k.extbarcodes == keyword)//条码搜索
                .OrIF(codetype == "2", (p, k) => k.spucode == keyword)//编码搜索
                .OrIF(codetype == "3" && !(priclist.Count() > 0), (p, k) => k.mnemonic == keyword)//助记符搜索
                .OrIF(codetype == "3" && priclist.Count() > 0, (p, k) => k.mnemonic == keyword && priclist.Contains(p.pricing));//助记符搜索
            }

            // Joins SPUs and SKUs in the user's shop and branch, leaving out classify "3"
            // combination SKUs and dbh-0000-0001. It groups by the SKU's spucode and sorts by
            // barcode for codetype "1" or by spucode for "2". Each SPU gets all its SKUs through
            // the page cache. No status or listing filter applies here.
            list = this.Db.Queryable<SPUEntity, SKUEntity>((p, k) => new JoinQueryInfos(JoinType.Inner, p.spucode == k.spucode && p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode && (k.commodityclassify != "3" || (k.commodityclassify == "3" && k.combineexptype != "1")) && k.spucode != "dbh-0000-0001"))
                .Where((p, k) => p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode)
                .Where(strSql.ToExpression())
                .GroupBy((p, k) => k.spucode)
                .OrderByIF(codetype == "1", (p, k) => k.barcode, OrderByType.Asc)
                .OrderByIF(codetype == "2", (p, k) => k.spucode, OrderByType.Asc)
                .Mapper((p, c) =>
                {
                    var skus = c.Get(it =>
                    {
                        var spucodes = it.Select(spu => spu.spucode).ToList();
                        return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                    });
                    p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
                })
                .ToPageList(pageindex, pagesize);

            //绑定单品销售量
            var stockss = new StockManager().GetAllStockList();
            // Binds selloutnum from stock the same way as the other searches.
            if (stockss != null && stockss.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.recskulist != null && item.recskulist.Count > 0)
                    {
                        foreach (var sku in item.recskulist)
                        {
                            var stock = stockss.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }
                }
            }


            if (list != null)
            {
                // total counts only this page, so it never exceeds pagesize.
                totalAll = list.Count();
            }

            return new { total = totalAll, data = list, pageindex, pagesize, keyword };
        }


        /// <summary>
        /// 根据条码查询spu数据
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public string GetCommodityByBarcodeJson(string barcode)
        {
            // The same whole-element patterns, built for the scanned barcode.
            string containsStr = $",{barcode},";
            string endsWithStr = $",{barcode}";
            string startsWithStr = $"{barcode},";
            // 先查询出sku
            var lst = Db.Queryable<SKUEntity>().Where(k => k.shopcode == this._UserEntity.shopcode && k.branchcode == this._UserEntity.branchcode && k.commoditystatus == "0" && k.updownstatus == "1" && k.commodityclassify != "3" && (k.barcode == barcode || k.extbarcodes.Contains(containsStr) || SqlFunc.EndsWith(k.extbarcodes, endsWithStr) || SqlFunc.StartsWith(k.extbarcodes, startsWithStr) || k.extbarcodes == barcode)).ToList();
            // Matching SKUs must be active, listed and not commodityclassify "3". When none match,
            // the method returns an empty string.
            if (lst.Count == 0)
            {
                return "";
            }
            // When SKUs of several SPUs share the barcode, only the SPU of the first SKU returned
            // is used.
            var spucode = lst.Select(i => i.spucode).First();

            // The SPU is loaded without a status filter and gets only the matched SKUs of that
            // SPU, not all its variants. A missing SPU also yields "".
            var entity = Db.Queryable<SPUEntity>().Where(spu => spu.shopcode == this._UserEntity.shopcode && spu.branchcode == this._UserEntity.branchcode && spu.spucode == spucode).Mapper<SPUEntity>((spu, c) =>
            {
                spu.recskulist = lst.Where(sku => sku.spucode == spu.spucode && sku.shopcode == this._UserEntity.shopcode && sku.branchcode == this._UserEntity.branchcode).ToList();
            }).First();
            if (entity == null)
            {
                return "";
            }
            return JsonConvert.SerializeObject(entity);
        }

        public SPUEntity GetspuEntity(string skucode)
        {
            // The argument is compared with spucode, within the user's shop but in any branch.
            // First gives null when no row matches.
            return this.Db.Queryable<SPUEntity>().Where(k => k.shopcode == this._UserEntity.shopcode && k.spucode == skucode).First();
        }

        public object GetSpuBySpuCode(List<string> spucodelist, List<string> skucodelist)
        {
            // Scoped by the logged-in user from LoginUserManager, not by _UserEntity.
            UserEntity _userEntity = LoginUserManager.Instance.UserEntity;
            // There is no GroupBy, so an SPU is returned once for each joined SKU that passes.
            // With both lists null or empty, every SPU with a qualifying SKU comes back. Each
            // entry gets all SKUs of its SPU from the cache, including those the join left out.
            List<SPUEntity> list = this.Db.Queryable<SPUEntity, SKUEntity>((p, k) => new JoinQueryInfos(JoinType.Inner, p.spucode == k.spucode && p.shopcode == _userEntity.shopcode && k.shopcode == _userEntity.shopcode && p.branchcode == _userEntity.branchcode && k.branchcode == _userEntity.branchcode && k.commodityclassify != "3" && p.spucode != "dbh-0000-0001"))
                .Where((p, k) => p.shopcode == _userEntity.shopcode && k.shopcode == _userEntity.shopcode && p.branchcode == _userEntity.branchcode && k.branchcode == _userEntity.branchcode)
                .WhereIF(spucodelist != null && spucodelist.Count > 0, (p, k) => spucodelist.Contains(p.spucode))
                .WhereIF(skucodelist != null && skucodelist.Count > 0, (p, k) => skucodelist.Contains(k.skucode))
                .Mapper((p, c) =>
                {
                    var skus = c.Get(it =>
                    {
                        var spucodes = it.Select(spu => spu.spucode).ToList();
                        return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                    });
                    p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _userEntity.shopcode && sku.branchcode == _userEntity.branchcode).ToList();
                }).ToList();


            //绑定单品销售量
            var stocks = new StockManager().GetAllStockList();
            // Binds selloutnum from stock for every returned copy.
            if (stocks != null && stocks.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.recskulist != null && item.recskulist.Count > 0)
                    {
                        foreach (var sku in item.recskulist)
                        {
                            var stock = stocks.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 根据spucode查询spu数据
        /// </summary>
        /// <param name="spucodelist"></param>
        /// <returns></returns>
        public object GetSpuBySpuCode(List<string> spucodelist)
        {
            // Scoped by the logged-in user from LoginUserManager.
            UserEntity _userEntity = LoginUserManager.Instance.UserEntity;
            // Here the classify "3" exclusion tests the SPU's own commodityclassify and
            // combineexptype rather than the SKU's. Grouping by spucode returns each SPU once,
            // with all its SKUs from the cache.
            List<SPUEntity> list = this.Db.Queryable<SPUEntity, SKUEntity>((p, k) => new JoinQueryInfos(JoinType.Inner, p.spucode == k.spucode && p.shopcode == _userEntity.shopcode && k.shopcode == _userEntity.shopcode && p.branchcode == _userEntity.branchcode && k.branchcode == _userEntity.branchcode && (p.commodityclassify != "3" || (p.commodityclassify == "3" && p.combineexptype != "1")) && p.spucode != "dbh-0000-0001"))
                   .Where((p, k) => p.shopcode == _userEntity.shopcode && k.shopcode == _userEntity.shopcode && p.branchcode == _userEntity.branchcode && k.branchcode == _userEntity.branchcode && spucodelist.Contains(p.spucode))
                   .GroupBy((p, k) => p.spucode)
                   .Mapper((p, c) =>
                   {
                       var skus = c.Get(it =>
                       {
                           var spucodes = it.Select(spu => spu.spucode).ToList();
                           return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                       });
                       p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _userEntity.shopcode && sku.branchcode == _userEntity.branchcode).ToList();
                   }).ToList();


            //绑定单品销售量
            var stocks = new StockManager().GetAllStockList();
            if (stocks != null && stocks.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.recskulist != null && item.recskulist.Count > 0)
                    {
                        foreach (var sku in item.recskulist)
                        {
                            var stock = stocks.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 批量添加或更新spu数据
        /// </summary>
        public int SaveOrUpdateSPU(List<SPUEntity> list)
        {
            // Saveable inserts rows whose primary key is new and updates rows whose key exists. It
            // returns the affected row count.
            return Db.Saveable(list).ExecuteCommand();
        }

        /// <summary>
        /// 更新spu数据
        /// </summary>
        public int UpdateColumnsBySpuCode(Dictionary<string, string> columns, string spucode)
        {
            // A "memberprice" entry writes the same value to all six member price levels, and a
            // "saleprice" entry sets saleprice. Absent keys leave those columns untouched. Only
            // the SPU with this code in the user's shop and branch is updated, and the affected
            // row count is returned.
            return Db.Updateable<SPUEntity>().SetColumnsIF(columns.ContainsKey("memberprice"), i => new SPUEntity
            {
                memberpricelv1 = (columns["memberprice"]),
                memberpricelv2 = (columns["memberprice"]),
                memberpricelv3 = (columns["memberprice"]),
                memberpricelv4 = (columns["memberprice"]),
                memberpricelv5 = (columns["memberprice"]),
                memberpricelv6 = (columns["memberprice"]),
            }).SetColumnsIF(columns.ContainsKey("saleprice"), t => new SPUEntity
            {
                saleprice = (columns["saleprice"])
            }).Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode && i.spucode == spucode).ExecuteCommand();
        }

        /// <summary>
        /// 清除指定的数据并插入数据
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="uids"></param>
        public void DeleteAndInsertByUids(List<SPUEntity> lst, List<string> uids)
        {
            // Rows are deleted by uid across all shops and branches before the insert, so uids
            // that are sent again replace their old rows rather than sitting beside them.
            Db.Deleteable<SPUEntity>().Where(t => uids.Contains(t.uid)).ExecuteCommand();
            Db.Insertable<SPUEntity>(lst).ExecuteCommand();
        }

        /// <summary>
        /// 更新spu数据
        /// </summary>
        public bool UpdateOneSPU(SPUEntity spu)
        {
            // Updates the row matched by the entity's primary key and returns whether the update
            // succeeded.
            return this.CurrentDb.Update<SPUEntity>(spu);
        }

        /// <summary>
        /// 获取registerstockCache使用的ts
        /// </summary>
        /// <returns></returns>
        public List<StockDetailEntity> GetBasicCommoditySPUAndSKU(List<string> skuCodes)
        {
            // Scoped by the logged-in user from LoginUserManager.
            UserEntity _userEntity = LoginUserManager.Instance.UserEntity;
            // Joins active SKUs of listed SPUs, leaving out commodityclassify "3". An empty
            // skuCodes list applies no code filter and returns every such pair. Spec names come
            // from the SPU and spec values from the SKU.
            return this.Db.Queryable<SPUEntity, SKUEntity>((p, k) => new JoinQueryInfos(JoinType.Inner, p.spucode == k.spucode && p.shopcode == _userEntity.shopcode && k.shopcode == _userEntity.shopcode && p.branchcode == _userEntity.branchcode && k.branchcode == _userEntity.branchcode && k.commoditystatus == "0" && p.updownstatus == "1" && k.commodityclassify != "3"))
                 .Where((p, k) => p.shopcode == _userEntity.shopcode && k.shopcode == _userEntity.shopcode && p.branchcode == _userEntity.branchcode && k.branchcode == _userEntity.branchcode)
                 .WhereIF(skuCodes.Count > 0, (p, k) => skuCodes.Contains(k.skucode))
                 .Select((p, k) => new StockDetailEntity
                 {
                     shopcode = p.shopcode,
                     branchcode = p.branchcode,
                     spucode = p.spucode,
                     skucode = k.skucode,
                     unitname = p.unitname,
                     commodityname = p.commodityname,
                     speclevel = p.speclevel,
                     specname01 = p.specname01,
                     specname02 = p.specname02,
                     specname03 = p.specname03,
                     specvalue01 = k.specvalue01,
                     specvalue02 = k.specvalue02,
                     specvalue03 = k.specvalue03,
                     pricing = p.pricing
                 }).ToList() ?? new List<StockDetailEntity>();
        }

        /// <summary>
        /// Same flow as GetBasicCommodity, limited to SPU pricing "1" or "2". The combineexptype
        /// filter applies only when transmaingoods is "0". Code dbh-0000-0001 is not excluded, and
        /// there is no ismodifyprice filter.
        /// </summary>
        public object GetPrepackagedCommodity(int pageindex, int pagesize, string keyword, string type, int level, string categoryCode, string model, string unitlevel = "", string groupcodes = "", string transmaingoods = "0")
        {
            var totalAll = 0;
            // The saleprice keyword is padded to two decimals exactly as in GetBasicCommodity.
            if ("saleprice".Equals(type) && keyword.Contains(".") == false)
            {
                keyword = keyword + ".00";
            }

            pagesize = pagesize > 500 ? 500 : pagesize;

            List<string> groups = new List<string>();
            var exp = new Expressionable<SPUEntity>();
            if (!string.IsNullOrEmpty(groupcodes) && RuntimeContext.Instance.Group != null)
            {
                groups = RuntimeContext.Instance.Group.SearchGroups(groupcodes);
                groups.ForEach(item =>
                {
                    exp.Or(p => p.groupcodes.StartsWith($"{item},") || p.groupcodes.EndsWith($",{item}") || p.groupcodes.Contains($",{item},") || p.groupcodes.Equals(item));
                });
            }

            // Status, listing and pricing are checked on the SPU only, since this query does not
            // touch SKUs.
            var list = this.Db.Queryable<SPUEntity>().Where(p => p.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && p.commoditystatus == "0" && p.updownstatus == "1" && (p.pricing == "1" || p.pricing == "2"))
                .WhereIF(transmaingoods == "0", p => p.combineexptype == "1" || p.combineexptype == "0" || (p.combineexptype == "2" && p.commodityclassify != "5"))
                .WhereIF(groups.Count() > 0, exp.ToExpression())
                .WhereIF(level == 1, p => p.category1code == categoryCode)
                .WhereIF(level == 2, p => p.category2code == categoryCode)
                .WhereIF(level == 3, p => p.category3code == categoryCode)
                .WhereIF(level == 4, p => p.category4code == categoryCode)
                .WhereIF("spucode".Equals(type), p => p.spucode.Contains(keyword))
                .WhereIF("commodityname".Equals(type), p => p.commodityname.Contains(keyword))
                .WhereIF("mnemonic".Equals(type), p => p.mnemonic.Contains(keyword))
                .WhereIF("saleprice".Equals(type), p => p.saleprice == keyword)
                .WhereIF(!string.IsNullOrEmpty(unitlevel), p => p.unitlevel == unitlevel)
                .OrderBy(p => p.cashordernum, OrderByType.Desc)
                .Mapper<SPUEntity>((p, c) =>
                {
                    //绑定sku数据
                    if ("1".Equals(model))
                    {
                        // With model "1", one SKU batch per page is cached and split per SPU.
                        // Otherwise recskulist stays unset.
                        var skus = c.Get(it =>
                        {
                            var spucodes = it.Select(spu => spu.spucode).ToList();
                            return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                        });
                        p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
                    }
                })
                .ToPageList(pageindex, pagesize, ref totalAll);
            //绑定单品销售量
            var stocks = new StockManager().GetAllStockList();
            if (stocks != null && stocks.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.recskulist != null && item.recskulist.Count > 0)
                    {
                        foreach (var sku in item.recskulist)
                        {
                            var stock = stocks.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }
                }
            }

            // The log line reuses GetBasicCommodity's text, so both methods log their totals under
            // the same label.
            LogHelper.Info($"GetBasicCommodity return totalAll: {totalAll}");
            return new { total = totalAll, data = list, pageindex, pagesize, keyword };
        }

        /// <summary>
        /// Two-step search like GetBasicCommoditySKU: first a page of SPU codes with pricing "1" or
        /// "2" from the SPU–SKU join, then the full SPU rows.
        /// </summary>
        public object GetPrepackagedCommoditySKU(int pageindex, int pagesize, string keyword, string type, int level, string categoryCode, string model, string unitlevel = "", string groupcodes = "", string transmaingoods = "0")
        {
            var totalAll = 0;
            string containsStr = $",{keyword},";
            string endsWithStr = $",{keyword}";
            string startsWithStr = $"{keyword},";

            pagesize = pagesize > 500 ? 500 : pagesize;

            List<string> groups = new List<string>();
            var exp = new Expressionable<SPUEntity>();
            // Builds the same whole-element group condition as GroupExpression, inline.
            if (!string.IsNullOrEmpty(groupcodes))
            {
                groups = RuntimeContext.Instance.Group.SearchGroups(groupcodes);
                groups.ForEach(item =>
                {
                    exp.Or(p => p.groupcodes.StartsWith($"{item},") || p.groupcodes.EndsWith($",{item}") || p.groupcodes.Contains($",{item},") || p.groupcodes.Equals(item));
                });
            }

            // totalAll counts matching SPUs because of the grouping by spucode. type picks the
            // keyword columns as in GetBasicCommoditySKU.
            var list = this.Db.Queryable<SPUEntity, SKUEntity>((p, k) => new JoinQueryInfos(JoinType.Inner, p.spucode == k.spucode && p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode && k.commoditystatus == "0" && p.updownstatus == "1"))
                .Where((p, k) => p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode && ((p.pricing == "1" || p.pricing == "2")))
                .WhereIF(transmaingoods != "1", (p, k) => k.commodityclassify != "3")
                .WhereIF(level == 1, (p, k) => p.category1code == categoryCode)
                .WhereIF(level == 2, (p, k) => p.category2code == categoryCode)
                .WhereIF(level == 3, (p, k) => p.category3code == categoryCode)
                .WhereIF(level == 4, (p, k) => p.category4code == categoryCode)
                .WhereIF(!string.IsNullOrEmpty(unitlevel), (p, k) => p.unitlevel == unitlevel)
                .WhereIF(groups.Count() > 0, exp.ToExpression())
                .WhereIF("all".Equals(type), (p, k) => SqlFunc.Contains(k.barcode, keyword) || SqlFunc.Contains(k.extbarcodes, keyword) || SqlFunc.Contains(p.spucode, keyword) || SqlFunc.Contains(p.commodityname, keyword) || SqlFunc.Contains(p.mnemonic, keyword))
                .WhereIF("barcode".Equals(type), (p, k) => SqlFunc.Contains(k.barcode, keyword) || SqlFunc.Contains(k.extbarcodes, keyword))
                .WhereIF("accuratebarcode".Equals(type), (p, k) => k.barcode == keyword || k.extbarcodes.Contains(containsStr) || SqlFunc.EndsWith(k.extbarcodes, endsWithStr) || SqlFunc.StartsWith(k.extbarcodes, startsWithStr) || k.extbarcodes == keyword)
                .OrderBy((p, k) => p.cashordernum, OrderByType.Desc)
                .GroupBy((p, k) => p.spucode)
                .Select(((p, k) => p.spucode))
                .ToPageList(pageindex, pagesize, ref totalAll);

            // The codes are turned into full SPU rows and sorted again by cashordernum, since IN
            // keeps no order.
            var listSPU = Db.Queryable<SPUEntity>().Where(spu => spu.shopcode == this._UserEntity.shopcode && spu.branchcode == this._UserEntity.branchcode).In(spu => spu.spucode, list)//多主键用in替代
                .OrderBy(p => p.cashordernum, OrderByType.Desc)
                .Mapper<SPUEntity>((p, c) =>
                {
                    //绑定sku数据
                    if ("1".Equals(model))
                    {
                        var skus = c.Get(it =>
                        {
                            var spucodes = it.Select(spu => spu.spucode).ToList();
                            return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                        });
                        p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
                    }
                }).ToList();


            //绑定单品销售量
            var stocks = new StockManager().GetAllStockList();
            if (stocks != null && stocks.Count > 0)
            {
                foreach (var item in listSPU)
                {
                    if (item.recskulist != null && item.recskulist.Count > 0)
                    {
                        foreach (var sku in item.recskulist)
                        {
                            var stock = stocks.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }
                }
            }

            // data is the reloaded SPU list, while total is the code count from the first query.
            return new { total = totalAll, data = listSPU, pageindex, pagesize, keyword };
        }

        public object GetPrepackagedCommodityFuzzy(int pageindex, int pagesize, string keyword, int level, string categorycode, string unitlevel, string groupcodes, string pricing, string transmaingoods = "0")
        {

            var totalAll = 0;

            // Builds the pricing list for this call; the keyword filter below does not use it.
            string[] priclist = pricing.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> groups = new List<string>();
            var exp = new Expressionable<SPUEntity>();
            if (!string.IsNullOrEmpty(groupcodes))
            {
                groups = RuntimeContext.Instance.Group.SearchGroups(groupcodes);
                groups.ForEach(item =>
                {
                    exp.Or(p => p.groupcodes.StartsWith($"{item},") || p.groupcodes.EndsWith($",{item}") || p.groupcodes.Contains($",{item},") || p.groupcodes.Equals(item));
                });
            }

            // The keyword must appear in the barcode, extbarcodes, spucode, name or mnemonic. The
            // join checks no status or listing, only shop, branch and SPU pricing "1" or "2". Each
            // SPU appears once with all its SKUs.
            var list = this.Db.Queryable<SPUEntity, SKUEntity>((p, k) => new JoinQueryInfos(JoinType.Inner, p.spucode == k.spucode && p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode))
                .Where((p, k) => p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode && ((p.pricing == "1" || p.pricing == "2"))
                 && (SqlFunc.Contains(k.barcode, keyword) || SqlFunc.Contains(k.extbarcodes, keyword) || SqlFunc.Contains(p.spucode, keyword) || SqlFunc.Contains(p.commodityname, keyword) || SqlFunc.Contains(p.mnemonic, keyword)))
                .WhereIF(transmaingoods != "1", (p, k) => k.commodityclassify != "3")
                .WhereIF(level == 1, (p, k) => p.category1code == categorycode)
                .WhereIF(level == 2, (p, k) => p.category2code == categorycode)
                .WhereIF(level == 3, (p, k) => p.category3code == categorycode)
                .WhereIF(level == 4, (p, k) => p.category4code == categorycode)
                .WhereIF(!string.IsNullOrEmpty(unitlevel), (p, k) => p.unitlevel == unitlevel)
                .WhereIF(groups.Count() > 0, exp.ToExpression())
                .GroupBy((p, k) => p.spucode)
                .OrderBy((p, k) => p.cashordernum, SqlSugar.OrderByType.Desc)
                .Mapper((p, c) =>
                {
                    //绑定sku数据
                    var skus = c.Get(it =>
                    {
                        var spucodes = it.Select(spu => spu.spucode).ToList();
                        return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                    });
                    p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
                })
                .ToPageList(pageindex, pagesize, ref totalAll);
            //绑定单品销售量
            var stocks = new StockManager().GetAllStockList();
            // Binds selloutnum from stock as in the other searches.
            if (stocks != null && stocks.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.recskulist != null && item.recskulist.Count > 0)
                    {
                        foreach (var sku in item.recskulist)
                        {
                            var stock = stocks.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }
                }
            }

            return new { total = totalAll, data = list, pageindex, pagesize, keyword };
        }

        public object GetPrepackagedCommodityExact(int pageindex, int pagesize, string keyword, int level, string categorycode, string unitlevel, string groupcodes, string pricing, string transmaingoods = "0")
        {

            var totalAll = 0;

            string containsStr = $",{keyword},";
            string endsWithStr = $",{keyword}";
            string startsWithStr = $"{keyword},";

            string[] priclist = pricing.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> groups = new List<string>();
            var exp = new Expressionable<SPUEntity>();
            if (!string.IsNullOrEmpty(groupcodes))
            {
                groups = RuntimeContext.Instance.Group.SearchGroups(groupcodes);
                groups.ForEach(item =>
                {
                    exp.Or(p => p.groupcodes.StartsWith($"{item},") || p.groupcodes.EndsWith($",{item}") || p.groupcodes.Contains($",{item},") || p.groupcodes.Equals(item));
                });
            }

            // && binds tighter than ||, so a mnemonic match counts only when the SPU pricing is in
            // priclist, and an empty priclist disables it. Because required "1" is ORed in, such
            // SPUs always match whatever the keyword. Barcode, spucode and extbarcodes use
            // whole-value matching.
            var list = this.Db.Queryable<SPUEntity, SKUEntity>((p, k) => new JoinQueryInfos(JoinType.Inner, p.spucode == k.spucode && p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode))
                .Where((p, k) => p.shopcode == _UserEntity.shopcode && k.shopcode == _UserEntity.shopcode && p.branchcode == _UserEntity.branchcode && k.branchcode == _UserEntity.branchcode && ((p.pricing == "1" || p.pricing == "2"))
                 && (k.barcode == keyword || p.spucode == keyword || p.mnemonic == keyword && priclist.Contains(p.pricing) || k.extbarcodes.Contains(containsStr) || SqlFunc.EndsWith(k.extbarcodes, endsWithStr) || SqlFunc.StartsWith(k.extbarcodes, startsWithStr) || k.extbarcodes == keyword || p.required == "1"))//助记符搜索
                .WhereIF(transmaingoods != "1", (p, k) => k.commodityclassify != "3")
                .WhereIF(level == 1, (p, k) => p.category1code == categorycode)
                .WhereIF(level == 2, (p, k) => p.category2code == categorycode)
                .WhereIF(level == 3, (p, k) => p.category3code == categorycode)
                .WhereIF(level == 4, (p, k) => p.category4code == categorycode)
                .WhereIF(!string.IsNullOrEmpty(unitlevel), (p, k) => p.unitlevel == unitlevel)
                .WhereIF(groups.Count() > 0, exp.ToExpression())
                .GroupBy((p, k) => p.spucode)
                .OrderBy((p, k) => p.cashordernum, SqlSugar.OrderByType.Desc)
                .Mapper((p, c) =>
                {
                    //绑定sku数据
                    var skus = c.Get(it =>
                    {
                        var spucodes = it.Select(spu => spu.spucode).ToList();
                        return Db.Queryable<SKUEntity>().Where(sku => spucodes.Contains(sku.spucode)).ToList();
                    });
                    p.recskulist = skus.Where(sku => sku.spucode == p.spucode && sku.shopcode == _UserEntity.shopcode && sku.branchcode == _UserEntity.branchcode).ToList();
                })
                .ToPageList(pageindex, pagesize, ref totalAll);
            //绑定单品销售量
            var stocks = new StockManager().GetAllStockList();
            if (stocks != null && stocks.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.recskulist != null && item.recskulist.Count > 0)
                    {
                        foreach (var sku in item.recskulist)
                        {
                            var stock = stocks.Where(k => k.skucode == sku.skucode).FirstOrDefault();
                            if (stock != null && stock.id > 0)
                            {
                                sku.selloutnum = stock.sellclearstorage;
                            }
                        }
                    }
                }
            }

            return new { total = totalAll, data = list, pageindex, pagesize, keyword };
        }



        /// <summary>
        /// 获取计重单位的比例值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        // 以千克为1，则克为0.001，两为0.05，斤为0.5，吨为1000，担为50，钱为0.005；返回其倒数
        public static double unitStr(string name, string unitlevel)
        {
            // rat stays 1 for any name not listed, so an unknown, empty or null unit returns 1 and
            // leaves prices unscaled.
            double rat = 1;

            // Matching is case-sensitive. kg, Kg and KG are listed, but other spellings fall
            // through to the default.
            switch (name)
            {
                case "千克":
                case "kg":
                case "Kg":
                case "KG":
                case "公斤":
                    rat = 1;
                    break;
                case "g":
                case "克":
                    rat = 0.001;
                    break;
                case "两":
                    rat = 0.05;
                    break;
                case "斤":
                    rat = 0.5;
                    break;
                case "吨":
                case "t":
                    rat = 1000;
                    break;
                case "担":
                    rat = 50;
                    break;
                case "钱":
                    rat = 0.005;
                    break;
            }
            // Returns how many of the unit make one kilogram: kg 1, 克 1000, 两 20, 斤 2, 吨 0.001, 担
            // 0.02, 钱 200. A per-unit price times this value is the per-kilogram price.
            return 1 / rat;
        }

        public void CreateSPUEntityIndex()
        {
            // Reads sqlite_master, so this works only on SQLite, and finds whichever of the three
            // index names already exist.
            var sqlCount = Db.Ado.GetDataTable("SELECT * FROM sqlite_master WHERE name in ('idx_spu_shopcode','idx_spu_branchcode','idx_cashordernum')");
            if (sqlCount != null && sqlCount.Rows.Count > 0)
            {
                foreach (DataRow item in sqlCount.Rows)
                {
                    try
                    {
                        // Each drop failure is swallowed so the remaining indexes are still
                        // handled.
                        Db.Ado.ExecuteCommand($"DROP INDEX {item["name"]};");
                    }
                    catch
                    {

                    }
                }
            }

            // The indexes are recreated on every call, which rebuilds them from scratch after the
            // drops above.
            Db.Ado.ExecuteCommand("CREATE INDEX idx_spu_shopcode ON SPUEntity ('shopcode');");
            Db.Ado.ExecuteCommand("CREATE INDEX idx_spu_branchcode ON SPUEntity ('branchcode');");
            Db.Ado.ExecuteCommand("CREATE INDEX idx_cashordernum ON SPUEntity ('cashordernum' DESC );");
        }


        /// <summary>
        /// 查询SKUEntity表下的数据
        /// </summary>
        /// <param name="i"></param>
        /// <param name="c"></param>
        private void cln(SPUEntity i, MapperCache<SPUEntity> c)
        {
            // Loads SKUs of i by spucode and shop, in any branch, with one query per call.
            i.recskulist = Db.Queryable<SKUEntity>().Where(sku => sku.spucode == i.spucode && sku.shopcode == this._UserEntity.shopcode).ToList();
        }

    }

}
