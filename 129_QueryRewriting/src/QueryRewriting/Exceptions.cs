/*
 * Defines rewrite rules, each pairing a CanApply test on a TableStatement with an Apply step that
 * runs one rewriter, and the rewriters those rules use. The rule's VisitContext and its CacheList
 * of errors are passed to each rewriter. Most rewriters walk a statement the same way: they skip
 * anything that is not a JobHandle, visit both sides of a ColumnPair, and pass the statement to a
 * ChildRewriter before rewriting it. They then rewrite the current select's clauses through
 * ExpressionRewriter.RewriteExpression with a mapper, whose Matches picks the nodes to replace and
 * whose Map builds each replacement. ColumnResolver qualifies bare column names against the tables
 * in scope and throws its binding errors, while ModeRewriter and ValueRewriter swap select-list
 * expressions and their aliases in one clause at a time.
 */
namespace QueryRewriting {
    /// <summary>
    /// Applies only to simple queries; Apply turns the rule's Kind into the clause mode and runs a
    /// ValueRewriter over that one clause.
    /// </summary>
    internal sealed class ProjectionMergeRule : RewriteRule {
        public ProjectionMergeRule(VisitContext context, CacheList<System.Exception> errors, QueryKind kind) : base(kind, context, errors) {
        }

        protected internal override void Apply(TableStatement statement) {
            NodeKind mode;
            ValueRewriter rewriter;

            // Any Kind other than GroupByExpressions or OrderByExpressions falls through to
            // Having, so a rule built with some unrelated kind still rewrites the HAVING clause.
            if (Kind == QueryKind.GroupByExpressions) {
                mode = NodeKind.GroupBy;
            } else if (Kind == QueryKind.OrderByExpressions) {
                mode = NodeKind.OrderBy;
            } else {
                mode = NodeKind.Having;
            }

            // The rewriter gets no parent and the rule's shared error list, so anything it records
            // ends up beside the errors of the other rules.
            rewriter = new ValueRewriter(null, this.Errors, mode);
            rewriter.Run(statement, this.Context);
        }

        protected internal override bool CanApply(TableStatement statement) {
            bool result = RewriteRule.IsSimpleQuery(statement);

            return result;
        }
    }

    /// <summary>
    /// Built with a null context, so the DummyTableInserter run by Apply also receives a null
    /// context.
    /// </summary>
    internal sealed class TypeTestRule : RewriteRule {
        public TypeTestRule(CacheList<System.Exception> errors) : base(QueryKind.TypeTest, null, errors) {
        }

        protected internal override void Apply(TableStatement statement) {
            DummyTableInserter inserter = new DummyTableInserter(null, this.Errors);
            inserter.Run(statement, null);
        }

        protected internal override bool CanApply(TableStatement statement) {
            // Unlike the other rules, this test is a plain type check on the statement, with no
            // IsSimpleQuery or IsSetQuery check.
            bool result = statement is JobHandle;

            return result;
        }
    }

    internal sealed class StructuralRule : RewriteRule {
        public StructuralRule(VisitContext context, CacheList<System.Exception> errors) : base(QueryKind.Structural, context, errors) {
        }

        protected internal override void Apply(TableStatement statement) {
            StructuralRewriter rewriter = new StructuralRewriter(null, this.Errors);
            rewriter.Run(statement, this.Context);
        }

        protected internal override bool CanApply(TableStatement statement) {
            // Accepts set queries as well as simple queries, so the StructuralRewriter may be
            // handed a ColumnPair and must visit its sides.
            bool result = RewriteRule.IsSimpleQuery(statement) || RewriteRule.IsSetQuery(statement);

            return result;
        }
    }

    internal sealed class OrderedRule : RewriteRule {
        public OrderedRule(VisitContext context, CacheList<System.Exception> errors) : base(QueryKind.Ordered, context, errors) {
        }

        protected internal override void Apply(TableStatement statement) {
            NameResolvingVisitor visitor = new NameResolvingVisitor(null, this.Errors);
            visitor.Run(statement, this.Context);
        }

        protected internal override bool CanApply(TableStatement statement) {
            // Same test as StructuralRule: simple or set queries reach the NameResolvingVisitor.
            bool result = RewriteRule.IsSimpleQuery(statement) || RewriteRule.IsSetQuery(statement);

            return result;
        }
    }

    internal sealed class DirectExecuteRule : RewriteRule {
        public DirectExecuteRule(VisitContext context, CacheList<System.Exception> errors) : base(QueryKind.DirectExecute, context, errors) {
        }

        protected internal override void Apply(TableStatement statement) {
            // Any exception from the rewriter is appended to the shared Errors list instead of
            // propagating, so Apply returns normally even when the rewrite fails.
            try {
                new DirectExecuteRewriter().Rewrite(new CommandText(statement));
            } catch (System.Exception ex) {
                this.Errors.Add(ex);
            }
        }

