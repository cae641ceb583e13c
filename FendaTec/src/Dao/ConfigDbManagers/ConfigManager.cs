/*
 * Looks up and saves per-store configuration rows keyed by type, shopcode and branchcode in the
 * config database. Single lookups return the first match or null, and one of them falls back from
 * a branch-specific row to any row for the store. The list lookup treats an empty branchcode as no
 * branch filter. Saves are insert-or-update calls keyed on the primary key.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.ConfigDbManagers
{
    class ConfigManager : DbContext<ConfigurationEntity>
    {
        public ConfigManager()
        {
            //v4.6.4增加其他库版本生成时需要新增
            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(ConfigurationEntity).Name))
            {
                ConfigDb.CodeFirst.InitTables<ConfigurationEntity>();
            }
        }
        /// <summary>
        /// 查询门店配置信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public ConfigurationEntity QueryConfiguration(string type, string shopcode, string branchcode = "")
        {
            ConfigurationEntity entity = new ConfigurationEntity();

            // The exact branch match is tried first; with the default branchcode "" it only finds
            // rows stored with an empty branchcode.
            entity = ConfigDb.Queryable<ConfigurationEntity>().Where(i => i.type == type && i.shopcode == shopcode && i.branchcode == branchcode).First();
            if (entity == null)
            {
                // Fallback example: type "print", shop "S1", branch "B2" with no B2 row returns
                // whichever "print" row of S1 comes first, from any branch. The result is null
                // only when the store has no row of that type.
                entity = ConfigDb.Queryable<ConfigurationEntity>().Where(i => i.type == type && i.shopcode == shopcode).First();
            }
            return entity;
        }
        /// <summary>
        /// 查询门店配置信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public ConfigurationEntity QueryConfigurationInfo(string type, string shopcode)
        {
            ConfigurationEntity entity = new ConfigurationEntity();

            // There is no branch filter, so with several branches the row returned is whichever
            // the database yields first.
            entity = ConfigDb.Queryable<ConfigurationEntity>().Where(i => i.type == type && i.shopcode == shopcode).First();
            return entity;
        }
        /// <summary>
        /// 查询门店配置信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public ConfigurationEntity QueryConfigurationInfo(string type, string shopcode, string branchcode)
        {
            ConfigurationEntity entity = new ConfigurationEntity();
            entity = ConfigDb.Queryable<ConfigurationEntity>().Where(i => i.type == type && i.shopcode == shopcode && i.branchcode == branchcode).First();
            return entity;
        }


        public int SaveOrUpdate(ConfigurationEntity entity)
        {
            return ConfigDb.Saveable<ConfigurationEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// 获取
        /// </summary>
        /// <param name="types"></param>
        /// <param name="shopcode"></param>
        /// <param name="branchcode"></param>
        /// <returns></returns>
        public List<ConfigurationEntity> GetConfigurationsInfo(List<String> types, string shopcode, string branchcode = "")
        {
            // types feeds an IN clause. WhereIF adds the branch filter only for a non-empty
            // branchcode, so the default "" returns matching rows of every branch, unlike
            // QueryConfiguration, where "" is matched literally.
            return ConfigDb.Queryable<ConfigurationEntity>().In(t => t.type, types).Where(i => i.shopcode == shopcode).WhereIF(!string.IsNullOrEmpty(branchcode), i => i.branchcode == branchcode).ToList() ?? new List<ConfigurationEntity>();
        }

        /// <summary>
        /// 批量保存或新增
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int SaveOrUpdateList(List<ConfigurationEntity> entity)
        {

            return ConfigDb.Saveable<ConfigurationEntity>(entity).ExecuteCommand();
        }
    }
}
