/*
 * Stores terminal payment detail rows keyed by apiordercode. The constructor creates the table if
 * it is absent, Save inserts or updates by key, and old rows are purged by creation time.
 */
using System;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    public class TerminalPayDetailManager : DbContext<TerminalPayDetailEntity>
    {
        public TerminalPayDetailManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(TerminalPayDetailEntity).Name, false))
            {
                Db.CodeFirst.InitTables<TerminalPayDetailEntity>();
            }
        }
        public TerminalPayDetailEntity GetPayDetailEntity(string apiordercode)
        {
            // Matches on apiordercode; if several rows share it, First returns one of them.
            return Db.Queryable<TerminalPayDetailEntity>().Where(it => it.apiordercode == apiordercode).First();
        }
        public int Save(TerminalPayDetailEntity model)
        {
            return Db.Saveable(model).ExecuteCommand();
        }
        public void DeleteTerminalPay(string shopcode, string branchcode, DateTime dt)
        {
            // Deletes every row whose createtime is at or before dt.
            Db.Deleteable<TerminalPayDetailEntity>().Where(it => it.createtime <= dt).ExecuteCommand();
        }
    }
}
