// Stands in for the engine behind SqlSugar's queries: it reads the rows of one table (or joins two or three),
// then filters, groups, orders, de-duplicates and limits them in C#, as the query's SQL would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    /// <summary>
    /// A query over rows of one, two or three entities (a row is an object[] with one entity per table), or
    /// over the results of another query (after Select).
    /// </summary>
    internal class QueryCore
    {
        internal readonly SqlSugarClient Client;
        internal readonly Type[] Tables;
        internal readonly List<LambdaExpression> Wheres = new List<LambdaExpression>();
        internal readonly List<Func<object[], bool>> InFilters = new List<Func<object[], bool>>();
        internal readonly List<SqlCondition> InConditions = new List<SqlCondition>();
        internal readonly List<KeyValuePair<LambdaExpression, bool>> Orders = new List<KeyValuePair<LambdaExpression, bool>>();
        internal readonly List<KeyValuePair<PropertyInfo, bool>> OrderColumns = new List<KeyValuePair<PropertyInfo, bool>>();
        internal LambdaExpression GroupKey;
        internal bool Distinct;
        internal int? TakeCount;

        /// <summary>
        /// A single-table query for an update or delete: each row also holds the table's rowid (at index 1).
        /// </summary>
        internal bool KeepRowIds;

        private readonly LambdaExpression join;
        private readonly Func<List<object>> source;

        public QueryCore(SqlSugarClient client, Type[] tables, LambdaExpression join = null)
        {
            Client = client;
            Tables = tables;
            this.join = join;
        }

        public QueryCore(SqlSugarClient client, Type resultType, Func<List<object>> source)
        {
            Client = client;
            Tables = new[] { resultType };
            this.source = source;
        }

        /// <summary>
        /// Keeps the rows whose column is one of the values (compared as text when the types differ, as
        /// SQLite compares a column with values of another type).
        /// </summary>
        public void In(PropertyInfo property, IEnumerable values)
        {
            List<object> list = values.Cast<object>().ToList();
            var keys = new HashSet<string>(list.Where(v => v != null).Select(SqlValue.Key));
            InFilters.Add(row =>
            {
                object v = property.GetValue(row[0], null);
                return v != null && keys.Contains(SqlValue.Key(v));
            });
            EntityColumn column = source == null ? EntityInfo.Get(Tables[0]).FindByProperty(property.Name) : null;
            Type t = column != null ? column.ValueType : null;
            bool strings = t == typeof(string) && list.All(v => v is string);
            bool integers = (t == typeof(int) || t == typeof(long)) && list.All(v => v is int || v is long);
            if (list.Count <= 500 && (strings || integers))
            {
                InConditions.Add(new SqlCondition { Column = column.Name, Values = list });
            }
        }

        /// <summary>
        /// The rows after filtering, grouping, ordering, Distinct and Take.
        /// </summary>
        public List<object[]> Rows()
        {
            List<LambdaExpression> wheres = Wheres.Select(ExpressionTools.Prepare).ToList();
            List<object[]> rows = source != null ? source().Select(o => new object[] { o }).ToList() : Load(wheres);
            List<Func<object[], bool>> filters = wheres.Select(ExpressionTools.CompileFilter).Concat(InFilters).ToList();
            if (filters.Count > 0)
            {
                rows = rows.Where(r => filters.All(f => f(r))).ToList();
            }
            if (GroupKey != null)
            {
                Func<object[], object> key = ExpressionTools.CompileRow<object>(GroupKey);
                // One row per key, in key order when nothing else orders them (SQLite's GROUP BY sorts).
                rows = rows.GroupBy(key).OrderBy(g => g.Key, ValueComparer.Instance).Select(g => g.First()).ToList();
            }
            var keys = new List<KeyValuePair<Func<object[], object>, bool>>();
            foreach (KeyValuePair<LambdaExpression, bool> order in Orders)
            {
                Func<object[], object> f = ExpressionTools.CompileRow<object>(order.Key);
                keys.Add(new KeyValuePair<Func<object[], object>, bool>(r => SafeKey(f, r), order.Value));
            }
            foreach (KeyValuePair<PropertyInfo, bool> order in OrderColumns)
            {
                PropertyInfo p = order.Key;
                keys.Add(new KeyValuePair<Func<object[], object>, bool>(r => p.GetValue(r[0], null), order.Value));
            }
            if (keys.Count > 0)
            {
                IOrderedEnumerable<object[]> ordered = keys[0].Value ? rows.OrderByDescending(keys[0].Key, ValueComparer.Instance) : rows.OrderBy(keys[0].Key, ValueComparer.Instance);
                foreach (KeyValuePair<Func<object[], object>, bool> k in keys.Skip(1))
                {
                    ordered = k.Value ? ordered.ThenByDescending(k.Key, ValueComparer.Instance) : ordered.ThenBy(k.Key, ValueComparer.Instance);
                }
                rows = ordered.ToList();
            }
            if (Distinct)
            {
                var seen = new HashSet<string>();
                rows = rows.Where(r => seen.Add(DistinctKey(r[0]))).ToList();
            }
            if (TakeCount.HasValue)
            {
                rows = rows.Take(TakeCount.Value).ToList();
            }
            return rows;
        }

        /// <summary>
        /// Sums a value of each row: null (default) when there is no non-NULL value; text values are read as
        /// numbers (text that is no number counts 0, as in SQLite).
        /// </summary>
        public TResult Sum<TResult>(LambdaExpression selector)
        {
            Func<object[], object> f = ExpressionTools.CompileRow<object>(selector);
            List<object> values = Rows().Select(f).Where(v => v != null).ToList();
            if (values.Count == 0)
            {
                return default(TResult);
            }
            decimal sum = 0;
            foreach (object v in values)
            {
                sum += v is string ? ParseNumber((string)v) : Convert.ToDecimal(v, CultureInfo.InvariantCulture);
            }
            Type t = Nullable.GetUnderlyingType(typeof(TResult)) ?? typeof(TResult);
            if (t == typeof(string))
            {
                // Without trailing zeros: 12.50 + 3 gives "15.5", 12 + 3 gives "15".
                return (TResult)(object)(sum / 1.0000000000000000000000000000m).ToString(CultureInfo.InvariantCulture);
            }
            return (TResult)Convert.ChangeType(sum, t, CultureInfo.InvariantCulture);
        }

        private static decimal ParseNumber(string text)
        {
            decimal d;
            return decimal.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0m;
        }

        private static object SafeKey(Func<object[], object> f, object[] row)
        {
            try
            {
                return f(row);
            }
            catch (Exception e) when (e is NullReferenceException || e is FormatException || e is InvalidCastException
                                      || e is ArgumentNullException || e is OverflowException)
            {
                return null;
            }
        }

        private static string DistinctKey(object value)
        {
            if (value == null || SqlValue.IsScalar(value.GetType()) || value.GetType().Name.Contains("AnonymousType"))
            {
                return value == null ? "\0" : value.GetType().FullName + ":" + value;
            }
            EntityInfo info = EntityInfo.Get(value.GetType());
            return string.Join("\u0001", info.Columns.Select(c => SqlValue.Key(c.Property.GetValue(value, null)) ?? "\0"));
        }

        /// <summary>
        /// Reads the first table with the filter parts SQL can do, then joins each further table: the rows of
        /// that table that its ON condition and the filter allow are read once and matched through the
        /// "a.x == b.y" part of the ON condition (a NULL key matches nothing, as in SQL); a LEFT join keeps a
        /// row without a match, with a new (all-default) entity in place of the missing one.
        /// </summary>
        private List<object[]> Load(List<LambdaExpression> wheres)
        {
            int n = Tables.Length;
            EntityInfo first = EntityInfo.Get(Tables[0]);
            var conditions = new List<SqlCondition>(InConditions);
            foreach (LambdaExpression w in wheres)
            {
                ExpressionTools.CollectConditions(w.Body, w.Parameters[0], first, conditions, false);
            }
            List<long> rowIds = KeepRowIds ? new List<long>() : null;
            List<object[]> rows = Client.Ado.Use(c => Reader.Load(Client, c, first, conditions, rowIds))
                .Select((e, i) =>
                {
                    var r = new object[KeepRowIds ? n + 1 : n];
                    r[0] = e;
                    if (KeepRowIds)
                    {
                        r[n] = rowIds[i];
                    }
                    return r;
                }).ToList();
            if (join == null)
            {
                return rows;
            }
            List<KeyValuePair<JoinType, LambdaExpression>> joins = JoinParts();
            for (int k = 1; k < n; k++)
            {
                JoinType type = joins[k - 1].Key;
                LambdaExpression on = joins[k - 1].Value;
                EntityInfo info = EntityInfo.Get(Tables[k]);
                var tableConditions = new List<SqlCondition>();
                ExpressionTools.CollectConditions(on.Body, on.Parameters[k], info, tableConditions, false);
                foreach (LambdaExpression w in wheres)
                {
                    ExpressionTools.CollectConditions(w.Body, w.Parameters[k], info, tableConditions, type == JoinType.Left);
                }
                List<object> right = Client.Ado.Use(c => Reader.Load(Client, c, info, tableConditions, null));
                Func<object[], bool> match = ExpressionTools.CompileFilter(on);
                Func<object[], object> leftKey, rightKey;
                Dictionary<object, List<object>> lookup = null;
                if (EquiKeys(on, k, out leftKey, out rightKey))
                {
                    lookup = new Dictionary<object, List<object>>();
                    var probe = new object[n];
                    foreach (object entity in right)
                    {
                        probe[k] = entity;
                        object key = rightKey(probe);
                        if (key == null)
                        {
                            continue;
                        }
                        List<object> bucket;
                        if (!lookup.TryGetValue(key, out bucket))
                        {
                            lookup[key] = bucket = new List<object>();
                        }
                        bucket.Add(entity);
                    }
                }
                var joined = new List<object[]>();
                foreach (object[] row in rows)
                {
                    IEnumerable<object> candidates = right;
                    if (lookup != null)
                    {
                        object key = leftKey(row);
                        List<object> bucket;
                        candidates = key != null && lookup.TryGetValue(key, out bucket) ? bucket : new List<object>();
                    }
                    bool matched = false;
                    foreach (object entity in candidates)
                    {
                        var r = (object[])row.Clone();
                        r[k] = entity;
                        if (match(r))
                        {
                            joined.Add(r);
                            matched = true;
                        }
                    }
                    if (!matched && type == JoinType.Left)
                    {
                        var r = (object[])row.Clone();
                        r[k] = Activator.CreateInstance(Tables[k]);
                        joined.Add(r);
                    }
                }
                rows = joined;
            }
            return rows;
        }

        /// <summary>
        /// The (join type, ON condition) pairs of new object[] { JoinType.Left, cond, ... } or
        /// new JoinQueryInfos(JoinType.Inner, cond), each condition as a lambda over all the tables.
        /// </summary>
        private List<KeyValuePair<JoinType, LambdaExpression>> JoinParts()
        {
            Expression body = ExpressionTools.StripConvert(join.Body);
            IList<Expression> items = body is NewArrayExpression ? (IList<Expression>)((NewArrayExpression)body).Expressions : ((NewExpression)body).Arguments;
            var parts = new List<KeyValuePair<JoinType, LambdaExpression>>();
            for (int i = 0; i + 1 < items.Count; i += 2)
            {
                var type = (JoinType)Expression.Lambda<Func<object>>(Expression.Convert(items[i], typeof(object))).Compile()();
                LambdaExpression on = ExpressionTools.Prepare(Expression.Lambda(ExpressionTools.StripConvert(items[i + 1]), join.Parameters));
                parts.Add(new KeyValuePair<JoinType, LambdaExpression>(type, on));
            }
            return parts;
        }

        /// <summary>
        /// Finds "table k's column == an earlier table's column" among the &amp;&amp;-joined parts of an ON
        /// condition, as two key functions of a row.
        /// </summary>
        private static bool EquiKeys(LambdaExpression on, int k, out Func<object[], object> leftKey, out Func<object[], object> rightKey)
        {
            leftKey = rightKey = null;
            var parts = new List<Expression>();
            var pending = new Stack<Expression>();
            pending.Push(on.Body);
            while (pending.Count > 0)
            {
                Expression e = pending.Pop();
                if (e.NodeType == ExpressionType.AndAlso)
                {
                    pending.Push(((BinaryExpression)e).Left);
                    pending.Push(((BinaryExpression)e).Right);
                }
                else if (e.NodeType == ExpressionType.Equal)
                {
                    parts.Add(e);
                }
            }
            foreach (BinaryExpression eq in parts)
            {
                var a = ExpressionTools.StripConvert(eq.Left) as MemberExpression;
                var b = ExpressionTools.StripConvert(eq.Right) as MemberExpression;
                if (a == null || b == null || a.Type != b.Type || !(a.Expression is ParameterExpression) || !(b.Expression is ParameterExpression))
                {
                    continue;
                }
                int ia = on.Parameters.IndexOf((ParameterExpression)a.Expression);
                int ib = on.Parameters.IndexOf((ParameterExpression)b.Expression);
                if (ia == k && ib < k || ib == k && ia < k)
                {
                    MemberExpression mine = ia == k ? a : b, other = ia == k ? b : a;
                    rightKey = ExpressionTools.CompileRow<object>(Expression.Lambda(mine, on.Parameters));
                    leftKey = ExpressionTools.CompileRow<object>(Expression.Lambda(other, on.Parameters));
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Reads a table's rows as entities: SELECT rowid, * with the given conditions.
    /// </summary>
    internal static class Reader
    {
        public static List<object> Load(SqlSugarClient client, System.Data.SQLite.SQLiteConnection connection, EntityInfo info, List<SqlCondition> conditions, List<long> rowIds)
        {
            var parameters = new List<SugarParameter>();
            string sql = "SELECT rowid AS __rowid, * FROM " + Sql.Name(info.TableName) + ExpressionTools.Where(conditions, parameters);
            return client.Ado.Read(connection, info, sql, parameters, rowIds);
        }
    }

    /// <summary>
    /// Orders values as SQLite does: NULL first, numbers by value, text by its characters (BINARY collation).
    /// </summary>
    internal class ValueComparer : IComparer<object>
    {
        public static readonly ValueComparer Instance = new ValueComparer();

        public int Compare(object x, object y)
        {
            if (x == null || y == null)
            {
                return x == null ? (y == null ? 0 : -1) : 1;
            }
            if (x is string && y is string)
            {
                return string.CompareOrdinal((string)x, (string)y);
            }
            if (IsNumber(x) && IsNumber(y))
            {
                return Convert.ToDecimal(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(y, CultureInfo.InvariantCulture));
            }
            if (x.GetType() == y.GetType() && x is IComparable)
            {
                return ((IComparable)x).CompareTo(y);
            }
            return string.CompareOrdinal(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture));
        }

        private static bool IsNumber(object v)
        {
            return v is int || v is long || v is short || v is byte || v is decimal || v is double || v is float;
        }
    }
}
