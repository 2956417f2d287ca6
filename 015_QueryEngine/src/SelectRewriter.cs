/*
 * Rewrites a query group so that unqualified column references carry a source qualifier. Rewrite
 * sends join nodes into both sides. For other ColumnDef nodes it runs a ScopeRewriter visit and
 * expands NameAdapter select items into one entry per source. It then passes the select list, the
 * join conditions, vP(), the Pw() terms, V() and the PI() items through a single
 * ReferenceReplacer, switching its RewriteMode before each part. ReferenceReplacer qualifies a
 * column with the first source whose select list, or nested tables, supply the name. When vf() is
 * true, a ColumnBinder is run over the group and the first error it records is thrown.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace QueryEngine
{
    internal sealed class SelectRewriter : Rewriter
    {
        /// <summary>
        /// Shared options for TableNameHelper.C. They are used when Rewrite builds the source list
        /// and again when FindSource lists the tables inside a derived table.
        /// </summary>
        private static readonly ResolveOptions DefaultOptions = new ResolveOptions(true);

        public SelectRewriter(Rewriter parent, IList<Exception> errors) : base(parent, errors)
        {
        }

        /// <summary>
        /// Runs the whole Rewrite on the inner query of an Ow() clause, so a derived table gets the
        /// same qualification pass as the outer query. It does this by placing i() in a fresh group
        /// that was given an empty list through vD(). If the value vK() returns after the pass is a
        /// different object from clause.i(), a new clause is returned that keeps a(), p() and F(),
        /// carries the rewritten query, and has null in the remaining slots. Otherwise the input
        /// clause is returned unchanged.
        /// </summary>
        private IQueryClause RewriteDerivedTable(IQueryClause clause, IQueryResolver resolver)
        {
            switch (clause.Ow())
            {
                case false:
                    return clause;
            }

            var group = new IReferenceGroup(null);
            {
                group.vD(new IReferenceList<INode>());
                group.vw(clause.i());
                Rewrite(group, resolver);
                var rewritten = group.vK();
                switch (rewritten == clause.i())
                {
                    case false:
                        return new IQueryClause(null, null, clause.a(), clause.p(), clause.F(), rewritten, null, null, null);
                    default:
                        return clause;
                }
            }
        }

        public override void Rewrite(ColumnSpec source, IQueryResolver resolver)
        {
            switch (source is ColumnDef)
            {
                case false:
                    return;
                default:
                {
                    switch (source is IReferenceJoin)
                    {
                        case false:
                        {
                            // The scope visit runs first and the source list is computed after it,
                            // so the qualifiers chosen below come from the sources as they stand
                            // after that visit.
                            var scope = new ScopeRewriter(this, j, resolver);
                            source.vX(scope);
                            var sources = TableNameHelper.C(source, DefaultOptions);
                            var group = (IReferenceGroup) source;
                            var items = group.vv();
                            // Collects the original select items for which vZ() is true. It
                            // becomes the replacer's target list only after the select list is
                            // done. In GroupBy, Having and OrderBy modes, MatchesReference refuses
                            // a column whose name matches one of these items.
                            var aliased = new IReferenceList<INode>();
                            {
                                var replacer = new ReferenceReplacer();
                                {
                                    replacer.SetMode(RewriteMode.Select);
                                    replacer.SetResolver(resolver);
                                    replacer.SetSourceList(sources);
                                    // count is kept in a local because the NameAdapter expansion
                                    // below changes the list length and adjusts count and index
                                    // itself.
                                    var count = group.vv().H();
                                    for (var index = 0; index < count; index++)
                                    {
                                        var item = items.r(index);
                                        // Items whose vl() is set are skipped. Only items with a
                                        // null vl() are expanded or rewritten.
                                        switch (item.vl() == null)
                                        {
                                            case false:
                                                continue;
                                        }

                                        switch (item is NameAdapter)
                                        {
                                            // A NameAdapter item leads to one new NameAdapter per
                                            // source, each built from that source's p(). Example
                                            // with three sources at index 2: W is called at
                                            // indexes 2, 3 and 4, the entry at index 5 is removed,
                                            // count grows by 2 and index becomes 4, so the loop
                                            // resumes at 5. With no sources, added is 0: the entry
                                            // at index itself is removed and index steps back one,
                                            // so the following item is not skipped.
                                            case true:
                                            {
                                                for (var offset = 0; offset < sources.H(); offset++)
                                                {
                                                    var table = sources.r(offset);
                                                    var name = new IQueryClause(table.p());
                                                    items.W(index + offset, new NameAdapter(name));
                                                }

                                                var added = sources.H();
                                                items.RemoveAt(index + added);
                                                count -= 1;
                                                index += added - 1;
                                                count += added;
                                                break;
                                            }
                                            default:
                                            {
                                                // Other items go through TreeRewriter.H with the
                                                // replacer still in Select mode. A different object
                                                // returned is written back with items.e at the same
                                                // index.
                                                var rewritten = (INode) TreeRewriter.H(item, null, replacer);
                                                switch (item == rewritten)
                                                {
                                                    case false:
                                                        items.e(index, rewritten);
                                                        break;
                                                }

                                                // vZ() is read on the original item, not on its
                                                // rewritten replacement, so the target list holds
                                                // the pre-rewrite objects.
                                                switch (item.vZ())
                                                {
                                                    case true:
                                                        aliased.Add(item);
                                                        break;
                                                }

                                                break;
                                            }
                                        }
                                    }

                                    // The targets are set only now. Select-mode matching never
                                    // consults them, and they are in place before the GroupBy,
                                    // Having and OrderBy modes.
                                    replacer.SetTargetList(aliased);
                                    group.vD(items);
                                    var from = group.vK();
                                    // A leading table for which Ow() is true is rewritten
                                    // recursively as a derived table. The same is done for each
                                    // joined table in the loop below.
                                    switch (from.Ow())
                                    {
                                        case true:
                                            from = RewriteDerivedTable(from, resolver);
                                            break;
                                    }

                                    var condition = from.F();
                                    while (condition != null)
                                    {
                                        var joined = condition.C();
                                        switch (joined.Ow())
                                        {
                                            case true:
                                                joined = RewriteDerivedTable(joined, resolver);
                                                break;
                                        }

                                        // The replacer is still in Select mode here, so
                                        // MatchesReference accepts every unqualified ColumnExpr in
                                        // a link's q() term. When either the term or the joined
                                        // table changed, a new link with the same W(), G() and j()
                                        // replaces the old one inside from through TreeRewriter.M.
                                        var onClause = (OrderSpec) TreeRewriter.H(condition.q(), null, replacer);
                                        switch (onClause == condition.q() && joined == condition.C())
                                        {
                                            case false:
                                            {
                                                var replacement = new IReferenceCondition(condition.W(), joined, onClause, condition.G(), condition.j());
                                                from = TreeRewriter.M(from, condition, replacement);
                                                break;
                                            }
                                        }

                                        // The next link is read from the joined table after any
                                        // derived-table rewrite, so later links of a rewritten
                                        // table are taken from its new object.
                                        condition = joined.F();
                                    }

                                    // from is written back with vw only when some step produced a
                                    // new object.
                                    switch (from == group.vK())
                                    {
                                        case false:
                                            group.vw(from);
                                            break;
                                    }

                                    // Each later part gets its own mode before it is rewritten.
                                    // Where mode accepts every unqualified column just as Select
                                    // does. GroupBy, Having and OrderBy modes first check the name
                                    // against the aliased target list.
                                    switch (group.vP() == null)
                                    {
                                        case false:
                                        {
                                            replacer.SetMode(RewriteMode.Where);
                                            group.vI((OrderSpec) TreeRewriter.H(group.vP(), null, replacer));
                                            break;
                                        }
                                    }

                                    var groupTerms = group.Pw();
                                    switch (groupTerms == null || !(groupTerms.H() > 0))
                                    {
                                        case false:
                                        {
                                            replacer.SetMode(RewriteMode.GroupBy);
                                            for (var index = 0; index < groupTerms.H(); index++)
                                            {
                                                var term = groupTerms.r(index);
                                                var rewrittenTerm = TreeRewriter.H(term, null, replacer);
                                                switch (term == rewrittenTerm)
                                                {
                                                    case false:
                                                        groupTerms.e(index, rewrittenTerm);
                                                        break;
                                                }
                                            }

                                            // The rewritten terms are stored back through group.e
                                            // together with the group's existing PN() value.
                                            group.e(groupTerms, group.PN());
                                            break;
                                        }
                                    }

                                    switch (group.V() == null)
                                    {
                                        case false:
                                        {
                                            replacer.SetMode(RewriteMode.Having);
                                            group.j((OrderSpec) TreeRewriter.H(group.V(), null, replacer));
                                            break;
                                        }
                                    }

                                    var orderItems = group.PI();
                                    switch (orderItems == null || !(orderItems.H() > 0))
                                    {
                                        case false:
                                        {
                                            replacer.SetMode(RewriteMode.OrderBy);
                                            for (var index = 0; index < orderItems.H(); index++)
                                            {
                                                var orderItem = orderItems.r(index);
                                                var expression = orderItem.x();
                                                var rewrittenExpression = TreeRewriter.H(expression, null, replacer);
                                                switch (expression == rewrittenExpression)
                                                {
                                                    case false:
                                                        // An order item is rebuilt, keeping its y(), k() and
                                                        // d() values, only when its x() expression changed.
                                                        orderItems.e(index, new IOrderItem(rewrittenExpression, orderItem.y(), orderItem.k(), orderItem.d()));
                                                        break;
                                                }
                                            }

                                            group.vb(orderItems);
                                            break;
                                        }
                                    }

                                    // When vf() is false the method ends here without binding.
                                    // Otherwise the group is checked by ColumnBinder, which is
                                    // built only now so it lists sources from the fully rewritten
                                    // group.
                                    switch (group.vf())
                                    {
                                        case false:
                                            return;
                                    }

                                    var binder = new ColumnBinder(group, resolver);
                                    binder.U(new ColumnCheck(group));
                                    // ColumnBinder keeps only its first error, so a query with
                                    // several unresolved names reports just one of them.
                                    var error = binder.GetError();
                                    switch (error == null)
                                    {
                                        case false:
                                            throw error;
                                    }
                                }
                            }
                            break;
                        }
                        default:
                        {
                            var join = (IReferenceJoin) source;
                            Rewrite(join.M(), resolver);
                            Rewrite(join.L(), resolver);
                            break;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Holds the settings for one qualification pass. The setters are called before use, and
        /// between query parts only the mode is switched while the sources, resolver and targets
        /// stay in place. MatchesReference decides which columns to change and ReplaceReferences
        /// builds the qualified replacement.
        /// </summary>
        internal sealed class ReferenceReplacer : ExpressionRewriterBase
        {
            private IReferenceList<IQueryClause> sources;
            private IReferenceList<INode> targets;
            private IQueryResolver resolver;
            private RewriteMode mode = RewriteMode.Select;

            public void SetMode(RewriteMode value)
            {
                mode = value;
            }

            public void SetResolver(IQueryResolver value)
            {
                resolver = value;
            }

            public void SetSourceList(IReferenceList<IQueryClause> value)
            {
                sources = value;
            }

            public void SetTargetList(IReferenceList<INode> value)
            {
                targets = value;
            }

            /// <summary>
            /// Accepts only a ColumnExpr with a null vl(). In Select and Where modes every such
            /// column is accepted. In the other modes, a column whose C() equals the S() of any
            /// target item under StringHelper.mK is refused. With a null or empty target list every
            /// column is accepted. Example: with a target item whose S() is total, a total column
            /// in OrderBy mode returns false.
            /// </summary>
            public bool MatchesReference(ITerm term, ITerm parent)
            {
                switch (term is ColumnExpr)
                {
                    case false:
                        return false;
                }

                var column = (ColumnExpr) term;
                switch (column.vl() == null)
                {
                    case false:
                        return false;
                }

                switch (mode != RewriteMode.Select && !(mode == RewriteMode.Where))
                {
                    case false:
                        return true;
                }

                switch (targets == null || targets.H() == 0)
                {
                    case false:
                    {
                        var enumerator = targets.S();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                var target = enumerator.Current;
                                switch (StringHelper.mK(target.S(), column.C()))
                                {
                                    case true:
                                        return false;
                                }
                            }
                        }
                        finally
                        {
                            switch (enumerator != null)
                            {
                                case true:
                                    enumerator.Dispose();
                                    break;
                            }
                        }

                        return true;
                    }
                    default:
                        return true;
                }
            }

            public ITerm ReplaceReferences(ITerm term, ITerm parent)
            {
                // The cast relies on term being a ColumnExpr, the only type MatchesReference
                // accepts. Sources are tried in list order and the first one FindSource reports
                // wins, so when two sources could supply the name the earlier one is used. With no
                // match, or a null source list, the column is returned unchanged.
                var column = (ColumnExpr) term;
                for (var index = 0; sources != null && index < sources.H(); index++)
                {
                    var source = sources.r(index);
                    var match = FindSource(source, column, resolver);
                    switch (match != null)
                    {
                        case true:
                            return Requalify(column, match);
                    }
                }

                return column;
            }

            /// <summary>
            /// Decides whether a source supplies the column. For a z() source it scans the select
            /// list of r(): a NameAdapter item matches any name, and any other item matches when
            /// its S() equals C() under StringHelper.mK. For an Ow() source it lists the tables
            /// inside i() and recurses into each. On a hit it returns the outer source, so
            /// Requalify takes p() from the derived table and not from the inner one. Any other
            /// source gives null.
            /// </summary>
            private IQueryClause FindSource(IQueryClause source, ColumnExpr column, IQueryResolver queryResolver)
            {
                IQueryClause found = null;
                switch (source.z())
                {
                    case true:
                    {
                        var items = source.r().vv();
                        var itemEnumerator = items.S();
                        try
                        {
                            while (itemEnumerator.MoveNext())
                            {
                                var item = itemEnumerator.Current;
                                switch (item is NameAdapter)
                                {
                                    case true:
                                        found = source;
                                        break;
                                }

                                switch (found == null)
                                {
                                    case true:
                                    {
                                        switch (StringHelper.mK(item.S(), column.C()))
                                        {
                                            case true:
                                                found = source;
                                                break;
                                        }

                                        break;
                                    }
                                }

                                // Ends the scan at the first matching item.
                                switch (found == null)
                                {
                                    case false:
                                        break;
                                    default:
                                        continue;
                                }

                                break;
                            }
                        }
                        finally
                        {
                            switch (itemEnumerator != null)
                            {
                                case true:
                                    itemEnumerator.Dispose();
                                    break;
                            }
                        }

                        break;
                    }
                    default:
                    {
                        switch (source.Ow())
                        {
                            case true:
                            {
                                var group = new IReferenceGroup(null);
                                {
                                    group.vD(new IReferenceList<INode>());
                                    group.vw(source.i());
                                    IReferenceList<IQueryClause> tables = null;
                                    try
                                    {
                                        tables = TableNameHelper.C(group, SelectRewriter.DefaultOptions);
                                    }
                                    catch (Exception exception)
                                    {
                                        throw exception;
                                    }

                                    var tableEnumerator = tables.S();
                                    try
                                    {
                                        while (tableEnumerator.MoveNext())
                                        {
                                            var table = tableEnumerator.Current;
                                            switch (null != FindSource(table, column, queryResolver))
                                            {
                                                case true:
                                                    found = source;
                                                    break;
                                            }

                                            switch (found == null)
                                            {
                                                case false:
                                                    break;
                                                default:
                                                    continue;
                                            }

                                            break;
                                        }
                                    }
                                    finally
                                    {
                                        switch (tableEnumerator != null)
                                        {
                                            case true:
                                                tableEnumerator.Dispose();
                                                break;
                                        }
                                    }
                                }
                                break;
                            }
                        }

                        break;
                    }
                }

                return found;
            }

            /// <summary>
            /// Builds the qualified column from a new clause made from the source's p(). When vZ()
            /// is true, the column's own S() is passed as well, so that value carries over to the
            /// new column.
            /// </summary>
            private ColumnExpr Requalify(ColumnExpr column, IQueryClause source)
            {
                switch (column.vZ())
                {
                    case true:
                        return new ColumnExpr(new IQueryClause(source.p()), column.C(), ((INode) column).S());
                    default:
                        return new ColumnExpr(new IQueryClause(source.p()), column.C());
                }
            }
        }

        /// <summary>
        /// Checks the unqualified columns of one group against the resolver's column lists for that
        /// group's sources. Instead of throwing at the first problem, it records the first error
        /// and leaves the node as it is. The caller reads GetError after running it.
        /// </summary>
        internal sealed class ColumnBinder : QueryRewriter
        {
            private readonly IReferenceList<IQueryClause> sources;
            private readonly IQueryResolver resolver;
            private readonly ColumnSpec target;
            private Exception error = null;

            /// <summary>
            /// Sources are listed once at construction with DefaultRewriteRules, and target
            /// remembers the group so that only its own items are bound.
            /// </summary>
            public ColumnBinder(ColumnDef scope, IQueryResolver queryResolver)
            {
                sources = TableNameHelper.C(scope, new DefaultRewriteRules());
                resolver = queryResolver;
                target = scope;
            }

            protected override IQueryClause ResolveNode(IQueryClause clause)
            {
                IQueryClause result = clause;
                return result;
            }

            protected override INode ResolveItem(INode node)
            {
                // Acts only when cjr is the group this binder was built for. Any other node passes
                // through unchanged.
                switch (cjr == target)
                {
                    case false:
                        return node;
                }

                switch (node.vl() == null)
                {
                    case false:
                        return node;
                }

                // Nodes that are not ColumnExpr go to the base class. A NameAdapter is returned as
                // it is.
                switch (node is ColumnExpr)
                {
                    case false:
                        return base.ResolveItem(node);
                }

                switch (node is NameAdapter)
                {
                    case false:
                        break;
                    default:
                        return node;
                }

                var column = (ColumnExpr) node;
                // Without a resolver no lookup is possible, and the column is returned unchanged.
                switch (null == resolver)
                {
                    case false:
                    {
                        var matches = new IReferenceList<IQueryClause>();
                        var enumerator = sources.S();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                var source = enumerator.Current;
                                // A source counts once however many of its columns match, because
                                // the inner loop stops at the first candidate whose H() equals
                                // C(). A null or empty column array skips the source.
                                var columns = resolver.IZ(source.t(), source.L(), source.a());
                                switch (columns != null && columns.Length != 0)
                                {
                                    case false:
                                        continue;
                                }

                                foreach (var candidate in columns)
                                {
                                    if (StringHelper.mK(candidate.H(), column.C()))
                                    {
                                        matches.Add(source);
                                        break;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            switch (enumerator != null)
                            {
                                case true:
                                    enumerator.Dispose();
                                    break;
                            }
                        }

                        // Two or more matching sources make the name ambiguous, and none makes it
                        // unknown. In either case only the first error is kept and the node is
                        // returned unqualified. Example: a column id supplied by two sources gives
                        // two matches and the message that column id is ambiguous.
                        switch (matches.H() > 1)
                        {
                            case true:
                            {
                                switch (error == null)
                                {
                                    case true:
                                        error = ErrorFormatter.JX(null, "Column '{0}' is ambiguous.", node.C());
                                        break;
                                }

                                return node;
                            }
                        }

                        switch (matches.H() == 0)
                        {
                            case true:
                            {
                                switch (error == null)
                                {
                                    case true:
                                        error = ErrorFormatter.JX(null, "Unknown column '{0}'.", node.C());
                                        break;
                                }

                                return node;
                            }
                        }

                        // Exactly one source matched, so the column is qualified with that
                        // source's p(). S() is carried along when vZ() is true, the same way
                        // Requalify does it.
                        var match = matches.r(0);
                        switch (column.vZ())
                        {
                            case true:
                                column = new ColumnExpr(new IQueryClause(match.p()), column.C(), ((INode) column).S());
                                break;
                            default:
                                column = new ColumnExpr(new IQueryClause(match.p()), column.C());
                                break;
                        }

                        return column;
                    }
                }

                return column;
            }

            public Exception GetError()
            {
                return error;
            }

            /// <summary>
            /// Rules passed to TableNameHelper.C when the binder lists its sources. Combine copies
            /// only t(), L(), a() and p(). IsEqual is true for RewriteKind.Alias, and for
            /// RewriteKind.Table only when both r() and i() are null. IsLess is always false.
            /// </summary>
            private sealed class DefaultRewriteRules : IRecordComparer
            {
                public IQueryClause Combine(IQueryClause clause, RewriteKind kind)
                {
                    return new IQueryClause(clause.t(), clause.L(), clause.a(), clause.p());
                }

                public bool IsEqual(IQueryClause clause, RewriteKind kind)
                {
                    switch (RewriteKind.Alias == kind)
                    {
                        case true:
                            return true;
                        default:
                        {
                            return RewriteKind.Table == kind && (clause.r() == null && null == clause.i());
                        }
                    }
                }

                public bool IsLess(IQueryClause clause, RewriteKind kind)
                {
                    return false;
                }
            }
        }
    }
}
