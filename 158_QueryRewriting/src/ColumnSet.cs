/*
 * Defines query-tree rewrite rules and visitors, and a Normalizer that runs them. On each
 * Normalize call the Normalizer builds a fresh list of rules from the ColumnSet flags and calls
 * Evaluate on each rule in turn against the same node, printing the tree after each rule when
 * tracing is on. Every rule gets the same QueryContext and the same exception list. The
 * pair-substitution visitor reads equalities from inner-join conditions and copies IN, NOT IN and
 * row-match comparisons from one joined column to its partner. The distribution visitor simplifies
 * filter, HAVING and join-binding conditions. FactorCombiner drops qualifying membership tests
 * from a condition, and ShapeTracker records which node kinds a visit met.
 */
using System;

namespace QueryRewriting {
    /// <summary>
    /// Rule that runs a ConvertChecker over the node. Exceptions are collected rather than thrown.
    /// </summary>
    internal sealed class ConvertRule:RewriteRule {
        public ConvertRule(QueryContext context, ValueList<Exception> errors):base(RewriteKind.Convert, context, errors) {}

        public override void Apply(DbObject node, RewriteContext rewriteContext) {
            try {
                // The node is wrapped in a new QueryDefinition for the checker. The checker and
                // wrapper are built fresh on each Apply, so no checker state carries over between
                // nodes.
                new ConvertChecker().Visit(new QueryDefinition(node));
            }
            catch(Exception ex) {
                // The exception goes into the error list shared with the other rules and is not
                // rethrown out of Apply.
                this.Errors.Add(ex);
            }
        }
        /// <summary>
        /// Only source items and query blocks match. Any other node kind is not handled by this
        /// rule.
        /// </summary>
        protected internal override bool Matches(DbObject node) {
            return node is SourceItem || node is QueryBlock;
        }
    }

    /// <summary>
    /// Step that removes membership tests from a node's condition when the subquery side reads the
    /// same single column from the same table with no filtering of its own.
    /// </summary>
    internal sealed class FactorCombiner:RewriteStep {
        public FactorCombiner(RewriteStep parent, ValueList<Exception> errors):base(parent, errors) {}

