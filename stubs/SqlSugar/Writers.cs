// Stands in for SqlSugar's write operations and their chains: Insertable (ExecuteCommand,
// ExecuteReturnIdentity), Updateable (SetColumns, SetColumnsIF, UpdateColumns, IgnoreColumns, Where, AS,
// WhereColumns), Deleteable (Where, In) and Saveable (insert or update by primary key, ExecuteReturnEntity).
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SqlSugar
{
    public class InsertBuilder<T> where T : class, new()
    {
        private readonly SqlSugarClient client;
        private readonly List<T> items;

        internal InsertBuilder(SqlSugarClient client, List<T> items)
        {
            this.client = client;
            this.items = items;
        }

        /// <summary>
        /// Inserts every entity (in one transaction); an identity column is left to the database.
        /// </summary>
        public int ExecuteCommand()
        {
            EntityInfo info = EntityInfo.Get(typeof(T));
            return client.Ado.UseTransaction(c =>
            {
                foreach (T item in items)
                {
                    Write.Insert(client, c, info, item);
                }
                return items.Count;
            });
        }

        /// <summary>
        /// Runs now; the task is complete when it is returned.
        /// </summary>
        public Task<int> ExecuteCommandAsync()
        {
            return Write.AsTask(ExecuteCommand);
        }

        /// <summary>
        /// The identity the database gave the (last) inserted entity.
        /// </summary>
        public int ExecuteReturnIdentity()
        {
            EntityInfo info = EntityInfo.Get(typeof(T));
            return client.Ado.UseTransaction(c =>
            {
                long id = 0;
                foreach (T item in items)
                {
                    id = Write.Insert(client, c, info, item);
                }
                return (int)id;
            });
        }
    }

    /// <summary>
    /// Updates rows found by the entities' primary keys, or by Where. The values come from the entities (all
    /// columns but the keys, narrowed by UpdateColumns and IgnoreColumns) or from SetColumns; for a dictionary,
    /// from its entries, with the rows found by the WhereColumns entries (or T's primary key).
    /// </summary>
    public class UpdateBuilder<T> where T : class, new()
    {
        private readonly SqlSugarClient client;
        private readonly List<T> items;
        private readonly List<Dictionary<string, object>> dictionaries;
        private readonly List<Expression<Func<T, bool>>> wheres = new List<Expression<Func<T, bool>>>();
        private readonly List<KeyValuePair<string, LambdaExpression>> setters = new List<KeyValuePair<string, LambdaExpression>>();
        private List<string> updateColumns;
        private readonly List<string> ignoreColumns = new List<string>();
        private string tableName;
        private string[] whereColumns;

        internal UpdateBuilder(SqlSugarClient client, List<T> items)
        {
            this.client = client;
            if (items != null && typeof(T) == typeof(Dictionary<string, object>))
            {
                dictionaries = items.Cast<Dictionary<string, object>>().ToList();
            }
            else
            {
                this.items = items;
            }
        }

        internal UpdateBuilder(SqlSugarClient client, List<Dictionary<string, object>> dictionaries)
        {
            this.client = client;
            this.dictionaries = dictionaries;
        }

        /// <summary>
        /// it =&gt; new T { a = value, b = it.b + 1 }: each named column gets its value, worked out per row.
        /// </summary>
        public UpdateBuilder<T> SetColumns(Expression<Func<T, T>> columns)
        {
            var init = (MemberInitExpression)columns.Body;
            foreach (MemberAssignment binding in init.Bindings.Cast<MemberAssignment>())
            {
                setters.Add(new KeyValuePair<string, LambdaExpression>(binding.Member.Name, Expression.Lambda(binding.Expression, columns.Parameters)));
            }
            return this;
        }

        /// <summary>
        /// it =&gt; it.a == value: the column a gets the value, worked out per row.
        /// </summary>
        public UpdateBuilder<T> SetColumns(Expression<Func<T, bool>> column)
        {
            var equal = (BinaryExpression)column.Body;
            var member = (MemberExpression)ExpressionTools.StripConvert(equal.Left);
            setters.Add(new KeyValuePair<string, LambdaExpression>(member.Member.Name, Expression.Lambda(equal.Right, column.Parameters)));
            return this;
        }

        public UpdateBuilder<T> SetColumnsIF(bool isUpdate, Expression<Func<T, T>> columns)
        {
            return isUpdate ? SetColumns(columns) : this;
        }

        public UpdateBuilder<T> UpdateColumns(Expression<Func<T, object>> columns)
        {
            updateColumns = ExpressionTools.Members(columns);
            return this;
        }

        public UpdateBuilder<T> IgnoreColumns(Expression<Func<T, object>> columns)
        {
            ignoreColumns.AddRange(ExpressionTools.Members(columns));
            return this;
        }

        public UpdateBuilder<T> Where(Expression<Func<T, bool>> expression)
        {
            wheres.Add(expression);
            return this;
        }

        public UpdateBuilder<T> AS(string tableName)
        {
            this.tableName = tableName;
            return this;
        }

        public UpdateBuilder<T> WhereColumns(string[] columnNames)
        {
            whereColumns = columnNames;
            return this;
        }

        public int ExecuteCommand()
        {
            if (dictionaries != null)
            {
                return UpdateDictionaries();
            }
            EntityInfo info = EntityInfo.Get(typeof(T));
            return client.Ado.UseTransaction(c =>
            {
                if (items != null && wheres.Count == 0)
                {
                    List<EntityColumn> columns = Columns(info);
                    return items.Sum(item => Write.UpdateByKey(client, c, info, item, columns));
                }
                var core = new QueryCore(client, new[] { typeof(T) }) { KeepRowIds = true };
                core.Wheres.AddRange(wheres);
                List<object[]> rows = core.Rows();
                int count = 0;
                if (items != null)
                {
                    List<EntityColumn> columns = Columns(info);
                    foreach (object[] row in rows)
                    {
                        count += Write.Update(client, c, info, columns.Select(col => new KeyValuePair<EntityColumn, object>(col, col.Read(items[0]))), (long)row[1]);
                    }
                    return count;
                }
                var values = setters.Select(s => new KeyValuePair<EntityColumn, Func<object[], object>>(
                    info.FindByProperty(s.Key), ExpressionTools.CompileRow<object>(s.Value))).ToList();
                foreach (object[] row in rows)
                {
                    count += Write.Update(client, c, info, values.Select(v => new KeyValuePair<EntityColumn, object>(v.Key, SqlValue.ToDb(v.Value(row)))), (long)row[1]);
                }
                return count;
            });
        }

        public Task<int> ExecuteCommandAsync()
        {
            return Write.AsTask(ExecuteCommand);
        }

        private List<EntityColumn> Columns(EntityInfo info)
        {
            return info.Columns.Where(c => !c.IsPrimaryKey && !c.IsIdentity
                                           && (updateColumns == null || updateColumns.Contains(c.Property.Name))
                                           && !ignoreColumns.Contains(c.Property.Name)).ToList();
        }

        private int UpdateDictionaries()
        {
            EntityInfo info = typeof(T) == typeof(Dictionary<string, object>) ? null : EntityInfo.Get(typeof(T));
            string table = tableName ?? info.TableName;
            string[] keys = whereColumns ?? info.PrimaryKeys.Select(k => k.Name).ToArray();
            return client.Ado.UseTransaction(c => dictionaries.Sum(d =>
            {
                var parameters = new List<SugarParameter>();
                var sets = new List<string>();
                var conditions = new List<string>();
                foreach (KeyValuePair<string, object> entry in d)
                {
                    string name = "@p" + parameters.Count;
                    parameters.Add(new SugarParameter(name, entry.Value));
                    bool isKey = keys.Any(k => string.Equals(k, entry.Key, StringComparison.OrdinalIgnoreCase));
                    (isKey ? conditions : sets).Add(Sql.Name(entry.Key) + " = " + name);
                }
                if (conditions.Count < keys.Length)
                {
                    throw new ArgumentException("The values to update lack a where column of " + table);
                }
                return client.Ado.Execute(c, "UPDATE " + Sql.Name(table) + " SET " + string.Join(", ", sets) + " WHERE " + string.Join(" AND ", conditions), parameters);
            }));
        }
    }

    /// <summary>
    /// Deletes the rows that Where and In keep; else those of the given entities or primary-key values; with
    /// none of these, every row of the table.
    /// </summary>
    public class DeleteBuilder<T> where T : class, new()
    {
        private readonly SqlSugarClient client;
        private readonly QueryCore core;
        private List<T> entities;
        private List<object> keyValues;

        internal DeleteBuilder(SqlSugarClient client)
        {
            this.client = client;
            core = new QueryCore(client, new[] { typeof(T) }) { KeepRowIds = true };
        }

        internal DeleteBuilder<T> ByEntities(List<T> list)
        {
            entities = entities ?? new List<T>();
            entities.AddRange(list);
            return this;
        }

        internal DeleteBuilder<T> ByKeys(IEnumerable<object> values)
        {
            keyValues = keyValues ?? new List<object>();
            keyValues.AddRange(values);
            return this;
        }

        public DeleteBuilder<T> Where(Expression<Func<T, bool>> expression)
        {
            core.Wheres.Add(expression);
            return this;
        }

        /// <summary>
        /// Deletes the row with this entity's primary key.
        /// </summary>
        public DeleteBuilder<T> Where(T deleteObj)
        {
            return ByEntities(new List<T> { deleteObj });
        }

        public DeleteBuilder<T> In<TKey>(List<TKey> primaryKeyValues)
        {
            return ByKeys(primaryKeyValues.Cast<object>());
        }

        public DeleteBuilder<T> In<TKey>(Expression<Func<T, object>> column, List<TKey> values)
        {
            core.In(ExpressionTools.Member(column), values);
            return this;
        }

        public DeleteBuilder<T> In<TKey>(Expression<Func<T, object>> column, params TKey[] values)
        {
            core.In(ExpressionTools.Member(column), values);
            return this;
        }

        public int ExecuteCommand()
        {
            EntityInfo info = EntityInfo.Get(typeof(T));
            return client.Ado.UseTransaction(c =>
            {
                if (core.Wheres.Count > 0 || core.InFilters.Count > 0)
                {
                    List<long> rowIds = core.Rows().Select(r => (long)r[1]).ToList();
                    int count = 0;
                    for (int i = 0; i < rowIds.Count; i += 500)
                    {
                        count += client.Ado.Execute(c, "DELETE FROM " + Sql.Name(info.TableName) + " WHERE rowid IN (" + string.Join(", ", rowIds.Skip(i).Take(500)) + ")", null);
                    }
                    return count;
                }
                if (entities != null)
                {
                    return entities.Sum(e =>
                    {
                        var parameters = new List<SugarParameter>();
                        return client.Ado.Execute(c, "DELETE FROM " + Sql.Name(info.TableName) + Write.KeyWhere(info, info.PrimaryKeys.Select(k => k.Read(e)).ToList(), parameters), parameters);
                    });
                }
                if (keyValues != null)
                {
                    return keyValues.Sum(v =>
                    {
                        var parameters = new List<SugarParameter>();
                        return client.Ado.Execute(c, "DELETE FROM " + Sql.Name(info.TableName) + Write.KeyWhere(info, new List<object> { SqlValue.ToDb(v) }, parameters), parameters);
                    });
                }
                return client.Ado.Execute(c, "DELETE FROM " + Sql.Name(info.TableName), null);
            });
        }
    }

    /// <summary>
    /// Updates each entity whose primary key is in the table already and inserts the others (an inserted
    /// entity gets the identity the database gave it).
    /// </summary>
    public class SaveBuilder<T> where T : class, new()
    {
        private readonly SqlSugarClient client;
        private readonly List<T> items;

        internal SaveBuilder(SqlSugarClient client, List<T> items)
        {
            this.client = client;
            this.items = items;
        }

        public int ExecuteCommand()
        {
            EntityInfo info = EntityInfo.Get(typeof(T));
            return client.Ado.UseTransaction(c => items.Sum(item => Save(c, info, item)));
        }

        public T ExecuteReturnEntity()
        {
            ExecuteCommand();
            return items[0];
        }

        private int Save(SQLiteConnection c, EntityInfo info, T item)
        {
            List<EntityColumn> keys = info.PrimaryKeys;
            EntityColumn identity = info.Identity;
            bool newIdentity = identity != null && Convert.ToInt64(identity.Property.GetValue(item, null) ?? 0) == 0;
            if (keys.Count > 0 && !newIdentity)
            {
                var parameters = new List<SugarParameter>();
                object found = client.Ado.Scalar(c, "SELECT count(*) FROM " + Sql.Name(info.TableName) + Write.KeyWhere(info, keys.Select(k => k.Read(item)).ToList(), parameters), parameters);
                if (Convert.ToInt64(found) > 0)
                {
                    return Write.UpdateByKey(client, c, info, item, info.Columns.Where(col => !col.IsPrimaryKey && !col.IsIdentity).ToList());
                }
            }
            long id = Write.Insert(client, c, info, item);
            if (identity != null)
            {
                identity.Write(item, id);
            }
            return 1;
        }
    }

    internal static class Write
    {
        /// <summary>
        /// Inserts one entity; returns its rowid (the identity, when the table has one).
        /// </summary>
        public static long Insert(SqlSugarClient client, SQLiteConnection c, EntityInfo info, object entity)
        {
            List<EntityColumn> columns = info.Columns.Where(col => !col.IsIdentity).ToList();
            var parameters = columns.Select((col, i) => new SugarParameter("@p" + i, col.Read(entity))).ToList();
            string sql = columns.Count == 0
                ? "INSERT INTO " + Sql.Name(info.TableName) + " DEFAULT VALUES"
                : "INSERT INTO " + Sql.Name(info.TableName) + " (" + string.Join(", ", columns.Select(col => Sql.Name(col.Name)))
                  + ") VALUES (" + string.Join(", ", parameters.Select(p => p.ParameterName)) + ")";
            client.Ado.Execute(c, sql, parameters);
            return c.LastInsertRowId;
        }

        public static int UpdateByKey(SqlSugarClient client, SQLiteConnection c, EntityInfo info, object entity, List<EntityColumn> columns)
        {
            List<EntityColumn> keys = info.PrimaryKeys;
            if (keys.Count == 0)
            {
                throw new InvalidOperationException(info.TableName + " has no primary key to update by");
            }
            if (columns.Count == 0)
            {
                return 0;
            }
            var parameters = new List<SugarParameter>();
            string sets = Sets(columns.Select(col => new KeyValuePair<EntityColumn, object>(col, col.Read(entity))), parameters);
            string where = KeyWhere(info, keys.Select(k => k.Read(entity)).ToList(), parameters);
            return client.Ado.Execute(c, "UPDATE " + Sql.Name(info.TableName) + " SET " + sets + where, parameters);
        }

        public static int Update(SqlSugarClient client, SQLiteConnection c, EntityInfo info, IEnumerable<KeyValuePair<EntityColumn, object>> values, long rowId)
        {
            var parameters = new List<SugarParameter>();
            string sets = Sets(values, parameters);
            if (sets.Length == 0)
            {
                return 0;
            }
            parameters.Add(new SugarParameter("@rowid", rowId));
            return client.Ado.Execute(c, "UPDATE " + Sql.Name(info.TableName) + " SET " + sets + " WHERE rowid = @rowid", parameters);
        }

        /// <summary>
        /// " WHERE key1 = @k0 AND ..." for the table's primary key (values in key order).
        /// </summary>
        public static string KeyWhere(EntityInfo info, List<object> values, List<SugarParameter> parameters)
        {
            List<EntityColumn> keys = info.PrimaryKeys;
            if (keys.Count == 0 || keys.Count != values.Count)
            {
                throw new InvalidOperationException(info.TableName + " has no primary key to find the row by");
            }
            var parts = new List<string>();
            for (int i = 0; i < keys.Count; i++)
            {
                string name = "@k" + parameters.Count;
                parameters.Add(new SugarParameter(name, values[i]));
                parts.Add(Sql.Name(keys[i].Name) + " = " + name);
            }
            return " WHERE " + string.Join(" AND ", parts);
        }

        private static string Sets(IEnumerable<KeyValuePair<EntityColumn, object>> values, List<SugarParameter> parameters)
        {
            var parts = new List<string>();
            foreach (KeyValuePair<EntityColumn, object> v in values)
            {
                string name = "@p" + parameters.Count;
                parameters.Add(new SugarParameter(name, v.Value));
                parts.Add(Sql.Name(v.Key.Name) + " = " + name);
            }
            return string.Join(", ", parts);
        }

        public static Task<int> AsTask(Func<int> run)
        {
            var source = new TaskCompletionSource<int>();
            try
            {
                source.SetResult(run());
            }
            catch (Exception e)
            {
                source.SetException(e);
            }
            return source.Task;
        }
    }
}
