using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using EF6Model.Superplus;
using Xunit;
using RenmeraAPI.Providers.RawTables;

namespace UnitTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the shared term and lambdaString fields never
    /// carry over between tests.
    /// </summary>
    public class SearchTests
    {
        private readonly Type tableType;
        private readonly ParameterExpression item;
        private SearchTerm term;
        private string lambdaString;

        public SearchTests()
        {
            tableType = typeof(PATIENT);
            // The parameter name "item" appears in every expected string, so renaming it breaks
            // all the assertions.
            item = Expression.Parameter(tableType, "item");
        }

        [Fact]
        public void TestSearchAnd()
        {
            // Create and AND search item.
            term = new SearchTerm
            {
                PredicateType = Search.TermType.And,
                Terms = new List<SearchTerm>()
            };

            // Add the family name predicate to the AND search.
            term.Terms.Add(new SearchTerm
            {
                PredicateType = Search.TermType.Predicate,
                Parameter = "FAMILY_NAME",
                Value = "TestFamily",
                Operator = Search.OperatorType.StartsWithIgnoreCase
            });

            // Add the given name predicate to the AND search.
            term.Terms.Add(new SearchTerm 
            {
                PredicateType = Search.TermType.Predicate,
                Parameter = "GIVEN_NAME",
                Value = "TestGiven",
                Operator = Search.OperatorType.StartsWithIgnoreCase
            });

            // Children are folded in reverse order of addition, each nested to the right, and the
            // chain ends in a True seed. Values are upper-cased to match the ToUpper on the
            // column.
            lambdaString = "(item.GIVEN_NAME.ToUpper().StartsWith(\"TESTGIVEN\") And (item.FAMILY_NAME.ToUpper().StartsWith(\"TESTFAMILY\") And True))";

            var lambda = Search.CreateSearchLambda(term, tableType, item);

            // Lambda strings must be the same.
            Assert.Equal(lambdaString, lambda.ToString());

            // AND node type must be "And."
            Assert.Equal(ExpressionType.And, lambda.NodeType);
        }

        [Fact]
        public void TestSearchOr()
        {
            // Create an OR search item.
            term = new SearchTerm
            {
                PredicateType = Search.TermType.Or,
                Terms = new List<SearchTerm>()
            };

            // Add the family name predicate to the OR search.
            term.Terms.Add(new SearchTerm
            {
                PredicateType = Search.TermType.Predicate,
                Parameter = "FAMILY_NAME",
                Value = "TestFamily",
                Operator = Search.OperatorType.StartsWithIgnoreCase
            });

            // Add the given name predicate to the OR search.
            term.Terms.Add(new SearchTerm 
            {
                PredicateType = Search.TermType.Predicate,
                Parameter = "GIVEN_NAME",
                Value = "TestGiven",
                Operator = Search.OperatorType.StartsWithIgnoreCase
            });

            // Or folds the same way but ends in False, which leaves the result unchanged.
            lambdaString = "(item.GIVEN_NAME.ToUpper().StartsWith(\"TESTGIVEN\") Or (item.FAMILY_NAME.ToUpper().StartsWith(\"TESTFAMILY\") Or False))";

            var lambda = Search.CreateSearchLambda(term, tableType, item);

            // Lambda strings must be the same.
            Assert.Equal(lambdaString, lambda.ToString());

            // OR node type must be "Or."
            Assert.Equal(ExpressionType.Or, lambda.NodeType);

        }

        [Fact]
        public void TestSearchSingleParam()
        {
            // Create a single predicate search item.
            term = new SearchTerm
            {
                PredicateType = Search.TermType.Predicate,
                Parameter = "FAMILY_NAME",
                Value = "TestFamily",
                Operator = Search.OperatorType.Equal
            };

            // A single predicate comes back bare, with no And/Or wrapper or seed. Both sides are
            // upper-cased even for Equal.
            lambdaString = "(item.FAMILY_NAME.ToUpper() == \"TESTFAMILY\")";

            var lambda = Search.CreateSearchLambda(term, tableType, item);

            // Lambda strings must be the same.
            Assert.Equal(lambdaString, lambda.ToString());

            // Node type must be "Equal."
            Assert.Equal(ExpressionType.Equal, lambda.NodeType);

        }

        [Fact]
        public void TestSearchMultiOr()
        {
            // Create an OR search item.
            term = new SearchTerm
            {
                PredicateType = Search.TermType.Or,
                Terms = new List<SearchTerm>()
            };

            // Add the family name predicate to the OR search.
            term.Terms.Add(new SearchTerm
            {
                PredicateType = Search.TermType.Predicate,
                Parameter = "FAMILY_NAME",
                Value = "TestFamily",
                Operator = Search.OperatorType.StartsWithIgnoreCase
            });

            // Add the given name predicate to the OR search.
            term.Terms.Add(new SearchTerm 
            {
                PredicateType = Search.TermType.Predicate,
                Parameter = "GIVEN_NAME",
                Value = "TestGiven",
                Operator = Search.OperatorType.StartsWithIgnoreCase
            });

            // Add the ID to the OR search.
            term.Terms.Add(new SearchTerm 
            {
                PredicateType = Search.TermType.Predicate,
                Parameter = "PATIENT_ID",
                Value = "123",
                Operator = Search.OperatorType.Equal
            });

            // With three terms, the last one added (PATIENT_ID) comes first. Its value is wrapped
            // in Convert and is not upper-cased, unlike the name columns.
            lambdaString = "((item.PATIENT_ID == Convert(\"123\")) Or (item.GIVEN_NAME.ToUpper().StartsWith(\"TESTGIVEN\") Or (item.FAMILY_NAME.ToUpper().StartsWith(\"TESTFAMILY\") Or False)))";

            var lambda = Search.CreateSearchLambda(term, tableType, item);

            // Lambda strings must be the same.
            Assert.Equal(lambdaString, lambda.ToString());

            // OR node type must be "Or."
            Assert.Equal(ExpressionType.Or, lambda.NodeType);
        }
    }

}
