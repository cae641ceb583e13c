// Stands in for SqlSugar's single-table query (what Queryable<T>() returns) and its chain: Where, WhereIF,
// In, OrderBy, OrderByIF, GroupBy, Distinct, Take, Select, Mapper, and the calls that run it (ToList,
// ToArray, First, Any, Count, Sum, ToPageList).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    public class SugarQueryable<T>
    {
        private readonly QueryCore core;
        private readonly List<Action<T, MapperCache<T>>> mappers = new List<Action<T, MapperCache<T>>>();

        internal SugarQueryable(QueryCore core)
        {
            this.core = core;
        }

        public SugarQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            core.Wheres.Add(expression);
            return this;
        }

        public SugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression)
        {
            return isWhere ? Where(expression) : this;
        }

        /// <summary>
        /// Keeps the rows whose column is one of the values.
        /// </summary>
        public SugarQueryable<T> In<TKey>(Expression<Func<T, object>> column, List<TKey> values)
        {
            core.In(ExpressionTools.Member(column), values);
            return this;
        }

        /// <summary>
        /// Keeps the rows whose primary key is one of the values.
        /// </summary>
        public SugarQueryable<T> In<TKey>(List<TKey> primaryKeyValues)
        {
            core.In(EntityInfo.Get(typeof(T)).PrimaryKeys.Single().Property, primaryKeyValues);
            return this;
        }

        /// <summary>
        /// Keeps the rows whose named column is one of the values.
        /// </summary>
        public SugarQueryable<T> In<TKey>(string columnName, List<TKey> values)
        {
            core.In(EntityInfo.Get(typeof(T)).Find(columnName).Property, values);
            return this;
        }

        public SugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc)
        {
            core.Orders.Add(new KeyValuePair<LambdaExpression, bool>(expression, type == OrderByType.Desc));
            return this;
        }

        /// <summary>
        /// Orders by columns named as in SQL: "createtime desc, id".
        /// </summary>
        public SugarQueryable<T> OrderBy(string orderFileds)
        {
            EntityInfo info = EntityInfo.Get(typeof(T));
            foreach (string part in orderFileds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] words = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                EntityColumn column = info.Find(words[0]);
                if (column == null)
                {
                    throw new ArgumentException("No column " + words[0] + " in " + info.TableName);
                }
                bool desc = words.Length > 1 && words[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
                core.OrderColumns.Add(new KeyValuePair<PropertyInfo, bool>(column.Property, desc));
            }
            return this;
        }

        public SugarQueryable<T> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc)
        {
            return isOrderBy ? OrderBy(expression, type) : this;
        }

        /// <summary>
        /// One row per value of the key (the first row read), as SQLite gives for a GROUP BY without aggregates.
        /// </summary>
        public SugarQueryable<T> GroupBy(Expression<Func<T, object>> expression)
        {
            core.GroupKey = expression;
            return this;
        }

        /// <summary>
        /// Leaves out repeated results (of the Select that follows, if any).
        /// </summary>
        public SugarQueryable<T> Distinct()
        {
            core.Distinct = true;
            return this;
        }

        public SugarQueryable<T> Take(int num)
        {
            core.TakeCount = num;
            return this;
        }

        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression)
        {
            return Project<TResult>(core, expression);
        }

        internal static SugarQueryable<TResult> Project<TResult>(QueryCore from, LambdaExpression expression)
        {
            bool distinct = from.Distinct;
            from.Distinct = false;
            var projected = new QueryCore(from.Client, typeof(TResult), () =>
            {
                Func<object[], TResult> f = ExpressionTools.CompileRow<TResult>(expression);
                return from.Rows().Select(r => (object)f(r)).ToList();
            });
            projected.Distinct = distinct;
            return new SugarQueryable<TResult>(projected);
        }

        /// <summary>
        /// Runs on each result after the rows are read (wherever it stands in the chain).
        /// </summary>
        public SugarQueryable<T> Mapper(Action<T> mapperAction)
        {
            mappers.Add((it, cache) => mapperAction(it));
            return this;
        }

        public SugarQueryable<T> Mapper(Action<T, MapperCache<T>> mapperAction)
        {
            mappers.Add(mapperAction);
            return this;
        }

        public SugarQueryable<T> Mapper<TObject>(Action<T, MapperCache<T>> mapperAction)
        {
            mappers.Add(mapperAction);
            return this;
        }

        public List<T> ToList()
        {
            return Finish(core.Rows());
        }

        public T[] ToArray()
        {
            return ToList().ToArray();
        }

        /// <summary>
        /// The first result, or null when there is none.
        /// </summary>
        public T First()
        {
            return Finish(core.Rows().Take(1).ToList()).FirstOrDefault();
        }

        public T First(Expression<Func<T, bool>> expression)
        {
            return Where(expression).First();
        }

        public bool Any(Expression<Func<T, bool>> expression)
        {
            return Where(expression).Count() > 0;
        }

        public int Count()
        {
            return core.Rows().Count;
        }

        public int Count(Expression<Func<T, bool>> expression)
        {
            return Where(expression).Count();
        }

        public TResult Sum<TResult>(Expression<Func<T, TResult>> expression)
        {
            return core.Sum<TResult>(expression);
        }

        /// <summary>
        /// One page of the results; pageIndex counts from 1 (0 is taken as 1).
        /// </summary>
        public List<T> ToPageList(int pageIndex, int pageSize)
        {
            int total = 0;
            return ToPageList(pageIndex, pageSize, ref total);
        }

        public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber)
        {
            return Finish(Page(core.Rows(), pageIndex, pageSize, ref totalNumber));
        }

        internal static List<object[]> Page(List<object[]> rows, int pageIndex, int pageSize, ref int totalNumber)
        {
            totalNumber = rows.Count;
            return rows.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToList();
        }

        internal List<T> Finish(List<object[]> rows)
        {
            List<T> list = rows.Select(r => (T)r[0]).ToList();
            return ApplyMappers(list, mappers);
        }

        internal static List<T> ApplyMappers(List<T> list, List<Action<T, MapperCache<T>>> mappers)
        {
            if (mappers.Count > 0)
            {
                var cache = new MapperCache<T>(list);
                foreach (Action<T, MapperCache<T>> mapper in mappers)
                {
                    foreach (T item in list)
                    {
                        mapper(item, cache);
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Given to a Mapper with the whole result list: Get runs its loader once per query and hands the same
    /// value to every row.
    /// </summary>
    public class MapperCache<T>
    {
        private readonly List<T> list;
        private readonly Dictionary<MethodInfo, object> values = new Dictionary<MethodInfo, object>();

        internal MapperCache(List<T> list)
        {
            this.list = list;
        }

        public TResult Get<TResult>(Func<List<T>, TResult> action)
        {
            object value;
            if (!values.TryGetValue(action.Method, out value))
            {
                values[action.Method] = value = action(list);
            }
            return (TResult)value;
        }
    }
}
