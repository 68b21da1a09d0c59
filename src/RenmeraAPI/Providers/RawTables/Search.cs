using System;
using System.Linq;
using System.Linq.Expressions;

namespace RenmeraAPI.Providers.RawTables
{
    public static class Search
    {
        public enum TermType
        {
            And,
            Or,
            Predicate,
            Parameter
        }

        public enum OperatorType
        {
            Equal,
            StartsWithIgnoreCase
        }

        /// <summary>
        /// The term as a condition on item: And/Or fold their terms onto True/False, the last term outermost;
        /// a string column is compared upper-cased to the upper-cased value, any other column to the value
        /// converted to its type.
        /// </summary>
        public static Expression CreateSearchLambda(SearchTerm term, Type tableType, ParameterExpression item)
        {
            if (term.PredicateType == TermType.And || term.PredicateType == TermType.Or)
            {
                bool and = term.PredicateType == TermType.And;
                return term.Terms.Aggregate((Expression)Expression.Constant(and), (all, t) => and
                    ? Expression.And(CreateSearchLambda(t, tableType, item), all)
                    : Expression.Or(CreateSearchLambda(t, tableType, item), all));
            }
            Expression column = Expression.Property(item, term.Parameter);
            if (column.Type != typeof(string))
            {
                return Expression.Equal(column, Expression.Call(typeof(Search), nameof(Convert), new[] { column.Type }, Expression.Constant(term.Value)));
            }
            column = Expression.Call(column, "ToUpper", null);
            Expression value = Expression.Constant(term.Value.ToUpper());
            return term.Operator == OperatorType.Equal
                ? Expression.Equal(column, value)
                : Expression.Call(column, "StartsWith", null, value);
        }

        private static T Convert<T>(string value)
        {
            return (T)System.Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}
