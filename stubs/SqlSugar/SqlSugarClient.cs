// Stands in for SqlSugar's client: SqlSugarClient with its entry points (Queryable, Insertable, Updateable,
// Deleteable, Saveable, Ado, DbMaintenance, CodeFirst, Aop, Utilities) over one SQLite file.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.Script.Serialization;

namespace SqlSugar
{
    public class SqlSugarClient : IDisposable
    {
        public SqlSugarClient(ConnectionConfig config)
        {
            CurrentConnectionConfig = config;
            Ado = new AdoProvider(this);
            Aop = new AopProvider();
            DbMaintenance = new DbMaintenanceProvider(this);
            CodeFirst = new CodeFirstProvider(this);
            Utilities = new UtilitiesProvider();
        }

        internal ConnectionConfig CurrentConnectionConfig { get; }

        public AdoProvider Ado { get; }

        public AopProvider Aop { get; }

        public DbMaintenanceProvider DbMaintenance { get; }

        public CodeFirstProvider CodeFirst { get; }

        public UtilitiesProvider Utilities { get; }

        public SugarQueryable<T> Queryable<T>() where T : class, new()
        {
            return new SugarQueryable<T>(new QueryCore(this, new[] { typeof(T) }));
        }

        /// <summary>
        /// Two tables joined as the lambda says: (a, b) =&gt; new object[] { JoinType.Left, a.x == b.x }.
        /// </summary>
        public SugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, object[]>> joinExpression) where T : class, new() where T2 : class, new()
        {
            return new SugarQueryable<T, T2>(new QueryCore(this, new[] { typeof(T), typeof(T2) }, joinExpression));
        }

        /// <summary>
        /// Two tables joined as the lambda says: (a, b) =&gt; new JoinQueryInfos(JoinType.Inner, a.x == b.x).
        /// </summary>
        public SugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, JoinQueryInfos>> joinExpression) where T : class, new() where T2 : class, new()
        {
            return new SugarQueryable<T, T2>(new QueryCore(this, new[] { typeof(T), typeof(T2) }, joinExpression));
        }

        public SugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, object[]>> joinExpression) where T : class, new() where T2 : class, new() where T3 : class, new()
        {
            return new SugarQueryable<T, T2, T3>(new QueryCore(this, new[] { typeof(T), typeof(T2), typeof(T3) }, joinExpression));
        }

        public InsertBuilder<T> Insertable<T>(T insertObj) where T : class, new()
        {
            return new InsertBuilder<T>(this, new List<T> { insertObj });
        }

        public InsertBuilder<T> Insertable<T>(List<T> insertObjs) where T : class, new()
        {
            return new InsertBuilder<T>(this, insertObjs);
        }

        public UpdateBuilder<T> Updateable<T>() where T : class, new()
        {
            return new UpdateBuilder<T>(this, (List<T>)null);
        }

        public UpdateBuilder<T> Updateable<T>(T updateObj) where T : class, new()
        {
            return new UpdateBuilder<T>(this, new List<T> { updateObj });
        }

        public UpdateBuilder<T> Updateable<T>(List<T> updateObjs) where T : class, new()
        {
            return new UpdateBuilder<T>(this, updateObjs);
        }

        /// <summary>
        /// Column name to value. With T an entity the row is found by T's primary key; with T the dictionary
        /// type itself, AS names the table and WhereColumns the keys that find the rows.
        /// </summary>
        public UpdateBuilder<T> Updateable<T>(Dictionary<string, object> columnDictionary) where T : class, new()
        {
            return new UpdateBuilder<T>(this, new List<Dictionary<string, object>> { columnDictionary });
        }

        public DeleteBuilder<T> Deleteable<T>() where T : class, new()
        {
            return new DeleteBuilder<T>(this);
        }

        public DeleteBuilder<T> Deleteable<T>(T deleteObj) where T : class, new()
        {
            return new DeleteBuilder<T>(this).ByEntities(new List<T> { deleteObj });
        }

        public DeleteBuilder<T> Deleteable<T>(List<T> deleteObjs) where T : class, new()
        {
            return new DeleteBuilder<T>(this).ByEntities(deleteObjs);
        }

        /// <summary>
        /// Deletes the row whose primary key is this value.
        /// </summary>
        public DeleteBuilder<T> Deleteable<T>(object primaryKeyValue) where T : class, new()
        {
            return new DeleteBuilder<T>(this).ByKeys(new List<object> { primaryKeyValue });
        }

        public SaveBuilder<T> Saveable<T>(T saveObj) where T : class, new()
        {
            return new SaveBuilder<T>(this, new List<T> { saveObj });
        }

        public SaveBuilder<T> Saveable<T>(List<T> saveObjs) where T : class, new()
        {
            return new SaveBuilder<T>(this, saveObjs);
        }

        public void Dispose()
        {
            Ado.Close();
        }
    }

    /// <summary>
    /// Hooks called with each statement and its parameters, before and after it runs.
    /// </summary>
    public class AopProvider
    {
        public Action<string, SugarParameter[]> OnLogExecuting { get; set; }

        public Action<string, SugarParameter[]> OnLogExecuted { get; set; }
    }

    public class UtilitiesProvider
    {
        public string SerializeObject(object value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }
    }
}
