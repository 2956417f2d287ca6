/*
 * Holds static helpers that the rewriters use to rebuild condition trees and chains of joined
 * tables. RewriteExpression walks an expression tree with a BaseMapper: any node the mapper
 * accepts is swapped out, and every other node is rebuilt only when one of its children changed,
 * so callers can spot an unchanged result by reference identity. AttachJoinPredicate and
 * ReplaceJoinPredicate descend a table's join chain and build new SqlTable and SqlJoin objects
 * along the path instead of editing the existing ones. SplitConditions, IsTrivialCondition,
 * IsCompatiblePair, ArePairsCompatible and MatchesTablePair sort And-connected conditions and test
 * them against table pairs.
 */
namespace QueryRewriting
{
    internal sealed class ExpressionRewriter
    {
        /// <summary>
        /// Builds an And Pair only when both sides are present; otherwise the non-null side is
        /// returned as the same object, and two nulls give null. For example, left a=1 with right
        /// null returns that same a=1 node.
        /// </summary>
        public static Expression CombineConditions(Expression left, Expression right)
        {
            Expression result = left;
            if (null != left && null != right)
            {
                result = new Pair(left, ConditionKind.And, right);
            }
            else if (null != left)
            {
                result = left;
            }
            else
            {
                result = right;
            }
            return result;
        }

        /// <summary>
        /// Recurses down the chain through table.c() and join.V() to the last table that has no
        /// join, and hangs a new SqlJoin of the given kind there. Each table on the way back up is
        /// rebuilt with the same accessor values except the new join. For example, A join B with C
        /// attached becomes A join (B join C).
        /// </summary>
        public static SqlTable AttachJoinPredicate(SqlTable table, SqlTable joined, JoinKind kind, bool trailingFlag, bool leadingFlag, Condition condition)
        {
            SqlTable result = table;
            if (null != table.c())
            {
                SqlJoin join = table.c();
                SqlTable nested = AttachJoinPredicate(join.V(), joined, kind, trailingFlag, leadingFlag, condition);
                // The rebuilt join keeps the old join's other arguments and only swaps in the
                // nested result, in the same slot that join.V() reads during descent.
                SqlJoin rebuilt = new SqlJoin(join.d(), nested, join.A(), join.c(), join.n());
                result = SqlTable.k(result.d(), result.H(), result.V()).W(result.A()).A(rebuilt).V(result.n()).F(result.F()).b(result.y()).x(result.z()).z(result.Sd()).k();
            }
            else
            {
                // leadingFlag fills the slot that join.c() reads and trailingFlag the one that
                // join.n() reads. SubqueryFlattener passes c() and n() in that matching order, so
                // a copied join keeps both flags.
                SqlJoin join = new SqlJoin(kind, joined, condition, leadingFlag, trailingFlag);
                result = SqlTable.k(result.d(), result.H(), result.V()).W(result.A()).A(join).V(result.n()).F(result.F()).b(result.y()).x(result.z()).z(result.Sd()).k();
            }
            return result;
        }

