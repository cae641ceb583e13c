// Stands in for SqlSugar's DbMaintenance and CodeFirst objects: table checks, column lists, drop, empty and
// copy a table, and tables created (or given their missing columns) from entity classes.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace SqlSugar
{
    /// <summary>
    /// A column of a table as the database has it.
    /// </summary>
    public class DbColumnInfo
    {
        public string DbColumnName { get; set; }

        public bool IsPrimarykey { get; set; }
    }

    public class DbMaintenanceProvider
    {
        private readonly SqlSugarClient client;

        internal DbMaintenanceProvider(SqlSugarClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Whether the table exists (names compare case-insensitively, as SQLite's do). The list of tables is
        /// read every time, so isCache changes nothing.
        /// </summary>
        public bool IsAnyTable(string tableName, bool isCache = true)
        {
            object count = client.Ado.Use(c => client.Ado.Scalar(c,
                "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE",
                new[] { new SugarParameter("@name", tableName) }));
            return Convert.ToInt64(count) > 0;
        }

        public List<DbColumnInfo> GetColumnInfosByTableName(string tableName, bool isCache)
        {
            return client.Ado.Use(c => ReadColumns(c, tableName));
        }

        /// <summary>
        /// Whether the table has the column (names compare case-insensitively, as SQLite's do).
        /// </summary>
        public bool IsAnyColumn(string tableName, string column, bool isCache = true)
        {
            return GetColumnInfosByTableName(tableName, isCache).Any(c => string.Equals(c.DbColumnName, column, StringComparison.OrdinalIgnoreCase));
        }

        internal static List<DbColumnInfo> ReadColumns(SQLiteConnection connection, string tableName)
        {
            var list = new List<DbColumnInfo>();
            using (var cmd = new SQLiteCommand("PRAGMA table_info(" + Sql.Name(tableName) + ")", connection))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(new DbColumnInfo
                    {
                        DbColumnName = Convert.ToString(reader["name"]),
                        IsPrimarykey = Convert.ToInt64(reader["pk"]) > 0
                    });
                }
            }
            return list;
        }

        public bool DropTable(string tableName)
        {
            client.Ado.ExecuteCommand("DROP TABLE " + Sql.Name(tableName));
            return true;
        }

        /// <summary>
        /// Deletes every row of the table.
        /// </summary>
        public bool TruncateTable(string tableName)
        {
            client.Ado.ExecuteCommand("DELETE FROM " + Sql.Name(tableName));
            return true;
        }

        /// <summary>
        /// Copies a table with all its rows to a new table (columns only: no key, no index).
        /// </summary>
        public bool BackupTable(string oldTableName, string newTableName)
        {
            client.Ado.ExecuteCommand("CREATE TABLE " + Sql.Name(newTableName) + " AS SELECT * FROM " + Sql.Name(oldTableName));
            return true;
        }
    }

    public class CodeFirstProvider
    {
        private readonly SqlSugarClient client;

        internal CodeFirstProvider(SqlSugarClient client)
        {
            this.client = client;
        }

        public void InitTables<T>()
        {
            InitTables(typeof(T));
        }

        /// <summary>
        /// Creates the entity's table: identity key as INTEGER PRIMARY KEY AUTOINCREMENT, other keys as PRIMARY
        /// KEY(...), every other column NULL-able. A table that exists gets the columns it lacks.
        /// </summary>
        public void InitTables(Type entityType)
        {
            if (entityType == null)
            {
                throw new ArgumentNullException(nameof(entityType));
            }
            EntityInfo info = EntityInfo.Get(entityType);
            client.Ado.UseTransaction(c =>
            {
                List<DbColumnInfo> existing = DbMaintenanceProvider.ReadColumns(c, info.TableName);
                if (existing.Count == 0)
                {
                    client.Ado.Execute(c, CreateTableSql(info), null);
                }
                else
                {
                    foreach (EntityColumn column in info.Columns)
                    {
                        if (!existing.Any(e => string.Equals(e.DbColumnName, column.Name, StringComparison.OrdinalIgnoreCase)))
                        {
                            client.Ado.Execute(c, "ALTER TABLE " + Sql.Name(info.TableName) + " ADD COLUMN " + Sql.Name(column.Name) + " " + column.SqlType, null);
                        }
                    }
                }
                return 0;
            });
        }

        private static string CreateTableSql(EntityInfo info)
        {
            var parts = new List<string>();
            bool identityKey = false;
            foreach (EntityColumn column in info.Columns)
            {
                string part = Sql.Name(column.Name) + " " + column.SqlType;
                if (column.IsIdentity && column.IsPrimaryKey)
                {
                    part += " PRIMARY KEY AUTOINCREMENT";
                    identityKey = true;
                }
                parts.Add(part);
            }
            List<EntityColumn> keys = info.PrimaryKeys;
            if (!identityKey && keys.Count > 0)
            {
                parts.Add("PRIMARY KEY(" + string.Join(", ", keys.Select(k => Sql.Name(k.Name))) + ")");
            }
            return "CREATE TABLE " + Sql.Name(info.TableName) + " (" + string.Join(", ", parts) + ")";
        }
    }

    internal static class Sql
    {
        /// <summary>
        /// A table or column name quoted for SQLite (names such as "type" or "group" are keywords).
        /// </summary>
        public static string Name(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
