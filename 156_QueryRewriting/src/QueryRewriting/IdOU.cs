/*
 * Rewrites parsed query trees in place. NormalizationRunner builds an ordered list of
 * ResultRewriter rules from the flags of an ArrayFactory and runs each one against a node in that
 * order. PatternRule and GuardRule are two of those rules; each hands the node to a visitor,
 * SubstitutionApplier or EqualityRewriter, that recurses through JoinNode sides down to single
 * SelectNode trees and writes changed predicates back onto them. EqualityRewriter gathers
 * column-to-column equalities from joins into VariableBinding pairs and copies qualifying
 * comparisons onto the bound column, while EqualityCollapser drops comparisons against a one-item
 * ProcedureCall whose inner query names the same catalog, schema and name. NodeFlagsProbe is a
 * separate walker that only records which node kinds it met.
 */
using System;
namespace QueryRewriting {
    /// <summary>
    /// Prunes a predicate tree by removing comparison leaves that IsRedundantSubquery accepts, then
    /// rejoins what is left so the tree stays well formed.
    /// </summary>
    internal sealed class EqualityCollapser : ExpressionVisitor {
        public EqualityCollapser(ExpressionVisitor parent, ResultList<Exception> errors) : base(parent, errors) {
        }
        /// <summary>
        /// The simplified predicate may be null when every leaf under operator kind 1 was dropped,
        /// and that null is then handed to iw like any other result.
        /// </summary>
        public override void Process(QueryNode node, IDataSource source, QueryScope scope) {
            PredicateNode condition = node.Tf();
            PredicateNode rewritten = this.Simplify(condition, node.Tv());
            // Simplify returns the very same object when nothing was removed, so a reference
            // comparison is enough to tell whether iw has to be called at all.
            bool unchanged = (object)rewritten == (object)condition;
            if (!unchanged) {
                node.iw(rewritten);
            }
        }
        /// <summary>
        /// Recurses only through LogicalCondition nodes of operator kind 1; any other logical kind
        /// is returned untouched even if its children hold removable comparisons. A return of null
        /// means the whole subtree is dropped.
        /// </summary>
        private PredicateNode Simplify(PredicateNode condition, SelectQuery table) {
            if (condition is LogicalCondition) {
                LogicalCondition logical = (LogicalCondition)condition;
                if (logical.GetKind() == (LogicalOperator)1) {
                    Expression left = logical.GetLeft();
                    Expression right = logical.GetRight();
                    Expression newLeft = left;
                    Expression newRight = right;
                    // Children that are plain Expression values rather than PredicateNode cannot
                    // be simplified and keep their original reference, so they never count as
                    // changed.
                    if (left is PredicateNode) {
                        newLeft = this.Simplify((PredicateNode)left, table);
                    }
                    if (right is PredicateNode) {
                        newRight = this.Simplify((PredicateNode)right, table);
                    }
                    // Change is detected by reference identity, not structural equality, which
                    // relies on Simplify returning its input unchanged when there is nothing to
                    // remove.
                    bool changed = false;
                    if ((object)newLeft != (object)left) {
                        changed = true;
                    }
                    if ((object)newRight != (object)right) {
                        changed = true;
                    }
                    if (changed) {
                        // Worked case: for A kind1 B where only B is redundant, newRight is null
                        // and the method returns A alone; if both are redundant the parent
                        // receives null and drops this node too.
                        if (newLeft == null && newRight == null) {
                            return null;
                        }
                        if (newLeft == null) {
                            return (PredicateNode)newRight;
                        }
                        if (newRight == null) {
                            return (PredicateNode)newLeft;
                        }
                        // A new node is built instead of mutating the old one, so any other holder
                        // of the original LogicalCondition still sees the unpruned tree.
                        return new LogicalCondition(newLeft, logical.GetKind(), newRight);
                    }
                }
            } else {
                if (condition is BinaryExpression) {
                    // A redundant comparison is signalled by returning null, which the kind-1
                    // branch above turns into removal of that operand.
                    if (this.IsRedundantSubquery((BinaryExpression)condition, table)) {
                        return null;
                    }
                }
            }
            return condition;
        }
        /// <summary>
        /// Accepts only a comparison of operator kind 12 with a ColumnReference on the U side and a
        /// ProcedureCall on the N side whose inner ColumnSetNode is bare: it must have no Tf
        /// predicate, an empty or absent Lr list, zero from A and D, exactly one Th entry matching
        /// the column by F, and the same table as the outer query.
        /// </summary>
        private bool IsRedundantSubquery(BinaryExpression comparison, SelectQuery table) {
            // A null comparison or any other operator or operand shape falls straight through to
            // the final false.
            if (comparison != null && comparison.G() == (ConditionOperator)12 && comparison.U() is ColumnReference && comparison.N() is ProcedureCall) {
                ColumnReference column = (ColumnReference)comparison.U();
                ProcedureCall call = (ProcedureCall)comparison.N();
                ColumnSetNode inner = call.N();
                // Each of the following checks rejects the comparison as soon as the inner query
                // carries anything beyond a single projected item over one table.
                if (inner.Tf() != null) {
                    return false;
                }
                // A null Lr list is treated the same as an empty one; only a list with at least
                // one entry blocks the rewrite.
                if (inner.Lr() != null && inner.Lr().l() > 0) {
                    return false;
                }
                if (inner.A() > 0) {
                    return false;
                }
                if (inner.D() > 0) {
                    return false;
                }
                ExpressionList<Expression2> columns = inner.Th();
                // Exactly one item is required: zero items or a null list, and two or more items,
                // all return false.
                if (columns == null || columns.l() != 1) {
                    return false;
                }
                // The outer column and the single inner item are matched only by their F values
                // through StringUtil2.uQ; TB on the column is not consulted here.
                if (!StringUtil2.uQ(column.F(), columns.t(0).F())) {
                    return false;
                }
                // The table test comes last, so it runs only after every structural check above
                // has passed.
                if (this.SameTable(table, inner.Tv())) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Treats two queries as the same table only when both are non-null and their catalog,
        /// schema and name all match through StringUtil2.uQ, compared in that order with the first
        /// mismatch deciding false.
        /// </summary>
        private bool SameTable(SelectQuery first, SelectQuery second) {
            bool same;
            if (first == null || second == null) {
                same = false;
            } else {
                if (!StringUtil2.uQ(first.GetCatalog(), second.GetCatalog())) {
                    same = false;
                } else {
                    if (!StringUtil2.uQ(first.GetSchema(), second.GetSchema())) {
                        same = false;
                    } else {
                        if (!StringUtil2.uQ(first.GetName(), second.GetName())) {
                            same = false;
                        } else {
                            same = true;
                        }
                    }
                }
            }
            return same;
        }
    }
    /// <summary>
    /// Visitor that runs a SubstitutionMap over the predicates of each SelectNode and over the
    /// nested TableSource chain reachable from its SelectQuery, replacing each part with the map's
    /// output.
    /// </summary>
    internal sealed class SubstitutionApplier : ExpressionVisitor {
        public SubstitutionApplier(ExpressionVisitor parent, ResultList<Exception> errors) : base(parent, errors) {
        }
        /// <summary>
        /// Node kinds other than ColumnSetNode are ignored entirely, and a JoinNode is never
        /// rewritten itself, only its two sides.
        /// </summary>
        public override void Process(QueryNode node, IDataSource source, QueryScope scope) {
            if (node is ColumnSetNode) {
                if (node is JoinNode) {
                    // Both sides are visited with the same source and scope, so a nested join is
                    // flattened into repeated visits down to its SelectNode leaves.
                    Process(((JoinNode)node).t(), source, scope);
                    Process(((JoinNode)node).E(), source, scope);
                } else {
                    // The cast throws InvalidCastException for a ColumnSetNode that is neither a
                    // JoinNode nor a SelectNode.
                    SelectNode select = (SelectNode)node;
                    // The walker runs over the whole select before any substitution, reporting
                    // through the inherited error list d.
                    ErrorCollectingWalker walker = new ErrorCollectingWalker(this, d, source, scope);
                    walker.Walk(select);
                    // One map instance serves both predicates in turn, so whatever state p leaves
                    // after the first call is still there for the second.
                    SubstitutionMap map = new SubstitutionMap();
                    PredicateNode where = select.Tf();
                    if (where != null) {
                        map.p(where);
                        // The result of S is written back unconditionally here, even when p made
                        // no change, unlike RewriteSource which skips unchanged parts.
                        select.iw((PredicateNode)map.S());
                    }
                    PredicateNode having = select.N();
                    if (having != null) {
                        map.p(having);
                        select.c((PredicateNode)map.S());
                    }
                    SelectQuery table = select.Tv();
                    // Only a query with a TableSource from GetWhere can have a nested source to
                    // rewrite; otherwise the SelectQuery is left as is.
                    if (table != null && table.GetWhere() != null) {
                        TableSource join = RewriteSource(table.GetWhere());
                        // RewriteSource returns null to mean nothing changed, so the select keeps
                        // its original SelectQuery object in that case.
                        if (join != null) {
                            select.iM(SelectQuery.BuilderFrom(table).E(join).S());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds a TableSource bottom-up: first its own SelectQuery's nested TableSource by
        /// recursion, then its N predicate through a fresh SubstitutionMap. Returns null when
        /// neither part changed, and a new TableSource carrying the p, D and A values of the old
        /// one when either did.
        /// </summary>
        private TableSource RewriteSource(TableSource source) {
            if (source != null) {
                SelectQuery table = source.V();
                bool tableChanged = false;
                if (table != null && table.GetWhere() != null) {
                    // Recursion follows the chain SelectQuery to GetWhere to V to GetWhere until a
                    // level has no nested source, then unwinds, rebuilding each SelectQuery only
                    // where something below it changed.
                    TableSource inner = RewriteSource(table.GetWhere());
                    if (inner != null) {
                        tableChanged = true;
                        table = SelectQuery.BuilderFrom(table).E(inner).S();
                    }
                }
                bool conditionChanged = false;
                SubstitutionMap map = null;
                // The map is created only when there is a predicate to rewrite; the bool from p
                // decides whether its S output is used.
                if (source.N() != null) {
                    map = new SubstitutionMap();
                    PredicateNode condition = source.N();
                    conditionChanged = map.p(condition);
                }
                // When the predicate changed, the new TableSource also takes the possibly rebuilt
                // table, so a change at both levels is kept in one object.
                if (conditionChanged) {
                    return new TableSource(source.p(), table, (PredicateNode)map.S(), source.D(), source.A());
                }
                // Reached only when the predicate was absent or unchanged, so the original N
                // predicate is carried over.
                if (tableChanged) {
                    return new TableSource(source.p(), table, source.N(), source.D(), source.A());
                }
            }
            return null;
        }
    }
    /// <summary>
    /// Rule registered under ProviderKind 24 that applies SubstitutionApplier to the node it
    /// receives.
    /// </summary>
    internal sealed class PatternRule : ResultRewriter {
        public PatternRule(IDataSource dataSource, ResultList<Exception> errors) : base((ProviderKind)24, dataSource, errors) {
        }
        /// <summary>
        /// A fresh applier is built on each call with no parent, sharing the rule's error list bvx,
        /// so no visitor state survives between executions.
        /// </summary>
        public override void Execute(QueryNode node, QueryScope scope) {
            SubstitutionApplier applier = new SubstitutionApplier(null, bvx);
            applier.I(node, bvw, scope);
        }
        /// <summary>
        /// Applicability is decided entirely by ResultRewriter.S, with no extra test of its own.
        /// </summary>
        protected internal override bool CanApply(QueryNode node) {
            bool applicable = ResultRewriter.S(node);
            return applicable;
        }
    }
    /// <summary>
    /// Visitor that propagates comparisons across join equalities: for each SelectNode with joins
    /// it collects VariableBinding pairs from the join predicates and rewrites its Tf predicate so
    /// that a comparison on one bound column is also stated on its partner.
    /// </summary>
    internal sealed class EqualityRewriter : ExpressionVisitor {
        public EqualityRewriter(ExpressionVisitor parent, ResultList<Exception> errors) : base(parent, errors) {
        }
        /// <summary>
        /// As in SubstitutionApplier, JoinNode sides are visited recursively and only SelectNode
        /// leaves are rewritten; the walker runs first on every select.
        /// </summary>
        public override void Process(QueryNode node, IDataSource source, QueryScope scope) {
            if (node is ColumnSetNode) {
                if (node is JoinNode) {
                    Process(((JoinNode)node).t(), source, scope);
                    Process(((JoinNode)node).E(), source, scope);
                } else {
                    SelectNode select = (SelectNode)node;
                    ErrorCollectingWalker walker = new ErrorCollectingWalker(this, d, source, scope);
                    walker.Walk(select);
                    SelectQuery table = select.Tv();
                    // A select without a SelectQuery from Tv is left alone after walking, even if
                    // it has a join list.
                    if (table == null) {
                        return;
                    }
                    ExpressionList<TableSource> joins = select.Lr();
                    // With no join entries there can be no bindings, so the predicate is not
                    // touched at all.
                    if (joins != null && joins.l() != 0) {
                        PredicateNode condition = select.Tf();
                        PredicateNode rewritten = RewriteWhere(joins, condition);
                        // The rewritten predicate is stored even when it is unchanged or null,
                        // since Rewrite builds new LogicalCondition and WrapperNode objects on
                        // every kind-2 or wrapper level.
                        select.iw(rewritten);
                    }
                }
            }
        }
        /// <summary>
        /// Bindings are gathered once per select and reused for every part of the predicate tree.
        /// </summary>
        private PredicateNode RewriteWhere(ExpressionList<TableSource> joins, PredicateNode condition) {
            ResultList<VariableBinding> bindings = CollectBindings(joins);
            PredicateNode result;
            // When F on the bindings list returns true the original predicate is passed back as
            // is, without any tree walk.
            if (bindings.F()) {
                result = condition;
            } else {
                result = Rewrite(condition, bindings);
            }
            return result;
        }
        /// <summary>
        /// Descends through kind-2 LogicalCondition and WrapperNode layers, then for everything
        /// else adds implied comparisons and expands nested kind-1 trees. The descent happens
        /// before AddImpliedConditions, so implied comparisons are added inside each kind-2 branch
        /// separately rather than across it.
        /// </summary>
        private static PredicateNode Rewrite(PredicateNode condition, ResultList<VariableBinding> bindings) {
            if (condition == null) {
                return null;
            }
            if (condition is LogicalCondition) {
                LogicalCondition logical = (LogicalCondition)condition;
                // Both operands are rewritten independently and a new kind-2 node is always
                // returned, so the caller never gets the original object back from this branch.
                if (logical.GetKind() == (LogicalOperator)2) {
                    PredicateNode left = Rewrite((PredicateNode)logical.GetLeft(), bindings);
                    PredicateNode right = Rewrite((PredicateNode)logical.GetRight(), bindings);
                    return new LogicalCondition(left, (LogicalOperator)2, right);
                }
            } else {
                // The wrapper is rebuilt around the rewritten inner predicate, keeping the
                // wrapping layer in place.
                if (condition is WrapperNode) {
                    PredicateNode inner = Rewrite((PredicateNode)((WrapperNode)condition).E(), bindings);
                    return new WrapperNode(inner);
                }
            }
            // AddImpliedConditions may wrap the input in new kind-1 nodes, and ExpandConjunctions
            // then reaches any kind-2 or wrapper node still nested under kind-1 operators.
            PredicateNode result = AddImpliedConditions(condition, bindings);
            result = ExpandConjunctions(result, bindings);
            return result;
        }
        /// <summary>
        /// Repeats passes until one adds nothing: each pass collects candidate comparisons from the
        /// current result and, for every binding, adds a copy of a candidate whose column the
        /// binding maps to a partner. For example, with binding (a.x, b.y) and candidate a.x op12
        /// v, the first pass adds b.y op12 v; the next pass finds b.y maps back to a.x, which is
        /// already present, so the loop ends.
        /// </summary>
        private static PredicateNode AddImpliedConditions(PredicateNode condition, ResultList<VariableBinding> bindings) {
            PredicateNode result = condition;
            bool changed = true;
            // The loop ends because an implied comparison is added only when no comparison in the
            // tree already has that column on its U side, and each such column comes from the
            // finite set of binding columns.
            while (changed) {
                changed = false;
                ResultList<BinaryExpression> candidates = new ResultList<BinaryExpression>();
                // Candidates are recollected on each pass so that comparisons added in the
                // previous pass can themselves produce further implied comparisons through other
                // bindings.
                CollectCandidates(result, candidates);
                RowEnumerator<VariableBinding> bindingEnumerator = bindings.c();
                try {
                    while (bindingEnumerator.MoveNext()) {
                        VariableBinding binding = bindingEnumerator.Current;
                        RowEnumerator<BinaryExpression> candidateEnumerator = candidates.c();
                        try {
                            while (candidateEnumerator.MoveNext()) {
                                BinaryExpression candidate = candidateEnumerator.Current;
                                // The cast holds because CollectCandidates only admits comparisons
                                // whose U side is a ColumnReference.
                                ColumnReference column = (ColumnReference)candidate.U();
                                Expression value = candidate.N();
                                // Lookup works in both directions, so a candidate on either side
                                // of a binding finds its partner; null means this binding does not
                                // involve the column.
                                ColumnReference other = binding.Lookup(column);
                                if (other != null) {
                                    // A new ColumnReference is built from the partner's TB and F
                                    // values instead of reusing the binding's object, while the
                                    // operator and the N-side value object are taken from the
                                    // candidate as they are.
                                    BinaryExpression implied = new BinaryExpression(new ColumnReference(other.TB(), other.F()), candidate.G(), (string)null, value, (Expression)null);
                                    // The duplicate test looks only at the U-side column, not at
                                    // the operator or value, so a partner column that already has
                                    // any comparison blocks the copy.
                                    if (!ContainsColumn(result, implied)) {
                                        // New comparisons are appended as the right operand of a
                                        // kind-1 node wrapped around the whole current result, so
                                        // the tree grows leftward one level per addition.
                                        result = ((result == null) ? implied : ((PredicateNode)new LogicalCondition(result, (LogicalOperator)1, implied)));
                                        changed = true;
                                    }
                                }
                            }
                        } finally {
                            if (candidateEnumerator != null) {
                                ((IDisposable)candidateEnumerator).Dispose();
                            }
                        }
                    }
                } finally {
                    if (bindingEnumerator != null) {
                        ((IDisposable)bindingEnumerator).Dispose();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Walks down through kind-1 nodes and sends every kind-2 or wrapper node it meets back
        /// through Rewrite, which makes these two methods mutually recursive. Kind-1 nodes whose
        /// operands come back as the same objects are returned unchanged rather than rebuilt.
        /// </summary>
        private static PredicateNode ExpandConjunctions(PredicateNode condition, ResultList<VariableBinding> bindings) {
            if (condition is LogicalCondition) {
                LogicalCondition logical = (LogicalCondition)condition;
                if (logical.GetKind() == (LogicalOperator)1) {
                    PredicateNode left = ExpandConjunctions((PredicateNode)logical.GetLeft(), bindings);
                    PredicateNode right = ExpandConjunctions((PredicateNode)logical.GetRight(), bindings);
                    // Identity is kept when nothing below changed, so unaffected subtrees stay
                    // shared with the input.
                    if ((object)left == (object)logical.GetLeft() && (object)right == (object)logical.GetRight()) {
                        return condition;
                    }
                    return new LogicalCondition(left, (LogicalOperator)1, right);
                }
                // A kind-2 node reached here sits under a kind-1 operator, so it gets its own full
                // Rewrite pass with the same bindings.
                if (logical.GetKind() == (LogicalOperator)2) {
                    return Rewrite(condition, bindings);
                }
            } else {
                if (condition is WrapperNode) {
                    return Rewrite(condition, bindings);
                }
            }
            return condition;
        }
        /// <summary>
        /// Builds bindings only from join entries whose p value is JoinKind 3; the predicates of
        /// other join kinds add nothing. The list keeps join order, and a pair appearing in two
        /// joins is added twice.
        /// </summary>
        private static ResultList<VariableBinding> CollectBindings(ExpressionList<TableSource> joins) {
            ResultList<VariableBinding> bindings = new ResultList<VariableBinding>();
            ListEnumerator<TableSource> enumerator = joins.c();
            try {
                while (enumerator.MoveNext()) {
                    TableSource join = enumerator.Current;
                    // The join's N predicate may be null, which CollectEqualities accepts and
                    // ignores.
                    if (join.p() == (JoinKind)3) {
                        CollectEqualities(join.N(), bindings);
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return bindings;
        }
        /// <summary>
        /// Adds a binding for each comparison of operator kind 1 between two ColumnReference
        /// operands that both have a TB whose t values differ, searching through kind-1 nodes only.
        /// For a.id op1 b.id with different t values the pair (a.id, b.id) is added, while a.id op1
        /// a.other is skipped because both t values match.
        /// </summary>
        private static void CollectEqualities(PredicateNode condition, ResultList<VariableBinding> bindings) {
            if (condition == null) {
                return;
            }
            if (condition is BinaryExpression) {
                BinaryExpression comparison = (BinaryExpression)condition;
                // Comparisons against anything other than a second column, or with any other
                // operator, cannot form a binding and are skipped.
                if (comparison.G() == (ConditionOperator)1 && comparison.U() is ColumnReference && comparison.N() is ColumnReference) {
                    ColumnReference left = (ColumnReference)comparison.U();
                    ColumnReference right = (ColumnReference)comparison.N();
                    // Both columns must carry a TB; a column without one is skipped, which also
                    // keeps SameVariable from failing on it later.
                    if (left.TB() != null && right.TB() != null && !StringUtil2.uQ(left.TB().t(), right.TB().t())) {
                        bindings.Add(new VariableBinding(left, right));
                    }
                }
            } else {
                if (condition is LogicalCondition) {
                    LogicalCondition logical = (LogicalCondition)condition;
                    if (logical.GetKind() == (LogicalOperator)1) {
                        CollectEqualities((PredicateNode)logical.GetLeft(), bindings);
                        CollectEqualities((PredicateNode)logical.GetRight(), bindings);
                    }
                }
            }
        }
        /// <summary>
        /// Collects comparisons that may be copied to a bound column: the U side must be a
        /// ColumnReference with a TB, and the N side must be a VariableExpression under any
        /// operator or an ArgumentHolder under operator kind 12 or 13. Only kind-1 nodes are
        /// searched, so comparisons inside other logical kinds or wrappers are not gathered here.
        /// </summary>
        private static void CollectCandidates(PredicateNode condition, ResultList<BinaryExpression> candidates) {
            if (condition == null) {
                return;
            }
            if (condition is BinaryExpression) {
                BinaryExpression comparison = (BinaryExpression)condition;
                // Without a TB the column could never match a binding through SameVariable, so
                // such comparisons are not collected.
                if (comparison.U() is ColumnReference && ((ColumnReference)comparison.U()).TB() != null) {
                    if (comparison.N() is VariableExpression) {
                        candidates.Add(comparison);
                    } else {
                        if ((comparison.G() == (ConditionOperator)12 || comparison.G() == (ConditionOperator)13) && comparison.N() is ArgumentHolder) {
                            candidates.Add(comparison);
                        }
                    }
                }
            } else {
                if (condition is LogicalCondition) {
                    LogicalCondition logical = (LogicalCondition)condition;
                    if (logical.GetKind() == (LogicalOperator)1) {
                        CollectCandidates((PredicateNode)logical.GetLeft(), candidates);
                        CollectCandidates((PredicateNode)logical.GetRight(), candidates);
                    }
                }
            }
        }
        /// <summary>
        /// Two columns count as the same variable only when both are non-null, their F values match
        /// through StringUtil2.uQ and both have a TB whose t value is non-null and matches the
        /// other's. A column lacking TB or t therefore matches nothing, not even itself.
        /// </summary>
        protected internal static bool SameVariable(ColumnReference first, ColumnReference second) {
            bool same;
            if (first == null || second == null) {
                same = false;
            } else {
                bool sameName = StringUtil2.uQ(first.F(), second.F());
                if (!sameName) {
                    same = false;
                } else {
                    string firstTable = first.TB() != null ? first.TB().t() : null;
                    string secondTable = second.TB() != null ? second.TB().t() : null;
                    if (firstTable == null || secondTable == null) {
                        same = false;
                    } else {
                        same = StringUtil2.uQ(firstTable, secondTable);
                    }
                }
            }
            return same;
        }
        /// <summary>
        /// Searches the predicate for any comparison whose U side is the same variable as the U
        /// side of the given comparison, following both operands of every LogicalCondition whatever
        /// its kind. Wrappers and other node kinds are not searched and count as not found.
        /// </summary>
        private static bool ContainsColumn(PredicateNode condition, BinaryExpression comparison) {
            bool found;
            if (condition == null) {
                found = false;
            } else {
                if (condition is BinaryExpression) {
                    BinaryExpression existing = (BinaryExpression)condition;
                    if (existing.U() is ColumnReference) {
                        // The cast of the probe's U side relies on callers passing comparisons
                        // built with a ColumnReference there, as AddImpliedConditions does.
                        found = SameVariable((ColumnReference)existing.U(), (ColumnReference)comparison.U());
                    } else {
                        found = false;
                    }
                } else {
                    if (condition is LogicalCondition) {
                        LogicalCondition logical = (LogicalCondition)condition;
                        found = ContainsColumn((PredicateNode)logical.GetLeft(), comparison) || ContainsColumn((PredicateNode)logical.GetRight(), comparison);
                    } else {
                        found = false;
                    }
                }
            }
            return found;
        }
    }
    /// <summary>
    /// Immutable pair of columns recorded from one join equality; neither side is privileged, as
    /// Lookup resolves in both directions.
    /// </summary>
    internal sealed class VariableBinding {
        internal readonly ColumnReference Variable;
        internal readonly ColumnReference Value;
        public VariableBinding(ColumnReference variable, ColumnReference value) {
            this.Variable = variable;
            Value = value;
        }
        /// <summary>
        /// Returns the partner of the given column, or null when it matches neither side. Variable
        /// is tested first, so a column matching both sides gets Value back.
        /// </summary>
        public ColumnReference Lookup(ColumnReference column) {
            if (EqualityRewriter.SameVariable(column, this.Variable)) {
                return Value;
            }
            if (EqualityRewriter.SameVariable(column, Value)) {
                return this.Variable;
            }
            return null;
        }
    }
    /// <summary>
    /// Rule registered under ProviderKind 58 that applies EqualityRewriter to the node.
    /// </summary>
    internal sealed class GuardRule : ResultRewriter {
        public GuardRule(IDataSource dataSource, ResultList<Exception> errors) : base((ProviderKind)58, dataSource, errors) {
        }
        public override void Execute(QueryNode node, QueryScope scope) {
            EqualityRewriter rewriter = new EqualityRewriter(null, bvx);
            // The cast to ColumnSetNode throws InvalidCastException when the node is of another
            // kind.
            rewriter.I((ColumnSetNode)node, bvw, scope);
        }
        protected internal override bool CanApply(QueryNode node) {
            // Beyond the ResultRewriter.S check, the node must also report true from Te; the
            // second call is skipped when the first fails.
            bool applicable = ResultRewriter.S(node) && node.Te();
            return applicable;
        }
    }
    /// <summary>
    /// Holds the inputs every rule needs and, on each Normalize call, builds the rule list from the
    /// factory's flags and runs the rules over one node in registration order.
    /// </summary>
    internal sealed class NormalizationRunner {
        private readonly ArrayFactory factory;
        private readonly IConnectionHost host;
        private readonly ResultList<Exception> errors;
        private readonly IDataSource dataSource;
        /// <summary>
        /// Replaced on every Normalize call, so an instance shared between threads would have one
        /// call's list overwritten by another's.
        /// </summary>
        private ResultList<ResultRewriter> rules = new ResultList<ResultRewriter>();
        public NormalizationRunner(ArrayFactory factory, IConnectionHost host, IDataSource dataSource, ResultList<Exception> errors) {
            this.factory = factory;
            this.host = host;
            this.errors = errors;
            this.dataSource = dataSource;
        }
        public void Normalize(QueryNode node) {
            // Rules are registered into a fresh list on every call, so each enabled rule runs once.
            rules = new ResultList<ResultRewriter>();
            RegisterRules(factory);
            // Stays 0 unless debug output is on; it only labels the trace lines.
            int count = 0;
            long threadId = StringUtil2.I();
            // When DebugSettings.p is set, the per-thread counter numbers this run, so the first
            // traced normalization on a thread prints 1, the next 2, and so on; the tree is
            // printed before any rule runs.
            if (DebugSettings.p) {
                count = normalizationCount;
                count++;
                normalizationCount = count;
                Console.Out.WriteLine("***** Entering normalization " + count + " (Thread Id: " + threadId + ") *****");
                Console.Out.WriteLine(node.ToString());
            }
            // Rules run strictly in the order RegisterRules added them, each receiving the same
            // node, so earlier rules change the tree that later ones see.
            RowEnumerator<ResultRewriter> enumerator = this.rules.c();
            try {
                while (enumerator.MoveNext()) {
                    ResultRewriter rule = enumerator.Current;
                    rule.H(node);
                    // In debug mode the tree is printed after every rule, labeled with that rule's
                    // S value, the run number and the thread id.
                    if (DebugSettings.p) {
                        Console.Out.WriteLine("***** After <" + rule.S() + ">  (Normalization: " + count + "; Thread Id: " + threadId + ") *****");
                        Console.Out.WriteLine(node.ToString());
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            if (DebugSettings.p) {
                Console.Out.WriteLine("***** Exiting normalization " + count + " (Thread Id: " + threadId + ") *****\r\n");
            }
        }
        /// <summary>
        /// Registration order, not the numeric ProviderKind value, fixes execution order; for
        /// example kind 33 is added before kind 12 and kind 58 is always added last when enabled.
        /// </summary>
        private void RegisterRules(ArrayFactory options) {
            bool enabled;
            // Only the first of t, l, k and c that returns true adds a rule, so at most one of
            // kinds 0 to 3 is registered per run.
            if (options.t()) {
                this.AddRule((ProviderKind)0);
            } else if (options.l()) {
                this.AddRule((ProviderKind)1);
            } else if (options.k()) {
                this.AddRule((ProviderKind)2);
            } else if (options.c()) {
                this.AddRule((ProviderKind)3);
            }
            // Every flag from here on is checked independently, so any mix of the remaining rules
            // can be enabled at once.
            enabled = options.kX();
            if (enabled) {
                this.AddRule((ProviderKind)33);
            }
            enabled = options.uc();
            if (enabled) {
                this.AddRule((ProviderKind)12);
            }
            enabled = options.kW();
            if (enabled) {
                this.AddRule((ProviderKind)35);
            }
            enabled = options.kP();
            if (enabled) {
                this.AddRule((ProviderKind)34);
            }
            enabled = options.ul();
            if (enabled) {
                this.AddRule((ProviderKind)13);
            }
            enabled = options.uN();
            if (enabled) {
                this.AddRule((ProviderKind)14);
            }
            enabled = options.ku();
            if (enabled) {
                this.AddRule((ProviderKind)20);
            }
            enabled = options.ki();
            if (enabled) {
                this.AddRule((ProviderKind)25);
            }
            enabled = options.kD();
            if (enabled) {
                this.AddRule((ProviderKind)30);
            }
            enabled = options.ky();
            if (enabled) {
                this.AddRule((ProviderKind)31);
            }
            enabled = options.D();
            if (enabled) {
                this.AddRule((ProviderKind)5);
            }
            enabled = options.kB();
            if (enabled) {
                this.AddRule((ProviderKind)27);
            }
            enabled = options.ks();
            if (enabled) {
                this.AddRule((ProviderKind)26);
            }
            enabled = options.um();
            if (enabled) {
                this.AddRule((ProviderKind)19);
            }
            enabled = options.N();
            if (enabled) {
                this.AddRule((ProviderKind)4);
            }
            enabled = options.kD();
            if (enabled) {
                this.AddRule((ProviderKind)30);
            }
            enabled = options.uE();
            if (enabled) {
                this.AddRule((ProviderKind)18);
            }
            enabled = options.kk();
            if (enabled) {
                this.AddRule((ProviderKind)21);
            }
            enabled = options.kj();
            if (enabled) {
                this.AddRule((ProviderKind)36);
            }
            enabled = options.kv();
            if (enabled) {
                this.AddRule((ProviderKind)37);
            }
            enabled = options.ko();
            if (enabled) {
                this.AddRule((ProviderKind)38);
            }
            enabled = options.kE();
            if (enabled) {
                this.AddRule((ProviderKind)39);
            }
            enabled = options.kQ();
            if (enabled) {
                this.AddRule((ProviderKind)40);
            }
            enabled = options.kf();
            if (enabled) {
                this.AddRule((ProviderKind)41);
            }
            enabled = options.km();
            if (enabled) {
                this.AddRule((ProviderKind)42);
            }
            enabled = options.kr();
            if (enabled) {
                this.AddRule((ProviderKind)23);
            }
            enabled = options.uk();
            if (enabled) {
                this.AddRule((ProviderKind)11);
            }
            enabled = options.kc();
            if (enabled) {
                this.AddRule((ProviderKind)24);
            }
            enabled = options.kg();
            if (enabled) {
                this.AddRule((ProviderKind)22);
            }
            enabled = options.X();
            if (enabled) {
                this.AddRule((ProviderKind)6);
            }
            enabled = options.W();
            if (enabled) {
                this.AddRule((ProviderKind)7);
            }
            enabled = options.ut();
            if (enabled) {
                this.AddRule((ProviderKind)8);
            }
            enabled = options.uD();
            if (enabled) {
                this.AddRule((ProviderKind)15);
            }
            enabled = options.uX();
            if (enabled) {
                this.AddRule((ProviderKind)16);
            }
            enabled = options.uW();
            if (enabled) {
                this.AddRule((ProviderKind)17);
            }
            enabled = options.kt();
            if (enabled) {
                this.AddRule((ProviderKind)32);
            }
            enabled = options.m();
            if (enabled) {
                this.AddRule((ProviderKind)10);
            }
            enabled = options.kl();
            if (enabled) {
                this.AddRule((ProviderKind)28);
            }
            enabled = options.kN();
            if (enabled) {
                this.AddRule((ProviderKind)29);
            }
            enabled = options.kh();
            if (enabled) {
                this.AddRule((ProviderKind)43);
            }
            enabled = options.kz();
            if (enabled) {
                this.AddRule((ProviderKind)44);
            }
            enabled = options.gt();
            if (enabled) {
                this.AddRule((ProviderKind)45);
            }
            enabled = options.gk();
            if (enabled) {
                this.AddRule((ProviderKind)46);
            }
            enabled = options.gc();
            if (enabled) {
                this.AddRule((ProviderKind)47);
            }
            enabled = options.E();
            if (enabled) {
                this.AddRule((ProviderKind)9);
            }
            enabled = options.ka();
            if (enabled) {
                this.AddRule((ProviderKind)51);
            }
            enabled = options.gl();
            if (enabled) {
                this.AddRule((ProviderKind)48);
            }
            enabled = options.gN();
            if (enabled) {
                this.AddRule((ProviderKind)49);
            }
            enabled = options.gD();
            if (enabled) {
                this.AddRule((ProviderKind)54);
            }
            enabled = options.gX();
            if (enabled) {
                this.AddRule((ProviderKind)55);
            }
            enabled = options.gW();
            if (enabled) {
                this.AddRule((ProviderKind)50);
            }
            enabled = options.gE();
            if (enabled) {
                this.AddRule((ProviderKind)52);
            }
            enabled = options.gm();
            if (enabled) {
                this.AddRule((ProviderKind)56);
            }
            enabled = options.au();
            if (enabled) {
                this.AddRule((ProviderKind)53);
            }
            enabled = options.at();
            if (enabled) {
                this.AddRule((ProviderKind)57);
            }
            enabled = options.ak();
            if (enabled) {
                this.AddRule((ProviderKind)58);
            }
        }
        /// <summary>
        /// Maps a ProviderKind to its rule constructor; a value with no case adds nothing. Kinds 0
        /// to 3, 36 to 38, 39 to 41 and 42 pass the kind itself to a shared rule type, while the
        /// others construct a type tied to that one case.
        /// </summary>
        private void AddRule(ProviderKind kind) {
            switch (kind) {
            case (ProviderKind)0:
            case (ProviderKind)1:
            case (ProviderKind)2:
            case (ProviderKind)3:
                // One dispatcher type serves all four mutually exclusive kinds, told apart by the
                // kind argument.
                this.rules.Add(new NormalizationDispatcher(kind, dataSource, this.errors));
                break;
            case (ProviderKind)4:
                this.rules.Add(new NotRule(kind, dataSource, this.errors));
                break;
            case (ProviderKind)5:
                this.rules.Add(new ModusRule(dataSource, this.errors));
                break;
            case (ProviderKind)6:
                this.rules.Add(new CutRule(dataSource, this.errors));
                break;
            case (ProviderKind)7:
                this.rules.Add(new WalkerApplyRule(dataSource, this.errors));
                break;
            case (ProviderKind)8:
                this.rules.Add(new WeakeningRule(dataSource, this.errors));
                break;
            case (ProviderKind)9:
                this.rules.Add(new ExchangeRule(dataSource, this.errors));
                break;
            case (ProviderKind)10:
                this.rules.Add(new IdentityRule(dataSource, this.errors));
                break;
            case (ProviderKind)11:
                this.rules.Add(new AxiomRule(dataSource, this.errors));
                break;
            case (ProviderKind)12:
                this.rules.Add(new ProjectionRule(dataSource, this.errors));
                break;
            case (ProviderKind)13:
                this.rules.Add(new SingleSourceRule(dataSource, this.errors));
                break;
            case (ProviderKind)14:
                this.rules.Add(new ExistsRule(dataSource, this.errors));
                break;
            case (ProviderKind)15:
                this.rules.Add(new MergeRule(dataSource, this.errors));
                break;
            case (ProviderKind)16:
                this.rules.Add(new SchemaVerifyRule(dataSource, this.errors));
                break;
            case (ProviderKind)17:
                // Only a few rules receive the connection host: this one and kinds 28, 29, 54, 55
                // and 57.
                this.rules.Add(new CaseSensitivityTask(dataSource, host, this.errors));
                break;
            case (ProviderKind)18:
                this.rules.Add(new GenericVisitRule(dataSource, this.errors));
                break;
            case (ProviderKind)46:
                this.rules.Add(new DisjunctionRule(dataSource, this.errors));
                break;
            case (ProviderKind)19:
                this.rules.Add(new DoubleNegationRule(dataSource, this.errors));
                break;
            case (ProviderKind)20:
                this.rules.Add(new NormalizationTask(dataSource, this.errors));
                break;
            case (ProviderKind)21:
                this.rules.Add(new SymmetryRule(dataSource, this.errors));
                break;
            case (ProviderKind)22:
                this.rules.Add(new TransitivityRule(dataSource, this.errors));
                break;
            case (ProviderKind)23:
                this.rules.Add(new CountDistinctRule(dataSource, this.errors));
                break;
            case (ProviderKind)24:
                this.rules.Add(new PatternRule(dataSource, this.errors));
                break;
            case (ProviderKind)25:
                this.rules.Add(new ReplaceRule(dataSource, this.errors));
                break;
            case (ProviderKind)47:
                // The global:: qualifier makes name lookup start at the global namespace, so this
                // case can bind to a different SimplifyRule type than the unqualified name used
                // for kind 33, which is looked up inside QueryRewriting first.
                this.rules.Add(new global::SimplifyRule(dataSource, this.errors));
                break;
            case (ProviderKind)26:
                this.rules.Add(new ConjunctRule(dataSource, this.errors));
                break;
            case (ProviderKind)27:
                this.rules.Add(new DistributeRule(dataSource, this.errors));
                break;
            case (ProviderKind)28:
                // Kinds 28 and 29 share the RewriteTreeTask type and differ only in the kind
                // passed and the rule set taken from RuleRegistry.
                this.rules.Add(new RewriteTreeTask((ProviderKind)28, host, dataSource, this.errors, RuleRegistry.FirstPassRules));
                break;
            case (ProviderKind)29:
                this.rules.Add(new RewriteTreeTask((ProviderKind)29, host, dataSource, this.errors, RuleRegistry.SecondPassRules));
                break;
            case (ProviderKind)30:
                this.rules.Add(new ReferenceCollectorRule(dataSource, this.errors));
                break;
            case (ProviderKind)31:
                this.rules.Add(new NegationRule(dataSource, this.errors));
                break;
            case (ProviderKind)32:
                this.rules.Add(new StatementExecutor(dataSource, this.errors));
                break;
            case (ProviderKind)33:
                this.rules.Add(new SimplifyRule(dataSource, this.errors));
                break;
            case (ProviderKind)34:
                this.rules.Add(new OrderRule(dataSource, this.errors));
                break;
            case (ProviderKind)35:
                this.rules.Add(new RangeRule(dataSource, this.errors));
                break;
            case (ProviderKind)36:
            case (ProviderKind)37:
            case (ProviderKind)38:
                // The kind is passed through so one rule type can behave differently for 36, 37
                // and 38.
                this.rules.Add(new ValueRewriteRule(dataSource, this.errors, kind));
                break;
            case (ProviderKind)39:
            case (ProviderKind)40:
            case (ProviderKind)41:
                this.rules.Add(new PredicateRewriteRule(dataSource, this.errors, kind));
                break;
            case (ProviderKind)42:
                this.rules.Add(new SortRemovalRule(dataSource, this.errors, kind));
                break;
            case (ProviderKind)43:
                // The only rule built without the data source.
                this.rules.Add(new ClosureRule(this.errors));
                break;
            case (ProviderKind)44:
                this.rules.Add(new CaseRule(dataSource, this.errors));
                break;
            case (ProviderKind)45:
                this.rules.Add(new ChainRule(dataSource, this.errors));
                break;
            case (ProviderKind)48:
                this.rules.Add(new TruncateLongNamesRule(dataSource, this.errors));
                break;
            case (ProviderKind)49:
                this.rules.Add(new SplitRule(dataSource, this.errors));
                break;
            case (ProviderKind)50:
                this.rules.Add(new SchemaCheckRule(dataSource, this.errors));
                break;
            case (ProviderKind)52:
                this.rules.Add(new QueryRewriteTask(dataSource, this.errors));
                break;
            case (ProviderKind)53:
                this.rules.Add(new NormalFormRule(dataSource, this.errors));
                break;
            case (ProviderKind)54:
                // Kinds 54 and 55 share AggregateOptimizer and are told apart by the kind
                // argument.
                this.rules.Add(new AggregateOptimizer((ProviderKind)54, host, dataSource, this.errors));
                break;
            case (ProviderKind)55:
                this.rules.Add(new AggregateOptimizer((ProviderKind)55, host, dataSource, this.errors));
                break;
            case (ProviderKind)56:
                this.rules.Add(new ValidationTask(dataSource, this.errors));
                break;
            case (ProviderKind)51:
                this.rules.Add(new ClearFirstLiteralRule(dataSource, this.errors));
                break;
            case (ProviderKind)57:
                this.rules.Add(new NormalizeRule(dataSource, host, this.errors));
                break;
            case (ProviderKind)58:
                this.rules.Add(new GuardRule(dataSource, this.errors));
                break;
            }
        }
        /// <summary>
        /// ThreadStatic gives every thread its own counter, so trace numbers from concurrent
        /// normalizations do not interleave; the default of 0 applies on every thread.
        /// </summary>
        [ThreadStatic]
        private static int normalizationCount = 0;
    }
    /// <summary>
    /// Read-only walk over a query tree that records, in three flags, whether it met a
    /// ColumnSetNode for which p is true, a TerminalCondition and an AbstractTerm. The flags are
    /// never reset, so reusing one instance across Analyze calls accumulates results.
    /// </summary>
    internal sealed class NodeFlagsProbe : SqlTreeRewriter {
        /// <summary>
        /// Any exception raised during the walk is passed through ExceptionConverter.ConvertToBase
        /// and the converted exception is what gets thrown.
        /// </summary>
        public void Analyze(QueryNode node) {
            try {
                this.VisitNode(node);
            } catch (Exception e) {
                throw ExceptionConverter.ConvertToBase(e);
            }
        }
        /// <summary>
        /// Records the flag before delegating, so the node is counted even if the base walk throws
        /// further down.
        /// </summary>
        protected override bool VisitNode(QueryNode node) {
            if (node is ColumnSetNode && ((ColumnSetNode)node).p()) {
                this.sawColumnSet = true;
            }
            base.VisitNode(node);
            // Returns false after the base walk regardless of what the base returned.
            return false;
        }
        /// <summary>
        /// Both type tests run independently, so one condition can set both flags; the base result
        /// is returned unchanged, keeping the tree as it was.
        /// </summary>
        protected override PredicateNode RewriteCondition(PredicateNode condition) {
            if (condition is TerminalCondition) {
                this.sawTerminal = true;
            }
            if (condition is AbstractTerm) {
                this.sawAbstractTerm = true;
            }
            PredicateNode result = base.RewriteCondition(condition);
            return result;
        }
        /// <summary>
        /// The getter names do not follow the field names: SawFirstKind reports TerminalCondition,
        /// SawSecondKind reports AbstractTerm, and SawWUE reports the ColumnSetNode check.
        /// </summary>
        public bool SawFirstKind() {
            return this.sawTerminal;
        }
        public bool SawSecondKind() {
            return this.sawAbstractTerm;
        }
        public bool SawWUE() {
            return this.sawColumnSet;
        }
        /// <summary>
        /// All three flags start false and only ever move to true during a walk.
        /// </summary>
        private bool sawTerminal = false;
        private bool sawAbstractTerm = false;
        private bool sawColumnSet = false;
    }
}
