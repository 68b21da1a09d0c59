// Stand-in for the EF6 Firebird provider (EntityFramework.Firebird), which is not served here: it gives the
// program a context whose sets hold the rows of the Firebird tables, read with FirebirdClient when a set is first
// used, with their navigations joined in memory; LINQ runs over those rows (with SQL's NULL semantics for a method
// called on NULL text), and SaveChanges writes added and changed rows back (INSERT, or UPDATE by key).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using EntityFrameworkMock;
using FirebirdSql.Data.FirebirdClient;

namespace EntityFramework.Firebird
{
    public class FirebirdContext<TContext> where TContext : DbContext
    {
        private readonly string connectionString;
        private readonly DbContextMock<TContext> mock;
        /// <summary>
        /// Each table's rows are read once per context and kept here. EF6 instead runs a new query
        /// each time a set is enumerated, so rows written elsewhere after the first read are not
        /// seen here.
        /// </summary>
        private readonly Dictionary<Type, IList> rows = new Dictionary<Type, IList>();
        private readonly Dictionary<Type, IEnumerable> sets = new Dictionary<Type, IEnumerable>();
        private readonly Dictionary<object, object[]> loaded = new Dictionary<object, object[]>();

        private FirebirdContext(string connectionString)
        {
            this.connectionString = connectionString;
            mock = new DbContextMock<TContext>(connectionString);
            foreach (var set in typeof(TContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
            {
                GetType().GetMethod(nameof(SetUp), BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(set.PropertyType.GetGenericArguments()[0]).Invoke(this, new object[] { set });
            }
            mock.Setup(x => x.SaveChanges()).Returns(() => Save());
        }

        public static TContext Create(string connectionString)
        {
            return new FirebirdContext<TContext>(connectionString).mock.Object;
        }

        private void SetUp<TEntity>(PropertyInfo set) where TEntity : class
        {
            var lazy = new Lazy<DbSet<TEntity>>(() =>
            {
                var mockSet = new DbSetMock<TEntity>(Rows(typeof(TEntity)).Cast<TEntity>());
                var dbSet = mockSet.Object;
                mockSet.As<IQueryable<TEntity>>().Setup(x => x.Provider).Returns(new NullSemanticsQuery<TEntity>(((IQueryable)dbSet).Expression));
                sets[typeof(TEntity)] = dbSet;
                return dbSet;
            });
            var context = Expression.Parameter(typeof(TContext), "x");
            var selector = Expression.Lambda<Func<TContext, DbSet<TEntity>>>(Expression.Property(context, set), context);
            mock.Setup(selector).Returns(() => lazy.Value);
        }

        /// <summary>
        /// A type without [Table] makes this throw, whereas EF6 would take a table name from the
        /// class name by convention.
        /// </summary>
        private static string Table(Type type) => type.GetCustomAttribute<TableAttribute>().Name;

        /// <summary>
        /// Column names here are the property names. A [Column] name, which EF6 would use, is
        /// ignored, and so is [NotMapped].
        /// </summary>
        private static List<PropertyInfo> Columns(Type type) => type.GetProperties().Where(p => !p.GetMethod.IsVirtual).ToList();

        private static List<PropertyInfo> Keys(Type type) => Columns(type).Where(p => p.IsDefined(typeof(KeyAttribute))).ToList();

        /// <summary>
        /// The rows of the entity's table, read once; navigations are filled from the rows of their tables.
        /// </summary>
        private IList Rows(Type type)
        {
            if (rows.TryGetValue(type, out IList list))
            {
                return list;
            }

            list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            rows[type] = list;
            var columns = Columns(type);
            using (var connection = Open())
            using (var command = new FbCommand("SELECT * FROM " + Table(type), connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    object row = Activator.CreateInstance(type);
                    foreach (var column in columns)
                    {
                        object value = reader[column.Name];
                        column.SetValue(row, value == DBNull.Value ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType));
                    }
                    list.Add(row);
                    loaded[row] = columns.Select(c => c.GetValue(row)).ToArray();
                }
            }
            foreach (object row in list)
            {
                // Every navigation of every row is filled as soon as its table is read, and
                // filling it reads the related tables too. EF6 instead loads navigations lazily or
                // through Include.
                Join(row);
            }
            return list;
        }

        /// <summary>
        /// A reference by its [ForeignKey], else one that shares the key; a collection of the rows that hold
        /// the key, else the rows named in the join table {TABLE}_{NAVIGATION}.
        /// </summary>
        private void Join(object row)
        {
            Type type = row.GetType();
            foreach (var navigation in type.GetProperties().Where(p => p.GetMethod.IsVirtual))
            {
                if (navigation.PropertyType.IsGenericType)
                {
                    Type itemType = navigation.PropertyType.GetGenericArguments()[0];
                    var key = Keys(type)[0];
                    var items = Rows(itemType).Cast<object>();
                    var itemKey = itemType.GetProperty(key.Name);
                    if (itemKey != null)
                    {
                        items = items.Where(i => Equals(itemKey.GetValue(i), key.GetValue(row)));
                    }
                    else
                    {
                        var otherKey = Keys(itemType)[0];
                        var ids = JoinTable(Table(type) + "_" + navigation.Name, key.Name, key.GetValue(row), otherKey.Name);
                        items = items.Where(i => ids.Contains(otherKey.GetValue(i)));
                    }
                    var collection = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                    foreach (object item in items)
                    {
                        collection.Add(item);
                    }
                    navigation.SetValue(row, collection);
                }
                else
                {
                    var foreignKey = navigation.GetCustomAttribute<ForeignKeyAttribute>();
                    var from = foreignKey == null ? Keys(type)[0] : type.GetProperty(foreignKey.Name);
                    var to = Keys(navigation.PropertyType)[0];
                    object value = from.GetValue(row);
                    navigation.SetValue(row, value == null ? null : Rows(navigation.PropertyType).Cast<object>().FirstOrDefault(r => Equals(to.GetValue(r), value)));
                }
            }
        }

        private List<object> JoinTable(string table, string column, object value, string otherColumn)
        {
            var ids = new List<object>();
            using (var connection = Open())
            using (var command = new FbCommand($"SELECT {otherColumn} FROM {table} WHERE {column} = @value", connection))
            {
                command.Parameters.AddWithValue("value", value);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ids.Add(reader.GetValue(0));
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// Inserts the rows added to the sets and updates, by key, the loaded rows whose columns changed.
        /// </summary>
        private int Save()
        {
            int count = 0;
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var (type, list) in rows)
                {
                    var columns = Columns(type);
                    var current = sets.TryGetValue(type, out IEnumerable set) ? set.Cast<object>() : Enumerable.Empty<object>();
                    // Only INSERT and UPDATE are issued. A row removed from its set is still among
                    // the kept rows and stays in the table, whereas EF6's SaveChanges would delete
                    // it.
                    foreach (object row in list.Cast<object>().Union(current).ToList())
                    {
                        object[] values = columns.Select(c => c.GetValue(row)).ToArray();
                        string sql;
                        if (!loaded.TryGetValue(row, out object[] old))
                        {
                            sql = $"INSERT INTO {Table(type)} ({string.Join(", ", columns.Select(c => c.Name))}) VALUES ({string.Join(", ", columns.Select(c => "@" + c.Name))})";
                        }
                        else if (!values.SequenceEqual(old))
                        {
                            sql = $"UPDATE {Table(type)} SET {string.Join(", ", columns.Select(c => c.Name + " = @" + c.Name))} WHERE {string.Join(" AND ", Keys(type).Select(k => k.Name + " = @key_" + k.Name))}";
                        }
                        else
                        {
                            continue;
                        }

                        using (var command = new FbCommand(sql, connection, transaction))
                        {
                            for (int i = 0; i < columns.Count; ++i)
                            {
                                command.Parameters.AddWithValue(columns[i].Name, values[i] ?? DBNull.Value);
                            }
                            foreach (var key in old == null ? new List<PropertyInfo>() : Keys(type))
                            {
                                command.Parameters.AddWithValue("key_" + key.Name, old[columns.IndexOf(key)]);
                            }
                            count += command.ExecuteNonQuery();
                        }
                        loaded[row] = values;
                    }
                }
                transaction.Commit();
            }
            return count;
        }

        private FbConnection Open()
        {
            var connection = new FbConnection(connectionString);
            connection.Open();
            return connection;
        }
    }
}
