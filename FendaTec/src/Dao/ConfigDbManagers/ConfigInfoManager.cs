/*
 * Reads and writes key-based settings rows in the config database, creating the table when none
 * named after the entity type exists.
 */
using SqlSugar;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.ConfigDbManagers
{
    class ConfigInfoManager : DbContext<ConfigInfoEntity>
    {
        public ConfigInfoManager()
        {
            //v4.6.4增加其他库版本生成时需要新增
            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(ConfigInfoEntity).Name))
            {
                ConfigDb.CodeFirst.InitTables<ConfigInfoEntity>();
            }
        }

        /// <summary>
        /// 获取本地配置
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ConfigInfoEntity GetConfigurations(string key)
        {

            // Returns the first row with a matching key, or null when none exists, so callers must
            // check for null.
            return ConfigDb.Queryable<ConfigInfoEntity>().Where(i => i.key == key).First();
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int SaveOrUpdate(ConfigInfoEntity entity)
        {
            // Inserts when the primary key is new, otherwise updates, and returns the affected row
            // count.
            return ConfigDb.Saveable<ConfigInfoEntity>(entity).ExecuteCommand();
        }
    }
}
