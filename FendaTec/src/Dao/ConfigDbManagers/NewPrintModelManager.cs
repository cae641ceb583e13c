/*
 * Manages receipt print templates in the config database, scoped to a store through rangecode.
 * Queries filter by template type, enabled status, driver type and similar fields. Two lookups
 * rewrite image paths inside the template text through GlobalContext's LogoMapper before
 * returning. Most writes first clear every entry in RuntimeContext's cacher, and single-row saves
 * stamp the logged-in user's branchcode. Reads that take no shop argument use the logged-in user's
 * shopcode.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FendaTec.Common;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.ConfigDbManagers
{
    class NewPrintModelManager : DbContext<PrinterModel>
    {

        public NewPrintModelManager()
        {
            //v4.6.4增加其他库版本生成时需要新增
            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(PrinterModel).Name))
            {
                ConfigDb.CodeFirst.InitTables<PrinterModel>();
            }
        }
        /// <summary>
        /// 查询打印小票配置
        /// </summary>
        /// <param name="shopcode">门店号</param>
        /// <param name="type">小票类型(传空查询所有)</param>
        /// <param name="drivertype">驱动类型(传空查询所有)</param>
        /// <returns></returns>
        public PrinterModel GetInitModelEntity(string shopcode, string type, string drivertype = "")
        {
            // Only enabled templates (status "1") are considered. With the ascending sort this
            // yields the lowest modeltype, then the oldest, then the lowest uid, or null when
            // nothing matches.
            return SearchModel(shopcode, type, "1", drivertype).FirstOrDefault();
        }
        /// <summary>
        /// 查询打印小票配置
        /// </summary>
        /// <param name="shopcode"></param>
        /// <param name="type"></param>
        /// <param name="status"></param>
        /// <param name="drivertype"></param>
        /// <returns></returns>
        public List<PrinterModel> SearchModel(string shopcode, string type, string status, string drivertype)
        {
            // Each WhereIF adds its filter only for a non-empty argument, so passing "" for type,
            // status or drivertype widens the search; shopcode is always applied.
            return ConfigDb.Queryable<PrinterModel>().Where(i => i.rangecode == shopcode).
                WhereIF(!string.IsNullOrEmpty(type), i => i.modeltype == type).
                WhereIF(!string.IsNullOrEmpty(status), i => i.status == status).
                WhereIF(!string.IsNullOrEmpty(drivertype), i => i.drivertype == drivertype).
                OrderBy(i => i.modeltype).OrderBy(i => i.createtime).OrderBy(i => i.uid).ToList()
                ;
        }
        /// <summary>
        /// 查询打印小票配置
        /// </summary>
        /// <returns></returns>
        public PrinterModel GetModelEntityByGuid(string guid)
        {
            // Looks up by guid alone, without the store filter used elsewhere; First returns null
            // when nothing matches.
            PrinterModel member = ConfigDb.Queryable<PrinterModel>().Where(i => i.guid == guid).First();
            if (member != null)
            {
                // Logo substitution runs only for modelclass "0", "1" or "2". For these, model
                // must not be null, since Regex.Matches throws on null input.
                if (member.modelclass == "0" || member.modelclass == "1" || member.modelclass == "2")
                {
                    // Matches a lowercase word, a slash, eight digits, a slash, a file name of
                    // word characters or hyphens and an image extension, for example
                    // "img/12345678/shop-a.png".
                    MatchCollection logomatch = Regex.Matches(member.model, @"[a-z]+\/\d{8}\/[\w-]+\.(jpeg|jpg|png|bmp)");
                    foreach (var item in logomatch)
                    {
                        // When LogoMapper has the matched path as a key, every occurrence of it in
                        // model is replaced with the mapped value; unknown paths stay as they are.
                        // Only the returned object changes, not the stored row.
                        member.model = !string.IsNullOrEmpty(item.ToString()) && GlobalContext.Instance.LogoMapper.ContainsKey(item.ToString())
                              ? member.model.Replace(item.ToString(), GlobalContext.Instance.LogoMapper[item.ToString()])
                              : member.model;
                    }
                }
                return member;
            }
            else
            {
                // A missing guid yields an empty template instead of null, unlike
                // GetPrinterModelInfo.
                return new PrinterModel();
            }
        }
        /// <summary>
        /// 根据guid 删除打印配置信息
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public int DeleteModelEntityByGuid(string guid)
        {
            // Deletes every row with this guid and returns how many were removed; this delete does
            // not clear the cache first.
            return ConfigDb.Deleteable<PrinterModel>().Where(p => p.guid == guid).ExecuteCommand();
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="shopcode"></param>
        /// <param name="type">小票模板样式</param>
        /// <param name="status">模板启用状态</param>
        /// <returns></returns>
        public List<PrinterModel> SearchModel(string shopcode, string[] type, string[] status, string driverType = "", string autoposstatus = "")
        {
            // An empty type or status array skips that filter; the arrays themselves must not be
            // null because their Length is read. Sorting here is descending on modeltype,
            // createtime and uid, the reverse of the string overload.
            List<PrinterModel> list = ConfigDb.Queryable<PrinterModel>().Where(i => i.rangecode == shopcode).
         WhereIF(type.Length > 0, i => type.Contains(i.modeltype)).
         WhereIF(status.Length > 0, i => status.Contains(i.status)).
         WhereIF(!string.IsNullOrEmpty(driverType), i => i.drivertype == driverType).
         WhereIF(!string.IsNullOrEmpty(autoposstatus), i => i.autoposstatus == autoposstatus).
         OrderBy(i => i.modeltype, OrderByType.Desc).OrderBy(i => i.createtime, OrderByType.Desc).OrderBy(i => i.uid, OrderByType.Desc).ToList();
            // Each template is handled by its own parallel task and rewrites only its own model,
            // while LogoMapper is only read; the list order stays as sorted.
            list.AsParallel().ForAll(i =>
            {
                if (i.modelclass == "0" || i.modelclass == "1" || i.modelclass == "2")
                {
                    MatchCollection logomatch = Regex.Matches(i.model, @"[a-z]+\/\d{8}\/[\w-]+\.(jpeg|jpg|png|bmp)");
                    foreach (var item in logomatch)
                    {
                        i.model = !string.IsNullOrEmpty(item.ToString()) && GlobalContext.Instance.LogoMapper.ContainsKey(item.ToString())
                         ? i.model.Replace(item.ToString(), GlobalContext.Instance.LogoMapper[item.ToString()])
                         : i.model;
                    }
                }
            });
            return list;
        }
        /// <summary>
        /// 查询已保存数目
        /// </summary>
        /// <returns></returns>
        public int GetModelNum(string type, string shopcode)
        {
            // A null type becomes "", so the query compares against an empty string rather than
            // null.
            type = type ?? "";
            return ConfigDb.Queryable<PrinterModel>().Where(d => d.rangecode == shopcode && d.modeltype == type).Count();

        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="p"></param>
        public int EditModel(PrinterModel p)
        {
            // The cache is cleared before the save, so it is emptied even if the write then fails.
            RuntimeContext.Instance.Cacher.ClearAllCache();
            p.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
            // Insert-or-update keyed on the primary key, with branchcode taken from the logged-in
            // user regardless of what the caller set.
            return ConfigDb.Saveable<PrinterModel>(p).ExecuteCommand();
        }
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="p"></param>
        public int InsertModel(PrinterModel p)
        {
            RuntimeContext.Instance.Cacher.ClearAllCache();
            p.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
            // Always inserts, unlike EditModel and UpdateModel, which may update an existing row.
            return ConfigDb.Insertable<PrinterModel>(p).ExecuteCommand();
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="p"></param>
        public int DeleteModel(PrinterModel p)
        {
            RuntimeContext.Instance.Cacher.ClearAllCache();
            return ConfigDb.Deleteable<PrinterModel>(p).ExecuteCommand();

        }
        /// <summary>
        /// 查询所有打印模板对象中的ID集合
        /// </summary>
        /// <returns></returns>
        public List<String> SearchPrinterModel()
        {
            UserEntity userModel = LoginUserManager.Instance.UserEntity;
            // Returns the guids of the logged-in store's templates, ordered by uid.
            return ConfigDb.Queryable<PrinterModel>().Where(i => i.rangecode == userModel.shopcode).
        OrderBy(i => i.uid).Select(i => i.guid).ToList();

        }
        public int DeleteModelByIds(List<String> ids)
        {
            RuntimeContext.Instance.Cacher.ClearAllCache();
            // Rows are matched on id through an IN clause; returns the number removed.
            return ConfigDb.Deleteable<PrinterModel>().In(it => it.id, ids).ExecuteCommand();

        }
        /// <summary>
        /// 根据门店编码查询删除打印配置
        /// </summary>
        /// <returns></returns>
        public int DeleteModelByShopCode()
        {
            RuntimeContext.Instance.Cacher.ClearAllCache();
            // Removes every template whose rangecode equals the logged-in user's shopcode.
            return ConfigDb.Deleteable<PrinterModel>().In(it => it.rangecode, LoginUserManager.Instance.UserEntity.shopcode).ExecuteCommand();
        }
        /// <summary>
        /// 更新模板配置信息
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public int UpdateModel(PrinterModel p)
        {
            RuntimeContext.Instance.Cacher.ClearAllCache();
            p.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
            return ConfigDb.Saveable<PrinterModel>(p).ExecuteCommand();
        }
        /// <summary>
        /// 批量更新模板配置信息
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public int UpdatePrinterModelList(List<PrinterModel> p)
        {
            RuntimeContext.Instance.Cacher.ClearAllCache();
            // Update only: rows are matched by primary key and nothing is inserted; branchcode is
            // not stamped here.
            return ConfigDb.Updateable<PrinterModel>(p).ExecuteCommand();
        }
        /// <summary>
        /// 查询模板信息
        /// </summary>
        /// <param name="drivertype"></param>
        /// <returns></returns>
        public List<PrinterModel> SearchModelList(string drivertype, string modeltype, string modelclass, string pagewidth)
        {
            // Returns only enabled templates (status "1") of the logged-in store; the shorter
            // overloads below drop pagewidth and then modelclass from the filter.
            return ConfigDb.Queryable<PrinterModel>().Where(d => d.drivertype == drivertype && d.modeltype == modeltype
            && d.modelclass == modelclass && d.pagewidth == pagewidth && d.status == "1"
            && d.rangecode == LoginUserManager.Instance.UserEntity.shopcode).ToList();
        }
        /// <summary>
        /// 查询模板信息
        /// </summary>
        /// <param name="drivertype"></param>
        /// <returns></returns>
        public List<PrinterModel> SearchModelList(string drivertype, string modeltype, string modelclass)
        {
            return ConfigDb.Queryable<PrinterModel>().Where(d => d.drivertype == drivertype && d.modeltype == modeltype
        && d.modelclass == modelclass && d.status == "1"
        && d.rangecode == LoginUserManager.Instance.UserEntity.shopcode).ToList();
        }
        /// <summary>
        /// 查询模板信息
        /// </summary>
        /// <param name="drivertype"></param>
        /// <returns></returns>
        public List<PrinterModel> SearchDriveModelList(string drivertype, string modeltype)
        {
            return ConfigDb.Queryable<PrinterModel>().Where(d => d.drivertype == drivertype && d.modeltype == modeltype
        && d.status == "1"
        && d.rangecode == LoginUserManager.Instance.UserEntity.shopcode).ToList();
        }

        /// <summary>
        /// 查询打印机信息
        /// </summary>
        /// <param name="modelcode"></param>
        /// <returns></returns>
        public PrinterModel GetPrinterModelInfo(string modelcode)
        {
            var printer = ConfigDb.Queryable<PrinterModel>().Where(d => d.guid == modelcode
       && d.rangecode == LoginUserManager.Instance.UserEntity.shopcode).ToList();
            // Returns the first match for this guid in the logged-in store, or null when there is
            // none.
            if (printer != null && printer.Count > 0)
            {
                return printer.FirstOrDefault();
            }
            return null;
        }
        /// <summary>
        /// 删除打印机
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public int DeletePrinterModel(PrinterModel p)
        {
            RuntimeContext.Instance.Cacher.ClearAllCache();
            // Same delete as DeleteModel: clears the cache, then removes the row matching the
            // given entity.
            return ConfigDb.Deleteable<PrinterModel>(p).ExecuteCommand();

        }
    }
}
