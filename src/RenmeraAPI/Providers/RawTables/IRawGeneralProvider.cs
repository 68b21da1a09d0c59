/*
 * Reads the tables of either database by name: listing them, describing their columns, and
 * fetching rows by key or by search term.
 */
using System.Collections.Generic;

namespace RenmeraAPI.Providers.RawTables
{
    public interface IRawGeneralProvider
    {
        string[] GetDatabaseTables(UseDB db);
        List<FieldSchema> GetTableSchema(UseDB db, string tableName);
        object GetFromTableByID(UseDB db, string tableName, string id);
        List<object> SearchTable(UseDB db, string tableName, string search);
    }
}
