using System.Collections.Generic;

namespace RenmeraAPI.Providers.RawTables
{
    /// <summary>
    /// A search over a table: an And/Or of Terms, or a predicate comparing the column Parameter to Value.
    /// </summary>
    public class SearchTerm
    {
        public Search.TermType PredicateType { get; set; }
        public List<SearchTerm> Terms { get; set; }
        public string Parameter { get; set; }
        public string Value { get; set; }
        public Search.OperatorType Operator { get; set; }
    }
}