        protected internal override bool CanApply(TableStatement statement) {
            bool result = RewriteRule.IsSimpleQuery(statement);

            return result;
        }
    }

    internal sealed class DirectExecuteAltRule : RewriteRule {
        public DirectExecuteAltRule(VisitContext context, CacheList<System.Exception> errors) : base(QueryKind.DirectExecuteAlt, context, errors) {
        }

        protected internal override void Apply(TableStatement statement) {
            // Same pattern as DirectExecuteRule, but with ComparisonRewriter; failures are
            // recorded in Errors rather than thrown.
            try {
                new ComparisonRewriter().Rewrite(new CommandText(statement));
            } catch (System.Exception ex) {
                this.Errors.Add(ex);
            }
        }

        protected internal override bool CanApply(TableStatement statement) {
            bool result = RewriteRule.IsSimpleQuery(statement);

            return result;
        }
    }

    internal sealed class NestedRule : RewriteRule {
        public NestedRule(VisitContext context, CacheList<System.Exception> errors) : base(QueryKind.Nested, context, errors) {
        }

        protected internal override void Apply(TableStatement statement) {
            // Runs PrefixTrimmer, which shortens over-long call aliases in the select list.
            PrefixTrimmer trimmer = new PrefixTrimmer(null, this.Errors);
            trimmer.Run(statement, this.Context);
        }

        protected internal override bool CanApply(TableStatement statement) {
            bool result = RewriteRule.IsSimpleQuery(statement);

            return result;
        }
    }

    internal sealed class ScalarRule : RewriteRule {
        public ScalarRule(VisitContext context, CacheList<System.Exception> errors) : base(QueryKind.Scalar, context, errors) {
        }

        protected internal override void Apply(TableStatement statement) {
            // Runs ExpressionSplitter with the rule's context; eligibility is the same
            // simple-query test used by most rules here.
            ExpressionSplitter splitter = new ExpressionSplitter(null, this.Errors);
            splitter.Run(statement, this.Context);
        }

        protected internal override bool CanApply(TableStatement statement) {
            bool result = RewriteRule.IsSimpleQuery(statement);

            return result;
        }
    }

    /// <summary>
    /// Qualifies unqualified column references in a select against the tables it reads. It expands
    /// bare star columns into one star per table and rebuilds derived tables and join conditions
    /// when their contents change.
    /// </summary>
    internal sealed class ColumnResolver : RewriterBase {
        /// <summary>
        /// Set from the first visited statement that has a non-empty index list and kept on this
        /// instance afterwards, so it also affects later Visit calls on the same resolver.
        /// </summary>
        private ItemList<ForeignKeyNode> foreignKeys;
        public ColumnResolver(RewriterBase parent, CacheList<System.Exception> errors) : base(parent, errors) {
        }

        /// <summary>
        /// Rebinds the inner table of a derived table by wrapping it in a throwaway Builder with an
        /// empty column list and visiting that. Non-derived tables come back as they are.
        /// </summary>
        private SqlTable ExpandDerived(SqlTable table, VisitContext context) {
            Builder select;
            SqlTable inner;

            if (!table.IsDerived()) {
                return table;
            }

            select = new Builder(null);
            select.SetColumns(new ItemList<ColumnReference2>());
            select.SetTable(table.GetInner());

            // Visit may replace the Builder's table, which is how the rebound inner table is
            // detected just below.
            this.Visit(select, context);

            inner = select.GetTable();

            // An identity comparison: only when the visit produced a different inner table is a
            // new SqlTable built.
            if (inner != table.GetInner()) {
                // The copy keeps the name, alias, join and new inner table, and explicitly nulls
                // query, filter, hints and options.
                return SqlTable.Create(null, null, table.GetName()).WithAlias(table.GetAlias()).WithJoin(table.GetJoin()).WithInner(inner).WithQuery(null).WithFilter(null).WithHints(null).WithOptions(null).Build();
            }

            return table;
        }

