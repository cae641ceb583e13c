/*
 * Keeps one on/off flag for AI voice announcements in the config database, stored as the string
 * "1" or "0" in the first row of the AiConfigurationEntity table. The constructor creates the
 * table when it is missing. The open and close methods both go through one private
 * insert-or-update. The query method reads that same first row and gives "0" when the table is
 * empty.
 */
using System;
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.ConfigDbManagers
{
    public class AiConfigurationContent : DbContext<AiConfigurationEntity>
    {
        /// <summary>
        /// Checks for a table named after the entity type and runs CodeFirst InitTables when none
        /// is found, so the later queries have a table to read.
        /// </summary>
        public AiConfigurationContent()
        {
            Type entity = typeof(AiConfigurationEntity);
            //v4.6.4增加其他库版本生成时需要新增
            if (!ConfigDb.DbMaintenance.IsAnyTable(entity.Name))
            {
                ConfigDb.CodeFirst.InitTables<AiConfigurationEntity>();
            }
        }
        /// <summary>
        /// 开启/关闭ai语音播报
        /// </summary>
        /// <param name="status"></param>
        private void ConfigurationAiStatus(string status = "0")
        {
            // 查询信息存在则修改
            if (ConfigDb.Queryable<AiConfigurationEntity>().Count() > 0)
            {
                // Only the first row is changed; any further rows are left as they are.
                AiConfigurationEntity entity = ConfigDb.Queryable<AiConfigurationEntity>().First();
                entity.status = status;
                ConfigDb.Saveable<AiConfigurationEntity>(entity).ExecuteCommand();
            }
            else
            {
                ConfigDb.Saveable<AiConfigurationEntity>(new AiConfigurationEntity() { status = status }).ExecuteCommand();
            }

        }
        /// <summary>
        /// 开启Ai语音播报
        /// </summary>
        public void OpenAiConfig()
        {
            ConfigurationAiStatus("1");
        }
        /// <summary>
        /// 关闭Ai语音播报
        /// </summary>
        public void CloseAiConfig()
        {
            ConfigurationAiStatus("0");
        }
        /// <summary>
        /// 查询是否开启Ai语音播报
        /// </summary>
        public string QueryAiConfigStatus()
        {
            if (ConfigDb.Queryable<AiConfigurationEntity>().Count() > 0)
            {
                return ConfigDb.Queryable<AiConfigurationEntity>().First().status;
            }
            else
            {
                // An empty table reads as off, the same value the entity defaults to.
                return "0";
            }
        }
    }
    /// <summary>
    /// ai播报开启/关闭实体
    /// </summary>
    public class AiConfigurationEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string status { get; set; } = "0";
    }

}
