// Stands in for SqlSugar's expression translation. Instead of turning lambdas into SQL, the stand-in runs them
// in C# over the rows it reads: captured values are worked out once, string Contains/StartsWith/EndsWith act
// like SQLite's LIKE (ASCII letters in any case, NULL never matches), and the plain "column == value" and
// "list.Contains(column)" parts of a filter also go into the SELECT so that fewer rows are read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    /// <summary>
    /// One condition put into the SQL of a read: column = value, or column IN (values).
    /// </summary>
    internal class SqlCondition
    {
        public string Column;
        public List<object> Values;
    }

    internal static class ExpressionTools
    {
        private const int MaxInValues = 500;

        /// <summary>
        /// The lambda with its captured parts replaced by their values and string matches made LIKE-style.
        /// </summary>
        public static LambdaExpression Prepare(LambdaExpression lambda)
        {
            Expression body = new StringCallRewriter().Visit(Evaluate(lambda.Body));
            return Expression.Lambda(body, lambda.Parameters);
        }

        /// <summary>
        /// Compiles a lambda over n parameters into a function of one row holding the n values.
        /// </summary>
        public static Func<object[], TResult> CompileRow<TResult>(LambdaExpression lambda)
        {
            ParameterExpression row = Expression.Parameter(typeof(object[]), "row");
            Expression body = lambda.Body;
            for (int i = 0; i < lambda.Parameters.Count; i++)
            {
                ParameterExpression p = lambda.Parameters[i];
                body = Replace(body, p, Expression.Convert(Expression.ArrayIndex(row, Expression.Constant(i)), p.Type));
            }
            if (body.Type != typeof(TResult))
            {
                body = Expression.Convert(body, typeof(TResult));
            }
            return Expression.Lambda<Func<object[], TResult>>(body, row).Compile();
        }

        /// <summary>
        /// A filter for rows from a prepared lambda: a row on which it fails (a NULL column parsed as a date) does
        /// not pass, as NULL comparisons do not in SQL.
        /// </summary>
        public static Func<object[], bool> CompileFilter(LambdaExpression prepared)
        {
            Func<object[], bool> f = CompileRow<bool>(prepared);
            return row =>
            {
                try
                {
                    return f(row);
                }
                catch (Exception e) when (e is NullReferenceException || e is FormatException || e is InvalidCastException
                                          || e is ArgumentNullException || e is OverflowException)
                {
                    return false;
                }
            };
        }

        public static Expression Replace(Expression body, ParameterExpression from, Expression to)
        {
            return new ParameterReplacer(from, to).Visit(body);
        }

        /// <summary>
        /// The column a selector names: it =&gt; it.col (a conversion to object around it is allowed).
        /// </summary>
        public static PropertyInfo Member(LambdaExpression lambda)
        {
            Expression body = StripConvert(lambda.Body);
            var member = body as MemberExpression;
            if (member == null || !(member.Member is PropertyInfo))
            {
                throw new NotSupportedException("Not a column selector: " + lambda);
            }
            return (PropertyInfo)member.Member;
        }

        /// <summary>
        /// The columns an anonymous-type selector names: it =&gt; new { it.a, b = it.b }.
        /// </summary>
        public static List<string> Members(LambdaExpression lambda)
        {
            var created = StripConvert(lambda.Body) as NewExpression;
            if (created == null)
            {
                return new List<string> { Member(lambda).Name };
            }
            return created.Arguments.Select(a => StripConvert(a)).OfType<MemberExpression>().Select(m => m.Member.Name).ToList();
        }

        public static Expression StripConvert(Expression e)
        {
            while (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked || e.NodeType == ExpressionType.Quote)
            {
                e = ((UnaryExpression)e).Operand;
            }
            return e;
        }

        /// <summary>
        /// The parts of a prepared filter that SQL can do exactly: "p.col == value" (value not null) and
        /// "values.Contains(p.col)", joined by &amp;&amp; at the top; string and integer columns only (string
        /// columns only for a table whose missing rows are filled with defaults).
        /// </summary>
        public static void CollectConditions(Expression body, ParameterExpression p, EntityInfo info, List<SqlCondition> into, bool stringsOnly)
        {
            if (body.NodeType == ExpressionType.AndAlso)
            {
                var and = (BinaryExpression)body;
                CollectConditions(and.Left, p, info, into, stringsOnly);
                CollectConditions(and.Right, p, info, into, stringsOnly);
                return;
            }
            if (body.NodeType == ExpressionType.Equal)
            {
                var eq = (BinaryExpression)body;
                EntityColumn column = Column(eq.Left, p, info, stringsOnly) ?? Column(eq.Right, p, info, stringsOnly);
                object value;
                if (column != null && (Constant(eq.Right, out value) || Constant(eq.Left, out value)) && Pushable(value))
                {
                    into.Add(new SqlCondition { Column = column.Name, Values = new List<object> { value } });
                }
                return;
            }
            var call = body as MethodCallExpression;
            if (call != null && call.Method.Name == "Contains")
            {
                Expression source = call.Object ?? (call.Arguments.Count == 2 ? call.Arguments[0] : null);
                Expression item = call.Object != null ? (call.Arguments.Count == 1 ? call.Arguments[0] : null) : (call.Arguments.Count == 2 ? call.Arguments[1] : null);
                object values;
                if (source == null || item == null || !Constant(source, out values) || values is string || !(values is IEnumerable))
                {
                    return;
                }
                EntityColumn column = Column(item, p, info, stringsOnly);
                List<object> list = ((IEnumerable)values).Cast<object>().ToList();
                if (column != null && list.Count <= MaxInValues && list.All(Pushable))
                {
                    into.Add(new SqlCondition { Column = column.Name, Values = list });
                }
            }
        }

        /// <summary>
        /// The SQL WHERE text (with parameters) of a list of conditions; empty when there are none.
        /// </summary>
        public static string Where(List<SqlCondition> conditions, List<SugarParameter> parameters)
        {
            var parts = new List<string>();
            foreach (SqlCondition c in conditions)
            {
                var names = new List<string>();
                foreach (object v in c.Values)
                {
                    string name = "@w" + parameters.Count;
                    parameters.Add(new SugarParameter(name, v));
                    names.Add(name);
                }
                parts.Add(names.Count == 1 ? Sql.Name(c.Column) + " = " + names[0] : Sql.Name(c.Column) + " IN (" + string.Join(", ", names) + ")");
            }
            return parts.Count == 0 ? "" : " WHERE " + string.Join(" AND ", parts);
        }

        private static bool Pushable(object value)
        {
            return value is string || value is int || value is long || value is short;
        }

        private static EntityColumn Column(Expression e, ParameterExpression p, EntityInfo info, bool stringsOnly)
        {
            var member = StripConvert(e) as MemberExpression;
            if (member == null || member.Expression != p || !(member.Member is PropertyInfo))
            {
                return null;
            }
            // A conversion around the column is taken only when it keeps the value (to object, to the
            // nullable type, between integer types).
            if (e != member && e.Type != typeof(object) && Nullable.GetUnderlyingType(e.Type) != member.Type && !(IsInteger(e.Type) && IsInteger(member.Type)))
            {
                return null;
            }
            EntityColumn column = info.FindByProperty(member.Member.Name);
            if (column == null)
            {
                return null;
            }
            Type t = column.ValueType;
            return t == typeof(string) || (!stringsOnly && (t == typeof(int) || t == typeof(long) || t == typeof(short))) ? column : null;
        }

        private static bool IsInteger(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t == typeof(int) || t == typeof(long) || t == typeof(short);
        }

        private static bool Constant(Expression e, out object value)
        {
            var c = StripConvert(e) as ConstantExpression;
            value = c != null ? c.Value : null;
            return c != null;
        }

        /// <summary>
        /// Replaces each largest part of the expression that uses no lambda parameter by its value.
        /// </summary>
        private static Expression Evaluate(Expression e)
        {
            var nominator = new Nominator();
            nominator.Visit(e);
            return new Evaluator(nominator.Candidates).Visit(e);
        }

        private class Nominator : ExpressionVisitor
        {
            public readonly HashSet<Expression> Candidates = new HashSet<Expression>();
            private bool blocked;

            public override Expression Visit(Expression node)
            {
                if (node == null)
                {
                    return null;
                }
                bool saved = blocked;
                blocked = false;
                base.Visit(node);
                if (!blocked)
                {
                    if (node.NodeType == ExpressionType.Parameter || node.NodeType == ExpressionType.Lambda || node.NodeType == ExpressionType.Quote)
                    {
                        blocked = true;
                    }
                    else
                    {
                        Candidates.Add(node);
                    }
                }
                blocked |= saved;
                return node;
            }
        }

        private class Evaluator : ExpressionVisitor
        {
            private readonly HashSet<Expression> candidates;

            public Evaluator(HashSet<Expression> candidates)
            {
                this.candidates = candidates;
            }

            public override Expression Visit(Expression node)
            {
                if (node == null)
                {
                    return null;
                }
                if (candidates.Contains(node))
                {
                    return node.NodeType == ExpressionType.Constant ? node : Expression.Constant(Value(node), node.Type);
                }
                return base.Visit(node);
            }

            private static object Value(Expression node)
            {
                // Captured variables (a field of a closure or of an object) are read without compiling.
                var member = node as MemberExpression;
                if (member != null)
                {
                    object target = member.Expression == null ? null : Value(member.Expression);
                    var field = member.Member as FieldInfo;
                    if (field != null)
                    {
                        return field.GetValue(target);
                    }
                    var property = member.Member as PropertyInfo;
                    if (property != null && (target != null || property.GetGetMethod(true).IsStatic))
                    {
                        return property.GetValue(target, null);
                    }
                }
                var constant = node as ConstantExpression;
                if (constant != null)
                {
                    return constant.Value;
                }
                return Expression.Lambda<Func<object>>(Expression.Convert(node, typeof(object))).Compile()();
            }
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression from;
            private readonly Expression to;

            public ParameterReplacer(ParameterExpression from, Expression to)
            {
                this.from = from;
                this.to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == from ? to : node;
            }
        }

        /// <summary>
        /// text.Contains/StartsWith/EndsWith(value) become SqlFunc's LIKE-style forms; text.Equals(value)
        /// becomes string.Equals(text, value), which a NULL column does not break.
        /// </summary>
        private class StringCallRewriter : ExpressionVisitor
        {
            private static readonly MethodInfo equals = typeof(string).GetMethod("Equals", new[] { typeof(string), typeof(string) });

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                node = (MethodCallExpression)base.VisitMethodCall(node);
                if (node.Object == null || node.Object.Type != typeof(string) || node.Arguments.Count != 1 || node.Arguments[0].Type != typeof(string))
                {
                    return node;
                }
                switch (node.Method.Name)
                {
                    case "Contains":
                    case "StartsWith":
                    case "EndsWith":
                        return Expression.Call(typeof(SqlFunc).GetMethod(node.Method.Name), node.Object, node.Arguments[0]);
                    case "Equals":
                        return Expression.Call(equals, node.Object, node.Arguments[0]);
                }
                return node;
            }
        }
    }
}
