// Stands in for SqlSugar's two- and three-table queries (what Queryable<T, T2>(join) and
// Queryable<T, T2, T3>(join) return): the join lambda, Where, WhereIF, OrderBy, OrderByIF, GroupBy, Select,
// Mapper, Sum, ToList, ToPageList. Without Select the results are the first table's entities.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// What a two-table join lambda returns: new JoinQueryInfos(JoinType.Inner, a.x == b.x).
    /// </summary>
    public class JoinQueryInfos
    {
        public JoinQueryInfos(JoinType joinType, bool whereExpression)
        {
        }
    }

    public class SugarQueryable<T, T2>
    {
        private readonly QueryCore core;
        private readonly List<Action<T, MapperCache<T>>> mappers = new List<Action<T, MapperCache<T>>>();

        internal SugarQueryable(QueryCore core)
        {
            this.core = core;
        }

        public SugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression)
        {
            core.Wheres.Add(expression);
            return this;
        }

        public SugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression)
        {
            return isWhere ? Where(expression) : this;
        }

        /// <summary>
        /// A filter on the first table alone.
        /// </summary>
        public SugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, bool>> expression)
        {
            if (isWhere)
            {
                core.Wheres.Add(Expression.Lambda<Func<T, T2, bool>>(expression.Body, expression.Parameters[0], Expression.Parameter(typeof(T2), "t2")));
            }
            return this;
        }

        public SugarQueryable<T, T2> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc)
        {
            core.Orders.Add(new KeyValuePair<LambdaExpression, bool>(expression, type == OrderByType.Desc));
            return this;
        }

        public SugarQueryable<T, T2> OrderByIF(bool isOrderBy, Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc)
        {
            return isOrderBy ? OrderBy(expression, type) : this;
        }

        public SugarQueryable<T, T2> GroupBy(Expression<Func<T, T2, object>> expression)
        {
            core.GroupKey = expression;
            return this;
        }

        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression)
        {
            return SugarQueryable<T>.Project<TResult>(core, expression);
        }

        public SugarQueryable<T, T2> Mapper(Action<T, MapperCache<T>> mapperAction)
        {
            mappers.Add(mapperAction);
            return this;
        }

        public TResult Sum<TResult>(Expression<Func<T, T2, TResult>> expression)
        {
            return core.Sum<TResult>(expression);
        }

        public List<T> ToList()
        {
            return Finish(core.Rows());
        }

        public List<T> ToPageList(int pageIndex, int pageSize)
        {
            int total = 0;
            return ToPageList(pageIndex, pageSize, ref total);
        }

        public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber)
        {
            return Finish(SugarQueryable<T>.Page(core.Rows(), pageIndex, pageSize, ref totalNumber));
        }

        private List<T> Finish(List<object[]> rows)
        {
            return SugarQueryable<T>.ApplyMappers(rows.Select(r => (T)r[0]).ToList(), mappers);
        }
    }

    public class SugarQueryable<T, T2, T3>
    {
        private readonly QueryCore core;

        internal SugarQueryable(QueryCore core)
        {
            this.core = core;
        }

        public SugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression)
        {
            core.Wheres.Add(expression);
            return this;
        }

        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression)
        {
            return SugarQueryable<T>.Project<TResult>(core, expression);
        }
    }
}