        /// <summary>
        /// Rewrites one select in place. The select list is handled first, then the FROM table and
        /// its join chain, the condition from GetForeignKey, GROUP BY, HAVING and ORDER BY, with
        /// the binder's mode switched before each clause.
        /// </summary>
        public override void Visit(TableStatement statement, VisitContext context) {
            ChildRewriter childRewriter;
            ItemList<SqlTable> tables;
            Builder select;
            ItemList<ColumnReference2> columns;
            ItemList<ColumnReference2> aliased;
            ColumnResolver.ColumnBinder binder;
            int count;
            int index;
            ColumnReference2 column;
            int offset;
            SqlTable table;
            string alias;
            SqlTable reference;
            int added;
            ColumnReference2 rewritten;
            SqlTable source;
            SqlJoin join;
            SqlTable joined;
            Condition condition;
            SqlJoin newJoin;
            ItemList<Expression> groupBy;
            Expression item;
            Expression newItem;
            ItemList<AliasedExpression> orderBy;
            AliasedExpression order;
            Expression expression;
            Expression newExpression;

            // Statements that are not JobHandle are left untouched.
            if (!(statement is JobHandle)) {
                return;
            }

            // A ColumnPair is not rewritten itself; its left side is resolved, then its right,
            // each as an independent select.
            if (statement is ColumnPair) {
                this.Visit(((ColumnPair)statement).GetLeft(), context);
                this.Visit(((ColumnPair)statement).GetRight(), context);

                return;
            }

            // An empty or missing index list leaves any previously stored foreignKeys in place.
            if (statement.GetIndexes() != null && statement.GetIndexes().Size() > 0) {
                foreignKeys = statement.GetIndexes();
            }

            // If any table in scope shares a name with a stored foreign key's table, the whole
            // statement, including its children, is skipped.
            if (this.ReferencesForeignKey(statement)) {
                return;
            }

            // The ChildRewriter runs before this level is rewritten, so anything it reaches is
            // resolved first.
            childRewriter = new ChildRewriter(this, Errors, context);
            statement.Accept(childRewriter);

            tables = TableHelper.CollectTables(statement, SearchOptions);

            // With no tables in scope there is nothing to qualify against, so the select is left
            // as it is.
            if (tables.Size() == 0) {
                return;
            }

            select = (Builder)statement;

            columns = select.GetColumns();

            // Collects select-list columns whose IsNullable() is true; later clauses use them to
            // tell alias references from table columns.
            aliased = new ItemList<ColumnReference2>();

            // One binder serves every clause; only its mode changes, and the first binding error
            // it records is kept across all clauses.
            binder = new ColumnResolver.ColumnBinder();
            binder.SetMode(NodeKind.SelectList);
            binder.SetSource(context);
            binder.SetCandidates(tables);

            count = select.GetColumns().Size();

            for (index = 0; index < count; index++) {
                column = columns.Get(index);

                // A column is collected here before the qualified-column and star checks, so a
                // qualified or star column with IsNullable() true is still added.
                if (column.IsNullable()) {
                    aliased.Add(column);
                }

                // Columns that already name a table are kept as written.
                if (column.GetTable() != null) {
                    continue;
                }

                // A bare star is replaced by one table-qualified star per table in scope, in the
                // order CollectTables returned the tables.
                if (column is AllColumnsRef) {
                    for (offset = 0; offset < tables.Size(); offset++) {
                        table = tables.Get(offset);
                        alias = table.GetAlias();
                        reference = SqlTable.ForAlias(alias).Build();
                        // Each insert pushes the original star one slot to the right, so after the
                        // loop it sits at index plus the number of tables.
                        columns.InsertAt(index + offset, new AllColumnsRef(reference));
                    }

                    // Example: columns [a, *, b] with tables t1 and t2. At index 1 this gives [a,
                    // t1.*, t2.*, *, b], removes the star at 3, raises count from 3 to 4, and sets
                    // index to 2, so the loop continues at b.
                    added = tables.Size();
                    columns.RemoveAt(index + added);
                    count--;
                    index += added - 1;
                    count += added;
                    continue;
                }

                // In SelectList mode every unqualified column reference matches, so it is bound to
                // the single table that owns it, or left as it is with an error recorded.
                rewritten = (ColumnReference2)ExpressionRewriter.RewriteExpression(column, null, binder);

                if (column != rewritten) {
                    // The list is written only when the binder returned a new node;
                    // RewriteExpression returning the same instance means nothing changed.
                    columns.SetAt(index, rewritten);
                }
            }

            // Alias names are given to the binder only now, after the select list is bound; the
            // GroupBy, Having and OrderBy modes use them to exclude alias references.
            binder.SetColumns(aliased);

            select.SetColumns(columns);

            source = select.GetTable();

            // A derived FROM table is rebound through ExpandDerived before its joins are walked.
            if (source.IsDerived()) {
                source = this.ExpandDerived(source, context);
            }

            join = source.GetJoin();

            // Walks the join chain one link at a time. Each derived joined table is expanded and
            // each ON condition is rebound.
            while (join != null) {
                joined = join.GetTable();

                if (joined.IsDerived()) {
                    joined = this.ExpandDerived(joined, context);
                }

                condition = (Condition)ExpressionRewriter.RewriteExpression(join.GetCondition(), null, binder);

                // A new SqlJoin is built only when the condition or table changed, keeping the
                // original join type, option and hints, and it is swapped into the source via
                // ReplaceJoinPredicate.
                if (condition != join.GetCondition() || joined != join.GetTable()) {
                    newJoin = new SqlJoin(join.GetJoinType(), joined, condition, join.GetOption(), join.GetHints());
                    source = ExpressionRewriter.ReplaceJoinPredicate(source, join, newJoin);
                }

                // The next link is read from the possibly rebuilt joined table; ExpandDerived
                // keeps the join, so the chain continues unbroken.
                join = joined.GetJoin();
            }

            if (source != select.GetTable()) {
                select.SetTable(source);
            }

            // Where mode matches every unqualified column, as SelectList does, so aliases from the
            // select list are not excluded here.
            if (select.GetForeignKey() != null) {
                binder.SetMode(NodeKind.Where);
                select.ApplyForeignKey((Condition)ExpressionRewriter.RewriteExpression(select.GetForeignKey(), null, binder));
            }


            groupBy = select.GetGroupBy();

            if (groupBy != null && groupBy.Size() > 0) {
                // In GroupBy mode, bare names equal to a select-list alias are left alone rather
                // than bound to a table.
                binder.SetMode(NodeKind.GroupBy);

                for (index = 0; index < groupBy.Size(); index++) {
                    item = groupBy.Get(index);
                    newItem = ExpressionRewriter.RewriteExpression(item, null, binder);

                    if (item != newItem) {
                        groupBy.SetAt(index, newItem);
                    }
                }

                select.SetGroupBy(groupBy, select.GetGroupByOption());
            }

            // Having mode applies the same alias exclusion as GroupBy.
            if (select.GetHaving() != null) {
                binder.SetMode(NodeKind.Having);
                select.SetHaving((Condition)ExpressionRewriter.RewriteExpression(select.GetHaving(), null, binder));
            }


            orderBy = select.GetOrderBy();

            if (orderBy != null && orderBy.Size() > 0) {
                binder.SetMode(NodeKind.OrderBy);

                for (index = 0; index < orderBy.Size(); index++) {
                    order = orderBy.Get(index);
                    expression = order.GetExpression();
                    newExpression = ExpressionRewriter.RewriteExpression(expression, null, binder);

                    if (expression != newExpression) {
                        // AliasedExpression is rebuilt with the original direction, null ordering
                        // and collation, since only its expression was rebound.
                        orderBy.SetAt(index, new AliasedExpression(newExpression, order.IsDescending(), order.GetNullOrder(), order.GetCollation()));
                    }
                }

                select.SetOrderBy(orderBy);
            }

            // For a select where IsMaterialized() is false, the binder's recorded error is not
            // thrown here, though the rewrites above are kept.
            if (!select.IsMaterialized()) {
                return;
            }

            // Only the first ambiguous or unknown column is reported; later binding problems never
            // replace it.
            if (binder.TakeError() != null) {
                throw binder.TakeError();
            }
        }

