/*
 * Holds three query rewriters built on QueryRewriterBase, each overriding one rewrite hook.
 * TableReferenceRewriter2 drops parameters (returns null) whose source is a constant one-item
 * source passing IsEmptyOrDummy, or whose expression passes GJ with a String literal kind.
 * ColumnAliasRewriter gives unnamed select items generated names during the Select phase.
 * ColumnWrapRewriter turns source expressions into named ColumnItem nodes in the Select and
 * OrderBy phases. Each rewriter keeps its own per-instance state: a matcher in the first, a name
 * counter in the second.
 */
using System;

namespace DataProvider
{
    //
    // Drops table references that resolve to empty or constant sources
    //
    internal sealed class TableReferenceRewriter2 : QueryRewriterBase
    {
        protected override AliasedExpression RewriteParameter(AliasedExpression expr)
        {
            Expression sourceExpr = expr.GetExpression();

            if (sourceExpr is ColumnExpression)
            {
                string tableName = ((ColumnExpression)sourceExpr).l();
                // The matcher belongs to the instance and is reused, so its table name must be set
                // before every CopyMatching call; otherwise the name from the previous parameter
                // would be matched.
                mMatcher.SetTableName(tableName);
                ItemList2<SqlNode> items = new ItemList2<SqlNode>();
                SqlTypeMapper.CopyMatching<SqlNode>(currentNode.Ga(), items, mMatcher);

                // Only exactly one match that passes GJ replaces the column; zero or several
                // matches keep the parameter unchanged.
                if (items.GetCount() == 1 && items.GetAt(0).GJ())
                {
                    sourceExpr = items.GetAt(0).Gi();
                }
                else
                {
                    return expr;
                }
            }

            SelectStatement refSource = null;

            if ( sourceExpr is SourceExpression )
            {
                refSource = ((SourceExpression)sourceExpr).GetSource();
            }
            else if ( sourceExpr is ColumnItem )
            {
                // GetItem must yield a SourceExpression here, or the cast throws
                // InvalidCastException.
                SourceExpression refCopy = (SourceExpression)((ColumnItem)sourceExpr).GetItem();
                refSource = refCopy.GetSource();
            }

            if ( refSource != null && SqlTypeMapper.IsEmptyOrDummy(((ColumnSchemaRow)refSource).F()) )
            {
                ItemList2<SqlNode> items = refSource.Ga();

                // A source with one item that IsConstantTree accepts drops the parameter; with two
                // items the parameter is kept.
                if (items.GetCount() == 1 && SqlTypeMapper.IsConstantTree(items.GetAt(0)))
                {
                    return null;
                }
            }

            // This check also sees the expression substituted from a resolved column.
            if (sourceExpr.GJ() && sourceExpr.GM().GetKind() == LiteralKind.String)
            {
                return null;
            }

            return expr;
        }

        /// <summary>
        /// Each instance has its own matcher. Its table name is set just before CopyMatching
        /// uses it.
        /// </summary>
        private TableNameMatcher<SqlNode> mMatcher = new TableNameMatcher<SqlNode>();

        //
        // Matches nodes by table name (wildcard sources always match)
        //
        private sealed class TableNameMatcher<TNode> : IValidator<TNode> where TNode : SqlNode
        {
            private string mTableName;

            public void SetTableName(string name)
            {
                mTableName = name;
            }

            /// <summary>
            /// Returns 0 for a match and -1 otherwise; a null node never matches, and a
            /// WildcardSource matches whatever table name is set.
            /// </summary>
            public int CompareKeys222222(TNode node)
            {
                if (node == null)
                {
                    return -1;
                }
                if (StringUtil.tA(mTableName, node.l()))
                {
                    return 0;
                }
                if (node is WildcardSource)
                {
                    return 0;
                }
                return -1;
            }
        }
    }

    //
    // Column naming pass (for properly getting aliases from computed columns)
    //
    internal sealed class ColumnAliasRewriter : QueryRewriterBase
    {
        protected override SqlNode RewriteSelectItem(SqlNode expr)
        {
            // Outside the Select phase every item passes through unchanged.
            if (currentPhase != RewriteMode.Select)
            {
                return expr;
            }

            string name = null;

            if (expr is ConstantWrapper && null == expr.l())
            {
                var gen = new SystemVariableRewriter();

                // When CanRewriteNullIf accepts the item, its name comes from the wrapped
                // ValueExpression's name through StringSlicer.j; otherwise a counter name is
                // generated.
                if (gen.CanRewriteNullIf(expr))
                {
                    ValueExpression source = (ValueExpression)expr.Gi();
                    string dbFuncName = source.GetName();
                    name = StringSlicer.j(dbFuncName, 2);
                }
                else
                {
                    // mCount is shared by all three branches of one instance, so unnamed items get
                    // Column0, Column1 and so on in visit order, for example an unnamed
                    // ConstantWrapper then an unnamed ColumnItem become Column0 and Column1.
                    name = "Column" + mCount++;
                }
                var orig = (ConstantWrapper)expr;
                // A new wrapper carrying the name is returned around the same inner expression
                // rather than changing the original.
                return new ConstantWrapper(name, (ValueExpression)orig.Gi());
            }
            else if (expr is ExpressionWrapper)
            {
                if (null == expr.l())
                {
                    name = "Column" + mCount++;
                    var orig = (ExpressionWrapper)expr;
                    return new ExpressionWrapper(name, (BinaryExpression)orig.GetExpression());
                }
            }
            else if (expr is ColumnItem)
            {
                if (null == expr.l())
                {
                    name = "Column" + mCount++;
                    var orig = (ColumnItem)expr;
                    return new ColumnItem(name, (SourceExpression)orig.GetItem());
                }
            }

            return expr;
        }

        private int mCount = 0;
    }

    //
    // Wraps source expressions as named columns
    //
    internal sealed class ColumnWrapRewriter : QueryRewriterBase
    {
        protected override Expression RewriteValueExpression(Expression expr)
        {
            // Other phases and other expression kinds fall through to the base rewrite.
            if (expr is SourceExpression && (currentPhase == RewriteMode.Select || currentPhase == RewriteMode.OrderBy))
            {
                var db = (SourceExpression)expr;
                return new ColumnItem(IdentifierFormatter.I().Ak(db.GetSource()), false, db);
            }

            return base.RewriteValueExpression(expr);
        }
    }
}
