/*
 * Writes keyed argument log entries to the log database and purges old entries by creation time;
 * the table is created on construction when absent.
 */
using System;
using System.Data;
using System.Linq;
using SqlSugar;
using FendaTec.Actions;

namespace FendaTec.Dao.LogDbContexts
{
    public class ArgumentLogEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        public DateTime createtime { get; set; }

        public string key { get; set; }

        public string content { get; set; }

    }


    public class RequestArgumentContext : DbContext<ArgumentLogEntity>, ILogger
    {
        public RequestArgumentContext() : base()
        {
            if (!LogDb.DbMaintenance.IsAnyTable(typeof(ArgumentLogEntity).Name, true))
            {
                LogDb.CodeFirst.InitTables<ArgumentLogEntity>();
            }
        }

        public void SaveLog(string content, string key)
        {
            // createtime is set to the local time of the save, and DeleteArgumentLog compares
            // against that value.
            var entity = new ArgumentLogEntity
            {
                content = content,
                key = key,
                createtime = DateTime.Now
            };
            LogDb.Saveable<ArgumentLogEntity>(entity).ExecuteCommand();
        }

        public void DeleteArgumentLog(DateTime dt)
        {
            // Deletes every entry created at or before dt, with dt itself included.
            LogDb.Deleteable<ArgumentLogEntity>().Where(it => it.createtime <= dt).ExecuteCommand();
        }
    }
}