        /// <summary>
        /// True when foreignKeys is set and any table collected from the statement has the same
        /// name as a foreign key's table, as judged by Compare.AreEqual.
        /// </summary>
        private bool ReferencesForeignKey(TableStatement statement) {
            ItemList<SqlTable> tables;
            int tableIndex;
            SqlTable table;
            int keyIndex;

            if (foreignKeys == null) {
                return false;
            }

            tables = TableHelper.CollectTables(statement, SearchOptions);

            for (tableIndex = 0; tableIndex < tables.Size(); tableIndex++) {
                table = tables.Get(tableIndex);

                for (keyIndex = 0; keyIndex < foreignKeys.Size(); keyIndex++) {
                    if (Compare.AreEqual(foreignKeys.Get(keyIndex).GetTableName(), table.GetName())) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// One TableSearchOptions instance is used both for collecting a select's tables and for
        /// looking inside derived tables in FindOwner.
        /// </summary>
        private static readonly TableSearchOptions SearchOptions = new TableSearchOptions(true);

        /// <summary>
        /// Mapper that decides which column references need a table and binds each one to the
        /// single candidate table that owns the name. The candidates, alias columns and context are
        /// set by ColumnResolver.Visit before use.
        /// </summary>
        internal sealed class ColumnBinder : BaseMapper {
            private ItemList<SqlTable> candidates;
            private ItemList<ColumnReference2> columns;
            private VisitContext source;

            public void SetMode(NodeKind value) {
                this.mode = value;
            }

            public void SetSource(VisitContext value) {
                source = value;
            }

            public void SetCandidates(ItemList<SqlTable> value) {
                candidates = value;
            }

            public void SetColumns(ItemList<ColumnReference2> value) {
                columns = value;
            }

            /// <summary>
            /// Returns false for qualified references, for non-column nodes, and for star
            /// references nested under a parent.
            /// </summary>
            public bool Matches(Expression expression, Expression parent) {
                ColumnReference column;

                if (expression is AllColumnsRef && parent != null) {
                    return false;
                }

                if (!(expression is ColumnReference)) {
                    return false;
                }

                column = (ColumnReference)expression;

                if (column.GetTable() != null) {
                    return false;
                }

                // The select list and the Where-mode condition bind every unqualified name.
                if (this.mode == NodeKind.SelectList || this.mode == NodeKind.Where) {
                    return true;
                }

                // Before SetColumns is called, or when no select column is collected, every
                // unqualified name is bound in the other modes too.
                if (this.columns == null || this.columns.Size() == 0) {
                    return true;
                }

                // In GroupBy, Having and OrderBy modes, a name equal to a collected select-list
                // alias refers to that alias, so it is not matched.
                foreach (ColumnReference2 item in this.columns) {
                    if (Compare.AreEqual(item.GetAlias(), column.GetName())) {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Asks every candidate table whether it owns the name and collects the owners. Exactly
            /// one owner yields a qualified reference; zero or several record an error and leave
            /// the node unchanged.
            /// </summary>
            public Expression Map(Expression expression, Expression parent) {
                ColumnReference column = (ColumnReference)expression;
                ItemList<SqlTable> owners = new ItemList<SqlTable>();
                int index;

                // With candidates null the loop does not run, so every name ends up unknown.
                for (index = 0; this.candidates != null && index < this.candidates.Size(); index++) {
                    SqlTable candidate = this.candidates.Get(index);

                    SqlTable owner = this.FindOwner(candidate, column, this.source);

                    if (owner != null) {
                        owners.Add(owner);
                    }
                }

                // Example: name id found in both t1 and t2 gives two owners, so an ambiguity error
                // is recorded unless an earlier error is already stored.
                if (owners.Size() > 1) {
                    if (this.error == null) {
                        this.error = ErrorFactory.Create("Column Ambiguous Exception", "Column '{0}' is ambiguous.", column.GetName());
                    }
                } else if (owners.Size() == 0) {
                    if (this.error == null) {
                        this.error = ErrorFactory.Create("Column Ambiguous Exception", "Unknown column '{0}'.", column.GetName());
                    }
                }

                // A name without exactly one owner comes back unqualified.
                if (owners.Size() != 1) {
                    return expression;
                }

                // The single owner's alias becomes the qualifier.
                return this.Qualify(column, owners.Get(0));
            }

            /// <summary>
            /// Decides whether one table supplies the column name. Subqueries are checked against
            /// their select aliases, derived tables by recursion into their inner tables, and
            /// physical tables through context metadata. Any other table, or a physical table with
            /// a null context, gives null.
            /// </summary>
            private SqlTable FindOwner(SqlTable table, ColumnReference column, VisitContext context) {
                SqlTable owner = null;
                ItemList<ColumnReference2> tableColumns;
                Builder select;
                ItemList<SqlTable> tables;
                Column[] metadata;

                if (table.IsSubquery()) {
                    tableColumns = table.GetQuery().GetColumns();

                    // A star anywhere in the subquery's select list makes the subquery an owner of
                    // any name, which can make a name ambiguous with another table that has it.
                    foreach (ColumnReference2 item in tableColumns) {
                        if (item is AllColumnsRef) {
                            owner = table;
                            break;
                        }

                        if (Compare.AreEqual(item.GetAlias(), column.GetName())) {
                            owner = table;
                            break;
                        }
                    }
                } else if (table.IsDerived()) {
                    // The inner table is wrapped in a temporary Builder only so CollectTables can
                    // list the tables inside it. The derived table itself, not the inner one, is
                    // reported as the owner.
                    select = new Builder(null);
                    select.SetColumns(new ItemList<ColumnReference2>());
                    select.SetTable(table.GetInner());

                    tables = TableHelper.CollectTables(select, ColumnResolver.SearchOptions);

                    foreach (SqlTable inner in tables) {
                        if (null != this.FindOwner(inner, column, context)) {
                            owner = table;
                            break;
                        }
                    }
                } else if (table.IsPhysical() && context != null) {
                    // Column metadata is fetched on every call for each physical candidate; names
                    // are compared with Compare.AreEqual.
                    metadata = context.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());

                    foreach (Column item in metadata) {
                        if (Compare.AreEqual(item.GetName(), column.GetName())) {
                            owner = table;
                            break;
                        }
                    }
                }

                return owner;
            }

            private ColumnReference Qualify(ColumnReference column, SqlTable table) {
                string alias = table.GetAlias();
                SqlTable reference = SqlTable.ForAlias(alias).Build();
                ColumnReference result;

                // Only when IsNullable() is true is the column's alias carried onto the qualified
                // reference; otherwise just the name is kept.
                if (column.IsNullable()) {
                    result = new ColumnReference(reference, column.GetName(), column.GetAlias());
                } else {
                    result = new ColumnReference(reference, column.GetName());
                }

                return result;
            }

            /// <summary>
            /// Returns the stored error without clearing it, so repeated calls return the same
            /// instance.
            /// </summary>
            public System.Exception TakeError() {
                return this.error;
            }

            /// <summary>
            /// Defaults to SelectList, the mode in which every unqualified column matches.
            /// </summary>
            private NodeKind mode = NodeKind.SelectList;
            private System.Exception error = null;
        }
    }

    /// <summary>
    /// Shortens select-list call aliases longer than 128 characters, rebuilding only those columns
    /// and writing the list back only when at least one changed.
    /// </summary>
    internal class PrefixTrimmer : RewriterBase {
        public PrefixTrimmer(RewriterBase parent, CacheList<System.Exception> errors) : base(parent, errors) {
        }

        public override void Visit(TableStatement statement, VisitContext context) {
            ChildRewriter childRewriter;
            Builder select;
            ItemList<ColumnReference2> columns;
            bool changed;

            if (!(statement is JobHandle)) {
                return;
            }

            // Set operations are handled by trimming each side separately; the ColumnPair itself
            // is not changed.
            if (statement is ColumnPair) {
                this.Visit(((ColumnPair)statement).GetLeft(), context);
                this.Visit(((ColumnPair)statement).GetRight(), context);

                return;
            }

            childRewriter = new ChildRewriter(this, Errors, context);
            statement.Accept(childRewriter);

            select = (Builder)statement;

            // A fresh list is built alongside the existing one, so the select's list is replaced
            // only after the loop and only if changed is set.
            columns = new ItemList<ColumnReference2>();
            changed = false;
            foreach (ColumnReference2 column in select.GetColumns()) {
                // Only calls are trimmed whose alias equals the alias a Call built from just the
                // same name and arguments reports, and whose alias is longer than 128 characters.
                if (column is Call && Compare.AreEqual(column.GetAlias(), new Call(column.GetName(), ((Call)column).GetArguments()).GetAlias()) && column.GetAlias().Length > 128) {
                    changed = true;

                    string alias = column.GetAlias();
                    // Example: a 200-character alias keeps its first 128 characters; an alias of
                    // exactly 128 characters fails the length test above and is not touched.
                    alias = StringUtil.Substring(alias, 0, 128);

                    // NamedDerivedTable columns are rebuilt with their arguments, IsNullable flag,
                    // over clause and definition; other calls keep their arguments, IsNullable
                    // flag and over clause.
                    if (column is NamedDerivedTable) {
                        columns.Add(new NamedDerivedTable(column.GetName(), alias, ((NamedDerivedTable)column).GetArguments(), column.IsNullable(), ((NamedDerivedTable)column).GetOver(), ((NamedDerivedTable)column).GetDefinition()));
                    } else {
                        columns.Add(new Call(column.GetName(), alias, ((Call)column).GetArguments(), column.IsNullable(), ((Call)column).GetOver()));
                    }
                } else {
                    columns.Add(column);
                }
            }

            if (changed) {
                select.SetColumns(columns);
            }
        }
    }

    /// <summary>
    /// Rewrites one clause, chosen by the mode, by replacing references that match a select-list
    /// alias with a copy of the aliased select expression.
    /// </summary>
    internal sealed class ModeRewriter : RewriterBase {
        private readonly NodeKind mode;
        private readonly ModeRewriter.ModeMapper mapper;

        public ModeRewriter(RewriterBase parent, CacheList<System.Exception> errors, NodeKind mode) : base(parent, errors) {
            this.mode = mode;
            // The mapper is built once per rewriter and keeps the mode, so every visited select
            // uses the same clause choice.
            this.mapper = new ModeRewriter.ModeMapper(this.mode);
        }

        public override void Visit(TableStatement statement, VisitContext context) {
            Builder select;
            ChildRewriter childRewriter;
            ItemList<ColumnReference2> columns;
            ItemList<Expression> groupBy;
            int index;
            Expression rewritten;
            ItemList<AliasedExpression> orderBy;
            AliasedExpression order;
            Expression expression;
            Condition having;

            if (!(statement is JobHandle)) {
                return;
            }

            if (statement is ColumnPair) {
                this.Visit(((ColumnPair)statement).GetLeft(), context);
                this.Visit(((ColumnPair)statement).GetRight(), context);

                return;
            }

            select = (Builder)statement;

            // A select without a FROM table returns before its ChildRewriter runs.
            if (select.GetTable() == null) {
                return;
            }

            childRewriter = new ChildRewriter(this, Errors, context);
            statement.Accept(childRewriter);

            // When the chosen clause is empty, the select returns after ChildRewriter has run,
            // without touching its own clauses.
            if (this.mode == NodeKind.GroupBy && select.GetGroupBy().Size() == 0) {
                return;
            }

            if (this.mode == NodeKind.OrderBy && select.GetOrderBy().Size() == 0) {
                return;
            }

            if (this.mode == NodeKind.Having && select.GetHaving() == null) {
                return;
            }

            // Only select columns with IsNullable() true are offered as substitution targets; the
            // list is rebuilt for each visited select.
            columns = new ItemList<ColumnReference2>();
            foreach (ColumnReference2 column in select.GetColumns()) {
                if (column.IsNullable()) {
                    columns.Add(column);
                }
            }

            this.mapper.SetNames(columns);


            // Each GROUP BY item is rewritten separately and written back only when the mapper
            // produced a new node.
            if (this.mode == NodeKind.GroupBy) {
                groupBy = select.GetGroupBy();

                for (index = 0; index < groupBy.Size(); index++) {
                    rewritten = ExpressionRewriter.RewriteExpression(groupBy.Get(index), null, this.mapper);

                    if (rewritten != groupBy.Get(index)) {
                        groupBy.SetAt(index, rewritten);
                    }
                }

                select.SetGroupBy(groupBy, select.GetGroupByOption());
            }

            if (this.mode == NodeKind.OrderBy) {
                orderBy = select.GetOrderBy();

                for (index = 0; index < orderBy.Size(); index++) {
                    order = orderBy.Get(index);
                    expression = order.GetExpression();
                    rewritten = ExpressionRewriter.RewriteExpression(expression, null, this.mapper);

                    if (expression != rewritten) {
                        // Direction, null ordering and collation are carried over, since only the
                        // sort expression is replaced.
                        orderBy.SetAt(index, new AliasedExpression(rewritten, order.IsDescending(), order.GetNullOrder(), order.GetCollation()));
                    }
                }

                select.SetOrderBy(orderBy);
            }

            // The HAVING condition is rewritten as a whole and always written back, even when no
            // reference matched.
            if (this.mode == NodeKind.Having) {
                having = select.GetHaving();
                having = (Condition)ExpressionRewriter.RewriteExpression(having, null, this.mapper);
                select.SetHaving(having);
            }
        }

        /// <summary>
        /// Matches column references whose alias equals a collected select-list alias and maps each
        /// one to an alias-free copy of that select expression.
        /// </summary>
        internal sealed class ModeMapper : BaseMapper {
            private ItemList<ColumnReference2> columns;
            private readonly NodeKind mode;

            public void SetNames(ItemList<ColumnReference2> value) {
                columns = value;
            }

            public ModeMapper(NodeKind mode) {
                this.mode = mode;
            }

            public bool Matches(Expression expression, Expression parent) {
                string alias;

                // In GroupBy mode only a top-level item (parent null) can match; in OrderBy and
                // Having modes references nested at any depth also match.
                if (expression is ColumnReference && ((parent == null && mode == NodeKind.GroupBy) || mode == NodeKind.OrderBy || mode == NodeKind.Having)) {
                    alias = ((ColumnReference)expression).GetAlias();

                    foreach (ColumnReference2 column in columns) {
                        string name = column.GetAlias();

                        if (Compare.AreEqual(name, alias)) {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Example: an ORDER BY reference whose alias is s, with a select column aliased s over
            /// a+b, becomes a copy of a+b without alias. The first matching select column wins.
            /// </summary>
            public Expression Map(Expression expression, Expression parent) {
                string alias = ((ColumnReference)expression).GetAlias();

                foreach (ColumnReference2 column in columns) {
                    string name = column.GetAlias();

                    if (Compare.AreEqual(name, alias)) {
                        ExpressionCopyBuilder builder = new ExpressionCopyBuilder();
                        Expression copy = builder.WithExpression(column).WithAlias(null).Build();
                        return copy;
                    }
                }

                // Reached only when Map is called without a prior match; the node is returned
                // unchanged.
                return expression;
            }
        }
    }

    /// <summary>
    /// Rewrites one clause, chosen by the mode, by replacing calls that repeat a select-list call
    /// with a reference to that column's alias.
    /// </summary>
    internal sealed class ValueRewriter : RewriterBase {
        private readonly NodeKind mode;
        private readonly ValueRewriter.NameMapper mapper = new ValueRewriter.NameMapper();
        public ValueRewriter(RewriterBase parent, CacheList<System.Exception> errors, NodeKind mode) : base(parent, errors) {
            this.mode = mode;
        }

        public override void Visit(TableStatement statement, VisitContext context) {
            Builder select;
            ChildRewriter childRewriter;
            ItemList<ColumnReference2> columns;
            ItemList<Expression> groupBy;
            int index;
            Expression rewritten;
            ItemList<AliasedExpression> orderBy;
            AliasedExpression order;
            Expression expression;
            Condition having;

            if (!(statement is JobHandle)) {
                return;
            }

            if (statement is ColumnPair) {
                this.Visit(((ColumnPair)statement).GetLeft(), context);
                this.Visit(((ColumnPair)statement).GetRight(), context);

                return;
            }

            select = (Builder)statement;

            // A select without a FROM table returns before its ChildRewriter runs, so nothing
            // below it is rewritten by this rewriter.
            if (select.GetTable() == null) {
                return;
            }

            childRewriter = new ChildRewriter(this, Errors, context);
            statement.Accept(childRewriter);

            if (this.mode == NodeKind.GroupBy && select.GetGroupBy().Size() == 0) {
                return;
            }

            if (this.mode == NodeKind.OrderBy && select.GetOrderBy().Size() == 0) {
                return;
            }

            if (this.mode == NodeKind.Having && select.GetHaving() == null) {
                return;
            }

            // Candidate columns are the select columns with IsNullable() true; their keys are
            // computed once per select in SetColumns.
            columns = new ItemList<ColumnReference2>();
            foreach (ColumnReference2 column in select.GetColumns()) {
                if (column.IsNullable()) {
                    columns.Add(column);
                }
            }

            this.mapper.SetColumns(columns);


            // Unlike ModeMapper, this mapper has no mode, so calls nested at any depth of a GROUP
            // BY item can match.
            if (this.mode == NodeKind.GroupBy) {
                groupBy = select.GetGroupBy();

                for (index = 0; index < groupBy.Size(); index++) {
                    rewritten = ExpressionRewriter.RewriteExpression(groupBy.Get(index), null, this.mapper);

                    if (rewritten != groupBy.Get(index)) {
                        groupBy.SetAt(index, rewritten);
                    }
                }

                select.SetGroupBy(groupBy, select.GetGroupByOption());
            }

            if (this.mode == NodeKind.OrderBy) {
                orderBy = select.GetOrderBy();

                for (index = 0; index < orderBy.Size(); index++) {
                    order = orderBy.Get(index);
                    expression = order.GetExpression();
                    rewritten = ExpressionRewriter.RewriteExpression(expression, null, this.mapper);

                    // Only the sort expression changes; direction, null ordering and collation are
                    // copied onto the new item.
                    if (expression != rewritten) {
                        orderBy.SetAt(index, new AliasedExpression(rewritten, order.IsDescending(), order.GetNullOrder(), order.GetCollation()));
                    }
                }

                select.SetOrderBy(orderBy);
            }

            if (this.mode == NodeKind.Having) {
                having = select.GetHaving();
                having = (Condition)ExpressionRewriter.RewriteExpression(having, null, this.mapper);
                select.SetHaving(having);
            }
        }

        /// <summary>
        /// Compares calls by the key ExpressionFactory computes for them, against keys precomputed
        /// for the select columns.
        /// </summary>
        internal sealed class NameMapper : BaseMapper {
            private ItemList<ColumnReference2> columns;
            private CacheList<string> keys;
            private ExpressionFactory factory;

            /// <summary>
            /// If the factory cannot be obtained, factory stays null and the mapper never matches,
            /// so the rewriter leaves clauses unchanged.
            /// </summary>
            public NameMapper() {
                try {
                    this.factory = ExpressionFactory.GetInstance();
                } catch (System.Exception) {
                }
            }

            /// <summary>
            /// Builds keys parallel to columns, one entry per column, so an index into one list
            /// addresses the same column in the other.
            /// </summary>
            public void SetColumns(ItemList<ColumnReference2> value) {
                this.columns = value;
                this.keys = new CacheList<string>();

                foreach (ColumnReference2 column in value) {
                    bool added = false;

                    try {
                        if (this.factory != null && column is Call) {
                            this.keys.Add(this.factory.GetKey(column));
                            added = true;
                        }
                    } catch (System.Exception) {
                    }

                    // Non-call columns and columns whose key could not be computed get a null
                    // placeholder, keeping the two lists aligned.
                    if (!added) {
                        this.keys.Add(null);
                    }
                }
            }

            public bool Matches(Expression expression, Expression parent) {
                string key;
                int index;
                string columnKey;

                // Only call expressions are candidates; a failure computing the expression's key
                // counts as no match rather than an error.
                if (this.factory == null || !(expression is Call)) {
                    return false;
                }

                try {
                    key = this.factory.GetKey(expression);
                } catch (System.Exception) {
                    return false;
                }

                for (index = 0; index < this.columns.Size(); index++) {
                    columnKey = this.keys.Get(index);

                    // Columns whose stored key Compare.IsEmpty reports as empty are skipped, so
                    // they can never be the target of a replacement.
                    if (Compare.IsEmpty(columnKey)) {
                        continue;
                    }

                    if (key.Equals(columnKey)) {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Recomputes the key from Matches and returns a reference to the first select column
            /// with an equal key. On a missing factory, a non-call or a key failure the node comes
            /// back unchanged.
            /// </summary>
            public Expression Map(Expression expression, Expression parent) {
                string key;
                int index;
                ColumnReference2 column;
                string columnKey;

                if (this.factory == null || !(expression is Call)) {
                    return expression;
                }

                try {
                    key = this.factory.GetKey(expression);
                } catch (System.Exception) {
                    return expression;
                }

                for (index = 0; index < this.columns.Size(); index++) {
                    column = this.columns.Get(index);
                    columnKey = this.keys.Get(index);

                    if (Compare.IsEmpty(columnKey)) {
                        continue;
                    }

                    if (key.Equals(columnKey)) {
                        // The new reference is built from the column's alias alone, with no table
                        // qualifier.
                        return new ColumnReference(column.GetAlias());
                    }
                }

                // Reached when no precomputed key equals this expression's key; the call is kept.
                return expression;
            }
        }
    }
}
