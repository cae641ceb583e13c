/*
 * Writes key/content log rows to LogDb rather than Db, and purges old ones. The constructor
 * creates the table in that log database when it is absent.
 */
using FendaTec.Manager;
using FendaTec.Models.Logger;
using FendaTec.Models;
using System;
using System.Linq;

namespace FendaTec.Dao.DbManagers
{
    public class TableLogManager : DbContext<TableLogEntity>
    {
        public TableLogManager()
        {
            if (!LogDb.DbMaintenance.IsAnyTable(typeof(TableLogEntity).Name, false))
            {
                LogDb.CodeFirst.InitTables<TableLogEntity>();
            }
        }
        /// <summary>
        /// 添加日志
        /// </summary>
        /// <param name="key"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public int Add(string key, string content)
        {
            // createtime is stamped with local time at insertion; Delete later compares against
            // this value.
            var logEntity = new TableLogEntity()
            {
                key = key,
                content = content,
                createtime = DateTime.Now
            };
            return LogDb.Insertable(logEntity).ExecuteCommand();
        }

        /// <summary>
        /// 删除日志
        /// </summary>
        /// <returns></returns>
        public int Delete()
        {
            //删除八天以前的日志
            var user = LoginUserManager.Instance.UserEntity;
            // The cutoff is midnight eight days back. Called on day 10 at 15:00, it removes rows
            // created at or before 00:00 of day 2.
            return LogDb.Deleteable<TableLogEntity>().Where(it => it.createtime <= DateTime.Now.AddDays(-8).Date).ExecuteCommand();
        }
    }
}
