/*
 * Rewrite passes over query trees. Each RewriteRule subclass pairs a Matches test with an ApplyTo
 * that builds a new chained visitor, with no successor and the shared error list, and traverses
 * the node with it. Each ChainedVisitor here ignores nodes that are not ColumnSource and visits
 * both sides of a WrappedQuery; in most paths it then runs an ErrorCollectingVisitor over the node
 * before treating it as a QueryBlock and rewriting it. ColumnResolvingRewriter resolves
 * unqualified result columns to the one source that owns them, clause by clause, through a single
 * ResolverState that keeps the first failure. LongNameTruncator replaces routine names longer than
 * 128 characters, and ProjectionRewriter2 and ColumnProjectionRewriter rewrite join and order
 * entries by name or by printed formula. ReferenceVisitor walks nested queries and can clear a
 * block flag or empty its join list once the hidden columns are fully covered.
 */
namespace QueryEngine {
    using System;

    /// <summary>
    /// Rule for the DummyNames kind, built with a null config; it fires only on ColumnSource nodes.
    /// </summary>
    internal sealed class ErrorCollectorVisitor : RewriteRule {
        /// <summary>
        /// Holds the caller's list by reference, and each rewriter built in ApplyTo gets this same
        /// list.
        /// </summary>
        private System.Collections.Generic.IList<System.Exception> errors;
        public ErrorCollectorVisitor(System.Collections.Generic.IList<System.Exception> b) : base(VisitKind.DummyNames, null) {
            errors = b;
        }
        /// <summary>
        /// A new DummyNameRewriter is made on each call, so no visitor state carries from one node
        /// to the next. A null context is passed here, while the other rules pass Config.
        /// </summary>
        protected internal override void ApplyTo(IQueryNode b) {
            DummyNameRewriter c = new DummyNameRewriter(null, errors);
            c.Traverse(b, null);
        }
        protected internal override bool Matches(IQueryNode b) {
            bool c = b is ColumnSource;
            return c;
        }
    }
    /// <summary>
    /// NameNormalization rule that fires when HasTerms or IsPlainNode holds, and runs a
    /// TableReferenceNormalizer with the rule's Config.
    /// </summary>
    internal sealed class ExceptionAwareVisitor : RewriteRule {
        private System.Collections.Generic.IList<System.Exception> errors;
        public ExceptionAwareVisitor(Context b, System.Collections.Generic.IList<System.Exception> c) : base(VisitKind.NameNormalization, b) {
            this.errors = c;
        }
        protected internal override void ApplyTo(IQueryNode b) {
            TableReferenceNormalizer c = new TableReferenceNormalizer(null, this.errors);
            c.Traverse(b, Config);
        }
        protected internal override bool Matches(IQueryNode b) {
            bool c = RewriteRule.HasTerms(b) || RewriteRule.IsPlainNode(b);
            return c;
        }
    }
    /// <summary>
    /// NameNormalization rule that fires only when HasTerms holds. It runs the LongNameTruncator
    /// defined below, which has no successor visitor.
    /// </summary>
    internal sealed class TableErrorVisitor : RewriteRule {
        private System.Collections.Generic.IList<System.Exception> errors;
        public TableErrorVisitor(Context b, System.Collections.Generic.IList<System.Exception> c) : base(VisitKind.NameNormalization, b) {
            errors = c;
        }
        protected internal override void ApplyTo(IQueryNode b) {
            LongNameTruncator c = new LongNameTruncator(null, errors);
            c.Traverse(b, Config);
        }
        protected internal override bool Matches(IQueryNode b) {
            bool c = RewriteRule.HasTerms(b);
            return c;
        }
    }
    /// <summary>
    /// Rule for the Subqueries kind. It fires when HasTerms holds and runs a SubqueryWrapper with
    /// the rule's Config.
    /// </summary>
    internal sealed class ColumnErrorVisitor : RewriteRule {
        private System.Collections.Generic.IList<System.Exception> errors;
        public ColumnErrorVisitor(Context b, System.Collections.Generic.IList<System.Exception> c) : base(VisitKind.Subqueries, b) {
            errors = c;
        }
        protected internal override void ApplyTo(IQueryNode b) {
            SubqueryWrapper c = new SubqueryWrapper(null, errors);
            c.Traverse(b, Config);
        }
        protected internal override bool Matches(IQueryNode b) {
            bool c = RewriteRule.HasTerms(b);
            return c;
        }
    }
    /// <summary>
    /// Rewrites a query block so that unqualified ResultColumn references are qualified by the
    /// single candidate source that owns them. The select list, the primary field's join chain,
    /// HAVING, the join list, WHERE and order items are each handled in turn.
    /// </summary>
    internal sealed class ColumnResolvingRewriter : ChainedVisitor {
        /// <summary>
        /// Built once for the class and shared by Visit and FindOwner whenever DataTypeMapper.E
        /// computes candidates.
        /// </summary>
        private static readonly ReservedNamePolicy NamePolicy = new ReservedNamePolicy(true);
        public ColumnResolvingRewriter(ChainedVisitor b, System.Collections.Generic.IList<System.Exception> c) : base(b, c) {
        }
        /// <summary>
        /// A field with no parent is returned as it is. Otherwise the parent is placed as primary
        /// field of a temporary block with empty table sources and run through Visit, so the parent
        /// chain is resolved too. A new QueryField is built only if that run produced a different
        /// parent object; it keeps the column name, alias and table ref.
        /// </summary>
        private QueryField ResolveParent(QueryField b, Context c) {
            QueryBlock d;
            QueryField e, f;
            if (!b.HasParent()) {
                f = b;
            } else {
                d = new QueryBlock((SqlDialect2)null);
                d.SetTableSources(new ColumnList<ColumnBase>());
                d.SetPrimaryField(b.GetParentField());
                Visit(d, c);
                e = d.GetPrimaryField();
                // This is a reference test, so a parent that was rewritten in place and not
                // replaced keeps b unchanged.
                if (!ReferenceEquals(e, b.GetParentField())) {
                    f = new QueryField((string)null, (string)null, b.GetColumnName(), b.GetAlias(), b.GetTableRef(), e, (ColumnSource)null, (Ftp)null, (NameScope)null, (GroupClause)null);
                } else {
                    f = b;
                }
            }
            return f;
        }
        public override void Visit(IQueryNode b, Context c) {
            // Nodes that are not ColumnSource have nothing to resolve here.
            if (!(b is ColumnSource)) {
                return;
            }
            // Both halves of a wrapped query are resolved separately with the same context. The
            // wrapper itself is not rewritten.
            if (b is WrappedQuery) {
                Visit(((WrappedQuery)b).GetInnerQuery(), c);
                Visit(((WrappedQuery)b).GetRightQuery(), c);
                return;
            }

            // The error-collecting pass runs before candidates are computed, so it sees the block
            // as it stood before this rewrite.
            ErrorCollectingVisitor d = new ErrorCollectingVisitor(this, Errors, c);
            b.Accept(d);
            ColumnList<QueryField> e = DataTypeMapper.E(b, NamePolicy);
            // With no candidate sources there is nothing a column could resolve to, and the block
            // is left untouched.
            if (e.C() == 0) {
                return;
            }
            QueryBlock f = (QueryBlock)b;
            ColumnList<ColumnBase> h = f.GetTableSources();
            // Collects the table-source entries whose wT() is true. Once set as resultColumns,
            // they keep names that refer to these entries from being resolved in the Joins, Where
            // and OrderBy passes.
            ColumnList<ColumnBase> i = new ColumnList<ColumnBase>();
            // One state object serves every clause. Its mode is switched before each pass, and its
            // stored error persists across passes, so the first failure anywhere in the block is
            // the one kept.
            ColumnResolvingRewriter.ResolverState j = new ColumnResolvingRewriter.ResolverState();
            j.SetMode(ResolveMode.SelectList);
            j.SetContext(c);
            j.SetCandidates(e);
            // k is a moving bound, because expanding a ColumnProjection changes how many entries
            // the loop must cover.
            int k = f.GetTableSources().C();
            int l = 0;
            while (l < k) {
                ColumnBase m = h.t(l);
                if (m.wT()) {
                    i.Add(m);
                }
                // Entries whose bN() is non-null are skipped without any rewrite.
                if (m.bN() != null) {
                    l++;
                } else if (m is ColumnProjection) {
                    for (int o = 0; o < e.C(); o++) {
                        QueryField p = e.t(o);
                        QueryField q = new QueryField(p.GetAlias());
                        h.v(l + o, new ColumnProjection(q));
                    }
                    int r = e.C();
                    h.RemoveAt(l + r);
                    k--;
                    l += r;
                    k += r;
                } else {
                    // Other entries are rewritten in SelectList mode, where every unqualified
                    // ResultColumn matches. J replaces the entry only when a new object came back.
                    ColumnBase s = (ColumnBase)TreeRewriter.ReplaceSubtree((ExpressionBase)m, null, j);
                    if (!ReferenceEquals(m, s)) {
                        h.J(l, s);
                    }
                    l++;
                }
            }
            // This is set only after the select-list pass. That pass does not need it, because
            // SelectList mode returns true before resultColumns is consulted.
            j.SetResultColumns(i);
            f.SetTableSources(h);
            // Walks the primary field's join chain. Each binding's field has its parent resolved
            // and its expression O() rewritten. If either changed, a new Binding carrying over
            // J(), n() and v() is spliced into t by ReplaceJoin.
            QueryField t = f.GetPrimaryField();
            if (t.HasParent()) {
                t = this.ResolveParent(t, c);
            }
            Binding x = t.GetTableRef();
            while (x != null) {
                QueryField ab = x.q();
                if (ab.HasParent()) {
                    ab = this.ResolveParent(ab, c);
                }
                Expression ad = (Expression)TreeRewriter.ReplaceSubtree((ExpressionBase)x.O(), null, j);
                if (!(ReferenceEquals(ad, x.O()) && ReferenceEquals(ab, x.q()))) {
                    Binding af = new Binding(x.J(), ab, ad, x.n(), x.v());
                    t = TreeRewriter.ReplaceJoin(t, x, af);
                }
                // The walk continues from the possibly replaced field ab rather than from the old
                // binding's field.
                x = ab.GetTableRef();
            }
            // The primary field is written back only if some step produced a new object.
            if (!ReferenceEquals(t, f.GetPrimaryField())) {
                f.SetPrimaryField(t);
            }
            if (f.GetHavingCondition() != null) {
                // In Having mode any unqualified ResultColumn matches, as in SelectList mode, so
                // select-list names are not protected here.
                j.SetMode(ResolveMode.Having);
                f.SetHavingCondition((Expression)TreeRewriter.ReplaceSubtree((ExpressionBase)f.GetHavingCondition(), null, j));
            }
            ColumnList<ExpressionBase> aj = f.GetJoinList();
            if (aj != null && aj.C() > 0) {
                // Join entries are replaced in place. The list is handed back through SetJoins
                // with the block's current IsAggregate value.
                j.SetMode(ResolveMode.Joins);
                for (l = 0; l < aj.C(); l++) {
                    ExpressionBase am = aj.t(l);
                    ExpressionBase ao = TreeRewriter.ReplaceSubtree(am, null, j);
                    if (!ReferenceEquals(am, ao)) {
                        aj.J(l, ao);
                    }
                }
                f.SetJoins(aj, f.IsAggregate());
            }
            if (f.GetWhereCondition() != null) {
                j.SetMode(ResolveMode.Where);
                f.SetWhereCondition((Expression)TreeRewriter.ReplaceSubtree((ExpressionBase)f.GetWhereCondition(), null, j));
            }
            ColumnList<OrderItem> aq = f.GetSelectItems();
            if (aq != null && aq.C() > 0) {
                // Each order item's expression is resolved, and a changed item is rebuilt with its
                // M(), g() and R() values kept.
                j.SetMode(ResolveMode.OrderBy);
                for (l = 0; l < aq.C(); l++) {
                    OrderItem ar = aq.t(l);
                    ExpressionBase av = ar.v();
                    ExpressionBase ay = TreeRewriter.ReplaceSubtree(av, null, j);
                    if (!ReferenceEquals(av, ay)) {
                        aq.J(l, new OrderItem(ay, ar.M(), ar.g(), ar.R()));
                    }
                }
                f.SetSelectItems(aq);
            }
            // The first recorded error is thrown only when CanOptimize is true. Otherwise the
            // rewrites already applied stay and the error is not raised from here.
            if (f.CanOptimize() && j.GetError() != null) {
                throw j.GetError();
            }
        }
        /// <summary>
        /// Matcher used by TreeRewriter.ReplaceSubtree. Matches picks which nodes to replace, and
        /// Resolve builds the replacement from the candidate list. Mode starts as SelectList.
        /// </summary>
        internal sealed class ResolverState : IColumnMatcher {
            private ColumnList<QueryField> candidates;
            private ColumnList<ColumnBase> resultColumns;
            private Context context;
            public void SetMode(ResolveMode b) {
                mode = b;
            }
            public void SetContext(Context b) {
                context = b;
            }
            public void SetCandidates(ColumnList<QueryField> b) {
                this.candidates = b;
            }
            public void SetResultColumns(ColumnList<ColumnBase> b) {
                resultColumns = b;
            }
            /// <summary>
            /// Only a ResultColumn with no table qualifier can match. A ColumnProjection is
            /// rejected whenever a second expression is supplied. In Joins, Where and OrderBy
            /// modes, a name whose h() equals n() of a kept select-list entry is left alone; with
            /// no entries to compare, everything unqualified matches.
            /// </summary>
            public bool Matches(ExpressionBase b, ExpressionBase c) {
                if (b is ColumnProjection && c != null) {
                    return false;
                }
                if (!(b is ResultColumn)) {
                    return false;
                }
                ResultColumn d = (ResultColumn)b;
                if (d.GetTable() != null) {
                    return false;
                }
                if (mode == ResolveMode.SelectList || mode == ResolveMode.Having) {
                    return true;
                }
                if (resultColumns == null || resultColumns.C() == 0) {
                    return true;
                }
                using (ItemSequence<ColumnBase> j = resultColumns.n()) {
                    while (j.MoveNext()) {
                        ColumnBase e = j.Current;
                        if (StringUtil.Qn(e.n(), d.h())) {
                            return false;
                        }
                    }
                }
                return true;
            }
            /// <summary>
            /// Counts the candidates that own the column. With exactly one owner the column is
            /// requalified; with zero or several it is returned unchanged. For example, two
            /// nested-query candidates that both expose the name give two owners, so the error is
            /// ambiguous.
            /// </summary>
            public ExpressionBase Resolve(ExpressionBase b, ExpressionBase c) {
                ResultColumn d = (ResultColumn)b;
                ColumnList<QueryField> e = new ColumnList<QueryField>();
                for (int f = 0; this.candidates != null && f < this.candidates.C(); f++) {
                    QueryField h = this.candidates.t(f);
                    QueryField j = FindOwner(h, d, context);
                    if (j != null) {
                        e.Add(j);
                    }
                }
                // Only the first error is kept. Without one owner the name is returned unchanged. Exactly
                // one owning source is required, so two or more matches count as ambiguous and
                // none counts as unknown.
                if (e.C() > 1) {
                    if (error == null) {
                        error = ErrorFactory2.L("Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[] { d.h() });
                    }
                } else if (e.C() == 0) {
                    if (error == null) {
                        error = ErrorFactory2.L("Column Ambiguous Exception", "Unknown column '{0}'.", new object[] { d.h() });
                    }
                }
                // The result is the original node unless exactly one owner was found.
                ExpressionBase l;
                if (e.C() != 1) {
                    l = b;
                } else {
                    l = Requalify(d, e.t(0));
                }
                return l;
            }
            /// <summary>
            /// Returns b when it owns the column, or null otherwise, and only the first branch that
            /// applies is tried. For a nested query, any ColumnProjection source counts as a match
            /// regardless of its name. A parent field is checked by recursing over the candidates
            /// of a temporary block. A plain field is checked against the display names that the
            /// context's Vr returns.
            /// </summary>
            private QueryField FindOwner(QueryField b, ResultColumn c, Context d) {
                QueryField e = null;
                if (b.HasNestedQuery()) {
                    ColumnList<ColumnBase> f = b.GetNestedQuery().GetTableSources();
                    using (ItemSequence<ColumnBase> t = f.n()) {
                        while (t.MoveNext()) {
                            ColumnBase h = t.Current;
                            if (h is ColumnProjection) {
                                e = b;
                                break;
                            }
                            if (StringUtil.Qn(h.n(), c.h())) {
                                e = b;
                                break;
                            }
                        }
                    }
                } else if (b.HasParent()) {
                    QueryBlock j = new QueryBlock((SqlDialect2)null);
                    j.SetTableSources(new ColumnList<ColumnBase>());
                    j.SetPrimaryField(b.GetParentField());
                    ColumnList<QueryField> l = DataTypeMapper.E(j, ColumnResolvingRewriter.NamePolicy);
                    using (ItemSequence<QueryField> x = l.n()) {
                        while (x.MoveNext()) {
                            QueryField o = x.Current;
                            // Recursion goes through the parent's own candidates, but the owner
                            // reported is the outer field b.
                            if (null != FindOwner(o, c, d)) {
                                e = b;
                                break;
                            }
                        }
                    }
                } else if (b.IsPlainField() && d != null) {
                    ColumnMetadata[] p = d.Vr(b.GetSchemaName(), b.GetTableName(), b.GetColumnName());
                    for (int ad = 0; ad < p.Length; ad++) {
                        ColumnMetadata q = p[ad];
                        if (StringUtil.Qn(q.GetDisplayName(), c.h())) {
                            e = b;
                            break;
                        }
                    }
                }
                return e;
            }
            /// <summary>
            /// The new column is qualified by a QueryField built from the owner's alias and keeps
            /// the original h(). The original n() is passed along only when the column has an
            /// explicit alias.
            /// </summary>
            private ResultColumn Requalify(ResultColumn b, QueryField c) {
                ResultColumn d;
                if (b.HasExplicitAlias()) {
                    d = new ResultColumn(new QueryField(c.GetAlias()), b.h(), b.n());
                } else {
                    d = new ResultColumn(new QueryField(c.GetAlias()), b.h());
                }
                return d;
            }
            public System.Exception GetError() {
                System.Exception b = error;
                return b;
            }
            /// <summary>
            /// Every pass starts from SelectList until SetMode is called.
            /// </summary>
            private ResolveMode mode = ResolveMode.SelectList;
            private System.Exception error = null;
        }
    }
    /// <summary>
    /// Visitor that walks fields, nested queries and parent or child references with one shared
    /// context. On a QueryBlock it can turn off a flag through k(false) or empty the join list,
    /// based on the table's hidden columns.
    /// </summary>
    internal sealed class ReferenceVisitor : IVisitor {
        private Context context;
        public ReferenceVisitor(Context b) {
            context = b;
        }
        /// <summary>
        /// Recurses through the nested query, using a new visitor and swallowing any exception so
        /// one failing subquery does not stop the walk. It then recurses into the parent field and
        /// the table-ref field, and it stops at fields that have neither.
        /// </summary>
        public void VisitRequest(QueryField b) {
            ColumnSource c;
            QueryField e;
            Binding f;
            if (b.HasNestedQuery()) {
                c = b.GetNestedQuery();
                try {
                    c.Accept(new ReferenceVisitor(context));
                } catch (System.Exception) {
                }
            }
            if (b.HasParent()) {
                e = b.GetParentField();
                VisitRequest(e);
            }
            if (b.HasTableRef()) {
                f = b.GetTableRef();
                VisitRequest(f.q());
            }
        }
        /// <summary>
        /// Acts only on a QueryBlock whose n() is true or whose join list is non-empty. It also
        /// needs no matching item in the table sources and a plain primary field. The hidden
        /// columns come from the primary field's table metadata.
        /// </summary>
        public void VisitHint(IQueryNode b) {
            if (!(b is QueryBlock)) {
                return;
            }
            QueryBlock c = (QueryBlock)b;
            if (!c.n() && c.GetJoinList().C() == 0) {
                return;
            }
            if (QueryShapeChecker.HasMatchingItem(c.GetTableSources())) {
                return;
            }
            QueryField d = b.GetPrimaryField();
            if (!d.IsPlainField()) {
                return;
            }
            // Starts empty, so a failed metadata lookup leaves h empty. Both count checks below
            // then fail, because they require a positive hidden-column count.
            ColumnMetadata[] e = new ColumnMetadata[0];
            try {
                e = context.Vr(d.GetSchemaName(), d.GetTableName(), d.GetColumnName());
            } catch (System.Exception) {
            }
            TypedList<ColumnMetadata> h = new TypedList<ColumnMetadata>();
            for (int y = 0; y < e.Length; y++) {
                ColumnMetadata i = e[y];
                if (i.IsHidden()) {
                    h.Add(i);
                }
            }
            // The ranker gives 0 to a ResultColumn whose h() names a hidden column and -1 to
            // everything else. DataTypeMapper.L fills k from the table sources using it.
            IRanker<ColumnBase> j = new ReferenceVisitor.ColumnNameComparer<ColumnBase>(h);
            ColumnList<ColumnBase> k = new ColumnList<ColumnBase>();
            DataTypeMapper.L<ColumnBase>(b.GetTableSources(), k, j);
            // When the select list, filtered by the comparer, yields as many distinct names as
            // there are hidden columns, the flag is turned off through k(false).
            if (CountDistinctNames(k) == h.CountItems() && h.CountItems() > 0) {
                c.k(false);
            }
            // The flag is also turned off when every join entry names a column in the select list.
            // A non-column entry or a single unmatched column stops the scan, and l then falls short
            // of the count.
            if (c.n() && c.GetJoinList().C() > 0) {
                int l = 0;
                using (ItemSequence<ExpressionBase> ab = c.GetJoinList().n()) {
                    while (ab.MoveNext()) {
                        ExpressionBase m = ab.Current;
                        if (!(m is ColumnBase)) {
                            break;
                        }
                        bool o = false;
                        ColumnBase p = (ColumnBase)m;
                        using (ItemSequence<ColumnBase> ad = c.GetTableSources().n()) {
                            while (ad.MoveNext()) {
                                ColumnBase q = ad.Current;
                                if (StringUtil.Qn(p.n(), q.n())) {
                                    o = true;
                                    break;
                                }
                            }
                        }
                        if (!o) {
                            break;
                        }
                        l++;
                    }
                }
                if (l == c.GetJoinList().C()) {
                    c.k(false);
                }
            }
            // Builds r from the join list's ResultColumn entries, and other join entries are not
            // added. Each entry is swapped for the first non-projection select-list ResultColumn
            // with the same n(); when none matches, the join entry itself is used.
            ColumnList<ColumnBase> r = new ColumnList<ColumnBase>();
            for (int s = 0; s < c.GetJoinList().C(); s++) {
                ExpressionBase m = c.GetJoinList().t(s);
                if (m is ResultColumn) {
                    ResultColumn t = (ResultColumn)m;
                    using (ItemSequence<ColumnBase> ad = b.GetTableSources().n()) {
                        while (ad.MoveNext()) {
                            ColumnBase q = ad.Current;
                            if (q is ColumnProjection) {
                                continue;
                            }
                            if (!(q is ResultColumn)) {
                                continue;
                            }
                            if (StringUtil.Qn(q.n(), t.n())) {
                                t = (ResultColumn)q;
                                break;
                            }
                        }
                    }
                    r.Add(t);
                }
            }
            // k is reused, so it is cleared before being refilled from r. When the join entries
            // cover as many distinct names as there are hidden columns, the whole join list is
            // emptied.
            k.Clear();
            DataTypeMapper.L<ColumnBase>(r, k, j);
            if (CountDistinctNames(k) == h.CountItems() && h.CountItems() > 0) {
                c.GetJoinList().Clear();
            }
        }
        public void VisitRoute(ColumnBase b) {
        }
        /// <summary>
        /// Counts names by h(), so entries that StringUtil.Qn treats as equal count once. Each name
        /// is checked against all kept names by a linear search.
        /// </summary>
        private static int CountDistinctNames(ColumnList<ColumnBase> b) {
            System.Collections.Generic.List<string> c = new System.Collections.Generic.List<string>();
            using (ItemSequence<ColumnBase> d = b.n()) {
                while (d.MoveNext()) {
                    ColumnBase e = d.Current;
                    if (!c.Exists(f => StringUtil.Qn(f, e.h()))) {
                        c.Add(e.h());
                    }
                }
            }
            return c.Count;
        }
        /// <summary>
        /// Finds the column source behind a ParentRef through p() or a ChildRef through Y().
        /// Because the ChildRef test runs second, its source wins if both apply. The source is
        /// visited with a new visitor, and exceptions are swallowed.
        /// </summary>
        public void VisitFault(Expression b) {
            ColumnSource c = null;
            ParentRef d;
            ChildRef e;
            if (b is ParentRef) {
                d = (ParentRef)b;
                c = d.p();
            }
            if (b is ChildRef) {
                e = (ChildRef)b;
                c = e.Y();
            }
            if (c == null) {
                return;
            }
            try {
                c.Accept(new ReferenceVisitor(context));
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Ranker built over the hidden-column list from VisitHint. It returns 0 only for a
        /// ResultColumn whose h() finds an entry that is also hidden, and -1 otherwise.
        /// </summary>
        internal sealed class ColumnNameComparer<mU> : IRanker<mU> where mU : ColumnBase {
            private readonly TypedList<ColumnMetadata> columns;
            public ColumnNameComparer(TypedList<ColumnMetadata> b) {
                columns = b;
            }
            public int Rank2222(mU b) {
                ColumnMetadata c;
                int d;
                if (!(b is ResultColumn)) {
                    d = -1;
                } else {
                    c = FindColumn(b.h());
                    if (null == c) {
                        d = -1;
                    } else if (c.IsHidden()) {
                        d = 0;
                    } else {
                        d = -1;
                    }
                }
                return d;
            }
            /// <summary>
            /// Returns the first entry whose display name Qn-matches b, or null when none does.
            /// </summary>
            private ColumnMetadata FindColumn(string b) {
                using (Cursor2<ColumnMetadata> e = columns.CreateEnumerator()) {
                    while (e.MoveNext()) {
                        ColumnMetadata c = e.Current;
                        if (StringUtil.Qn(b, c.GetDisplayName())) {
                            return c;
                        }
                    }
                }
                return null;
            }
        }
    }
    /// <summary>
    /// Replaces routine-reference table sources whose names run past 128 characters.
    /// </summary>
    internal sealed class LongNameTruncator : ChainedVisitor {
        public LongNameTruncator(ChainedVisitor b, System.Collections.Generic.IList<System.Exception> c) : base(b, c) {
        }
        public override void Visit(IQueryNode b, Context c) {
            if (!(b is ColumnSource)) {
                return;
            }
            if (b is WrappedQuery) {
                Visit(((WrappedQuery)b).GetInnerQuery(), c);
                Visit(((WrappedQuery)b).GetRightQuery(), c);
                return;
            }

            // Errors are collected before any name is changed.
            ErrorCollectingVisitor d = new ErrorCollectingVisitor(this, Errors, c);
            b.Accept(d);
            QueryBlock e = (QueryBlock)b;
            ColumnList<ColumnBase> f = new ColumnList<ColumnBase>();
            bool h = false;
            using (ItemSequence<ColumnBase> l = e.GetTableSources().n()) {
                while (l.MoveNext()) {
                    ColumnBase i = l.Current;
                    // Applies only when the entry's n() equals the n() of a RoutineReference
                    // rebuilt from the same h() and arguments, and that name is longer than 128. A
                    // name of exactly 128 characters stays as it is.
                    if (i is RoutineReference && StringUtil.Qn(i.n(), new RoutineReference(i.h(), ((RoutineReference)i).GetArguments()).n()) && i.n().Length > 128) {
                        h = true;
                        string j = i.n();
                        j = StringUtil2.C(j, 0, 128);
                        // The replacement takes StringUtil2.C(j, 0, 128) as its name and keeps
                        // h(), arguments, wT() and options.
                        f.Add(new RoutineReference(i.h(), j, ((RoutineReference)i).GetArguments(), i.wT(), ((RoutineReference)i).GetOptions()));
                    } else {
                        f.Add(i);
                    }
                }
            }
            // h records whether any entry changed, and the table sources are replaced only then. f
            // holds every entry, changed or not, in its original order.
            if (h) {
                e.SetTableSources(f);
            }
        }
    }
    /// <summary>
    /// Rewrites the join list when mode is Joins, or the order items when mode is OrderBy, by
    /// replacing a ResultColumn that names a kept table-source entry with an expression built from
    /// that entry. The mode is fixed at construction, and any other mode changes nothing.
    /// </summary>
    internal sealed class ProjectionRewriter2 : ChainedVisitor {
        private readonly ResolveMode mode;
        /// <summary>
        /// One resolver is reused across visits, and SetColumns refreshes its column list each
        /// time.
        /// </summary>
        private readonly ProjectionRewriter2.NameMatchResolver resolver;
        public ProjectionRewriter2(ChainedVisitor b, System.Collections.Generic.IList<System.Exception> c, ResolveMode d) : base(b, c) {
            mode = d;
            resolver = new ProjectionRewriter2.NameMatchResolver(mode);
        }
        public override void Visit(IQueryNode b, Context c) {
            if (!(b is ColumnSource)) {
                return;
            }
            if (b is WrappedQuery) {
                Visit(((WrappedQuery)b).GetInnerQuery(), c);
                Visit(((WrappedQuery)b).GetRightQuery(), c);
                return;
            }

            QueryBlock d = (QueryBlock)b;
            // A block with no primary field is skipped before errors are collected.
            if (d.GetPrimaryField() == null) {
                return;
            }
            ErrorCollectingVisitor e = new ErrorCollectingVisitor(this, Errors, c);
            b.Accept(e);
            // There is nothing to rewrite when the clause this instance handles is empty.
            if (mode == ResolveMode.Joins && d.GetJoinList().C() == 0) {
                return;
            }
            if (mode == ResolveMode.OrderBy && d.GetSelectItems().C() == 0) {
                return;
            }
            // Only table-source entries whose wT() is true are offered as replacement targets.
            ColumnList<ColumnBase> f = new ColumnList<ColumnBase>();
            using (ItemSequence<ColumnBase> q = d.GetTableSources().n()) {
                while (q.MoveNext()) {
                    ColumnBase h = q.Current;
                    if (h.wT()) {
                        f.Add(h);
                    }
                }
            }
            resolver.SetColumns(f);
            ExpressionBase k;
            if (mode == ResolveMode.Joins) {
                ColumnList<ExpressionBase> i = d.GetJoinList();
                for (int j = 0; j < i.C(); j++) {
                    k = TreeRewriter.ReplaceSubtree(i.t(j), null, resolver);
                    if (!ReferenceEquals(k, i.t(j))) {
                        i.J(j, k);
                    }
                }
                d.SetJoins(i, d.IsAggregate());
            }
            if (mode == ResolveMode.OrderBy) {
                ColumnList<OrderItem> l = d.GetSelectItems();
                for (int j = 0; j < l.C(); j++) {
                    OrderItem m = l.t(j);
                    ExpressionBase o = m.v();
                    k = TreeRewriter.ReplaceSubtree(o, null, resolver);
                    if (!ReferenceEquals(k, o)) {
                        l.J(j, new OrderItem(k, m.M(), m.g(), m.R()));
                    }
                }
                d.SetSelectItems(l);
            }
        }
        /// <summary>
        /// Matches on equality of n() under StringUtil.Qn against the loaded columns.
        /// </summary>
        internal sealed class NameMatchResolver : IColumnMatcher {
            private ColumnList<ColumnBase> columns;
            private readonly ResolveMode mode;
            public void SetColumns(ColumnList<ColumnBase> b) {
                columns = b;
            }
            public NameMatchResolver(ResolveMode b) {
                mode = b;
            }
            public bool Matches(ExpressionBase b, ExpressionBase c) {
                // In Joins mode only a ResultColumn with no second expression matches, while in
                // OrderBy mode any ResultColumn can. In other modes nothing matches.
                if (b is ResultColumn && ((c == null && mode == ResolveMode.Joins) || mode == ResolveMode.OrderBy)) {
                    string d = ((ResultColumn)b).n();
                    using (ItemSequence<ColumnBase> j = columns.n()) {
                        while (j.MoveNext()) {
                            ColumnBase e = j.Current;
                            string f = e.n();
                            if (StringUtil.Qn(f, d)) {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// The first column whose n() matches is wrapped by ExpressionBuilder with a null
            /// alias. Without a match the node is returned unchanged.
            /// </summary>
            public ExpressionBase Resolve(ExpressionBase b, ExpressionBase c) {
                string d = ((ResultColumn)b).n();
                using (ItemSequence<ColumnBase> j = columns.n()) {
                    while (j.MoveNext()) {
                        ColumnBase e = j.Current;
                        string f = e.n();
                        if (StringUtil.Qn(f, d)) {
                            ExpressionBuilder h = new ExpressionBuilder();
                            return h.WithOperand(e).WithAlias(null).Build();
                        }
                    }
                }
                return b;
            }
        }
    }
    /// <summary>
    /// Same flow as ProjectionRewriter2, but a RoutineReference in a join or order entry is
    /// replaced when its printed formula equals that of a kept table-source entry.
    /// </summary>
    internal sealed class ColumnProjectionRewriter : ChainedVisitor {
        private readonly ResolveMode mode;
        /// <summary>
        /// The field initializer creates the mapper once per rewriter, and LoadNames reloads it on
        /// every visit.
        /// </summary>
        private readonly ColumnProjectionRewriter.ColumnNameMapper mapper = new ColumnProjectionRewriter.ColumnNameMapper();
        public ColumnProjectionRewriter(ChainedVisitor b, System.Collections.Generic.IList<System.Exception> c, ResolveMode d) : base(b, c) {
            mode = d;
        }
        public override void Visit(IQueryNode b, Context c) {
            if (!(b is ColumnSource)) {
                return;
            }
            if (b is WrappedQuery) {
                Visit(((WrappedQuery)b).GetInnerQuery(), c);
                Visit(((WrappedQuery)b).GetRightQuery(), c);
                return;
            }

            QueryBlock d = (QueryBlock)b;
            if (d.GetPrimaryField() == null) {
                return;
            }
            ErrorCollectingVisitor e = new ErrorCollectingVisitor(this, Errors, c);
            b.Accept(e);
            if (mode == ResolveMode.Joins && d.GetJoinList().C() == 0) {
                return;
            }
            if (mode == ResolveMode.OrderBy && d.GetSelectItems().C() == 0) {
                return;
            }
            ColumnList<ColumnBase> f = new ColumnList<ColumnBase>();
            using (ItemSequence<ColumnBase> r = d.GetTableSources().n()) {
                while (r.MoveNext()) {
                    ColumnBase i = r.Current;
                    if (i.wT()) {
                        f.Add(i);
                    }
                }
            }
            this.mapper.LoadNames(f);
            ExpressionBase l;
            if (mode == ResolveMode.Joins) {
                ColumnList<ExpressionBase> j = d.GetJoinList();
                for (int k = 0; k < j.C(); k++) {
                    l = TreeRewriter.ReplaceSubtree(j.t(k), null, this.mapper);
                    if (!ReferenceEquals(l, j.t(k))) {
                        j.J(k, l);
                    }
                }
                d.SetJoins(j, d.IsAggregate());
            }
            if (mode == ResolveMode.OrderBy) {
                ColumnList<OrderItem> m = d.GetSelectItems();
                for (int k = 0; k < m.C(); k++) {
                    OrderItem o = m.t(k);
                    ExpressionBase p = o.v();
                    l = TreeRewriter.ReplaceSubtree(p, null, this.mapper);
                    if (!ReferenceEquals(l, p)) {
                        m.J(k, new OrderItem(l, o.M(), o.g(), o.R()));
                    }
                }
                d.SetSelectItems(m);
            }
        }
        /// <summary>
        /// Keeps formulas parallel to columns: entry f holds the printed text of column f, or null
        /// when that column is not a RoutineReference, the printer is missing or printing threw.
        /// Matches and Resolve rely on both lists having the same count.
        /// </summary>
        internal sealed class ColumnNameMapper : IColumnMatcher {
            private ColumnList<ColumnBase> columns;
            private TypedList<string> formulas;
            private FormulaPrinter printer;
            /// <summary>
            /// If FormulaPrinter.C() throws, printer stays null. Matches then returns false and
            /// Resolve returns its input unchanged.
            /// </summary>
            public ColumnNameMapper() {
                try {
                    printer = FormulaPrinter.C();
                } catch (System.Exception) {
                }
            }
            public void LoadNames(ColumnList<ColumnBase> b) {
                columns = b;
                formulas = new TypedList<string>();
                using (ItemSequence<ColumnBase> f = b.n()) {
                    while (f.MoveNext()) {
                        ColumnBase c = f.Current;
                        bool d = false;
                        try {
                            if (printer != null && c is RoutineReference) {
                                formulas.Add(printer.Mg(c));
                                d = true;
                            }
                        } catch (System.Exception) {
                        }
                        if (!d) {
                            formulas.Add(null);
                        }
                    }
                }
            }
            /// <summary>
            /// The printed text of b is compared with string.Equals, which is ordinal, against
            /// every entry for which StringUtil.yv is false. A print failure counts as no match.
            /// </summary>
            public bool Matches(ExpressionBase b, ExpressionBase c) {
                string d;
                if (printer == null || !(b is RoutineReference)) {
                    return false;
                }
                try {
                    d = printer.Mg(b);
                } catch (System.Exception) {
                    return false;
                }
                for (int f = 0; f < columns.C(); f++) {
                    string i = formulas.GetAt(f);
                    if (!StringUtil.yv(i) && d.Equals(i)) {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Scans in column order, so the first entry with equal printed text wins. The
            /// expression becomes a ResultColumn named by that entry's n().
            /// </summary>
            public ExpressionBase Resolve(ExpressionBase b, ExpressionBase c) {
                string d;
                if (printer == null || !(b is RoutineReference)) {
                    return b;
                }
                try {
                    d = printer.Mg(b);
                } catch (System.Exception) {
                    return b;
                }
                for (int f = 0; f < columns.C(); f++) {
                    ColumnBase i = columns.t(f);
                    string j = formulas.GetAt(f);
                    if (!StringUtil.yv(j) && d.Equals(j)) {
                        return new ResultColumn(i.n());
                    }
                }
                return b;
            }
        }
    }
}
