/*
 * Stores SentryBoxOrderEntity rows keyed by ticketcode. Orders are inserted, updated singly or in
 * batches, and read for one ticket or for a list of tickets, newest first by createtime. Only the
 * parameterless constructor runs the table check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    /// <summary>
    /// 守箱订单表
    /// </summary>
    public class SentryBoxOrderManager : DbContext<SentryBoxOrderEntity>
    {
        private SentryBoxOrderEntity _SentryBoxOrderEntity;

        public SentryBoxOrderManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(SentryBoxOrderEntity).Name, false))
            {
                Db.CodeFirst.InitTables<SentryBoxOrderEntity>();
            }
        }

        public SentryBoxOrderManager(SentryBoxOrderEntity SentryBoxOrderEntity)
        {
            _SentryBoxOrderEntity = SentryBoxOrderEntity;
        }

        /// <summary>
        ///查询守箱订单表
        /// </summary>
        /// <returns></returns>
        public SentryBoxOrderEntity GetSentryBoxOrder(string ticketcode)
        {
            // When one ticket has several rows, the descending createtime order puts the latest
            // first and that row is returned. No match returns null, not an empty entity.
            var list = Db.Queryable<SentryBoxOrderEntity>().Where(it => it.ticketcode == ticketcode).OrderBy(p => p.createtime, SqlSugar.OrderByType.Desc).ToList();
            if (list != null && list.Count > 0)
            {
                return list.FirstOrDefault() ?? new SentryBoxOrderEntity();
            }
            return null;
        }

        public List<SentryBoxOrderEntity> GetSentryBoxOrderList(List<string> ticketcode)
        {
            // Contains on the ticket list becomes an IN filter, so the orders for all tickets come
            // back in one query.
            return Db.Queryable<SentryBoxOrderEntity>().Where(it => ticketcode.Contains(it.ticketcode)).OrderBy(p => p.createtime, SqlSugar.OrderByType.Desc).ToList();
        }

        /// <summary>
        ///新增守箱订单表
        /// </summary>
        /// <returns></returns>
        public int SaveSentryBoxOrder(SentryBoxOrderEntity account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        public int UpdateSentryBoxOrder(SentryBoxOrderEntity account)
        {
            // Updateable updates by primary key, so account must carry the key of an existing row.
            return Db.Updateable(account).ExecuteCommand();
        }

        /// <summary>
        ///更新守箱订单表
        /// </summary>
        /// <returns></returns>
        public int UpdateSentryBoxOrderList(List<SentryBoxOrderEntity> account)
        {
            return Db.Updateable(account).ExecuteCommand();
        }
    }
}
