// Stands in for SqlSugar's SimpleClient<T>: the one-entity shortcuts GetById, GetList, Insert, Update,
// UpdateRange and Delete.
using System.Collections.Generic;

namespace SqlSugar
{
    public class SimpleClient<T> where T : class, new()
    {
        private readonly SqlSugarClient context;

        public SimpleClient(SqlSugarClient context)
        {
            this.context = context;
        }

        /// <summary>
        /// The row whose primary key is id, or null.
        /// </summary>
        public T GetById(object id)
        {
            return context.Queryable<T>().In(new List<object> { id }).ToList().Find(i => true);
        }

        public List<T> GetList()
        {
            return context.Queryable<T>().ToList();
        }

        public bool Insert(T insertObj)
        {
            return context.Insertable(insertObj).ExecuteCommand() > 0;
        }

        /// <summary>
        /// Updates the row with the entity's primary key; true when there was one.
        /// </summary>
        public bool Update<TEntity>(TEntity updateObj) where TEntity : class, new()
        {
            return context.Updateable(updateObj).ExecuteCommand() > 0;
        }

        public bool UpdateRange(List<T> updateObjs)
        {
            return context.Updateable(updateObjs).ExecuteCommand() > 0;
        }

        public bool Delete(T deleteObj)
        {
            return context.Deleteable(deleteObj).ExecuteCommand() > 0;
        }
    }
}
