/*
 * Executes a raw query on a fresh Firebird connection built from the given connection string; the
 * context type only tags the runner and is not used to run the query. Connection, command and
 * reader are disposed at the end of each call, after every row has been read into the list.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Reflection;
using FirebirdSql.Data.FirebirdClient;

namespace RenmeraAPI.Providers.Database
{
    /// <summary>
    /// Runs Firebird SQL on the database of the context and maps each row onto T: a single column onto a
    /// value type or string (NULL as its default), otherwise each column onto the property of T with the same name
    /// (in any case).
    /// </summary>
    public class RawSqlRunner<TContext> : IRawSqlRunner<TContext> where TContext : DbContext
    {
        private readonly string connectionString;

        public RawSqlRunner(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public List<T> SqlQuery<T>(string sql, params FbParameter[] parameters)
        {
            var results = new List<T>();
            using (var connection = new FbConnection(connectionString))
            {
                connection.Open();
                using (var command = new FbCommand(sql, connection))
                {
                    command.Parameters.AddRange(parameters);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A scalar T reads only the first column; any further columns are
                            // ignored.
                            if (typeof(T).IsValueType || typeof(T) == typeof(string))
                            {
                                object value = ConvertValue(reader.GetValue(0), typeof(T));
                                // NULL becomes default(T): 0 for int, null for string or int?.
                                results.Add(value == null ? default(T) : (T)value);
                                continue;
                            }

                            // T needs a public parameterless constructor for Activator to build
                            // each row.
                            T row = Activator.CreateInstance<T>();
                            for (int i = 0; i < reader.FieldCount; ++i)
                            {
                                PropertyInfo property = typeof(T).GetProperty(reader.GetName(i),
                                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                                // Columns without a matching property are skipped, and NULL
                                // columns leave the property at its initial value.
                                if (property != null && !reader.IsDBNull(i))
                                {
                                    property.SetValue(row, ConvertValue(reader.GetValue(i), property.PropertyType));
                                }
                            }
                            results.Add(row);
                        }
                    }
                }
            }
            return results;
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value == DBNull.Value)
            {
                return null;
            }
            // A nullable target converts to its underlying type, so an int? property gets an int;
            // enums are built from the stored number, other types go through Convert.ChangeType,
            // which throws on a value it cannot convert, e.g. a decimal 3.0 becomes int 3.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
        }
    }
}
