/*
 * Writes login log entries, optionally tagged with a type, to the log database; it also deletes
 * entries up to a cutoff time and compacts the database file.
 */
using System;
using System.Data;
using System.Linq;
using SqlSugar;
using FendaTec.Actions;

namespace FendaTec.Dao.LogDbContexts
{
    public class LoginLogEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        public DateTime createtime { get; set; }

        public string type { get; set; }
        public string key { get; set; }

        public string content { get; set; }
    }

    public class LoginContext : DbContext<LoginLogEntity>, ILogger
    {
        public LoginContext() : base()
        {
            if (!LogDb.DbMaintenance.IsAnyTable(typeof(LoginLogEntity).Name, true))
            {
                LogDb.CodeFirst.InitTables<LoginLogEntity>();
            }
        }

        public void SaveLog(string content, string key)
        {
            var entity = new LoginLogEntity
            {
                content = content,
                key = key,
                createtime = DateTime.Now
            };
            LogDb.Saveable<LoginLogEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// Works like the two-argument SaveLog but also stores type; the shorter overload leaves
        /// type null.
        /// </summary>
        public void SaveLog(string type, string content, string key)
        {
            var entity = new LoginLogEntity
            {
                type = type,
                content = content,
                key = key,
                createtime = DateTime.Now
            };
            LogDb.Saveable<LoginLogEntity>(entity).ExecuteCommand();
        }

        public void DeleteLog(DateTime dt)
        {
            // Removes entries created at or before dt.
            LogDb.Deleteable<LoginLogEntity>().Where(it => it.createtime <= dt).ExecuteCommand();
        }
        public void VACUUM()
        {
            // SQLite's VACUUM rebuilds the database file to give back space freed by deletes such
            // as DeleteLog; SQLite refuses it while a transaction is open.
            LogDb.Ado.ExecuteCommand("VACUUM");
        }
    }
}
