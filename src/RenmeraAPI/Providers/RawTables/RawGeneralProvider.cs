/*
 * Finds tables of the Superplus or Clinplus contexts by reflection, matching the name
 * case-insensitively against each DbSet entity's Table attribute. Key lookups and searches build a
 * predicate as an expression tree over the entity type and pass it to Queryable.Where on the set,
 * so the context's provider translates the filter. Failures while building or running these
 * queries are logged and rethrown as RawTableException with the cause inside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using EF6Model.Clinplus;
using EF6Model.Superplus;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace RenmeraAPI.Providers.RawTables
{
    /// <summary>
    /// Tables of either database as the model declares them: a table is a context's DbSet property named by its
    /// entity's [Table], its columns the entity's non-virtual properties in declared order.
    /// </summary>
    public class RawGeneralProvider : IRawGeneralProvider
    {
        private readonly SuperplusDB superplus;
        private readonly ClinplusDB clinplus;
        private readonly ILogger<RawGeneralProvider> logger;

        public RawGeneralProvider(SuperplusDB superplus, ClinplusDB clinplus, ILogger<RawGeneralProvider> logger)
        {
            this.superplus = superplus;
            this.clinplus = clinplus;
            this.logger = logger;
        }

        public string[] GetDatabaseTables(UseDB db)
        {
            // Names are sorted ordinally, so upper-case names come before lower-case ones.
            return Sets(db).Select(TableName).OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        public List<FieldSchema> GetTableSchema(UseDB db, string tableName)
        {
            // Size is set only for properties with StringLength and is null for all others.
            return Columns(Table(db, tableName)).Select(p => new FieldSchema
            {
                Name = p.Name,
                Type = p.PropertyType,
                Size = p.GetCustomAttribute<StringLengthAttribute>()?.MaximumLength,
                PrimaryKey = p.IsDefined(typeof(KeyAttribute))
            }).ToList();
        }

        /// <summary>
        /// The row whose key (the first by column order) equals id converted to the key's type, or null.
        /// </summary>
        public object GetFromTableByID(UseDB db, string tableName, string id)
        {
            PropertyInfo set = Table(db, tableName);
            try
            {
                // First throws when no property has Key; the catch below wraps that exception.
                PropertyInfo key = Columns(set).Where(p => p.IsDefined(typeof(KeyAttribute)))
                    .OrderBy(p => p.GetCustomAttribute<ColumnAttribute>()?.Order ?? 0).First();
                // The id string is converted to the key's underlying type, e.g. "42" to 42 for an
                // int? key. The constant is then typed as the property's own type so that
                // Expression.Equal gets two operands of the same type.
                object value = Convert.ChangeType(id, Nullable.GetUnderlyingType(key.PropertyType) ?? key.PropertyType);
                return Where(db, set, item => Expression.Equal(Expression.Property(item, key), Expression.Constant(value, key.PropertyType))).FirstOrDefault();
            }
            catch (Exception e)
            {
                throw Fail("Failed generating query, see InnerException for details", e);
            }
        }

        /// <summary>
        /// The rows of a table that match a search term given as base64 or plain JSON.
        /// </summary>
        public List<object> SearchTable(UseDB db, string tableName, string search)
        {
            // Parsing and the table lookup run outside the try; parsing wraps its own errors, and
            // the lookup throws RawTableException itself.
            SearchTerm term = ParseInputString(search);
            PropertyInfo set = Table(db, tableName);
            try
            {
                // Where also materializes the rows, so errors the provider raises while
                // translating or running the query are caught here as well.
                return Where(db, set, item => Search.CreateSearchLambda(term, item.Type, item));
            }
            catch (Exception e)
            {
                throw Fail("Failed generating query, see InnerException for details", e);
            }
        }

        public SearchTerm ParseInputString(string input)
        {
            try
            {
                byte[] bytes = new byte[input.Length];
                // A buffer of input.Length bytes is always large enough, because base64 decodes to
                // fewer bytes than characters. Input that is not valid base64 is taken as JSON
                // text.
                string json = Convert.TryFromBase64String(input, bytes, out int length) ? Encoding.UTF8.GetString(bytes, 0, length) : input;
                return JsonConvert.DeserializeObject<SearchTerm>(json);
            }
            catch (Exception e)
            {
                throw Fail("Failed to parse search query, see InnerException for details", e);
            }
        }

        private RawTableException Fail(string message, Exception e)
        {
            logger.LogError(e, message);
            return new RawTableException(message, e);
        }

        private List<object> Where(UseDB db, PropertyInfo set, Func<ParameterExpression, Expression> condition)
        {
            // The DbSet property is read from the context instance that matches db; from here on
            // the set is handled as an untyped IQueryable.
            var rows = (IQueryable)set.GetValue(db == UseDB.Superplus ? superplus : clinplus);
            ParameterExpression item = Expression.Parameter(rows.ElementType, "item");
            LambdaExpression predicate = Expression.Lambda(condition(item), item);
            // Builds a call to Queryable.Where<T> with the quoted lambda, the same tree a typed
            // query would produce, and lets the set's provider create and run the query, returning
            // the rows as objects.
            return rows.Provider.CreateQuery(Expression.Call(typeof(Queryable), nameof(Queryable.Where), new[] { rows.ElementType },
                rows.Expression, Expression.Quote(predicate))).Cast<object>().ToList();
        }

        private static IEnumerable<PropertyInfo> Sets(UseDB db)
        {
            return (db == UseDB.Superplus ? typeof(SuperplusDB) : typeof(ClinplusDB)).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>));
        }

        private static string TableName(PropertyInfo set)
        {
            return set.PropertyType.GetGenericArguments()[0].GetCustomAttribute<TableAttribute>().Name;
        }

        private static PropertyInfo Table(UseDB db, string tableName)
        {
            // Matching ignores case, so "crs_ref_result" finds CRS_REF_RESULT.
            return Sets(db).FirstOrDefault(p => string.Equals(TableName(p), tableName, StringComparison.OrdinalIgnoreCase))
                ?? throw new RawTableException($"Table name {tableName} does not exist in database");
        }

        private static IEnumerable<PropertyInfo> Columns(PropertyInfo set)
        {
            // Only properties whose getter is not virtual count as columns.
            return set.PropertyType.GetGenericArguments()[0].GetProperties().Where(p => !p.GetMethod.IsVirtual);
        }
    }
}
