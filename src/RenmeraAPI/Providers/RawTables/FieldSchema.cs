/*
 * Describes one column of a raw table, as GetTableSchema builds it from an entity property.
 */
using System;

namespace RenmeraAPI.Providers.RawTables
{
    public class FieldSchema
    {
        public string Name { get; set; }
        public Type Type { get; set; }
        public int? Size { get; set; }
        public bool PrimaryKey { get; set; }
    }
}
