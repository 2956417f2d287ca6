/*
 * Walks a parsed statement and passes plain table references and column qualifiers through a list
 * of view handlers, feeding each handler's Resolve the previous handler's result. CheckQuery
 * returns whether any reference or condition was rewritten. In check-only mode the original
 * references are kept and the outcome is reported through HasUserViews, which ViewProviderBase
 * uses to reject view queries that refer to other views.
 */
using System;
namespace DataProvider
{
    internal sealed class NestedViewChecker : QueryRewriterBase
    {
        private RecordList2<UserViewHandler> views;
        private bool changed = false;
        private bool checkOnly = false;
        private bool hasUserViews = false;
        private bool resolveAllSchemas = false;
        /// <summary>
        /// checkOnly keeps table references unchanged. resolveAllSchemas is handed to each Resolve
        /// call as its anySchema argument.
        /// </summary>
        public NestedViewChecker(bool checkOnly, bool resolveAllSchemas)
        : base()
        {
            this.checkOnly = checkOnly;
            this.resolveAllSchemas = resolveAllSchemas;
        }

        public bool CheckQuery(RecordList2<UserViewHandler> handlers, ParsedStatement statement)
        {
            views = handlers;
            // changed is cleared for each call and set only to true by the overrides during
            // VisitNode, so the result is true if any rewrite happened in this statement.
            changed = false;
            VisitNode(statement);
            return changed;
        }

        public bool HasUserViews()
        {
            return hasUserViews;
        }

        protected override QualifiedName RewriteTableExpression(QualifiedName a)
        {
            QualifiedName resolved;
            // Only references with neither a parent nor a source are resolved here; the rest go to
            // the base rewriter.
            if (!(a.HasParent() || a.HasSource()))
            {
                resolved = a;
                ItemEnumerator<UserViewHandler> i;
                i = views.CreateEnumerator();
                try
                {
                    while (i.MoveNext())
                    {
                        UserViewHandler j;
                        j = i.Current;
                        resolved = j.Resolve(resolved, resolveAllSchemas);
                    }
                }
                finally
                {
                    if (i != null)
                    {
                        ((IDisposable)i).Dispose();
                    }
                }

                // This is a reference comparison. ViewProviderBase.Resolve returns the same
                // instance for a name that is not one of its views, so a new object means a view
                // matched.
                if (resolved != a)
                {
                    changed = true;
                }

                // The range condition is rewritten even in check-only mode, and a changed
                // condition also counts as a change. The name is then rebuilt from every part of
                // resolved except the condition, which is replaced by the new one.
                if (a.HasCondition())
                {
                    Projection currCond;
                    currCond = a.GetCondition();
                    Projection newCond;
                    newCond = RewriteRangeClause(currCond);
                    if (currCond != newCond)
                    {
                        changed = true;
                        resolved = QualifiedName.BeginWithParts(resolved.GetCatalog(), resolved.GetSchema(), resolved.GetName()).U(resolved.GetAlias()).o(newCond).E(resolved.GetParent()).H(resolved.GetSource()).r(resolved.GetOptions()).F(resolved.GetOrdering()).l(resolved.GetHint()).U();
                    }
                }

                // In check-only mode the caller gets the untouched reference back, and
                // hasUserViews copies changed, which only grows during the walk.
                if (this.checkOnly)
                {
                    hasUserViews = changed;
                    resolved = a;
                }
            }
            else
            {
                resolved = base.RewriteTableExpression(a);
            }

            return resolved;
        }

        protected override SqlNode RewriteSelectItem(SqlNode a)
        {
            SqlNode retValue;
            if (a is ColumnExpression)
            {
                QualifiedName args;
                args = null;
                // The qualifier comes from a.Gk(), or from currentNode.GX() when that is null. If
                // both are null, the item goes straight to the base rewriter.
                if (a.Gk() == null)
                {
                    args = currentNode.GX();
                }
                else
                {
                    args = a.Gk();
                }

                if (args != null)
                {
                    QualifiedName orgArgs;
                    orgArgs = args;
                    ItemEnumerator<UserViewHandler> i;
                    i = views.CreateEnumerator();
                    try
                    {
                        while (i.MoveNext())
                        {
                            UserViewHandler j;
                            j = i.Current;
                            args = j.Resolve(args, resolveAllSchemas);
                        }
                    }
                    finally
                    {
                        if (i != null)
                        {
                            ((IDisposable)i).Dispose();
                        }
                    }

                    // When resolution yields a new qualifier that has a source, the item is
                    // rebuilt against a one-part name made from the resolved alias. A wildcard
                    // stays a wildcard, and any other column keeps its remaining parts.
                    if (orgArgs != args && args.HasSource())
                    {
                        string viewName;
                        viewName = args.GetAlias();
                        QualifiedName newVal;
                        newVal = QualifiedName.Begin(viewName).U();
                        if (a is WildcardSource)
                        {
                            retValue = new WildcardSource(newVal);
                        }
                        else
                        {
                            retValue = new ColumnExpression(newVal, a.q(), a.l(), a.GL(), a.m());
                        }

                        return retValue;
                    }
                }
            }

            retValue = base.RewriteSelectItem(a);
            return retValue;
        }
    }
}
