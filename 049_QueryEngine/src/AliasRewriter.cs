/*
 * Rewrites a SQL tree so that, in the Where and From phases, each column reference whose J() is
 * false becomes a numbered "@n" parameter reference. Each new parameter is added to
 * currentNode.f() and to the f() of every saved state that has one. Expression lists are rewritten
 * item by item. In the From phase, a result column is rebuilt only when its expression changed. IS
 * NULL and IS NOT NULL leaf predicates pass through untouched, and everything else goes to the
 * base rewriter.
 */
using System;

namespace QueryEngine
{
    internal class AliasRewriter : SqlTreeRewriter
    {
        /// <summary>
        /// Last parameter number handed out; -1 means none yet, so the first number is seeded from
        /// currentNode.f().C().
        /// </summary>
        private
            int                 parameterIndex   = -1;
    
        protected override ExpressionBase Rewrite(ExpressionBase node)
        {
            if ((currentPhase == ResolveMode.Where) || (currentPhase == ResolveMode.From))
            {
                if (node is ColumnRef)
                {
                    ColumnRef column = (ColumnRef) node;

                    if (!column.J())
                    {
                        int index;
                        
                        // The first use seeds the counter at currentNode.f().C() + 1, and later
                        // uses just increment it; e.g. C() of 2 gives @3, then @4 and @5.
                        if (this.parameterIndex != -1)
                            index = ++this.parameterIndex;
                        else
                            index = this.parameterIndex = (currentNode.f().C() + 1);

                        string name = "@" + index;

                        ColumnRef parameter = new ColumnRef(name, column.be());

                        currentNode.f().Add(parameter);

                        // Walks the saved states from last to first and adds the same parameter
                        // object to each state whose x and x.f() are both non-null.
                        for(int i = savedStates.t() - 1; i >= 0; --i)
                        {
                            SavedState state = savedStates.X(i);
                            if (state.x != null && state.x.f() != null)
                                state.x.f().Add(parameter);
                        }

                        return parameter;
                    }
                }
                else if (node is ExpressionList)
                {
                    ExpressionList list = ((ExpressionList) node);

                    ExpressionBase[] items = list.GetItems();

                    // Each item is rewritten and stored back into the items array, and the same
                    // list node is returned.
                    for (int i = 0; i < items.Length; ++i)
                        items[i] = Rewrite(items[i]);

                    return node;
                }
            }

            return base.Rewrite(node);
        }

        protected override ColumnBase Rewrite(ColumnBase column)
        {
            if (currentPhase == ResolveMode.From)
            {
                if (column is ResultColumn)
                {
                    ResultColumn result = (ResultColumn) column;

                    if (result.GetExpression() != null)
                    {
                        ExpressionBase rewritten = Rewrite(result.GetExpression());
                        // A new ResultColumn is built only when the expression object changed, and
                        // it keeps the name from result.h().
                        if (rewritten != result.GetExpression())
                            return new ResultColumn(result.h(), rewritten);
                    }
                }
            }

            return base.Rewrite(column);
        }

        protected override Expression Rewrite(Expression predicate)
        {
            if (predicate is LeafExpression)
            {
                LeafExpression leaf = (LeafExpression) predicate;
                // Null tests are returned unchanged, so they never pass through the base rewriter.
                if (AtomKind.IsNotNull == leaf.g() || AtomKind.IsNull == leaf.g())
                    return predicate;
            }

            return base.Rewrite(predicate);
        }
    }
}
