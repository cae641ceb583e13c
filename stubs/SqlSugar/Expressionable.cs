// Stands in for SqlSugar's Expressionable: a filter built up from parts joined by OR or AND, then handed to
// Where as one lambda.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// An empty builder gives "always true"; the first part added replaces it, each later one is joined to the
    /// filter so far with || (Or, OrIF) or &amp;&amp; (AndIF).
    /// </summary>
    public class Expressionable<T> where T : class, new()
    {
        private LambdaExpression current;

        public Expressionable<T> Or(Expression<Func<T, bool>> exp)
        {
            current = ExpressionJoin.Join(current, exp, ExpressionType.OrElse);
            return this;
        }

        public Expressionable<T> OrIF(bool isOr, Expression<Func<T, bool>> exp)
        {
            return isOr ? Or(exp) : this;
        }

        public Expressionable<T> AndIF(bool isAnd, Expression<Func<T, bool>> exp)
        {
            if (isAnd)
            {
                current = ExpressionJoin.Join(current, exp, ExpressionType.AndAlso);
            }
            return this;
        }

        public Expression<Func<T, bool>> ToExpression()
        {
            return (Expression<Func<T, bool>>)current ?? (it => true);
        }
    }

    public class Expressionable<T, T2> where T : class, new() where T2 : class, new()
    {
        private LambdaExpression current;

        public Expressionable<T, T2> OrIF(bool isOr, Expression<Func<T, T2, bool>> exp)
        {
            if (isOr)
            {
                current = ExpressionJoin.Join(current, exp, ExpressionType.OrElse);
            }
            return this;
        }

        public Expression<Func<T, T2, bool>> ToExpression()
        {
            return (Expression<Func<T, T2, bool>>)current ?? ((it, it2) => true);
        }
    }

    internal static class ExpressionJoin
    {
        /// <summary>
        /// left joined with right (right's parameters taken over by left's); right alone when left is null.
        /// </summary>
        public static LambdaExpression Join(LambdaExpression left, LambdaExpression right, ExpressionType how)
        {
            if (left == null)
            {
                return right;
            }
            Expression body = right.Body;
            for (int i = 0; i < right.Parameters.Count; i++)
            {
                body = ExpressionTools.Replace(body, right.Parameters[i], left.Parameters[i]);
            }
            return Expression.Lambda(left.Type, Expression.MakeBinary(how, left.Body, body), left.Parameters);
        }
    }
}
