/*
 * Saves, pages, counts and deletes held orders (PreOrderStoredEntity) through the OrderDb
 * connection. PreOrderStoredEntityManager does the same work through Db. The constructor creates
 * the table on OrderDb if it is missing.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    public class HandupOrderContext : DbContext<PreOrderStoredEntity>
    {
        public HandupOrderContext()
        {
            if (!OrderDb.DbMaintenance.IsAnyTable(typeof(PreOrderStoredEntity).Name, false))
            {
                OrderDb.CodeFirst.InitTables<PreOrderStoredEntity>();
            }
        }

        public int SaveOrUpdateEmployee(PreOrderStoredEntity e)
        {
            int k = OrderDb.Saveable<PreOrderStoredEntity>(e).ExecuteCommand();
            return k;
        }

        public PreOrderStoredEntity SaveableReturnEntity(PreOrderStoredEntity entity)
        {
            return OrderDb.Saveable<PreOrderStoredEntity>(entity).ExecuteReturnEntity();
        }

        public List<PreOrderStoredEntity> GetList(string orderstatus, string shopcode, string branchcode, int pageIndex, int pageSize, ref int totalCount)
        {
            // All three filters are exact matches. pageIndex counts from 1 as in SqlSugar paging.
            // totalCount receives the number of every matching row, not only those on the page.
            List<PreOrderStoredEntity> e = OrderDb.Queryable<PreOrderStoredEntity>().Where(m => m.orderstatus == orderstatus && m.shopcode == shopcode && m.branchcode == branchcode)
                .OrderBy(" createtime desc").ToPageList(pageIndex, pageSize, ref totalCount);
            return e;
        }

        public string GetHangUpCount(string shopcode, string branchcode)
        {
            // Counts rows whose orderstatus is "0". An empty shopcode or branchcode drops that
            // filter, so passing both empty counts across all shops. The result is returned as
            // text, e.g. 3 becomes "3".
            string pcounts = OrderDb.Queryable<PreOrderStoredEntity>().Where(m => m.orderstatus == "0").WhereIF(!string.IsNullOrEmpty(shopcode), m => m.shopcode == shopcode)
                    .WhereIF(!string.IsNullOrEmpty(branchcode), m => m.branchcode == branchcode).OrderBy(it => it.uid, SqlSugar.OrderByType.Asc).Count().ToString();
            return pcounts;
        }

        public int Del(string uid)
        {
            // Deletes by primary key alone, with no shop or branch check.
            return OrderDb.Deleteable<PreOrderStoredEntity>(uid).ExecuteCommand();
        }

    }
}
