/*
 * Static tests that query rewrites use to decide whether a shape is allowed. They check whether
 * expressions call non-deterministic or aggregate functions, whether a query reads more than one
 * item or returns only scalar values, and whether a chain of table sources joins in a mergeable
 * way. The expression tests recurse through function arguments. The join tests walk table sources
 * in two directions: up through HasParent and GetParent, and along the join chain through
 * HasArguments, GetArguments and the join's right side.
 */
using System;
namespace DataProviders
{
    internal sealed class ExpressionAnalyzer
    {
        public static bool ContainsNonDeterministic(ExprList<ExprNode> a)
        {
            // Returns true at the first item that IsNonDeterministic accepts, and false for an
            // empty list; the finally block also disposes the enumerator on that early return.
            ExprEnumerator<ExprNode> enumerator = a.CreateEnumerator();
            bool result;
            try
            {
                while (enumerator.MoveNext())
                {
                    ExprNode node = enumerator.Current;
                    if (ExpressionAnalyzer.IsNonDeterministic(node))
                    {
                        bool result2 = true;
                        result = result2;
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Only function calls can be non-deterministic. A call whose name FunctionNames lists
        /// gives true at once; otherwise each argument is tested recursively. A listed call nested
        /// at any depth inside other calls therefore makes the whole call true. Literals, column
        /// references and all other non-call nodes give false.
        /// </summary>
        public static bool IsNonDeterministic(SqlExpr a)
        {
            bool result;
            if (a is FuncCall)
            {
                FuncCall call = (FuncCall)a;
                ExprList<SqlExpr> args = call.GetArgs();
                if (!FunctionNames.IsNonDeterministic(call.GetName()))
                {
                    ExprEnumerator<SqlExpr> enumerator = args.CreateEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            SqlExpr argument = enumerator.Current;
                            if (ExpressionAnalyzer.IsNonDeterministic(argument))
                            {
                                bool result2 = true;
                                result = result2;
                                return result;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                    result = false;
                    return result;
                }
                result = true;
                return result;
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Uses the same early exit as ContainsNonDeterministic, with IsAggregate as the test; an
        /// empty list gives false.
        /// </summary>
        public static bool ContainsAggregate(ExprList<ExprNode> a)
        {
            ExprEnumerator<ExprNode> enumerator = a.CreateEnumerator();
            bool result;
            try
            {
                while (enumerator.MoveNext())
                {
                    ExprNode node = enumerator.Current;
                    if (ExpressionAnalyzer.IsAggregate(node))
                    {
                        bool result2 = true;
                        result = result2;
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            result = false;
            return result;
        }
        /// <summary>
        /// A call whose own name is an aggregate gives true. For any other call the arguments are
        /// checked with IsNonDeterministic.
        /// </summary>
        public static bool IsAggregate(SqlExpr a)
        {
            bool result;
            if (a is FuncCall)
            {
                FuncCall call = (FuncCall)a;
                ExprList<SqlExpr> args = call.GetArgs();
                if (!FunctionNames.IsAggregate(call.GetName()))
                {
                    ExprEnumerator<SqlExpr> enumerator = args.CreateEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            SqlExpr argument = enumerator.Current;
                            if (ExpressionAnalyzer.IsNonDeterministic(argument))
                            {
                                bool result2 = true;
                                result = result2;
                                return result;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                    result = false;
                    return result;
                }
                result = true;
                return result;
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Only a QueryScope is counted, and only when it holds more than one item; every other
        /// QueryNode gives false.
        /// </summary>
        protected internal static bool HasMultipleSources(QueryNode a)
        {
            bool result;
            if (a is QueryScope)
            {
                QueryScope scope = (QueryScope)a;
                if (scope.GetItems().Size() > 1)
                {
                    bool result2 = true;
                    result = result2;
                    return result;
                }
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Decides from the select items alone, and only when the query has no filters. A SUM,
        /// COUNT or COUNT_BIG call, matched after NormalizeName and ignoring case, gives false at
        /// once. flag records an item that supports the answer and flag2 records one that rules it
        /// out; the result is true only if flag was set and flag2 never was. For example, a query
        /// with no primary item that selects a single variable gives true, and adding a plain
        /// column to that list makes it false.
        /// </summary>
        protected internal static bool IsScalarAggregateQuery(QueryNode a)
        {
            bool result;
            if (a.GetFilters().Size() > 0)
            {
                result = false;
            }
            else
            {
                bool flag = false;
                bool flag2 = false;
                ExprEnumerator<ExprNode> enumerator = a.GetSources().CreateEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ExprNode node = enumerator.Current;
                        if (node is FuncCall)
                        {
                            FuncCall call = (FuncCall)node;
                            string name = call.GetName();
                            if (KeywordValidator.EqualsIgnoreCase("SUM", KeywordValidator.NormalizeName(name)) || KeywordValidator.EqualsIgnoreCase("COUNT", KeywordValidator.NormalizeName(name)) || KeywordValidator.EqualsIgnoreCase("COUNT_BIG", KeywordValidator.NormalizeName(name)))
                            {
                                result = false;
                                return result;
                            }
                            // A listed call supports the answer only when its first argument is a
                            // literal; a call whose name is not listed changes neither flag.
                            if (FunctionNames.IsNonDeterministic(name))
                            {
                                ExprList<SqlExpr> args = call.GetArgs();
                                // A call with no arguments has no literal first argument.
                                if (args.Size() > 0 && args.Get(0) is Literal)
                                {
                                    flag = true;
                                }
                                else
                                {
                                    flag2 = true;
                                }
                            }
                        }
                        else if (node is VariableRef)
                        {
                            // A variable supports the answer only when the query has no primary
                            // item, or when that item is named NO_TABLE_QUERY_TABLE. With any
                            // other table the variable is skipped rather than ruling the query
                            // out.
                            if (!(a.GetPrimaryItem() != null && !KeywordValidator.EqualsIgnoreCase("NO_TABLE_QUERY_TABLE", ((CommandParameters)a).GetTableName())))
                            {
                                flag = true;
                            }
                        }
                        else
                        {
                            // Any node that is neither a call nor a variable rules the query out.
                            flag2 = true;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                result = (!flag2 && flag);
            }
            return result;
        }
        /// <summary>
        /// Walks the join chain to the right. A source with a parent gives true, a source with a
        /// join repeats the test on the join's right side, and a source with neither gives false. A
        /// lone table with no parent and no join is therefore false.
        /// </summary>
        protected internal static bool IsSingleTableReference(TableSource a)
        {
            bool result;
            if (a.HasParent())
            {
                result = true;
            }
            else if (a.HasArguments())
            {
                JoinNode join = a.GetArguments();
                bool flag = ExpressionAnalyzer.IsSingleTableReference(join.GetRight());
                result = flag;
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Checks the whole parent chain first, recursively, so one failing ancestor makes the
        /// result false. For a source with a join, the left side is the source itself; when the
        /// source has a parent, the left side is instead the last table reached by following right
        /// sides down from that parent. The right side is the top parent of the join's right table.
        /// The join passes when its condition is null or pairs columns of exactly those two tables,
        /// and when any join on the right side is of the same kind. The right side is then checked
        /// the same way.
        /// </summary>
        protected internal static bool IsJoinMergeable(TableSource a)
        {
            bool result;
            if (a.HasParent())
            {
                result = ExpressionAnalyzer.IsJoinMergeable(a.GetParent());
            }
            else
            {
                result = true;
            }
            if (result)
            {
                if (a.HasArguments())
                {
                    JoinNode join = a.GetArguments();
                    TableSource left = a;
                    if (a.HasParent())
                    {
                        left = ExpressionAnalyzer.GetLastJoined(a.GetParent());
                    }
                    TableSource right = ExpressionAnalyzer.GetTopParent(join.GetRight());
                    bool flag = ExpressionAnalyzer.IsJoinOnColumnsPair(join.GetCondition(), left, right) || null == join.GetCondition();
                    bool flag2 = right.HasArguments() ? join.GetKind() == right.GetArguments().GetKind() : true;
                    if (flag && flag2)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    if (result)
                    {
                        result = ExpressionAnalyzer.IsJoinMergeable(right);
                    }
                }
                else
                {
                    // A source without a join passes once its parents have passed.
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Needs a BinaryExpr that ConditionBuilder.IsEquiJoin accepts; the casts below rely on
        /// that test leaving two column references. Either operand order is accepted. The tables
        /// may match by display name against each column's table qualifier, or by schema name
        /// against each column's own table, and any one of the four matches gives true.
        /// </summary>
        protected internal static bool IsJoinOnColumnsPair(ValueExpr a, TableSource b, TableSource c)
        {
            bool result = false;
            if (a is BinaryExpr)
            {
                if (ConditionBuilder.IsEquiJoin(a))
                {
                    ColumnRef leftColumn = (ColumnRef)((BinaryExpr)a).GetLeft();
                    ColumnRef rightColumn = (ColumnRef)((BinaryExpr)a).GetRight();
                    bool flag = KeywordValidator.EqualsIgnoreCase(b.GetDisplayName(), leftColumn.GetTableQualifier()) && KeywordValidator.EqualsIgnoreCase(c.GetDisplayName(), rightColumn.GetTableQualifier());
                    bool flag2 = KeywordValidator.EqualsIgnoreCase(b.GetDisplayName(), rightColumn.GetTableQualifier()) && KeywordValidator.EqualsIgnoreCase(c.GetDisplayName(), leftColumn.GetTableQualifier());
                    bool flag3 = KeywordValidator.EqualsIgnoreCase(b.GetSchemaName(), leftColumn.GetTable().GetSchemaName()) && KeywordValidator.EqualsIgnoreCase(c.GetSchemaName(), rightColumn.GetTable().GetSchemaName());
                    bool flag4 = KeywordValidator.EqualsIgnoreCase(b.GetSchemaName(), rightColumn.GetTable().GetSchemaName()) && KeywordValidator.EqualsIgnoreCase(c.GetSchemaName(), leftColumn.GetTable().GetSchemaName());
                    if (flag || flag2 || flag3 || flag4)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// A null join ends the chain with true. Otherwise each condition along the chain must pass
        /// ConditionBuilder.IsEquiJoin before the join on its right table is checked; the join
        /// kinds themselves are not read here.
        /// </summary>
        protected internal static bool HasOnlyInnerJoins(JoinNode a)
        {
            bool result = true;
            if (a != null)
            {
                result = ConditionBuilder.IsEquiJoin(a.GetCondition());
                if (result)
                {
                    result = ExpressionAnalyzer.HasOnlyInnerJoins(a.GetRight().GetArguments());
                }
            }
            return result;
        }
        /// <summary>
        /// Follows right sides down the join chain and returns the first table that has no join.
        /// </summary>
        private static TableSource GetLastJoined(TableSource a)
        {
            TableSource table = a;
            if (a.HasArguments())
            {
                JoinNode join = a.GetArguments();
                TableSource right = join.GetRight();
                table = ExpressionAnalyzer.GetLastJoined(right);
            }
            return table;
        }
        /// <summary>
        /// Follows parents upward and returns the first table that has no parent.
        /// </summary>
        private static TableSource GetTopParent(TableSource a)
        {
            TableSource table = a;
            if (a.HasParent())
            {
                TableSource parent = a.GetParent();
                table = ExpressionAnalyzer.GetTopParent(parent);
            }
            return table;
        }
    }
}