        /// <summary>
        /// Returns the input table itself when table or oldJoin is null, or when oldJoin is not
        /// found anywhere along the chain. Only the table whose own join Equals oldJoin, plus the
        /// tables above it, are rebuilt.
        /// </summary>
        public static SqlTable ReplaceJoinPredicate(SqlTable table, SqlJoin oldJoin, SqlJoin newJoin)
        {
            SqlTable result;
            if (null == table)
            {
                result = table;
            }
            else if (null == oldJoin)
            {
                result = table;
            }
            else if (oldJoin.Equals(table.c()))
            {
                result = SqlTable.k(table.d(), table.H(), table.V()).W(table.A()).A(newJoin).V(table.n()).F(table.F()).b(table.y()).x(table.z()).z(table.Sd()).k();
            }
            else
            {
                result = table;
                if (null != table.c())
                {
                    SqlJoin join = table.c();
                    SqlTable inner = join.V();
                    SqlTable replaced = ReplaceJoinPredicate(inner, oldJoin, newJoin);
                    // When nothing changed deeper in the chain, the same inner object comes back,
                    // so this level is not rebuilt either.
                    if (replaced != inner)
                    {
                        result = SqlTable.k(table.d(), table.H(), table.V()).W(table.A()).A(new SqlJoin(join.d(), replaced, join.A(), join.c(), join.n())).V(table.n()).F(table.F()).b(table.y()).x(table.z()).z(table.Sd()).k();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The node and its parent are offered to the mapper first. When mapper.Ef returns true,
        /// mapper.Ev's result replaces the whole subtree and the children are not visited.
        /// Top-level callers pass null as the parent.
        /// </summary>
        public static Expression RewriteExpression(Expression expression, Expression parent, BaseMapper mapper)
        {
            if (mapper.Ef(expression, parent))
            {
                return mapper.Ev(expression, parent);
            }
            else if (expression is Pair)
            {
                Pair pair = (Pair)expression;
                Expression left = pair.I();
                Expression right = pair.n();
                left = RewriteExpression(left, expression, mapper);
                right = RewriteExpression(right, expression, mapper);
                // This is a reference comparison. Callers such as MergeSubquery test identity to
                // learn whether anything was rewritten, so an unchanged subtree must come back as
                // the same object.
                if (left != pair.I() || right != pair.n())
                {
                    return new Pair(left, pair.k(), right);
                }
                else
                {
                    return expression;
                }
            }
            else if (expression is Wrapper)
            {
                Wrapper wrapper = (Wrapper)expression;
                Expression inner = wrapper.s();
                Expression rewritten = RewriteExpression(inner, expression, mapper);
                if (rewritten != inner)
                {
                    return new Wrapper(rewritten, wrapper.lh(), wrapper.lZ(), wrapper.V());
                }
                else
                {
                    return expression;
                }
            }
            else if (expression is Parameter)
            {
                if (mapper.Ef(expression, parent))
                {
                    return mapper.Ev(expression, parent);
                }
                else
                {
                    return expression;
                }
            }
            else if (expression is Unary)
            {
                Unary unary = (Unary)expression;
                Expression operand = unary.d();
                Expression rewritten = RewriteExpression(operand, expression, mapper);
                if (rewritten != operand)
                {
                    // Only the rewritten operand is passed on; the new Unary takes no other value
                    // from the old one.
                    return new Unary(rewritten);
                }
                else
                {
                    return expression;
                }
            }
            else if (expression is Binary)
            {
                Binary binary = (Binary)expression;
                Expression left = RewriteExpression(binary.s(), expression, mapper);
                Expression right = RewriteExpression(binary.O(), expression, mapper);
                if (left != binary.s() || right != binary.O())
                {
                    return new Binary(left, binary.V(), binary.H(), right, binary.A());
                }
                else
                {
                    return expression;
                }
            }
            else if (expression is Call)
            {
                Call call = (Call)expression;
                ItemList<Expression> arguments = new ItemList<Expression>();
                bool changed = false;
                // Every argument is rewritten and collected, but the new list is used only when at
                // least one argument came back as a different object.
                using (ItemEnumerator<Expression> enumerator = call.I().H())
                {
                    while (enumerator.MoveNext())
                    {
                        Expression argument = enumerator.Current;
                        Expression rewritten = RewriteExpression(argument, call, mapper);
                        arguments.Add(rewritten);
                        if (rewritten != argument)
                        {
                            changed = true;
                        }
                    }
                }
                if (changed)
                {
                    // NamedDerivedTable is tested inside the Call branch so it is rebuilt as its
                    // own type and keeps derived.d(); other calls are rebuilt as plain Call.
                    if (expression is NamedDerivedTable)
                    {
                        NamedDerivedTable derived = (NamedDerivedTable)expression;
                        return new NamedDerivedTable(((ColumnReference2)derived).GetName(), derived.GetAlias(), arguments, derived.IsNullable(), derived.n(), derived.d());
                    }
                    else
                    {
                        return new Call(((ColumnReference2)call).GetName(), call.GetAlias(), arguments, call.IsNullable(), call.n());
                    }
                }
                else
                {
                    return expression;
                }
            }
            else if (expression is Aliased)
            {
                Aliased aliased = (Aliased)expression;
                // The Aliased child is cast to Join, and the Aliased node itself is passed as the
                // join's parent.
                Expression child = RewriteJoin((Join)aliased.GetChild(), expression, mapper);
                if (child != aliased.GetChild())
                {
                    return new Aliased(aliased.GetAlias(), (Join)child, aliased.IsNullable());
                }
                else
                {
                    return expression;
                }
            }
            else if (expression is Join)
            {
                return RewriteJoin((Join)expression, parent, mapper);
            }
            else if (expression is AllColumnsRef || expression is NamedItem || expression is PlaceholderItem)
            {
                return expression;
            }
            else
            {
                return expression;
            }
        }

        /// <summary>
        /// Rewrites both sides with the join as their parent, and builds a new Join from join.d()
        /// only when either side changed.
        /// </summary>
        private static Expression RewriteJoin(Join join, Expression parent, BaseMapper mapper)
        {
            Expression left = join.V();
            Expression right = join.A();
            Expression newLeft = RewriteExpression(left, join, mapper);
            Expression newRight = RewriteExpression(right, join, mapper);
            if (newLeft != left || newRight != right)
            {
                return new Join(join.d(), newLeft, newRight);
            }
            else
            {
                return join;
            }
        }

        /// <summary>
        /// Tests adjacent pairs (0,1), (1,2) and so on, because the pre-increment makes each pair's
        /// second table the next pair's first; the first failing pair ends the loop. A list with
        /// fewer than two tables never enters the loop and yields true.
        /// </summary>
        public static bool ArePairsCompatible(Condition condition, ItemList<SqlTable> tables)
        {
            int index = 0;
            bool compatible = true;
            while (index + 1 < tables.V())
            {
                SqlTable first = tables.d(index);
                SqlTable second = tables.d(++index);
                compatible = IsCompatiblePair(condition, first, second);
                if (!compatible)
                {
                    break;
                }
            }
            return compatible;
        }

        /// <summary>
        /// An And pair is compatible if its left side is trivial and compatible or, failing that,
        /// its right side is. Any other Pair gives false. For a trivial Binary, when TableHelper.x
        /// holds for both tables, their A() names must match the comparison's tables. When it holds
        /// for only one, the other table must pass SH(). When it holds for neither, both must pass
        /// SH().
        /// </summary>
        public static bool IsCompatiblePair(Condition condition, SqlTable first, SqlTable second)
        {
            bool compatible = false;
            if (condition is Pair)
            {
                Pair pair = (Pair)condition;
                if (pair.k() == ConditionKind.And)
                {
                    Expression left = pair.I();
                    Expression right = pair.n();
                    if (left is Condition && IsTrivialCondition((Condition)left))
                    {
                        compatible = IsCompatiblePair((Condition)left, first, second);
                    }
                    if (!compatible && right is Condition && IsTrivialCondition((Condition)right))
                    {
                        compatible = IsCompatiblePair((Condition)right, first, second);
                    }
                }
            }
            else if (condition is Binary && IsTrivialCondition(condition))
            {
                if (TableHelper.x(first) && TableHelper.x(second))
                {
                    compatible = MatchesTablePair((Binary)condition, first.A(), second.A());
                }
                else if (TableHelper.x(first))
                {
                    if (second.SH())
                    {
                        compatible = true;
                    }
                }
                else if (TableHelper.x(second))
                {
                    if (first.SH())
                    {
                        compatible = true;
                    }
                }
                else if (first.SH() && second.SH())
                {
                    compatible = true;
                }
            }
            return compatible;
        }

        /// <summary>
        /// Both operands are cast to ColumnReference2, so callers must pass a comparison whose two
        /// sides are column references, which IsTrivialCondition guarantees. Either orientation
        /// matches: a.x = b.y matches (a, b) and also (b, a). A side without a table never matches.
        /// </summary>
        public static bool MatchesTablePair(Binary binary, string firstTable, string secondTable)
        {
            bool matches = false;
            ColumnReference2 left = (ColumnReference2)binary.s();
            ColumnReference2 right = (ColumnReference2)binary.O();
            if ((null != left.GetTable() && Compare.sK(firstTable, left.GetTable().A())) && (null != right.GetTable() && Compare.sK(secondTable, right.GetTable().A())))
            {
                matches = true;
            }
            else if ((null != right.GetTable() && Compare.sK(firstTable, right.GetTable().A())) && (null != left.GetTable() && Compare.sK(secondTable, left.GetTable().A())))
            {
                matches = true;
            }
            return matches;
        }

        /// <summary>
        /// A Binary is trivial only when both sides are ColumnReference. An Or pair is accepted
        /// without looking at its sides, and an And pair needs both sides trivial, with the right
        /// side checked only if the left passed. Any other condition type counts as trivial.
        /// </summary>
        public static bool IsTrivialCondition(Condition condition)
        {
            bool trivial = true;
            if (condition is Binary)
            {
                Binary binary = (Binary)condition;
                Expression left = binary.s();
                Expression right = binary.O();
                if (!(left is ColumnReference && right is ColumnReference))
                {
                    trivial = false;
                }
            }
            else if (condition is Pair)
            {
                Pair pair = (Pair)condition;
                if (ConditionKind.Or == pair.k())
                {
                    trivial = true;
                }
                else
                {
                    trivial = IsTrivialCondition((Condition)pair.I());
                    if (trivial)
                    {
                        trivial = IsTrivialCondition((Condition)pair.n());
                    }
                }
            }
            return trivial;
        }

        /// <summary>
        /// Flattens nested And pairs into their leaves. An equality between two ColumnReference
        /// values that both have a table goes to joinPairs, and any other Binary or Condition goes
        /// to others. For example, a.id = b.id AND a.x &gt; 3 yields joinPairs [a.id = b.id] and
        /// others [a.x &gt; 3]. Input that is not a Condition, including null, adds nothing.
        /// </summary>
        public static void SplitConditions(Expression expression, ItemList<Binary> joinPairs, ItemList<Condition> others)
        {
            if (expression is Pair)
            {
                Pair pair = (Pair)expression;
                if (pair.k() == ConditionKind.And)
                {
                    SplitConditions(pair.I(), joinPairs, others);
                    SplitConditions(pair.n(), joinPairs, others);
                }
                else
                {
                    // An OR goes whole to others, since its comparisons cannot serve as join
                    // pairs alone.
                    others.Add(pair);
                }
            }
            else if (expression is Binary)
            {
                Binary binary = (Binary)expression;
                if (binary.V() == ComparisonOperator.Equal && binary.s() is ColumnReference && null != ((ColumnReference)binary.s()).GetTable() && binary.O() is ColumnReference && null != ((ColumnReference)binary.O()).GetTable())
                {
                    joinPairs.Add(binary);
                }
                else
                {
                    others.Add(binary);
                }
            }
            else if (expression is Condition)
            {
                others.Add((Condition)expression);
            }
        }
    }
}