        public override void Process(DbObject node, QueryContext query, RewriteContext context) {
            // In a joined query a variable may belong to another table, so nothing is removed.
            SourceItem select = node as SourceItem;
            if (select != null && select.GetJoins() != null && select.GetJoins().GetCount() > 0) {
                return;
            }
            // RemoveRedundant returns the same instance when nothing was removed, and null when
            // every conjunct was removed.
            TableRef relation = node.GetRelation();
            TableRef reduced = RemoveRedundant(relation, node.GetIdentifier());

            // The change is detected by reference, so the node is touched only when the tree
            // changed. A null result, where all conjuncts were dropped, is handed to AddRelation
            // as is.
            if ((object)reduced != (object)relation) {
                node.AddRelation(reduced);
            }
        }
        /// <summary>
        /// Recurses only through AND nodes. OR nodes, NOT nodes and any other shape are returned
        /// unchanged, so membership tests under them are kept. Example: (v IN sub) AND (w = 1),
        /// with the left test qualifying, returns the (w = 1) node alone.
        /// </summary>
        private TableRef RemoveRedundant(TableRef condition, MappingSpec table) {
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;

                if (logical.GetOperator() == LogicalOperator.And) {
                    SchemaNode left = logical.GetLeft();
                    SchemaNode right = logical.GetRight();
                    SchemaNode newLeft = left;
                    SchemaNode newRight = right;

                    // Children that are not TableRef are kept as they are and never count as
                    // changed.
                    if (left is TableRef) {
                        newLeft = RemoveRedundant((TableRef)left, table);
                    }
                    if (right is TableRef) {
                        newRight = RemoveRedundant((TableRef)right, table);
                    }
                    bool changed = false;

                    // Change is judged by reference identity, so this relies on the recursive call
                    // returning the very same instance when it removed nothing.
                    if ((object)newLeft != (object)left) {
                        changed = true;
                    }
                    if ((object)newRight != (object)right) {
                        changed = true;
                    }
                    if (changed) {
                        // Both sides were removed, so the whole AND disappears and the caller sees
                        // null.
                        if (newLeft == null && newRight == null) {
                            return null;
                        }
                        if (newLeft == null) {
                            return (TableRef)newRight;
                        }
                        if (newRight == null) {
                            return (TableRef)newLeft;
                        }
                        // A new AND node is built from the surviving sides. The original node is
                        // not modified.
                        return new LogicalExpression(newLeft, logical.GetOperator(), newRight);
                    }
                }
            }
            else if (condition is ComparisonExpression) {
                if (IsRedundantMembership((ComparisonExpression)condition, table)) {
                    return null;
                }
            }
            return condition;
        }
        /// <summary>
        /// Returns true only for "variable IN column", where the column's source has no condition,
        /// join, aggregate or grouping. The source must also define exactly one column, named like
        /// the variable, and point at the same table as the node. Any other shape returns false.
        /// </summary>
        private bool IsRedundantMembership(ComparisonExpression comparison, MappingSpec table) {
            if (comparison == null || comparison.GetOperator() != ComparisonOp.In) {
                return false;
            }
            // Only a NamedExpression on the left and a ColumnReference on the right are
            // considered. Literal lists or other expressions on either side keep the test.
            if (!(comparison.GetLeft() is NamedExpression) || !(comparison.GetRight() is ColumnReference)) {
                return false;
            }
            NamedExpression variable = (NamedExpression)comparison.GetLeft();
            ColumnReference column = (ColumnReference)comparison.GetRight();
            SourceItem source = column.GetSource();

            // A source carrying its own condition, joins, aggregates or groups makes the test
            // ineligible. These checks come before the column and table checks.
            if (source.GetRelation() != null) {
                return false;
            }
            if (source.GetJoins() != null && source.GetJoins().GetCount() > 0) {
                return false;
            }
            if (source.GetAggregateCount() > 0) {
                return false;
            }
            if (source.GetGroupCount() > 0) {
                return false;
            }
            ColumnCollection<NamedReference> columns = source.GetDefinitionColumns();

            // A null column list, or any count other than one, rejects the test. A two-column
            // source, for example, returns false.
            if (columns == null || columns.GetCount() != 1) {
                return false;
            }
            // The variable's name must equal the name of that single defined column, compared
            // through StringUtil.AreEqual.
            if (!StringUtil.AreEqual(variable.GetName(), columns.GetItem(0).GetName())) {
                return false;
            }
            // The last check compares the node's identifier with the source's identifier.
            return SameTable(table, source.GetIdentifier());
        }
        /// <summary>
        /// Two specs name the same table only if catalog, schema and table all compare equal.
        /// Either spec being null gives false. Example: equal schema and table but different
        /// catalogs gives false.
        /// </summary>
        private bool SameTable(MappingSpec first, MappingSpec second) {
            if (first == null || second == null) {
                return false;
            }
            if (!StringUtil.AreEqual(first.GetCatalog(), second.GetCatalog())) {
                return false;
            }
            if (!StringUtil.AreEqual(first.GetSchema(), second.GetSchema())) {
                return false;
            }
            if (!StringUtil.AreEqual(first.GetTable(), second.GetTable())) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Step that simplifies a select's filter and HAVING conditions and the conditions on the join
    /// bindings of its identifier. Binary operator nodes are split into their two sides first.
    /// </summary>
    internal sealed class DistributionVisitor:RewriteStep {
        public DistributionVisitor(RewriteStep parent, ValueList<Exception> errors):base(parent, errors) {}

        public override void Process(DbObject node, QueryContext query, RewriteContext context) {
            // Nodes that are not source items are ignored.
            if (!(node is SourceItem)) {
                return;
            }
            // A binary operator node is not rewritten itself. Each operand is processed on its
            // own, so every select inside a combined query is reached.
            if (node is BinaryOperatorNode) {
                Process(((BinaryOperatorNode)node).GetLeft(), query, context);
                Process(((BinaryOperatorNode)node).GetRight(), query, context);
                return;
            }
            // Any source item that is not a binary operator node is handled as a SelectStatement2
            // from here on.
            SelectStatement2 select = (SelectStatement2)node;
            // A RewriteScope is created for this step and the select is registered with it before
            // any of its clauses are replaced.
            RewriteScope scope = new RewriteScope(this, Errors, query, context);
            scope.Register(select);
            // One Simplifier serves both clauses. GetResult is read right after each Simplify
            // call, so it reflects the clause just processed.
            Simplifier simplifier = new Simplifier();
            TableRef relation = select.GetRelation();

            if (relation != null) {
                simplifier.Simplify((SchemaNode)relation);
                // The result is stored whether or not Simplify reported a change. RewriteBinding,
                // by contrast, looks at the return value.
                select.AddRelation((TableRef)simplifier.GetResult());
            }
            TableRef having = select.GetHaving();

            // HAVING is simplified only when present. A missing clause stays null.
            if (having != null) {
                simplifier.Simplify((SchemaNode)having);
                select.SetHaving((TableRef)simplifier.GetResult());
            }
            MappingSpec identifier = select.GetIdentifier();

            // Only an identifier that carries a binding is rewritten. A null result from
            // RewriteBinding means nothing changed, and the identifier is kept.
            if (identifier != null && identifier.GetBinding() != null) {
                Binding binding = RewriteBinding(identifier.GetBinding());

                if (binding != null) {
                    // The identifier is rebuilt through From, WithBinding and Build rather than
                    // changed in place, so other holders of the old spec keep their version.
                    select.SetIdentifier(MappingSpec.From(identifier).WithBinding(binding).Build());
                }
            }
        }
        /// <summary>
        /// Returns a new Binding when either its condition simplified or a nested binding changed,
        /// and null otherwise. The chain of bindings reachable through each target is walked
        /// depth-first.
        /// </summary>
        private Binding RewriteBinding(Binding binding) {
            if (binding == null) {
                return null;
            }
            MappingSpec target = binding.GetTarget();
            bool targetChanged = false;

            // The nested binding of the target is rewritten first. Example: B1 targets T1, and T1
            // carries B2, whose condition simplifies. The inner call returns B2', T1 is rebuilt
            // with B2', and targetChanged becomes true.
            if (target != null && target.GetBinding() != null) {
                Binding inner = RewriteBinding(target.GetBinding());

                if (inner != null) {
                    targetChanged = true;
                    target = MappingSpec.From(target).WithBinding(inner).Build();
                }
            }
            bool simplified = false;
            Simplifier simplifier = null;

            if (binding.GetCondition() != null) {
                simplifier = new Simplifier();
                TableRef condition = binding.GetCondition();
                // Simplify's boolean return decides whether the simplified tree is used. A false
                // return leaves the original condition in place.
                simplified = simplifier.Simplify((SchemaNode)condition);
            }
            // The simplified branch also carries the possibly rebuilt target, so a change on both
            // levels is kept in one new Binding.
            if (simplified) {
                return new Binding(binding.GetJoinKind(), target, (TableRef)simplifier.GetResult(), binding.GetModifiers(), binding.GetAlias());
            }
            // Only the target changed. A new Binding keeps the original condition, join kind,
            // modifiers and alias.
            if (targetChanged) {
                return new Binding(binding.GetJoinKind(), target, binding.GetCondition(), binding.GetModifiers(), binding.GetAlias());
            }
            return null;
        }
    }

    /// <summary>
    /// Rule that runs a DistributionVisitor over plain select nodes.
    /// </summary>
    internal sealed class DistributionRule:RewriteRule {
        public DistributionRule(QueryContext context, ValueList<Exception> errors):base(RewriteKind.Distribution, context, errors) {}

        public override void Apply(DbObject node, RewriteContext rewriteContext) {
            // The visitor has no parent step and writes failures into this rule's error list.
            DistributionVisitor visitor = new DistributionVisitor(null, this.Errors);
            visitor.Run(node, this.Context, rewriteContext);
        }
        protected internal override bool Matches(DbObject node) {
            // Matching is left to RewriteRule.IsPlainSelect.
            return RewriteRule.IsPlainSelect(node);
        }
    }

    /// <summary>
    /// Step that uses equalities between columns of different tables in inner-join conditions to
    /// copy comparisons from one column to its partner in the select's condition.
    /// </summary>
    internal sealed class PairSubstitutionVisitor:RewriteStep {
        public PairSubstitutionVisitor(RewriteStep parent, ValueList<Exception> errors):base(parent, errors) {}

        public override void Process(DbObject node, QueryContext query, RewriteContext context) {
            if (!(node is SourceItem)) {
                return;
            }
            if (node is BinaryOperatorNode) {
                Process(((BinaryOperatorNode)node).GetLeft(), query, context);
                Process(((BinaryOperatorNode)node).GetRight(), query, context);
                return;
            }
            SelectStatement2 select = (SelectStatement2)node;
            RewriteScope scope = new RewriteScope(this, Errors, query, context);
            scope.Register(select);
            MappingSpec identifier = select.GetIdentifier();

            // A select without an identifier is left alone.
            if (identifier == null) {
                return;
            }
            ColumnCollection<Binding> joins = select.GetJoins();

            // Without joins there are no equality pairs, so the condition is not touched.
            if (joins == null || joins.GetCount() == 0) {
                return;
            }
            TableRef relation = select.GetRelation();
            // With a null condition and at least one pair, Substitute returns null, so no implied
            // conditions are created from nothing.
            TableRef rewritten = SubstituteEqualities(joins, relation);
            // AddRelation is called even when the rewrite returned the original instance
            // unchanged.
            select.AddRelation(rewritten);
        }
        /// <summary>
        /// Collects pairs from the joins and rewrites the condition only when at least one pair
        /// exists.
        /// </summary>
        private TableRef SubstituteEqualities(ColumnCollection<Binding> joins, TableRef condition) {
            ValueList<MatchPair> pairs = CollectPairs(joins);

            if (pairs.IsEmpty()) {
                return condition;
            }
            return Substitute(condition, pairs);
        }
        /// <summary>
        /// OR and NOT are taken apart so implied comparisons are added inside each branch, next to
        /// the comparison that produced them. AND chains and single comparisons get implied
        /// conditions at their own level, and their nested OR and NOT parts are then handled. Both
        /// OR and NOT are always rebuilt as new nodes.
        /// </summary>
        private static TableRef Substitute(TableRef condition, ValueList<MatchPair> pairs) {
            if (condition == null) {
                return null;
            }
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;

                if (logical.GetOperator() == LogicalOperator.Or) {
                    TableRef left = Substitute((TableRef)logical.GetLeft(), pairs);
                    TableRef right = Substitute((TableRef)logical.GetRight(), pairs);
                    return new LogicalExpression(left, LogicalOperator.Or, right);
                }
            }
            else if (condition is NotNode) {
                TableRef operand = Substitute((TableRef)((NotNode)condition).GetOperand(), pairs);
                return new NotNode(operand);
            }
            // Implied comparisons are added first across the top-level AND chain.
            // SubstituteConjuncts then reaches the OR and NOT subtrees under it.
            TableRef result = AddImpliedConditions(condition, pairs);
            result = SubstituteConjuncts(result, pairs);
            return result;
        }
        /// <summary>
        /// Repeats until a full pass adds nothing. Each addition needs a variable that does not yet
        /// appear on the left of any comparison in the condition. The pair variables are finite, so
        /// the loop ends. Example: pair a.x = b.y with a.x IN (1,2). Pass one appends b.y IN (1,2).
        /// Pass two finds both variables present and stops.
        /// </summary>
        private static TableRef AddImpliedConditions(TableRef condition, ValueList<MatchPair> pairs) {
            TableRef current = condition;
            bool changed = true;

            while (changed) {
                changed = false;
                // Comparisons are gathered again on each pass so added comparisons can chain.
                // Example: with pairs a.x = b.y and b.y = c.z, pass one adds b.y, and only pass
                // two, seeing b.y, adds c.z.
                ValueList<ComparisonExpression> comparisons = new ValueList<ComparisonExpression>();
                CollectComparisons(current, comparisons);
                Enumerator2<MatchPair> pairItems = pairs.GetItemEnumerator();

                try {
                    while (pairItems.MoveNext()) {
                        MatchPair pair = pairItems.Current;
                        Enumerator2<ComparisonExpression> comparisonItems = comparisons.GetItemEnumerator();

                        try {
                            while (comparisonItems.MoveNext()) {
                                ComparisonExpression comparison = comparisonItems.Current;
                                // CollectComparisons keeps only comparisons whose left side is a
                                // NamedExpression with an owner, so this cast holds.
                                NamedExpression variable = (NamedExpression)comparison.GetLeft();
                                SchemaNode value = comparison.GetRight();
                                NamedExpression match = pair.FindMatch(variable);

                                if (match != null) {
                                    // The implied comparison uses the matched partner's owner and
                                    // name, with the source comparison's operator and right-hand
                                    // value.
                                    ComparisonExpression implied = new ComparisonExpression((SchemaNode)new NamedExpression(match.GetOwner(), match.GetName()), comparison.GetOperator(), (string)null, value, (SchemaNode)null);

                                    // The check looks for the partner variable anywhere in the
                                    // growing condition. If the partner already appears on the
                                    // left of any comparison, even under another operator, nothing
                                    // is added for it.
                                    if (!ContainsVariable(current, implied)) {
                                        TableRef combined;

                                        if (current == null) {
                                            combined = implied;
                                        }
                                        else {
                                            // The new comparison becomes the right side of a new
                                            // AND, with the existing condition nested on the left.
                                            combined = new LogicalExpression(current, LogicalOperator.And, implied);
                                        }
                                        current = combined;
                                        changed = true;
                                    }
                                }
                            }
                        }
                        finally {
                            // Both enumerators are disposed in finally blocks, so they are
                            // released even if a cast or constructor throws mid-pass.
                            if (comparisonItems != null) {
                                ((IDisposable)comparisonItems).Dispose();
                            }
                        }
                    }
                }
                finally {
                    if (pairItems != null) {
                        ((IDisposable)pairItems).Dispose();
                    }
                }
            }
            return current;
        }
        /// <summary>
        /// Walks down AND nodes and hands each OR or NOT subtree to Substitute, which adds implied
        /// comparisons within that subtree. Other leaves are returned unchanged.
        /// </summary>
        private static TableRef SubstituteConjuncts(TableRef condition, ValueList<MatchPair> pairs) {
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;

                if (logical.GetOperator() == LogicalOperator.And) {
                    TableRef left = SubstituteConjuncts((TableRef)logical.GetLeft(), pairs);
                    TableRef right = SubstituteConjuncts((TableRef)logical.GetRight(), pairs);

                    // An AND is rebuilt only when a child differs by reference. Substitute always
                    // returns new OR and NOT nodes, so any AND above one of them is rebuilt.
                    if ((object)left == (object)logical.GetLeft() && (object)right == (object)logical.GetRight()) {
                        return condition;
                    }
                    return new LogicalExpression(left, LogicalOperator.And, right);
                }
                if (logical.GetOperator() == LogicalOperator.Or) {
                    return Substitute(condition, pairs);
                }
            }
            else if (condition is NotNode) {
                return Substitute(condition, pairs);
            }
            return condition;
        }
        /// <summary>
        /// Only bindings with an inner join contribute pairs. Conditions of other join kinds are
        /// skipped. Pairs keep join order, and duplicates are not removed.
        /// </summary>
        private static ValueList<MatchPair> CollectPairs(ColumnCollection<Binding> joins) {
            ValueList<MatchPair> pairs = new ValueList<MatchPair>();
            ListEnumerator<Binding> bindings = joins.GetItemEnumerator();

            try {
                while (bindings.MoveNext()) {
                    Binding binding = bindings.Current;

                    if (binding.GetJoinKind() == JoinKind.Inner) {
                        CollectEqualities(binding.GetCondition(), pairs);
                    }
                }
            }
            finally {
                if (bindings != null) {
                    ((IDisposable)bindings).Dispose();
                }
            }
            return pairs;
        }
        /// <summary>
        /// Takes equalities between two named columns whose owners are both set and have different
        /// qualified names. The walk goes through AND only, so equalities under OR or NOT are
        /// ignored. Example: a.id = b.id adds a pair. a.id = a.ref and a.id = 5 add nothing.
        /// </summary>
        private static void CollectEqualities(TableRef condition, ValueList<MatchPair> pairs) {
            if (condition == null) {
                return;
            }
            if (condition is ComparisonExpression) {
                ComparisonExpression comparison = (ComparisonExpression)condition;

                if (comparison.GetOperator() != ComparisonOp.Equal || !(comparison.GetLeft() is NamedExpression) || !(comparison.GetRight() is NamedExpression)) {
                    return;
                }
                NamedExpression left = (NamedExpression)comparison.GetLeft();
                NamedExpression right = (NamedExpression)comparison.GetRight();

                if (left.GetOwner() == null || right.GetOwner() == null || StringUtil.AreEqual(left.GetOwner().GetQualifiedName(), right.GetOwner().GetQualifiedName())) {
                    return;
                }
                pairs.Add(new MatchPair(left, right));
            }
            else if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;

                if (logical.GetOperator() == LogicalOperator.And) {
                    CollectEqualities((TableRef)logical.GetLeft(), pairs);
                    CollectEqualities((TableRef)logical.GetRight(), pairs);
                }
            }
        }
        /// <summary>
        /// Collects comparisons whose left side is an owned named column, and whose right side is
        /// either a RowMatch under any operator or an ArrayExpression under IN or NOT IN. Only AND
        /// nodes are walked into.
        /// </summary>
        private static void CollectComparisons(TableRef condition, ValueList<ComparisonExpression> comparisons) {
            if (condition == null) {
                return;
            }
            if (condition is ComparisonExpression) {
                ComparisonExpression comparison = (ComparisonExpression)condition;

                if (!(comparison.GetLeft() is NamedExpression) || ((NamedExpression)comparison.GetLeft()).GetOwner() == null) {
                    return;
                }
                if (comparison.GetRight() is RowMatch) {
                    comparisons.Add(comparison);
                }
                else if ((comparison.GetOperator() == ComparisonOp.In || comparison.GetOperator() == ComparisonOp.NotIn) && comparison.GetRight() is ArrayExpression) {
                    comparisons.Add(comparison);
                }
            }
            else if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;

                if (logical.GetOperator() == LogicalOperator.And) {
                    CollectComparisons((TableRef)logical.GetLeft(), comparisons);
                    CollectComparisons((TableRef)logical.GetRight(), comparisons);
                }
            }
        }
        /// <summary>
        /// Two variables are the same only if their names match and both have owners with equal
        /// qualified names. A variable without an owner never matches anything, not even another
        /// unowned variable of the same name.
        /// </summary>
        protected internal static bool SameVariable(NamedExpression first, NamedExpression second) {
            if (first == null || second == null) {
                return false;
            }
            if (!StringUtil.AreEqual(first.GetName(), second.GetName())) {
                return false;
            }
            string firstOwner = first.GetOwner() != null ? first.GetOwner().GetQualifiedName() : null;
            string secondOwner = second.GetOwner() != null ? second.GetOwner().GetQualifiedName() : null;

            if (firstOwner == null || secondOwner == null) {
                return false;
            }
            return StringUtil.AreEqual(firstOwner, secondOwner);
        }
        /// <summary>
        /// Walks every LogicalExpression whatever its operator, so a variable found inside an OR
        /// branch counts as present. NOT nodes are not entered. Only the left side of each
        /// comparison is compared.
        /// </summary>
        private static bool ContainsVariable(TableRef condition, ComparisonExpression comparison) {
            if (condition == null) {
                return false;
            }
            if (condition is ComparisonExpression) {
                ComparisonExpression existing = (ComparisonExpression)condition;

                // A comparison with a left side that is not a NamedExpression never counts as a
                // match.
                if (!(existing.GetLeft() is NamedExpression)) {
                    return false;
                }
                return SameVariable((NamedExpression)existing.GetLeft(), (NamedExpression)comparison.GetLeft());
            }
            if (condition is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)condition;
                return ContainsVariable((TableRef)logical.GetLeft(), comparison) || ContainsVariable((TableRef)logical.GetRight(), comparison);
            }
            return false;
        }
    }

    /// <summary>
    /// Holds the two columns of one cross-table equality. The pair has no direction.
    /// </summary>
    internal sealed class MatchPair {
        internal readonly NamedExpression First;
        internal readonly NamedExpression Second;

        public MatchPair(NamedExpression first, NamedExpression second) {
            First = first;
            Second = second;
        }
        /// <summary>
        /// Returns the other column of the pair when the variable matches one side, and null when
        /// it matches neither. First is tested before Second.
        /// </summary>
        public NamedExpression FindMatch(NamedExpression variable) {
            if (PairSubstitutionVisitor.SameVariable(variable, First)) {
                return Second;
            }
            if (PairSubstitutionVisitor.SameVariable(variable, Second)) {
                return First;
            }
            return null;
        }
    }

    /// <summary>
    /// Rule that runs the pair-substitution visitor on plain select nodes that report IsReadOnly.
    /// </summary>
    internal sealed class PairSubstitutionRule:RewriteRule {
        public PairSubstitutionRule(QueryContext context, ValueList<Exception> errors):base(RewriteKind.PairSubstitution, context, errors) {}

        public override void Apply(DbObject node, RewriteContext rewriteContext) {
            PairSubstitutionVisitor visitor = new PairSubstitutionVisitor(null, this.Errors);
            // The node is cast to SourceItem before running. Matches only accepts nodes for which
            // IsPlainSelect holds.
            visitor.Run((SourceItem)node, this.Context, rewriteContext);
        }
        protected internal override bool Matches(DbObject node) {
            return RewriteRule.IsPlainSelect(node) && node.IsReadOnly();
        }
    }

    /// <summary>
    /// Turns ColumnSet flags into an ordered list of rewrite rules and evaluates them on a node.
    /// The context, config and error list are passed to the rules it creates.
    /// </summary>
    internal sealed class Normalizer {
        private readonly ColumnSet settings;
        private readonly ConfigReader config;
        private readonly ValueList<Exception> errors;
        private readonly QueryContext context;
        /// <summary>
        /// Replaced by a new list at the start of each Normalize call, so it holds only the rules
        /// of the latest call.
        /// </summary>
        private ValueList<RewriteRule> rules = new ValueList<RewriteRule>();
        [ThreadStatic]
        private static int normalizationCount = 0;

        public Normalizer(ColumnSet settings, ConfigReader config, QueryContext context, ValueList<Exception> errors) {
            this.settings = settings;
            this.config = config;
            this.errors = errors;
            this.context = context;
        }
        /// <summary>
        /// Builds the rule list and then evaluates each rule on the same node in registration
        /// order, so each rule sees the tree as the earlier ones left it.
        /// </summary>
        public void Normalize(DbObject node) {
            // Rules are registered on every call into a fresh list.
            rules = new ValueList<RewriteRule>();
            // Without the fresh list, a second Normalize on the same instance would append the
            // rules again and run each one twice.
            RegisterRules(settings);
            int number = 0;
            long threadId = StringUtil.GetThreadId();

            // With tracing on, the per-thread counter advances. For example, the third traced call
            // on a thread prints "Entering normalization 3". With tracing off, number stays zero.
            if (ErrorPolicy.Trace) {
                number = normalizationCount;
                number = number + 1;
                normalizationCount = number;
                Console.Out.WriteLine(String.Concat(new object[] { "***** Entering normalization ", number, " (Thread Id: ", threadId, ") *****" }));
                Console.Out.WriteLine(node.ToString());
            }
            // The enumerator is disposed in finally, so it is released even if a rule throws out
            // of Evaluate.
            Enumerator2<RewriteRule> items = rules.GetItemEnumerator();

            try {
                while (items.MoveNext()) {
                    RewriteRule rule = items.Current;
                    // Every registered rule is handed the node. What Evaluate does with it is left
                    // to each rule.
                    rule.Evaluate(node);

                    if (ErrorPolicy.Trace) {
                        Console.Out.WriteLine(String.Concat(new object[] { "***** After <", rule.GetKind(), ">  (Normalization: ", number, "; Thread Id: ", threadId, ") *****" }));
                        Console.Out.WriteLine(node.ToString());
                    }
                }
            }
            finally {
                if (items != null) {
                    ((IDisposable)items).Dispose();
                }
            }
            if (ErrorPolicy.Trace) {
                Console.Out.WriteLine(String.Concat(new object[] { "***** Exiting normalization ", number, " (Thread Id: ", threadId, ") *****\r\n" }));
            }
        }
        /// <summary>
        /// The order of these checks is the order the rules run in. The compatibility levels are
        /// exclusive, and the first one set wins: with levels 1 and 2 both set, only level 1 is
        /// added. UsesExpressionValidation is tested at two points, so when set that pass is
        /// registered and runs at both positions.
        /// </summary>
        private void RegisterRules(ColumnSet options) {
            if (options.IsCompatibilityLevel0()) {
                AddRule(RewriteKind.CompatibilityLevel0);
            }
            else if (options.IsCompatibilityLevel1()) {
                AddRule(RewriteKind.CompatibilityLevel1);
            }
            else if (options.IsCompatibilityLevel2()) {
                AddRule(RewriteKind.CompatibilityLevel2);
            }
            else if (options.IsCompatibilityLevel3()) {
                AddRule(RewriteKind.CompatibilityLevel3);
            }
            if (options.UsesCorrelatedSubquery()) {
                AddRule(RewriteKind.CorrelatedSubquery);
            }
            if (options.UsesConvert()) {
                AddRule(RewriteKind.Convert);
            }
            if (options.UsesAnonymousAlias()) {
                AddRule(RewriteKind.AnonymousAlias);
            }
            if (options.UsesMembership()) {
                AddRule(RewriteKind.Membership);
            }
            if (options.UsesSubqueryFlatten()) {
                AddRule(RewriteKind.SubqueryFlatten);
            }
            if (options.UsesGrouping()) {
                AddRule(RewriteKind.Grouping);
            }
            if (options.UsesRowLimit()) {
                AddRule(RewriteKind.RowLimit);
            }
            if (options.UsesHaving()) {
                AddRule(RewriteKind.Having);
            }
            if (options.UsesExpressionValidation()) {
                AddRule(RewriteKind.ExpressionValidation);
            }
            if (options.UsesStatementValidation()) {
                AddRule(RewriteKind.StatementValidation);
            }
            if (options.UsesOuterJoin()) {
                AddRule(RewriteKind.OuterJoin);
            }
            if (options.UsesLiteral()) {
                AddRule(RewriteKind.Literal);
            }
            if (options.UsesConditional()) {
                AddRule(RewriteKind.Conditional);
            }
            if (options.UsesOrdering()) {
                AddRule(RewriteKind.Ordering);
            }
            if (options.UsesVisitorPipeline()) {
                AddRule(RewriteKind.VisitorPipeline);
            }
            if (options.UsesExpressionValidation()) {
                AddRule(RewriteKind.ExpressionValidation);
            }
            if (options.UsesDerivedTable()) {
                AddRule(RewriteKind.DerivedTable);
            }
            if (options.UsesFunction()) {
                AddRule(RewriteKind.Function);
            }
            if (options.UsesClauseA()) {
                AddRule(RewriteKind.ClauseA);
            }
            if (options.UsesClauseB()) {
                AddRule(RewriteKind.ClauseB);
            }
            if (options.UsesClauseC()) {
                AddRule(RewriteKind.ClauseC);
            }
            if (options.UsesSectionA()) {
                AddRule(RewriteKind.SectionA);
            }
            if (options.UsesSectionB()) {
                AddRule(RewriteKind.SectionB);
            }
            if (options.UsesSectionC()) {
                AddRule(RewriteKind.SectionC);
            }
            if (options.UsesParameterizedPass()) {
                AddRule(RewriteKind.ParameterizedPass);
            }
            if (options.UsesCountDistinct()) {
                AddRule(RewriteKind.CountDistinct);
            }
            if (options.UsesFlatten()) {
                AddRule(RewriteKind.Flatten);
            }
            if (options.UsesDistribution()) {
                AddRule(RewriteKind.Distribution);
            }
            if (options.UsesSetOperation()) {
                AddRule(RewriteKind.SetOperation);
            }
            if (options.UsesIdentifierQuote()) {
                AddRule(RewriteKind.IdentifierQuote);
            }
            if (options.UsesSimplification()) {
                AddRule(RewriteKind.Simplification);
            }
            if (options.UsesProjection()) {
                AddRule(RewriteKind.Projection);
            }
            if (options.UsesJoinCondition()) {
                AddRule(RewriteKind.JoinCondition);
            }
            if (options.UsesValidation()) {
                AddRule(RewriteKind.Validation);
            }
            if (options.UsesQueryEngine()) {
                AddRule(RewriteKind.QueryEngine);
            }
            if (options.UsesConfigured()) {
                AddRule(RewriteKind.Configured);
            }
            if (options.UsesResultSetValidation()) {
                AddRule(RewriteKind.ResultSetValidation);
            }
            if (options.UsesPlanValidation()) {
                AddRule(RewriteKind.PlanValidation);
            }
            if (options.UsesPredicate()) {
                AddRule(RewriteKind.Predicate);
            }
            if (options.UsesRegistryExtended()) {
                AddRule(RewriteKind.RegistryExtended);
            }
            if (options.UsesRegistryAll()) {
                AddRule(RewriteKind.RegistryAll);
            }
            if (options.UsesErrorCheck()) {
                AddRule(RewriteKind.ErrorCheck);
            }
            if (options.UsesAliasResolution()) {
                AddRule(RewriteKind.AliasResolution);
            }
            if (options.UsesAliasAssign()) {
                AddRule(RewriteKind.AliasAssign);
            }
            if (options.UsesTypeCoercion()) {
                AddRule(RewriteKind.TypeCoercion);
            }
            if (options.UsesExpressionSplit()) {
                AddRule(RewriteKind.ExpressionSplit);
            }
            if (options.UsesFilter()) {
                AddRule(RewriteKind.Filter);
            }
            if (options.UsesColumnNameClear()) {
                AddRule(RewriteKind.ColumnNameClear);
            }
            if (options.UsesLongNameTruncation()) {
                AddRule(RewriteKind.LongNameTruncation);
            }
            if (options.UsesNameNormalization()) {
                AddRule(RewriteKind.NameNormalization);
            }
            if (options.UsesNullRewrite()) {
                AddRule(RewriteKind.NullRewrite);
            }
            if (options.UsesAggregateMin()) {
                AddRule(RewriteKind.AggregateMin);
            }
            if (options.UsesAggregateMax()) {
                AddRule(RewriteKind.AggregateMax);
            }
            if (options.UsesExpressionVisit()) {
                AddRule(RewriteKind.ExpressionVisit);
            }
            if (options.UsesMerge()) {
                AddRule(RewriteKind.Merge);
            }
            if (options.UsesPushdown()) {
                AddRule(RewriteKind.Pushdown);
            }
            if (options.UsesTypeStatementCheck()) {
                AddRule(RewriteKind.TypeStatementCheck);
            }
            if (options.UsesServerCapability()) {
                AddRule(RewriteKind.ServerCapability);
            }
            if (options.UsesPairSubstitution()) {
                AddRule(RewriteKind.PairSubstitution);
            }
            if (options.UsesAggregateRewrite()) {
                AddRule(RewriteKind.AggregateRewrite);
            }
            if (options.UsesFinalize()) {
                AddRule(RewriteKind.Finalize);
            }
        }
        /// <summary>
        /// Creates one rule instance per requested kind and appends it. Shared kinds pass the kind
        /// itself to a common class, and the rules that read configuration also receive config. A
        /// kind with no case adds nothing.
        /// </summary>
        private void AddRule(RewriteKind kind) {
            switch(kind){
                case RewriteKind.CompatibilityLevel0:
                case RewriteKind.CompatibilityLevel1:
                case RewriteKind.CompatibilityLevel2:
                case RewriteKind.CompatibilityLevel3:
                rules.Add(new CompatibilityRule(kind, context, errors));
                break;
                case RewriteKind.VisitorPipeline:
                rules.Add(new VisitorPipeline(kind, context, errors));
                break;
                case RewriteKind.OuterJoin:
                rules.Add(new OuterJoinRule(context, errors));
                break;
                case RewriteKind.IdentifierQuote:
                rules.Add(new IdentifierQuoteRule(context, errors));
                break;
                case RewriteKind.Simplification:
                rules.Add(new SimplificationRule(context, errors));
                break;
                case RewriteKind.Projection:
                rules.Add(new ProjectionRule(context, errors));
                break;
                case RewriteKind.Filter:
                rules.Add(new FilterRule(context, errors));
                break;
                case RewriteKind.Predicate:
                rules.Add(new PredicateRule(context, errors));
                break;
                case RewriteKind.Flatten:
                rules.Add(new FlattenRule(context, errors));
                break;
                case RewriteKind.Convert:
                rules.Add(new ConvertRule(context, errors));
                break;
                case RewriteKind.SubqueryFlatten:
                rules.Add(new SubqueryFlattenRule(context, errors));
                break;
                case RewriteKind.Grouping:
                rules.Add(new GroupingRule(context, errors));
                break;
                case RewriteKind.JoinCondition:
                rules.Add(new JoinConditionRule(context, errors));
                break;
                case RewriteKind.Validation:
                rules.Add(new ValidationRule(context, errors));
                break;
                case RewriteKind.Configured:
                rules.Add(new ConfiguredRule(context, config, errors));
                break;
                case RewriteKind.DerivedTable:
                rules.Add(new DerivedTableRule(context, errors));
                break;
                case RewriteKind.TypeCoercion:
                rules.Add(new TypeCoercionRule(context, errors));
                break;
                case RewriteKind.Ordering:
                rules.Add(new OrderingRule(context, errors));
                break;
                case RewriteKind.RowLimit:
                rules.Add(new RowLimitRule(context, errors));
                break;
                case RewriteKind.Function:
                rules.Add(new FunctionRule(context, errors));
                break;
                case RewriteKind.SetOperation:
                rules.Add(new SetOperationRule(context, errors));
                break;
                case RewriteKind.CountDistinct:
                rules.Add(new CountDistinctRule(context, errors));
                break;
                case RewriteKind.Distribution:
                rules.Add(new DistributionRule(context, errors));
                break;
                case RewriteKind.Having:
                rules.Add(new HavingRule(context, errors));
                break;
                case RewriteKind.ExpressionSplit:
                rules.Add(new ExpressionSplitRule(context, errors));
                break;
                case RewriteKind.Conditional:
                rules.Add(new ConditionalRule(context, errors));
                break;
                case RewriteKind.Literal:
                rules.Add(new LiteralRule(context, errors));
                break;
                case RewriteKind.RegistryExtended:
                // Both registry kinds use RegistryRule and differ only in the kind and the
                // RewriteRuleRegistry set they are given.
                rules.Add(new RegistryRule(RewriteKind.RegistryExtended, config, context, errors, RewriteRuleRegistry.ExtendedRules));
                break;
                case RewriteKind.RegistryAll:
                rules.Add(new RegistryRule(RewriteKind.RegistryAll, config, context, errors, RewriteRuleRegistry.AllRules));
                break;
                case RewriteKind.ExpressionValidation:
                rules.Add(new ExpressionValidationPass(context, errors));
                break;
                case RewriteKind.StatementValidation:
                rules.Add(new StatementValidator(context, errors));
                break;
                case RewriteKind.PlanValidation:
                rules.Add(new PlanValidator(context, errors));
                break;
                case RewriteKind.CorrelatedSubquery:
                rules.Add(new CorrelatedSubqueryRule(context, errors));
                break;
                case RewriteKind.Membership:
                rules.Add(new MembershipRule(context, errors));
                break;
                case RewriteKind.AnonymousAlias:
                rules.Add(new AnonymousAliasRule(context, errors));
                break;
                case RewriteKind.ClauseA:
                case RewriteKind.ClauseB:
                case RewriteKind.ClauseC:
                rules.Add(new ClausePass(context, errors, kind));
                break;
                case RewriteKind.SectionA:
                case RewriteKind.SectionB:
                case RewriteKind.SectionC:
                rules.Add(new SectionPass(context, errors, kind));
                break;
                case RewriteKind.ParameterizedPass:
                rules.Add(new ParameterizedPassRule(context, errors, kind));
                break;
                case RewriteKind.ErrorCheck:
                // This rule receives only the shared error list, not the query context.
                rules.Add(new ErrorCheckRule(errors));
                break;
                case RewriteKind.AliasResolution:
                rules.Add(new AliasResolutionRule(context, errors));
                break;
                case RewriteKind.AliasAssign:
                rules.Add(new AliasAssignRule(context, errors));
                break;
                case RewriteKind.LongNameTruncation:
                rules.Add(new LongNameTruncationPass(context, errors));
                break;
                case RewriteKind.NameNormalization:
                rules.Add(new NameNormalizationPass(context, errors));
                break;
                case RewriteKind.NullRewrite:
                rules.Add(new NullRewriteRule(context, errors));
                break;
                case RewriteKind.ExpressionVisit:
                rules.Add(new ExpressionVisitRule(context, errors));
                break;
                case RewriteKind.Merge:
                rules.Add(new MergeRule(context, errors));
                break;
                case RewriteKind.QueryEngine:
                rules.Add(new QueryEngineRunner(context, config, errors));
                break;
                case RewriteKind.TypeStatementCheck:
                rules.Add(new TypeStatementChecker(context, errors));
                break;
                case RewriteKind.AggregateMin:
                // The min and max kinds share AggregateMinMaxRewriter and are told apart by the
                // kind they are given.
                rules.Add(new AggregateMinMaxRewriter(RewriteKind.AggregateMin, config, context, errors));
                break;
                case RewriteKind.AggregateMax:
                rules.Add(new AggregateMinMaxRewriter(RewriteKind.AggregateMax, config, context, errors));
                break;
                case RewriteKind.Pushdown:
                rules.Add(new PushdownRule(context, errors));
                break;
                case RewriteKind.ColumnNameClear:
                rules.Add(new ColumnNameClearerPass(context, errors));
                break;
                case RewriteKind.ServerCapability:
                rules.Add(new ServerCapabilityRule(context, config, errors));
                break;
                case RewriteKind.PairSubstitution:
                rules.Add(new PairSubstitutionRule(context, errors));
                break;
                case RewriteKind.AggregateRewrite:
                rules.Add(new AggregateRewriteRule(context, errors));
                break;
                case RewriteKind.Finalize:
                rules.Add(new FinalizeRule(context, errors));
                break;
                case RewriteKind.ResultSetValidation:
                rules.Add(new ResultSetValidator(context, errors));
                break;
            }
        }
    }

    /// <summary>
    /// Visitor that records whether a tree holds column operands, join sources or distinct source
    /// items. The flags are set but never cleared, so reusing one instance across trees accumulates
    /// results.
    /// </summary>
    internal sealed class ShapeTracker:BaseRewriter {
        private bool hasColumnOperand = false;
        private bool hasJoinSource = false;
        private bool hasDistinctSource = false;

        /// <summary>
        /// Any exception from the visit is wrapped by ExceptionFactory.Wrap and thrown again.
        /// </summary>
        public void RewriteFlags(DbObject node) {
            try {
                VisitNode(node);
            }
            catch (Exception ex) {
                throw ExceptionFactory.Wrap(ex);
            }
        }
        /// <summary>
        /// The distinct flag is set before the base visit descends, so a distinct source item is
        /// recorded even if the visit below it throws. The method returns false whatever the base
        /// visit returns.
        /// </summary>
        protected override bool VisitNode(DbObject node) {
            if (node is SourceItem && ((SourceItem)node).IsDistinct()) {
                hasDistinctSource = true;
            }
            base.VisitNode(node);
            return false;
        }
        /// <summary>
        /// Only records what it sees and returns the base rewrite's result, so the tree is changed
        /// only as far as the base rewriter changes it.
        /// </summary>
        protected override TableRef Rewrite(TableRef node) {
            if (node is ColumnOperand) {
                hasColumnOperand = true;
            }
            if (node is JoinSource) {
                hasJoinSource = true;
            }
            return base.Rewrite(node);
        }
        /// <summary>
        /// HasQNode reports the column-operand flag, HasSNode the join-source flag, and HasJjM the
        /// distinct-source flag.
        /// </summary>
        public bool HasQNode() {
            return hasColumnOperand;
        }
        public bool HasSNode() {
            return hasJoinSource;
        }
        public bool HasJjM() {
            return hasDistinctSource;
        }
    }
}
