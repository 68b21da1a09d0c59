/*
 * Declares running raw SQL with Firebird parameters against a DbContext type and mapping the rows
 * to T.
 */
using System.Collections.Generic;
using System.Data.Entity;
using FirebirdSql.Data.FirebirdClient;

namespace RenmeraAPI.Providers.Database
{
    public interface IRawSqlRunner<TContext> where TContext : DbContext
    {
        List<T> SqlQuery<T>(string sql, params FbParameter[] parameters);
    }
}
