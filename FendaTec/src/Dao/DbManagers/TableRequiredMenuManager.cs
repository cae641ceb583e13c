/*
 * Manages TableRequiredMenuEntity rows for the logged-in user's shop and branch. Rows are saved
 * singly or as a list, read with an optional table filter, and deleted for the whole branch.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using FendaTec.Manager;
using SqlSugar;

namespace FendaTec.Dao.DbManagers
{
    public class TableRequiredMenuManager : DbContext<TableRequiredMenuEntity>
    {
        public TableRequiredMenuManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(TableRequiredMenuEntity).Name, false))
            {
                Db.CodeFirst.InitTables<TableRequiredMenuEntity>();
            }
        }

        public void Save(TableRequiredMenuEntity obj)
        {
            Db.Saveable(obj).ExecuteCommand();
        }

        public void Save(List<TableRequiredMenuEntity> list)
        {
            // Saveable on a list decides insert or update for each row by primary key.
            Db.Saveable(list).ExecuteCommand();
        }

        public List<TableRequiredMenuEntity> GetDataList(string tableno = "")
        {
            var user = LoginUserManager.Instance.UserEntity;
            // WhereIF adds the tableno filter only when tableno is non-empty, so the default empty
            // string returns every table of the branch.
            var list = Db.Queryable<TableRequiredMenuEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode)
            .WhereIF(!string.IsNullOrEmpty(tableno), t => t.tableno == tableno).ToList();
            return list;
        }

        public void DelAllInfo()
        {
            var user = LoginUserManager.Instance.UserEntity;
            Db.Deleteable<TableRequiredMenuEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }
    }
}
