// Stands in for SqlSugar's mapping attributes and enums: SugarTable (table name), SugarColumn (key, identity,
// nullable, ignored), the connection settings, ModelContext (an entity base class) and the option enums.
using System;

namespace SqlSugar
{
    /// <summary>
    /// Names the table of an entity class; without it the table is named after the class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SugarTable : Attribute
    {
        public SugarTable(string tableName)
        {
            TableName = tableName;
        }

        internal string TableName { get; }
    }

    /// <summary>
    /// Marks a property as the primary key, an auto-increment key, a column that may hold NULL, or no column at all.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }

        public bool IsIdentity { get; set; }

        public bool IsNullable { get; set; }

        public bool IsIgnore { get; set; }
    }

    /// <summary>
    /// An entity base class; it adds no columns.
    /// </summary>
    public class ModelContext
    {
    }

    public enum DbType
    {
        Sqlite
    }

    public enum InitKeyType
    {
        Attribute
    }

    public enum OrderByType
    {
        Asc,
        Desc
    }

    public enum JoinType
    {
        Inner,
        Left
    }

    /// <summary>
    /// How a client reaches its database. Only SQLite is served; each command opens the file and closes it again
    /// unless a transaction is running.
    /// </summary>
    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }

        public DbType DbType { get; set; }

        public InitKeyType InitKeyType { get; set; }

        public bool IsAutoCloseConnection { get; set; }
    }

    /// <summary>
    /// One named value of a hand-written SQL statement, e.g. new SugarParameter("@shopcode", "1001").
    /// </summary>
    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }
}
