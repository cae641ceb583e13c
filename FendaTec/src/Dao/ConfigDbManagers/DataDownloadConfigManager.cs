/*
 * Tracks the last data download time for each download type, per store and branch of the logged-in
 * user. GetDataDownloadConfig returns either the stored row or a fresh entity, and SaveOrUpdate
 * uses the id to tell the two apart. A fresh entity is filled with the user's shop, branch, the
 * type and creation time before it is inserted. An existing one only gets its download time and
 * update time changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.ConfigDbManagers
{
    public class DataDownloadConfigManager : DbContext<DataDownloadConfig>
    {
        public DataDownloadConfigManager()
        {
            //v4.6.4增加其他库版本生成时需要新增
            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(DataDownloadConfig).Name))
            {
                ConfigDb.CodeFirst.InitTables<DataDownloadConfig>();
            }
        }
        /// <summary>
        /// 查询某个数据下载项
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataDownloadConfig GetDataDownloadConfig(int key)
        {
            UserEntity userModel = LoginUserManager.Instance.UserEntity;
            // Scoped to the logged-in user's shopcode and branchcode, so the same key yields a
            // different row after a user of another store or branch logs in.
            List<DataDownloadConfig> config = ConfigDb.Queryable<DataDownloadConfig>().Where(i => i.datadownloadtype == key && i.shopcode == userModel.shopcode && i.branchcode == userModel.branchcode).ToList();
            if(config.Any())
            {
                DataDownloadConfig dataconfig = config?.FirstOrDefault();
                return dataconfig ?? new DataDownloadConfig();
            }
            // A fresh entity is returned instead of null, so callers can pass it straight to
            // SaveOrUpdate, which inserts it when its id is not above 0.
            return new DataDownloadConfig();
        }
        /// <summary>
        /// 获取数据下载列表
        /// </summary>
        /// <returns></returns>
        public List<DataDownloadConfig> GetDataDownloadConfigList()
        {
            UserEntity userModel = LoginUserManager.Instance.UserEntity;
            return ConfigDb.Queryable<DataDownloadConfig>().Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode).ToList() ?? new List<DataDownloadConfig>();
        }
        /// <summary>
        /// 新增或修改数据下载时间
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="lastrequesttime"></param>
        /// <param name="datadownloadtype"></param>
        public int SaveOrUpdate(DataDownloadConfig entity, string lastrequesttime, int datadownloadtype)
        {
            //存在保存
            if (entity.id > 0)
            {
                entity.datadownloadtime = lastrequesttime ?? "";//防bug增加判空
                entity.updatetime = DateTime.Now;
            }
            else//不存在设置为空时间
            {
                //用户信息设置
                entity.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                // New rows take shop and branch from the logged-in user, so they match the filter
                // that both read methods apply.
                entity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                entity.datadownloadtype = datadownloadtype;

                //其他信息设置
                entity.datadownloadtime = lastrequesttime ?? "";
                entity.createtime = DateTime.Now;
                entity.updatetime = DateTime.Now;
                entity.datadownloadtime = lastrequesttime ?? "";
                entity.updatetime = DateTime.Now;
            }

            // Insert-or-update keyed on the primary key; returns the affected row count.
            return ConfigDb.Saveable<DataDownloadConfig>(entity).ExecuteCommand();
        }
        /// <summary>
        /// 批量新增或修改
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int SaveOrUpdateList(List<DataDownloadConfig> entity)
        {
            // Saves rows exactly as given: nothing is stamped, so callers must fill in shop,
            // branch, type and times themselves.
            return ConfigDb.Saveable<DataDownloadConfig>(entity).ExecuteCommand();
        }
    }
}
