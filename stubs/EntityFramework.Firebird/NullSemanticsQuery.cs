// Part of the stand-in for the EF6 Firebird provider (EntityFramework.Firebird), which is not served here: LINQ over
// a table's rows in memory, with SQL's NULL semantics for a method called on NULL text. In SQL, TRIM(NULL) and
// UPPER(NULL) are NULL and NULL STARTING WITH 'A' matches nothing; LINQ to Objects would throw instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace EntityFramework.Firebird
{
    public class NullSemanticsQuery<T> : ExpressionVisitor, IOrderedQueryable<T>, IQueryProvider
    {
        private readonly EnumerableQuery<T> query;

        public NullSemanticsQuery(Expression expression)
        {
            Expression = expression;
            query = new EnumerableQuery<T>(Visit(expression));
        }

        public Type ElementType => typeof(T);
        public Expression Expression { get; }
        public IQueryProvider Provider => this;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)query).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IQueryable CreateQuery(Expression expression)
        {
            return (IQueryable)Activator.CreateInstance(typeof(NullSemanticsQuery<>).MakeGenericType(expression.Type.GetGenericArguments()[0]), expression);
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new NullSemanticsQuery<TElement>(expression);

        public object Execute(Expression expression) => ((IQueryProvider)query).Execute(Visit(expression));

        public TResult Execute<TResult>(Expression expression) => ((IQueryProvider)query).Execute<TResult>(Visit(expression));

        /// <summary>
        /// A method called on text that is not a constant gives its type's default (null, or false) when the text is null.
        /// </summary>
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            var call = (MethodCallExpression)base.VisitMethodCall(node);
            return call.Object == null || call.Object.Type != typeof(string) || call.Object is ConstantExpression
                ? call
                : Expression.Condition(Expression.Equal(call.Object, Expression.Constant(null, typeof(string))), Expression.Default(call.Type), call);
        }
    }
}
