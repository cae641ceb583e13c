// Stands in for SqlSugar's entity mapping: which table and columns an entity class has (from SugarTable and
// SugarColumn), and how a property value is written to SQLite and read back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SqlSugar
{
    internal class EntityColumn
    {
        public PropertyInfo Property;
        public string Name;
        public bool IsPrimaryKey;
        public bool IsIdentity;

        /// <summary>
        /// The property type without Nullable&lt;&gt;.
        /// </summary>
        public Type ValueType;

        public string SqlType
        {
            get
            {
                if (IsIdentity)
                {
                    return "INTEGER";
                }
                Type t = ValueType;
                if (t.IsEnum || t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t == typeof(bool))
                {
                    return "INTEGER";
                }
                if (t == typeof(double) || t == typeof(float))
                {
                    return "REAL";
                }
                if (t == typeof(decimal))
                {
                    return "DECIMAL(18,4)";
                }
                if (t == typeof(DateTime))
                {
                    return "DATETIME";
                }
                if (t == typeof(byte[]))
                {
                    return "BLOB";
                }
                return "TEXT";
            }
        }

        public object Read(object entity)
        {
            return SqlValue.ToDb(Property.GetValue(entity, null));
        }

        public void Write(object entity, object dbValue)
        {
            Property.SetValue(entity, SqlValue.FromDb(dbValue, Property.PropertyType), null);
        }
    }

    /// <summary>
    /// The table of an entity class: SugarTable's name or the class name; a column for each public read/write
    /// property of a plain value type (string, numbers, bool, DateTime, enums) that is not IsIgnore.
    /// </summary>
    internal class EntityInfo
    {
        private static readonly ConcurrentDictionary<Type, EntityInfo> cache = new ConcurrentDictionary<Type, EntityInfo>();

        public Type Type;
        public string TableName;
        public List<EntityColumn> Columns = new List<EntityColumn>();

        public List<EntityColumn> PrimaryKeys
        {
            get { return Columns.Where(c => c.IsPrimaryKey).ToList(); }
        }

        public EntityColumn Identity
        {
            get { return Columns.FirstOrDefault(c => c.IsIdentity); }
        }

        public static EntityInfo Get(Type type)
        {
            return cache.GetOrAdd(type, t =>
            {
                var info = new EntityInfo { Type = t };
                var table = (SugarTable)t.GetCustomAttributes(typeof(SugarTable), true).FirstOrDefault();
                info.TableName = table != null ? table.TableName : t.Name;
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0 || !SqlValue.IsScalar(p.PropertyType))
                    {
                        continue;
                    }
                    var attr = (SugarColumn)p.GetCustomAttributes(typeof(SugarColumn), true).FirstOrDefault();
                    if (attr != null && attr.IsIgnore)
                    {
                        continue;
                    }
                    info.Columns.Add(new EntityColumn
                    {
                        Property = p,
                        Name = p.Name,
                        IsPrimaryKey = attr != null && attr.IsPrimaryKey,
                        IsIdentity = attr != null && attr.IsIdentity,
                        ValueType = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType
                    });
                }
                return info;
            });
        }

        public EntityColumn Find(string columnName)
        {
            return Columns.FirstOrDefault(c => string.Equals(c.Name, columnName, StringComparison.OrdinalIgnoreCase));
        }

        public EntityColumn FindByProperty(string propertyName)
        {
            return Columns.FirstOrDefault(c => c.Property.Name == propertyName);
        }

        /// <summary>
        /// Builds an entity from every row of a reader (read with every value as text); the column named __rowid,
        /// when present, goes to rowIds. Columns without a property are skipped, properties without a column keep
        /// their default.
        /// </summary>
        public List<object> ReadAll(IDataReader reader, List<long> rowIds)
        {
            var map = new EntityColumn[reader.FieldCount];
            int rowIdIndex = -1;
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                if (name == "__rowid")
                {
                    rowIdIndex = i;
                }
                else
                {
                    map[i] = Find(name);
                }
            }
            var list = new List<object>();
            while (reader.Read())
            {
                object entity = Activator.CreateInstance(Type);
                for (int i = 0; i < map.Length; i++)
                {
                    if (map[i] != null)
                    {
                        map[i].Write(entity, reader.GetValue(i));
                    }
                }
                if (rowIds != null && rowIdIndex >= 0)
                {
                    rowIds.Add(Convert.ToInt64(reader.GetValue(rowIdIndex)));
                }
                list.Add(entity);
            }
            return list;
        }
    }

    /// <summary>
    /// Conversions between property values and what SQLite stores: enums and bools as integers, DateTime as
    /// "yyyy-MM-dd HH:mm:ss.fff" text, null as NULL.
    /// </summary>
    internal static class SqlValue
    {
        public static bool IsScalar(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(Guid) || t == typeof(byte[]);
        }

        public static object ToDb(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            if (value is Guid || value is char)
            {
                return value.ToString();
            }
            return value;
        }

        public static object FromDb(object value, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                return type.IsValueType && t == type ? Activator.CreateInstance(type) : null;
            }
            if (t.IsInstanceOfType(value))
            {
                return value;
            }
            var text = value as string;
            if (t == typeof(string))
            {
                if (value is DateTime)
                {
                    return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
                }
                if (value is byte[])
                {
                    return Encoding.UTF8.GetString((byte[])value);
                }
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (text != null && text.Trim().Length == 0)
            {
                return type.IsValueType && t == type ? Activator.CreateInstance(type) : null;
            }
            if (t.IsEnum)
            {
                return text != null ? Enum.Parse(t, text, true) : Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (t == typeof(bool))
            {
                return text != null ? text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            if (t == typeof(DateTime))
            {
                return text != null ? DateTime.Parse(text, CultureInfo.InvariantCulture) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
            if (t == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }
            if (text != null && (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte)))
            {
                // A decimal text in an integer column keeps its whole part, as SQLite's CAST does.
                return Convert.ChangeType(decimal.Truncate(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture)), t, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A value as text for comparing values of different types (an int column against string keys).
        /// </summary>
        public static string Key(object value)
        {
            return value == null ? null : Convert.ToString(ToDb(value), CultureInfo.InvariantCulture);
        }
    }
}
