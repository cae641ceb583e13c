/*
 * Gives access to the blacklist table. The constructor creates the table on first use. The methods
 * read all rows, save one row, or replace the whole list.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    public class BlackListManger : DbContext<BlackListEntity>
    {
        public BlackListManger()
        {
            // The table check uses the entity type's name, so the table must carry that name.
            // InitTables runs only when no such table is found.
            if (!Db.DbMaintenance.IsAnyTable(typeof(BlackListEntity).Name, false))
            {
                Db.CodeFirst.InitTables<BlackListEntity>();
            }
        }

        /// <summary>
        /// 查询黑名单
        /// </summary>
        /// <returns></returns>
        public List<BlackListEntity> GetBlackList()
        {
            return Db.Queryable<BlackListEntity>().ToList();
        }

        /// <summary>
        /// 添加黑名单
        /// </summary>
        /// <param name="blackListEntity"></param>
        /// <returns></returns>
        public int Add(BlackListEntity blackListEntity)
        {
           return Db.Saveable(blackListEntity).ExecuteCommand();
        }

        /// <summary>
        /// 批量添加
        /// </summary>
        /// <param name="List"></param>
        /// <returns></returns>
        public int BatchAdd(List<BlackListEntity> List)
        {
            //清空黑名单
            Db.Deleteable<BlackListEntity>().ExecuteCommand();
            // Every existing row is deleted before the insert, so the table ends up holding only
            // the given list.
            return Db.Insertable(List).ExecuteCommand();
        }
    }

}
