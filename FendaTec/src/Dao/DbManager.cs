using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SqlSugar;

namespace FendaTec.Dao
{
    /// <summary>
    /// Writes entities to the main database (SugarDao), each call with its own client. Saving goes
    /// by the entity's primary key; BulkSaveOrUpdate and BulkCopy replace rows by a key column,
    /// deleting the stored rows with the incoming keys and inserting the new ones in one
    /// transaction, so a failure leaves the stored rows as they were.
    /// </summary>
    public class DbManager
    {
        /// <summary>
        /// Inserts or updates one entity by its primary key.
        /// </summary>
        public int SaveOrUpdate<T>(T entity) where T : class, new()
        {
            using (var db = SugarDao.Instance)
            {
                return db.Saveable(entity).ExecuteCommand();
            }
        }

        /// <summary>
        /// Same as SaveOrUpdate, returning the saved entity with any generated key.
        /// </summary>
        public T SaveAndInsert<T>(T entity) where T : class, new()
        {
            using (var db = SugarDao.Instance)
            {
                return db.Saveable(entity).ExecuteReturnEntity();
            }
        }

        public int Insert<T>(T entity) where T : class, new()
        {
            using (var db = SugarDao.Instance)
            {
                return db.Insertable(entity).ExecuteCommand();
            }
        }

        public int BulkInsert<T>(List<T> list) where T : class, new()
        {
            using (var db = SugarDao.Instance)
            {
                return db.Insertable(list).ExecuteCommand();
            }
        }

        /// <summary>
        /// Deletes one entity by its primary key.
        /// </summary>
        public int Delete<T>(T entity) where T : class, new()
        {
            using (var db = SugarDao.Instance)
            {
                return db.Deleteable(entity).ExecuteCommand();
            }
        }

        /// <summary>
        /// Replaces the rows whose column <paramref name="key"/> (e.g. "id") holds one of the
        /// list's values with the list.
        /// </summary>
        public int BulkSaveOrUpdate<T>(List<T> list, string key) where T : class, new()
        {
            var property = typeof(T).GetProperty(key);
            var keys = list.Select(i => property.GetValue(i, null)).ToList();
            var it = Expression.Parameter(typeof(T), "it");
            Expression column = Expression.Property(it, property);
            if (property.PropertyType.IsValueType)
            {
                column = Expression.Convert(column, typeof(object));
            }
            return Replace(list, db => db.Deleteable<T>().In(Expression.Lambda<Func<T, object>>(column, it), keys).ExecuteCommand());
        }

        /// <summary>
        /// Replaces the rows whose primary key is one of <paramref name="uids"/> with the items, as
        /// downloaded goods batches do.
        /// </summary>
        public int BulkCopy<T, TKey>(IEnumerable<T> items, List<TKey> uids) where T : class, new()
        {
            return Replace(items.ToList(), db => db.Deleteable<T>().In(uids).ExecuteCommand());
        }

        private static int Replace<T>(List<T> list, Func<SqlSugarClient, int> delete) where T : class, new()
        {
            using (var db = SugarDao.Instance)
            {
                try
                {
                    db.Ado.BeginTran();
                    delete(db);
                    int count = db.Insertable(list).ExecuteCommand();
                    db.Ado.CommitTran();
                    return count;
                }
                catch
                {
                    db.Ado.RollbackTran();
                    throw;
                }
            }
        }
    }
}
