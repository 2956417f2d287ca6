/*
 * Rewrites and normalizes resolved query trees. RuleRewriter applies alias rules to columns,
 * RuleListRewriter runs the matcher lists held by RuleRegistry, and ExpressionScanner turns global
 * BinaryExpression content into EXPR routine calls through ExprNodeRewriter. These SqlTreeRewriter
 * subclasses override Rewrite for fields, columns or expressions and pass what they leave alone to
 * the base rewrite; the first two read the inherited currentPhase. NormalizationPass2 runs a
 * NormalizationPass and folds the errors it gathered into one SinkException kept for GetError. The
 * ExpressionRewriter family walks trees through TryRewrite and Transform, and most overloads
 * return the same instance when nothing beneath changed, so change is detected by reference.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Holds the rules added through AddProjectionRule and AddSingleTargetRule. For each column the
    /// base rewriter visits, it finds every rule that matches the column's field and h() value,
    /// applies them in insertion order, and then hands the result to the base rewrite.
    /// </summary>
    sealed class RuleRewriter : SqlTreeRewriter
    {
        /// <summary>
        /// Gives a matching result column the stored alias. The kind argument is ignored, so a
        /// projection rule can apply in every phase, unlike SingleTargetRule.
        /// </summary>
        internal sealed class ProjectionRule : RewriteRule2
        {
            /// <summary>
            /// A null schemaName, tableName or columnName disables that filter. The name field has
            /// no such null escape: it is always passed to Qn together with the item name.
            /// </summary>
            private string schemaName;
            private string tableName;
            private string columnName;
            private string name;
            private string alias;
            public ProjectionRule(string schemaName, string tableName, string columnName, string name, string alias)
            {
                this.schemaName = schemaName;
                this.tableName = tableName;
                this.columnName = columnName;
                this.name = name;
                this.alias = alias;
            }
            /// <summary>
            /// Returns true only when every active filter and the name test are accepted by Qn.
            /// Example: filters (null, "T", null) with name "a" accept a column whose table passes
            /// Qn against "T" and whose h() passes Qn against "a", whatever its schema and column;
            /// a column from a table rejected by Qn against "T" is not matched.
            /// </summary>
            protected internal override bool Matches(int kind, string schema, string table, string column, string itemName)
            {
                bool result;
                bool mismatch = ((this.schemaName != null && StringUtil.Qn(schema, this.schemaName) == false) || (this.tableName != null && StringUtil.Qn(table, this.tableName) == false) || (this.columnName != null && StringUtil.Qn(column, this.columnName) == false) || StringUtil.Qn(itemName, this.name) == false);
                if (mismatch == false)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
            /// <summary>
            /// Anything that is not a ResultColumn, and any ColumnProjection, is returned
            /// unchanged. Every other column is rebuilt with this.alias in the second constructor
            /// position, with bN() and bU() carried over.
            /// </summary>
            protected internal override ColumnBase ApplyTo(ColumnBase column)
            {
                ColumnBase result;
                bool skip = ((column is ResultColumn) == false || (column is ColumnProjection) == true);
                if (skip == false)
                {
                    // The four-argument constructor, which also carries the n() value, is used
                    // only when wT() returns true; otherwise the three-argument form is used.
                    if (column.wT() == true)
                    {
                        column = new ResultColumn(column.bN(), this.alias, column.n(), column.bU());
                    }
                    else
                    {
                        column = new ResultColumn(column.bN(), this.alias, column.bU());
                    }
                }
                result = column;
                return result;
            }
        }
        /// <summary>
        /// Applies only to columns that GetRuleKind gives kind 1, which are the columns found in
        /// the current node's bF() list. Here a null name filter accepts any item name, whereas
        /// ProjectionRule always tests the name.
        /// </summary>
        internal sealed class SingleTargetRule : RewriteRule2
        {
            private string schemaName;
            private string tableName;
            private string columnName;
            private string name;
            public SingleTargetRule(string schemaName, string tableName, string columnName, string name)
            {
                this.schemaName = schemaName;
                this.tableName = tableName;
                this.columnName = columnName;
                this.name = name;
            }
            protected internal override bool Matches(int kind, string schema, string table, string column, string itemName)
            {
                bool rejected;
                // All four conditions must hold. Any kind other than 1 sets rejected at once,
                // without consulting Qn.
                if (kind == 1 && (this.schemaName == null || StringUtil.Qn(schema, this.schemaName) == true) && (this.tableName == null || StringUtil.Qn(table, this.tableName) == true) && (this.columnName == null || StringUtil.Qn(column, this.columnName) == true))
                {
                    rejected = this.name != null && StringUtil.Qn(itemName, this.name) == false;
                }
                else
                {
                    rejected = true;
                }
                bool result;
                if (rejected == false)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
            /// <summary>
            /// Non-result columns, projections and columns for which wT() returns true are left
            /// alone. The rest are rebuilt with h() passed in both the second and third constructor
            /// positions, and bN() and bU() carried over.
            /// </summary>
            protected internal override ColumnBase ApplyTo(ColumnBase column)
            {
                ColumnBase result;
                bool skip = ((column is ResultColumn) == false || (column is ColumnProjection) == true || column.wT() == true);
                if (skip == false)
                {
                    column = new ResultColumn(column.bN(), column.h(), column.h(), column.bU());
                }
                result = column;
                return result;
            }
        }
        /// <summary>
        /// Kept in insertion order. Rewrite applies the matches in this order, so a later rule
        /// works on the column produced by an earlier one.
        /// </summary>
        private TypedList<RewriteRule2> rules;
        public RuleRewriter()
        {
            this.rules = new TypedList<RewriteRule2>();
        }
        public void AddProjectionRule(string schemaName, string tableName, string columnName, string name, string alias)
        {
            RuleRewriter.ProjectionRule rule = new RuleRewriter.ProjectionRule(schemaName, tableName, columnName, name, alias);
            this.rules.Add(rule);
        }
        public void AddSingleTargetRule(string schemaName, string tableName, string columnName, string name)
        {
            RuleRewriter.SingleTargetRule rule = new RuleRewriter.SingleTargetRule(schemaName, tableName, columnName, name);
            this.rules.Add(rule);
        }
        /// <summary>
        /// Matching is decided once, from the column as it arrived, before any rule runs, so a
        /// column rebuilt by one rule is not re-matched. Example: two projection rules for name "a"
        /// with aliases "x" then "y" both apply; the second rebuild gets a fresh ResultColumn and
        /// sets "y", which is the alias left.
        /// </summary>
        protected override ColumnBase Rewrite(ColumnBase column)
        {
            int kind = this.GetRuleKind(column);
            RewriteRule2[] matching = this.FindMatchingRules(kind, column);
            RewriteRule2 rule;
            int index = 0;
            while (index < matching.Length)
            {
                rule = matching[index];
                column = rule.ApplyTo(column);
                index++;
            }
            // The base rewrite runs after the rules, on the rewritten column rather than the
            // original.
            return base.Rewrite(column);
        }
        /// <summary>
        /// Looks up the column's field in the current node with xl, passing bN().u(), or null when
        /// bN() is null. Each rule is then asked about the field's schema, table and column names
        /// together with column.h().
        /// </summary>
        private RewriteRule2[] FindMatchingRules(int kind, ColumnBase column)
        {
            TypedList<RewriteRule2> matching = new TypedList<RewriteRule2>();
            int count = this.rules.CountItems();
            QueryField field = this.currentNode.xl(column.bN() == null ? null : column.bN().u());
            int index;
            RewriteRule2[] result;

            for (index = 0; index < count; index++)
            {
                RewriteRule2 rule = this.rules.GetAt(index);
                // When no field is found, rules get three nulls for schema, table and column. Only
                // rules whose filters are null, or whose filters Qn accepts against null, can
                // match such a column.
                bool matches = (field == null && rule.Matches(kind, null, null, null, column.h()) == true) || (field != null && rule.Matches(kind, field.GetSchemaName(), field.GetTableName(), field.GetColumnName(), column.h()) == true);
                if (matches == true)
                {
                    matching.Add(rule);
                }
            }
            result = matching.ToTypedArray(typeof(RewriteRule2));
            return result;
        }
        /// <summary>
        /// Membership in the current node's bF() list wins over the phase: such a column gets kind
        /// 1 in any phase. Otherwise Where gives 3, Having 4, OrderBy 5 and GroupBy 6. Any other
        /// phase leaves 0. Example: a column outside bF() visited during OrderBy gets 5, so
        /// SingleTargetRule rejects it.
        /// </summary>
        private int GetRuleKind(ColumnBase column)
        {
            int kind = 0;
            bool found = this.currentNode.bF().IndexOf(column) > -1;
            if (found == true)
            {
                kind = 1;
            }
            else
            {
                found = currentPhase == ResolveMode.Where;
                if (found == true)
                {
                    kind = 3;
                }
                else
                {
                    found = currentPhase == ResolveMode.GroupBy;
                    if (found == true)
                    {
                        kind = 6;
                    }
                    else
                    {
                        found = currentPhase == ResolveMode.OrderBy;
                        if (found == true)
                        {
                            kind = 5;
                        }
                        else
                        {
                            found = currentPhase == ResolveMode.Having;
                            if (found == true)
                            {
                                kind = 4;
                            }
                        }
                    }
                }
            }
            return kind;
        }
    }
    /// <summary>
    /// Contract used by RuleRewriter. Matches receives the phase kind, the field's schema, table
    /// and column names (or three nulls when no field was found) and the column's h() value.
    /// ApplyTo returns the column to continue with, which may be the same instance.
    /// </summary>
    internal abstract class RewriteRule2
    {
        protected internal abstract ColumnBase ApplyTo(ColumnBase column);
        protected internal abstract bool Matches(int kind, string schema, string table, string column, string itemName);
    }
    /// <summary>
    /// Wraps a NormalizationPass run. The error from the most recent Normalize call is kept until
    /// the next call replaces or clears it.
    /// </summary>
    sealed class NormalizationPass2
    {
        private SinkException error;
        /// <summary>
        /// Returns the node it was given; any change comes from the pass acting on that node.
        /// Failures are not thrown from here and are reported only through GetError, so callers
        /// must check GetError after each call.
        /// </summary>
        public IQueryNode Normalize(Configuration configuration, IQueryNode node, Context context)
        {
            TypedList<System.Exception> errors = new TypedList<System.Exception>();
            NormalizationPass pass = new NormalizationPass(configuration, context, errors);
            // The errors list is handed to the pass and read once Run returns. Only the entries it
            // holds at that point count as failures.
            pass.Run(node);
            IQueryNode result = node;
            // With no errors the stored error is cleared.
            this.error = null;
            bool failed = errors.CountItems() > 0;
            if (failed == true)
            {
                // The entries are combined into one exception whose message depends on whether any
                // of them is an ambiguity error.
                this.error = BuildError((IList<System.Exception>) errors);
            }
            return result;
        }
        /// <summary>
        /// Returns null after a Normalize call that left no errors, and also before any call, since
        /// the field is never set until Normalize runs.
        /// </summary>
        public System.Exception GetError()
        {
            System.Exception result = this.error;
            return result;
        }
        /// <summary>
        /// Makes two passes over columns. The first collects every RoutineReference. The second
        /// rebuilds each routine that has no explicit name and whose h() value Qn matches against
        /// exactly one collected routine. The routine itself is in that list, so a count of 1 means
        /// no other routine's name passed Qn against it. Example: if two routines' names pass Qn
        /// against each other, each counts at least 2 and neither is rebuilt.
        /// </summary>
        public static void FixUdfReferences(ColumnList<ColumnBase> columns)
        {
            TypedList<RoutineReference> routines = new TypedList<RoutineReference>();
            int index;
            ColumnBase column;
            RoutineReference routine;
            int sameName;
            int other;
            RoutineReference candidate;
            bool isUdf;
            string alias;
            RoutineReference replacement;

            for (index = 0; index < columns.C(); index++)
            {
                column = columns.t(index);
                if (column is RoutineReference)
                {
                    routines.Add((RoutineReference) column);
                }
            }
            for (index = 0; index < columns.C(); index++)
            {
                column = columns.t(index);
                if (column is RoutineReference)
                {
                    routine = (RoutineReference) column;
                    if (routine.HasExplicitName() == false)
                    {
                        sameName = 0;
                        for (other = 0; other < routines.CountItems(); other++)
                        {
                            candidate = routines.GetAt(other);
                            if (StringUtil.Qn(candidate.h(), routine.h()) == true)
                            {
                                sameName++;
                            }
                        }
                        if (1 == sameName)
                        {
                            // The rebuilt routine gets n() as its second constructor argument only
                            // when its schema name passes Qn against "UDF". Every other routine
                            // gets h() there.
                            isUdf = routine.GetSchemaName() != null && StringUtil.Qn("UDF", routine.GetSchemaName()) == true;
                            alias = isUdf == true ? routine.n() : routine.h();
                            replacement = new RoutineReference(routine.h(), alias, routine.GetArguments(), routine.GetOptions());
                            // The replacement is stored through J at the same index. The list from
                            // the first pass still holds the original routines, so the counts for
                            // later columns are unaffected.
                            columns.J(index, replacement);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces plain result columns with, or re-points them at, their equivalent entry in
        /// columns. Routine arguments and both sides of a SchemaNode's binary expression are
        /// normalized recursively. Routines, and result columns with no equivalent, come back as
        /// the same instance when nothing changed, and other column kinds are never rebuilt.
        /// </summary>
        public static ColumnBase NormalizeExpression(ColumnBase column, ColumnList<ColumnBase> columns)
        {
            ColumnBase result = column;
            RoutineReference routine;
            ColumnList<ExpressionBase> arguments;
            bool changed;
            ItemSequence<ExpressionBase> items = null;
            ExpressionBase argument;
            ColumnBase normalizedColumn;
            Expression normalizedCondition;
            SchemaNode node;
            global::BinaryExpression binary;
            ExpressionBase left;
            ExpressionBase right;
            ResultColumn resultColumn;
            ColumnEquivalenceComparer comparer;
            ColumnBase match;
            ItemSequence<ColumnBase> candidates = null;
            ColumnBase candidate;
            if (column is RoutineReference)
            {
                routine = (RoutineReference) column;
                arguments = new ColumnList<ExpressionBase>();
                // changed records whether any argument came back as a different instance. Without
                // it the routine would be rebuilt even when every argument is unchanged, and
                // callers comparing by reference would see a change.
                changed = false;
                try
                {
                    // The sequence obtained from n() is disposed in the finally block, even when a
                    // nested normalization throws.
                    items = routine.GetArguments().n();
                    while (items.MoveNext())
                    {
                        argument = items.Current;
                        if (argument is ColumnBase)
                        {
                            normalizedColumn = NormalizeExpression((ColumnBase) argument, columns);
                            arguments.Add(normalizedColumn);
                            if ((object) normalizedColumn != (object) argument)
                            {
                                changed = true;
                            }
                        }
                        else
                        {
                            // Non-column arguments that are conditions go through
                            // NormalizeCondition. Anything else is kept as it is.
                            if (argument is Expression)
                            {
                                normalizedCondition = NormalizeCondition((Expression) argument, columns);
                                arguments.Add(normalizedCondition);
                                if ((object) normalizedCondition != (object) argument)
                                {
                                    changed = true;
                                }
                            }
                            else
                            {
                                arguments.Add(argument);
                            }
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable) items).Dispose();
                    }
                }
                if (changed == true)
                {
                    // The routine is built only when some argument changed, so an untouched
                    // routine keeps its identity. The rebuilt routine keeps the h() and n() values
                    // and the options.
                    result = new RoutineReference(routine.h(), routine.n(), arguments, routine.GetOptions());
                }
            }
            else
            {
                // A SchemaNode is always rebuilt, even when neither side changed. wA() must return
                // a global BinaryExpression or the cast throws. Only sides that are columns are
                // normalized, and the Y() value and the node's n() value are carried over.
                if (column is SchemaNode)
                {
                    node = (SchemaNode) column;
                    binary = (global::BinaryExpression) node.wA();
                    left = binary.p();
                    right = binary.g();
                    if (left is ColumnBase)
                    {
                        left = NormalizeExpression((ColumnBase) left, columns);
                    }
                    if (right is ColumnBase)
                    {
                        right = NormalizeExpression((ColumnBase) right, columns);
                    }
                    result = new SchemaNode(node.n(), new global::BinaryExpression(binary.Y(), left, right));
                }
                else
                {
                    // A ColumnProjection is not handled as a plain result column and falls through
                    // unchanged.
                    if (column is ResultColumn && (column is ColumnProjection) == false)
                    {
                        resultColumn = (ResultColumn) column;
                        // An explicitly aliased column is rebuilt from its table and h() alone,
                        // without searching columns.
                        if (resultColumn.HasExplicitAlias() == true)
                        {
                            result = new ResultColumn(resultColumn.GetTable(), resultColumn.h());
                        }
                        else
                        {
                            // The first candidate that ColumnEquivalenceComparer pairs with the
                            // column wins, and the loop breaks, so later equivalents are never
                            // examined.
                            comparer = new ColumnEquivalenceComparer();
                            match = null;
                            try
                            {
                                candidates = columns.n();
                                while (candidates.MoveNext())
                                {
                                    candidate = candidates.Current;
                                    if (comparer.IsEquivalentPair(resultColumn, candidate) == true)
                                    {
                                        match = candidate;
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                if (candidates != null)
                                {
                                    ((IDisposable) candidates).Dispose();
                                }
                            }
                            // How a match is used depends on its type. A plain result column is
                            // re-created with its h() under the original column's table when that
                            // table is non-null, and otherwise under the match's bN(). A routine
                            // for which wT() returns true is rebuilt with false as the fourth
                            // constructor argument. Any other match replaces the column outright.
                            // No match leaves the column as it was.
                            if (match is ResultColumn && (match is ColumnProjection) == false)
                            {
                                if (resultColumn.GetTable() != null)
                                {
                                    result = new ResultColumn(resultColumn.GetTable(), match.h());
                                }
                                else
                                {
                                    result = new ResultColumn(match.bN(), match.h());
                                }
                            }
                            else
                            {
                                if (match is RoutineReference && match.wT() == true)
                                {
                                    result = new RoutineReference(match.h(), match.n(), ((RoutineReference) match).GetArguments(), false, ((RoutineReference) match).GetOptions());
                                }
                                else
                                {
                                    if (match != null)
                                    {
                                        result = match;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Walks a condition tree and normalizes the column operands at its leaves with
        /// NormalizeExpression. Binary conditions and leaves are always rebuilt, and wrappers
        /// around a condition are rebuilt as well. ParentRef and ChildRef nodes, wrappers around
        /// non-conditions and unknown kinds come back unchanged.
        /// </summary>
        private static Expression NormalizeCondition(Expression condition, ColumnList<ColumnBase> columns)
        {
            Expression result = condition;
            BinaryExpression binary;
            ExpressionBase left;
            ExpressionBase right;
            ConditionWrapper wrapper;
            ExpressionBase inner;
            Expression normalized;
            LeafExpression leaf;
            if (condition is BinaryExpression)
            {
                binary = (BinaryExpression) condition;
                left = binary.v();
                right = binary.t();
                // Only sides that are themselves conditions recurse here; column operands are
                // reached only through leaves.
                if (left is Expression)
                {
                    left = NormalizeCondition((Expression) left, columns);
                }
                if (right is Expression)
                {
                    right = NormalizeCondition((Expression) right, columns);
                }
                result = new BinaryExpression(left, binary.a(), right);
            }
            else
            {
                if (condition is ParentRef)
                {
                    // references to an outer query are kept as they are
                }
                else
                {
                    if (condition is ConditionWrapper)
                    {
                        wrapper = (ConditionWrapper) condition;
                        inner = wrapper.GetInner();
                        if (inner is Expression)
                        {
                            normalized = NormalizeCondition((Expression) inner, columns);
                            result = new ConditionWrapper(normalized);
                        }
                    }
                    else
                    {
                        if (condition is ChildRef)
                        {
                            // references to a nested query are kept as they are
                        }
                        else
                        {
                            if (condition is LeafExpression)
                            {
                                leaf = (LeafExpression) condition;
                                left = leaf.L();
                                right = leaf.M();
                                if (left is ColumnBase)
                                {
                                    left = NormalizeExpression((ColumnBase) left, columns);
                                }
                                if (right is ColumnBase)
                                {
                                    right = NormalizeExpression((ColumnBase) right, columns);
                                }
                                result = new LeafExpression(left, leaf.g(), leaf.u(), right);
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Joins the text of every error, with StringUtil.j appended before each entry after the
        /// first, and marks the result fatal when IsAmbiguityError accepts any error or its inner
        /// exception. Example: for two errors where only the second has an inner SinkException with
        /// code "Table Ambiguous Exception", the message starts "Fatal error on normalization" and
        /// the text holds both entries.
        /// </summary>
        private static SinkException BuildError(IList<System.Exception> errors)
        {
            TextBuilder builder = new TextBuilder();
            bool fatal = false;
            System.Exception exception;
            SinkException result;
            IEnumerator<System.Exception> enumerator = errors.GetEnumerator();
            bool check;
            try
            {
                while (enumerator.MoveNext())
                {
                    exception = enumerator.Current;
                    check = builder.k() > 0;
                    if (check == true)
                    {
                        builder.NV(StringUtil.j);
                    }
                    builder.NV(StringUtil.vb(exception));
                    check = IsAmbiguityError(exception) == true;
                    if (check == true)
                    {
                        fatal = true;
                    }
                    else
                    {
                        // InnerException may be null. IsAmbiguityError then returns false, because
                        // every is-check fails on null.
                        check = IsAmbiguityError(exception.InnerException) == true;
                        if (check == true)
                        {
                            fatal = true;
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            if (fatal == true)
            {
                result = ErrorFactory2.L("Fatal error on normalization", builder.ToString());
            }
            else
            {
                result = ErrorFactory2.L("Common error on normalization", builder.ToString());
            }
            return result;
        }
        /// <summary>
        /// Returns true for a SinkException whose code passes Qn against "Column Ambiguous
        /// Exception" or "Table Ambiguous Exception". It also returns true for any SinkException
        /// whose code does not pass Qn against "Normalization No Support Exception". So a
        /// SinkException returns false only when its code passes that last test and neither
        /// ambiguity test. Null and other exception types return false.
        /// </summary>
        public static bool IsAmbiguityError(System.Exception exception)
        {
            bool result;
            bool check = exception is SinkException && StringUtil.Qn("Column Ambiguous Exception", ((SinkException) exception).GetCode()) == true;
            if (check == true)
            {
                result = true;
            }
            else
            {
                check = exception is SinkException && StringUtil.Qn("Table Ambiguous Exception", ((SinkException) exception).GetCode()) == true;
                if (check == true)
                {
                    result = true;
                }
                else
                {
                    check = exception is SinkException && StringUtil.Qn("Normalization No Support Exception", ((SinkException) exception).GetCode()) == false;
                    if (check == true)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
        public static bool IsEnabled = false;
    }
    /// <summary>
    /// Static holder of two matcher lists. The static constructor fills each list once with
    /// separate instances of the same five rewriters in the same order, and the private constructor
    /// prevents instances. The fields are public and mutable.
    /// </summary>
    sealed class RuleRegistry
    {
        static RuleRegistry()
        {
            RuleRegistry.PrimaryRules = new TypedList<IRouteMatcher>();
            RuleRegistry.SecondaryRules = new TypedList<IRouteMatcher>();
            // When a list is handed to RuleListRewriter, this order decides which matcher is
            // offered a node first, and the first ExpressionRewriter2 that accepts it ends the
            // search.
            RuleRegistry.PrimaryRules.Add(new NullIfRewriter());
            RuleRegistry.PrimaryRules.Add(new CoalesceRewriter());
            RuleRegistry.PrimaryRules.Add(new SystemVariableRewriter());
            RuleRegistry.PrimaryRules.Add(new IifRewriter());
            RuleRegistry.PrimaryRules.Add(new IfRewriter());
            RuleRegistry.SecondaryRules.Add(new NullIfRewriter());
            RuleRegistry.SecondaryRules.Add(new CoalesceRewriter());
            RuleRegistry.SecondaryRules.Add(new SystemVariableRewriter());
            RuleRegistry.SecondaryRules.Add(new IifRewriter());
            RuleRegistry.SecondaryRules.Add(new IfRewriter());
        }
        private RuleRegistry()
        {
        }
        public static TypedList<IRouteMatcher> PrimaryRules;
        public static TypedList<IRouteMatcher> SecondaryRules;
    }
    /// <summary>
    /// Runs a list of IRouteMatcher entries over the tree. ExpressionRewriter2 matchers are asked
    /// through a RewriteContext that carries the current phase. The first one that accepts a node
    /// produces the result, and the base rewrite is skipped for that node.
    /// </summary>
    sealed class RuleListRewriter : SqlTreeRewriter
    {
        private readonly IList<IRouteMatcher> matchers;
        public RuleListRewriter(IList<IRouteMatcher> matchers)
        {
            this.matchers = matchers;
        }
        /// <summary>
        /// Here only RoutineReference expressions are offered, and only to ExpressionRewriter2
        /// matchers. Plain matchers are consulted in the column overload alone. Every other
        /// expression goes straight to the base rewrite.
        /// </summary>
        protected override ExpressionBase Rewrite(ExpressionBase expression)
        {
            IRouteMatcher matcher;
            ExpressionRewriter2 rewriter;
            RewriteContext context;
            if (expression is RoutineReference)
            {
                IEnumerator<IRouteMatcher> enumerator = this.matchers.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        matcher = enumerator.Current;
                        if (matcher is ExpressionRewriter2)
                        {
                            rewriter = (ExpressionRewriter2) matcher;
                            // A fresh context is built for each attempt, so anything one rewriter
                            // stores in it is not seen by the next.
                            context = new RewriteContext();
                            context.Options = this.currentPhase;
                            if (rewriter.CanRewriteWithContext((ColumnBase) expression, context) == true)
                            {
                                // Returning here skips base.Rewrite, so this rewriter does not
                                // visit the children of the rewritten node. The finally block
                                // still disposes the enumerator.
                                return rewriter.TryRewriteWithContext((ColumnBase) expression, context);
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            return base.Rewrite(expression);
        }
        /// <summary>
        /// Every column is offered, not only routines. A plain matcher whose Matches accepts the
        /// column replaces it through Resolve, and the loop goes on, so several plain matchers can
        /// chain. The first accepting ExpressionRewriter2 ends the loop and returns without the
        /// base rewrite.
        /// </summary>
        protected override ColumnBase Rewrite(ColumnBase column)
        {
            IRouteMatcher matcher;
            ExpressionRewriter2 rewriter;
            RewriteContext context;
            IEnumerator<IRouteMatcher> enumerator = this.matchers.GetEnumerator();
            bool check;
            try
            {
                while (enumerator.MoveNext())
                {
                    matcher = enumerator.Current;
                    check = matcher is ExpressionRewriter2;
                    if (check == true)
                    {
                        rewriter = (ExpressionRewriter2) matcher;
                        context = new RewriteContext();
                        context.Options = this.currentPhase;
                        check = rewriter.CanRewriteWithContext(column, context);
                        if (check == true)
                        {
                            return (ColumnBase) rewriter.TryRewriteWithContext(column, context);
                        }
                    }
                    else
                    {
                        check = matcher.Matches(column);
                        if (check == true)
                        {
                            column = (ColumnBase) matcher.Resolve(column);
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return base.Rewrite(column);
        }
    }
    /// <summary>
    /// Turns global BinaryExpression content into EXPR routine calls through ExprNodeRewriter,
    /// recursing into nested queries, parent fields and bindings. It also moves a NEGATE from
    /// inside a single-argument routine to outside it.
    /// </summary>
    sealed class ExpressionScanner : SqlTreeRewriter
    {
        /// <summary>
        /// Returns true for a SchemaNode or a global BinaryExpression itself, for a routine with
        /// such a node anywhere among its non-null arguments, and for conditions as
        /// ConditionContainsBinaryExpression decides. Other column kinds give false. Example: F(a,
        /// G(b, s)), where s is a SchemaNode, returns true through the G argument.
        /// </summary>
        private static bool ContainsBinaryExpression(ExpressionBase expression)
        {
            bool found = false;
            RoutineReference routine;
            ExpressionBase argument;
            if (expression is SchemaNode)
            {
                found = true;
            }
            else
            {
                if (expression is global::BinaryExpression)
                {
                    found = true;
                }
                else
                {
                    if (expression is RoutineReference)
                    {
                        routine = (RoutineReference) expression;
                        ItemSequence<ExpressionBase> arguments = routine.GetArguments().n();
                        try
                        {
                            while (arguments.MoveNext())
                            {
                                argument = arguments.Current;
                                // Null arguments are skipped. Passing one on would give false
                                // anyway, because every type check fails on null.
                                if (argument == null)
                                {
                                    continue;
                                }
                                found = ContainsBinaryExpression(argument);
                                if (found == true)
                                {
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (arguments != null)
                            {
                                ((IDisposable) arguments).Dispose();
                            }
                        }
                    }
                    else
                    {
                        if (expression is Expression)
                        {
                            found = ConditionContainsBinaryExpression((Expression) expression);
                        }
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Checks both operands of a leaf. For a binary condition it recurses into sides that are
        /// conditions or routines, in order, and stops at the first hit. A side that is a bare
        /// SchemaNode or any other column is not examined on this path, and wrappers and other
        /// condition kinds give false.
        /// </summary>
        private static bool ConditionContainsBinaryExpression(Expression condition)
        {
            bool found = false;
            LeafExpression leaf;
            ExpressionBase left;
            ExpressionBase right;
            BinaryExpression binary;
            if (condition is LeafExpression)
            {
                leaf = (LeafExpression) condition;
                left = leaf.L();
                right = leaf.M();
                if (ContainsBinaryExpression(left) == true || ContainsBinaryExpression(right) == true)
                {
                    found = true;
                }
            }
            else
            {
                if (condition is BinaryExpression)
                {
                    binary = (BinaryExpression) condition;
                    if (binary.v() is Expression)
                    {
                        found = ConditionContainsBinaryExpression((Expression) binary.v());
                    }
                    if (found == false && binary.v() is RoutineReference)
                    {
                        found = ContainsBinaryExpression(binary.v());
                    }
                    if (found == false && binary.t() is Expression)
                    {
                        found = ConditionContainsBinaryExpression((Expression) binary.t());
                    }
                    if (found == false && binary.t() is RoutineReference)
                    {
                        found = ContainsBinaryExpression(binary.t());
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Rebuilds the field only when something below it changed: a nested query reported as
        /// changed by a fresh scanner, a parent field that came back as a different instance, or a
        /// binding whose target or condition changed. All other parts of the field are copied into
        /// the new QueryField.
        /// </summary>
        protected override QueryField Rewrite(QueryField field)
        {
            ColumnSource nested = field.GetNestedQuery();
            QueryField parent = field.GetParentField();
            Binding binding = field.GetTableRef();
            bool changed = false;
            SqlTreeRewriter scanner;
            QueryField rewrittenParent;
            QueryField target;
            Expression condition;
            if (nested != null)
            {
                scanner = new ExpressionScanner();
                // A new ExpressionScanner processes the nested query through ProcessQuery on a
                // SqlText wrapping it. Its boolean result is the only signal used, and the same
                // nested reference goes into any rebuilt field.
                changed = scanner.ProcessQuery(new SqlText((IQueryNode) nested));
            }
            if (parent != null)
            {
                // Parents go through this same overload, so a chain of parent fields is walked to
                // its end.
                rewrittenParent = this.Rewrite(parent);
                if ((object) rewrittenParent != (object) parent)
                {
                    parent = rewrittenParent;
                    changed = true;
                }
            }
            if (binding != null)
            {
                target = this.Rewrite(binding.q());
                condition = this.Rewrite(binding.O());
                // Change is decided by reference comparison. A changed binding is rebuilt with the
                // new target and condition while its J(), n() and v() values are kept.
                if ((object) target != (object) binding.q() || (object) condition != (object) binding.O())
                {
                    binding = new Binding(binding.J(), target, condition, binding.n(), binding.v());
                    changed = true;
                }
            }
            if (changed == true)
            {
                field = new QueryField(field.GetSchemaName(), field.GetTableName(), field.GetColumnName(), field.GetAlias(), binding, parent, nested, field.GetGroupSpec(), field.GetAggregateSpec(), field.GetSortSpec());
            }
            return field;
        }
        /// <summary>
        /// Tries three rewrites in order. First the whole column when it contains a binary node.
        /// Then only its bU() part, wrapped in a new ResultColumn under h(). Then the NEGATE move
        /// for simple expressions. The first two results are returned without the base rewrite, and
        /// anything that fits none of the three goes to the base rewrite.
        /// </summary>
        protected override ColumnBase Rewrite(ColumnBase column)
        {
            ExprNodeRewriter rewriter;
            RoutineReference routine;
            RoutineReference inner;
            ExpressionBase operand;
            ColumnBase result;
            if (ContainsBinaryExpression(column) == true)
            {
                rewriter = new ExprNodeRewriter();
                // The change flag from TryRewrite is ignored. GetOutput is the result either way
                // and is cast back to ColumnBase.
                rewriter.TryRewrite(column);
                result = (ColumnBase) rewriter.GetOutput();
            }
            else
            {
                if (column.bU() != null && ContainsBinaryExpression(column.bU()) == true)
                {
                    rewriter = new ExprNodeRewriter();
                    rewriter.TryRewrite(column.bU());
                    result = new ResultColumn(column.h(), rewriter.GetOutput());
                }
                else
                {
                    result = null;
                    // When IsSimpleExpression holds, the column is treated as a routine reference;
                    // the cast throws if it is any other type. Columns that fail the check go
                    // through the base rewrite at the end.
                    if (QueryShapeChecker.IsSimpleExpression(column) == true)
                    {
                        routine = (RoutineReference) column;
                        // Only a routine with exactly one argument that is itself a routine
                        // qualifies for the NEGATE check.
                        if (routine.GetArguments().C() == 1 && (routine.GetArguments().t(0) is RoutineReference))
                        {
                            inner = (RoutineReference) routine.GetArguments().t(0);
                            // The operand is the NEGATE's first argument from t(0). J places it at
                            // index 0 of the outer routine's argument list and places the outer
                            // routine at index 0 of the NEGATE's list, and a new NEGATE is built
                            // over that list. MIN and MAX swap names on the way, which keeps the
                            // value equal because the minimum of negated values is the negation of
                            // the maximum; other routine names are kept.
                            if (StringUtil.Qn("NEGATE", inner.h()) == true)
                            {
                                operand = inner.GetArguments().t(0);
                                if (StringUtil.Qn("MIN", routine.h()) == true)
                                {
                                    routine = new RoutineReference("MAX", routine.n(), routine.GetArguments());
                                    routine.GetArguments().J(0, operand);
                                }
                                else
                                {
                                    if (StringUtil.Qn("MAX", routine.h()) == true)
                                    {
                                        routine = new RoutineReference("MIN", routine.n(), routine.GetArguments());
                                        routine.GetArguments().J(0, operand);
                                    }
                                    else
                                    {
                                        routine.GetArguments().J(0, operand);
                                    }
                                }
                                inner.GetArguments().J(0, routine);
                                // The new NEGATE takes the outer routine's n() value, so that
                                // value stays on the top-level node.
                                inner = new RoutineReference("NEGATE", routine.n(), inner.GetArguments());
                                result = inner;
                            }
                            else
                            {
                                // Single-argument routines whose argument is not a NEGATE go
                                // through the base rewrite. Those with several arguments, or a
                                // non-routine argument, go through it at the end.
                                result = base.Rewrite(column);
                            }
                        }
                    }
                    if (result == null)
                    {
                        result = base.Rewrite(column);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Only global BinaryExpression values become EXPR routines here. Conditions and all other
        /// expressions go to the base rewrite.
        /// </summary>
        protected override ExpressionBase Rewrite(ExpressionBase expression)
        {
            ExprNodeRewriter rewriter;
            ExpressionBase result;
            if (expression is global::BinaryExpression)
            {
                rewriter = new ExprNodeRewriter();
                rewriter.TryRewrite(expression);
                result = rewriter.GetOutput();
            }
            else
            {
                result = base.Rewrite(expression);
            }
            return result;
        }
    }
    /// <summary>
    /// Base tree walker. TryRewrite stores the input, runs Transform and keeps the result for
    /// GetOutput. Transform dispatches on the runtime type, and most overloads return the node they
    /// got when nothing changed. In this base class, the routine overload always builds a new
    /// instance, so TryRewrite reports a change whenever the walk reaches a routine.
    /// </summary>
    internal abstract class ExpressionRewriter
    {
        /// <summary>
        /// Marks where the walk is. The first Transform(ExpressionBase) call moves it from None to
        /// Column or Condition, and it is switched to FunctionArguments while routine arguments are
        /// transformed. Nothing here resets it to None, so an instance reused for a second
        /// TryRewrite keeps the scope set by the first.
        /// </summary>
        protected internal enum RewriteScope
        {
            None = 0,
            Column = 1,
            FunctionArguments = 2,
            Condition = 3
        }
        /// <summary>
        /// Set by TryRewrite and left available to subclasses. The output field can be read only
        /// through GetOutput.
        /// </summary>
        protected internal ExpressionBase input;
        protected internal RewriteScope state;
        private ExpressionBase output;
        protected internal ExpressionRewriter()
        {
            this.state = RewriteScope.None;
        }
        /// <summary>
        /// TryRewrite must run before GetOutput, which returns null until the first call.
        /// </summary>
        protected internal bool TryRewrite(ExpressionBase expression)
        {
            this.input = expression;
            this.output = this.Transform(this.input);
            bool changed = (object) this.output != (object) this.input;
            return changed;
        }
        protected internal ExpressionBase GetOutput()
        {
            ExpressionBase result = this.output;
            return result;
        }
        /// <summary>
        /// Columns are checked before conditions. A value that is neither, including null, comes
        /// back unchanged because both is-checks fail.
        /// </summary>
        protected internal virtual ExpressionBase Transform(ExpressionBase expression)
        {
            ExpressionBase result = expression;
            if (expression is ColumnBase)
            {
                if (this.state == RewriteScope.None)
                {
                    this.state = RewriteScope.Column;
                }
                result = this.Transform((ColumnBase) expression);
            }
            else
            {
                if (expression is Expression)
                {
                    if (this.state == RewriteScope.None)
                    {
                        this.state = RewriteScope.Condition;
                    }
                    result = this.Transform((Expression) expression);
                }
            }
            return result;
        }
        /// <summary>
        /// Dispatch order matters for a value that passes more than one check: ResultColumn is
        /// tested first, then RoutineReference, SchemaNode, ColumnReference2 and FromItem. Unknown
        /// kinds pass through.
        /// </summary>
        protected internal virtual ColumnBase Transform(ColumnBase column)
        {
            ColumnBase result = column;
            if (column is ResultColumn)
            {
                result = this.Transform((ResultColumn) column);
            }
            else
            {
                if (column is RoutineReference)
                {
                    result = this.Transform((RoutineReference) column);
                }
                else
                {
                    if (column is SchemaNode)
                    {
                        result = this.Transform((SchemaNode) column);
                    }
                    else
                    {
                        if (column is ColumnReference2)
                        {
                            result = this.Transform((ColumnReference2) column);
                        }
                        else
                        {
                            if (column is FromItem)
                            {
                                result = this.Transform((FromItem) column);
                            }
                        }
                    }
                }
            }
            return result;
        }
        protected internal virtual ColumnBase Transform(ResultColumn column)
        {
            return column;
        }
        protected internal virtual ColumnBase Transform(RoutineReference routine)
        {
            // Unlike the other overloads, this always builds a new routine, so arguments are
            // rebuilt even when nothing changed; the routine's options are kept.
            ColumnList<ExpressionBase> arguments = new ColumnList<ExpressionBase>();
            // The previous scope is restored after the arguments, so nested routines return to
            // FunctionArguments and the outermost one to its caller's scope. The restore is not
            // inside the finally block, so if an argument's Transform throws, state stays
            // FunctionArguments.
            RewriteScope previous = this.state;
            this.state = RewriteScope.FunctionArguments;
            ItemSequence<ExpressionBase> items = routine.GetArguments().n();
            try
            {
                while (items.MoveNext())
                {
                    ExpressionBase argument = items.Current;
                    arguments.Add(this.Transform(argument));
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable) items).Dispose();
                }
            }
            this.state = previous;
            // The HasExplicitName() value is passed through together with the h() and n() values.
            ColumnBase result = new RoutineReference(routine.h(), routine.n(), arguments, routine.HasExplicitName(), routine.GetOptions());
            return result;
        }
        /// <summary>
        /// wA() must return a global BinaryExpression or the cast throws. The node is rebuilt only
        /// when a side came back as a different instance, and the Y() and n() values are carried
        /// over.
        /// </summary>
        protected internal virtual ColumnBase Transform(SchemaNode node)
        {
            global::BinaryExpression binary = (global::BinaryExpression) node.wA();
            global::BinaryExpression updated = binary;
            ExpressionBase left = binary.p();
            ExpressionBase right = binary.g();
            ExpressionBase newLeft = this.Transform(left);
            ExpressionBase newRight = this.Transform(right);
            ColumnBase result;
            if ((object) newLeft != (object) left || (object) newRight != (object) right)
            {
                updated = new global::BinaryExpression(binary.Y(), newLeft, newRight);
            }
            if ((object) updated != (object) binary)
            {
                result = new SchemaNode(node.n(), updated);
            }
            else
            {
                result = node;
            }
            return result;
        }
        protected internal virtual ColumnBase Transform(FromItem item)
        {
            return item;
        }
        protected internal virtual ColumnBase Transform(ColumnReference2 reference)
        {
            return reference;
        }
        /// <summary>
        /// Binary conditions, leaves and wrappers are rebuilt only when a child came back as a
        /// different instance. Other condition kinds, and unchanged ones, return the input.
        /// Children go through Transform(ExpressionBase), so a column operand inside a condition
        /// reaches the column overloads.
        /// </summary>
        protected internal virtual Expression Transform(Expression condition)
        {
            BinaryExpression binary;
            LeafExpression leaf;
            ConditionWrapper wrapper;
            ExpressionBase left;
            ExpressionBase newLeft;
            ExpressionBase right;
            ExpressionBase newRight;
            ExpressionBase inner;
            if (condition is BinaryExpression)
            {
                binary = (BinaryExpression) condition;
                left = binary.v();
                newLeft = this.Transform(left);
                right = binary.t();
                newRight = this.Transform(right);
                if ((object) newLeft != (object) left || (object) newRight != (object) right)
                {
                    return new BinaryExpression(newLeft, binary.a(), newRight);
                }
            }
            else
            {
                if (condition is LeafExpression)
                {
                    leaf = (LeafExpression) condition;
                    left = leaf.L();
                    newLeft = this.Transform(left);
                    right = leaf.M();
                    newRight = this.Transform(right);
                    if ((object) newLeft != (object) left || (object) newRight != (object) right)
                    {
                        return new LeafExpression(newLeft, leaf.g(), leaf.u(), newRight, leaf.h());
                    }
                }
                else
                {
                    if (condition is ConditionWrapper)
                    {
                        wrapper = (ConditionWrapper) condition;
                        inner = this.Transform(wrapper.GetInner());
                        if ((object) inner != (object) wrapper.GetInner())
                        {
                            return new ConditionWrapper(inner);
                        }
                    }
                }
            }
            return condition;
        }
    }
    /// <summary>
    /// Makes every side of a binary condition a condition. A side that is not already one is
    /// wrapped in a LeafExpression of kind AtomKind.Predicate with the text "PREDICT TRUE" and a
    /// ColumnRef to ColumnMeta.d(). Example: for a column c on the left and a leaf L on the right,
    /// the left becomes a new leaf over c and L goes through Transform again.
    /// </summary>
    internal sealed class PredicateGuardRewriter : ExpressionRewriter
    {
        protected internal override Expression Transform(Expression condition)
        {
            BinaryExpression binary;
            ExpressionBase left;
            ExpressionBase right;
            ConditionWrapper wrapper;
            ExpressionBase inner;
            ColumnMeta value;
            Expression result;
            if (condition is BinaryExpression)
            {
                binary = (BinaryExpression) condition;
                left = binary.v();
                if (left is Expression)
                {
                    left = this.Transform((Expression) left);
                }
                else
                {
                    left = new LeafExpression(left, AtomKind.Predicate, "PREDICT TRUE", (ExpressionBase) new ColumnRef(ColumnMeta.d()));
                }
                right = binary.t();
                if (right is Expression)
                {
                    right = this.Transform((Expression) right);
                }
                else
                {
                    right = new LeafExpression(right, AtomKind.Predicate, "PREDICT TRUE", (ExpressionBase) new ColumnRef(ColumnMeta.d()));
                }
                // Wrapping a non-condition side always creates a new object. So this test is false
                // only when both sides were conditions that came back unchanged.
                if ((object) left != (object) binary.v() || (object) right != (object) binary.t())
                {
                    return new BinaryExpression(left, binary.a(), right);
                }
                result = condition;
            }
            else
            {
                if (condition is ConditionWrapper)
                {
                    wrapper = (ConditionWrapper) condition;
                    inner = wrapper.GetInner();
                    // A wrapped non-condition is compared with an explicit Boolean TRUE value
                    // rather than ColumnMeta.d(). A wrapped condition is recursed into.
                    if ((inner is Expression) == false)
                    {
                        value = new ColumnMeta(ValueKind.Boolean, "TRUE");
                        return new ConditionWrapper(new LeafExpression(inner, AtomKind.Predicate, "PREDICT TRUE", (ExpressionBase) new ColumnRef(value)));
                    }
                    Expression transformed = this.Transform((Expression) inner);
                    if ((object) transformed != (object) inner)
                    {
                        return new ConditionWrapper(transformed);
                    }
                    result = condition;
                }
                else
                {
                    // Leaves and other condition kinds get the base behaviour.
                    result = base.Transform(condition);
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Turns each global BinaryExpression into a routine named "EXPR". Its first argument is a
    /// string ColumnRef made from the binary's h() value, followed by the transformed left and
    /// right operands. Example: a binary with h() value op over a and b becomes EXPR(op, a', b'),
    /// where a' and b' are the rewritten operands, so nested binaries become nested EXPR calls.
    /// </summary>
    internal sealed class ExprNodeRewriter : ExpressionRewriter
    {
        protected internal override ExpressionBase Transform(ExpressionBase expression)
        {
            global::BinaryExpression binary;
            ExpressionBase left;
            ExpressionBase right;
            ColumnList<ExpressionBase> arguments;
            RoutineReference routine;
            ExpressionBase result;
            if (expression is global::BinaryExpression)
            {
                binary = (global::BinaryExpression) expression;
                left = binary.p();
                right = binary.g();
                arguments = new ColumnList<ExpressionBase>();
                arguments.Add(new ColumnRef(ValueKind.String, binary.h()));
                arguments.Add(this.Transform(left));
                arguments.Add(this.Transform(right));
                routine = new RoutineReference("EXPR", arguments);
                result = routine;
            }
            else
            {
                result = base.Transform(expression);
            }
            return result;
        }
        /// <summary>
        /// The SchemaNode is replaced by the EXPR routine itself. The node's n() value is passed
        /// only when wT() returns true; otherwise the three-argument constructor is used. The cast
        /// holds because Transform(ExpressionBase) on a global BinaryExpression always returns a
        /// RoutineReference.
        /// </summary>
        protected internal override ColumnBase Transform(SchemaNode node)
        {
            global::BinaryExpression binary = (global::BinaryExpression) node.wA();
            RoutineReference routine = (RoutineReference) this.Transform((ExpressionBase) binary);
            ColumnBase result;
            if (node.wT() == true)
            {
                result = new RoutineReference(routine.h(), node.n(), routine.GetArguments(), routine.GetOptions());
            }
            else
            {
                result = new RoutineReference(routine.h(), routine.GetArguments(), routine.GetOptions());
            }
            return result;
        }
        /// <summary>
        /// An EXPR routine whose single argument is still a raw global BinaryExpression is
        /// expanded: that binary's EXPR arguments replace the lone argument, while the outer
        /// routine's h(), n() and options are kept. Example: EXPR(b), with b over x and y, becomes
        /// EXPR(op, x', y'). Other routines, including three-argument EXPR calls, go through the
        /// base overload.
        /// </summary>
        protected internal override ColumnBase Transform(RoutineReference routine)
        {
            RoutineReference expanded;
            if (StringUtil.Qn("EXPR", routine.h()) == true)
            {
                if (routine.GetArguments().C() == 1 && (routine.GetArguments().t(0) is global::BinaryExpression))
                {
                    expanded = (RoutineReference) this.Transform(routine.GetArguments().t(0));
                    return new RoutineReference(routine.h(), routine.n(), expanded.GetArguments(), routine.GetOptions());
                }
            }
            return base.Transform(routine);
        }
    }
}
