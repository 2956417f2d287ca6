/*
 * Rewrites parsed SELECT trees in place, in stages. The RewriteStep subclasses
 * (ExpressionNormalizer, SubqueryFlattener and UnnamedColumnNamer) recurse into both sides of a
 * BinaryOperatorNode. For a single select, each of them builds a RewriteScope and calls its Y
 * method before changing the select's columns, join bindings and clauses. ExpressionNormalizer
 * folds subquery comparisons and subquery operands found in the select's relation into a join on
 * its identifier table, and it throws for shapes it cannot handle. SubqueryFlattener re-binds
 * owned column references to the tables that SqlHelpers.CollectQueriesWith gathers under a shared
 * ComparisonRewritePolicy. Most RewriteRule subclasses accept a node through Matches, run one
 * visitor over a SqlStatement in Apply, and add any exception to Errors instead of rethrowing it.
 * AggregateMinMaxRewriter swaps a lone MAX or MIN column for its ordered argument on a clone, and
 * keeps the change only when the dispatcher reports Success.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>
    /// Turns comparisons against a subquery column, and subquery operands, into a Binding chained
    /// onto the select's identifier table. The subquery's own relation and clauses move to the
    /// outer select. An unsupported subquery raises the exception from ErrorFactory.r and is not
    /// skipped.
    /// </summary>
    internal sealed class ExpressionNormalizer : RewriteStep
    {
        /// <summary>
        /// LeftSemi when kind is NormalizeInSubqueries or NormalizeExistsSubqueries, and Inner for
        /// every other kind. Fixed at construction and passed to Normalize as the starting join
        /// kind.
        /// </summary>
        private readonly JoinKind defaultJoinKind;

        /// <summary>
        /// Gates the branches of Normalize. The comparison branch needs NormalizeInSubqueries or
        /// NormalizeAllSubqueries, and the ColumnOperand branch needs NormalizeExistsSubqueries or
        /// NormalizeAllSubqueries.
        /// </summary>
        private readonly RewriteKind kind;

        /// <summary>
        /// One shared instance. Bind stores the table on it and returns the same object, so each
        /// ExpressionRewriter.E call uses the table bound just before it, and calls must not
        /// interleave.
        /// </summary>
        private readonly ColumnAliasRewriter aliasRewriter = new ColumnAliasRewriter();

        public ExpressionNormalizer(RewriteKind kind, RewriteStep next, ItemList<Exception> exceptions)
            : base(next, exceptions)
        {
            // For example, NormalizeExistsSubqueries gives LeftSemi, while NormalizeAllSubqueries
            // gives Inner, which also shuts off the NotNode branch of Normalize.
            this.defaultJoinKind = kind != RewriteKind.NormalizeInSubqueries && kind != RewriteKind.NormalizeExistsSubqueries ? JoinKind.Inner : JoinKind.LeftSemi;
            this.kind = kind;
        }

        /// <summary>
        /// Binary nodes are not changed themselves; only their two operands are processed. Any
        /// select for which ExpressionRewriter.B reports true, or which has no identifier table, is
        /// left untouched. Normalize then reports its results through one-element arrays, and this
        /// method writes them back onto the select.
        /// </summary>
        public override void Process(DbObject node, QueryContext context, RewriteContext rewriteContext)
        {
            if (!(node is CompositeNode))
            {
                return;
            }
            if (node is BinaryOperatorNode)
            {
                // Both operands go through this same method, so nested set operations are handled
                // at every depth.
                Process(((BinaryOperatorNode)node).A(), context, rewriteContext);
                Process(((BinaryOperatorNode)node).G(), context, rewriteContext);
                return;
            }
            if (ExpressionRewriter.B(node, rewriteContext))
            {
                return;
            }
            // The scope is built and Y is called on the node before the select is cast and read.
            RewriteScope scope = new RewriteScope(this, this.Errors, context, rewriteContext);
            scope.Y(node);
            SelectNode select = (SelectNode)node;
            NodeList<NamedReference> columns = select.GetDefinitionColumns();
            Condition condition = select.GetRelation();
            global::TableRef table = select.GetIdentifier();
            // Normalize works on tables[0], so a select without an identifier table has nothing to
            // attach a join to.
            if (table == null)
            {
                return;
            }
            NodeList<global::TableRef> sources = select.CollectNames();
            // These one-element arrays serve as in/out slots. Normalize may replace tables[0] and
            // conditions[0] and fill both clauses slots, and the values are read back right after
            // it returns.
            global::TableRef[] tables = new global::TableRef[] { table };
            Condition[] conditions = new Condition[] { condition };
            SchemaNode[] clauses = new SchemaNode[2];
            Normalize(columns, tables, conditions, this.defaultJoinKind, clauses, context, rewriteContext);
            table = tables[0];
            condition = conditions[0];
            // A reference comparison shows whether Normalize produced a new condition. Only then
            // is that condition passed through aliasRewriter, bound to a table built from
            // table.v(), which gives its owner-less columns an owner.
            if ((object)condition != (object)select.GetRelation())
            {
                string alias = table.v();
                condition = (Condition)ExpressionRewriter.E((SchemaNode)condition, (SchemaNode)null, aliasRewriter.Bind(global::TableRef.P(alias).v()));
            }
            // The rewritten table and the final condition are stored back onto the select through
            // its own setters.
            sources.N(0, table);
            select.bg(sources);
            select.AddRelation(condition);
            // Clauses taken from the subquery are copied only where the outer select has none, so
            // the outer select's existing clauses are kept. If Normalize never filled a slot, null
            // is passed.
            if (null == ((CompositeNode)select).q())
            {
                select.C(clauses[0]);
            }
            if (null == select.j())
            {
                select.u(clauses[1]);
            }
        }

        /// <summary>
        /// Upgrades a LeftSemi join to Inner. Each side must have exactly one descriptor that
        /// IsSigned accepts, and StringHelper.nk must return true for each given column's name
        /// against that descriptor's GetNativeTypeName. A null context, any join kind other than
        /// LeftSemi, a failed lookup or any other count returns joinKind unchanged.
        /// </summary>
        private JoinKind ResolveJoinKind(global::TableRef left, NamedExpression leftColumn, global::TableRef right, NamedExpression rightColumn, QueryContext context, JoinKind joinKind)
        {
            ItemList<ColumnDescriptor> leftColumns;
            ItemList<ColumnDescriptor> rightColumns;
            JoinKind result;
            if (context == null)
            {
                result = joinKind;
            }
            else if (joinKind != JoinKind.LeftSemi)
            {
                result = joinKind;
            }
            else
            {
                // The lookup passes a null catalog. A null list, which means the lookup threw,
                // counts the same as an lK() value other than 1.
                leftColumns = GetSignedColumns(context, null, left.L(), left.M());
                if (leftColumns == null || leftColumns.lK() != 1)
                {
                    result = joinKind;
                }
                else
                {
                    rightColumns = GetSignedColumns(context, null, right.L(), right.M());
                    if (rightColumns == null || rightColumns.lK() != 1)
                    {
                        result = joinKind;
                    }
                    else
                    {
                        // Example: both tables have a single signed descriptor, and each name
                        // check passes, so the result is Inner. If the right table had two signed
                        // descriptors, the result would stay joinKind.
                        result = StringHelper.nk(leftColumn.GetName(), leftColumns.RX(0).GetNativeTypeName())
                            && StringHelper.nk(rightColumn.GetName(), rightColumns.RX(0).GetNativeTypeName()) ? JoinKind.Inner : joinKind;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks a condition to see whether some equality between two NamedExpressions lets
        /// ResolveJoinKind return Inner. Comparisons of any other operator or operand type, and
        /// conditions of any other node type, return joinKind unchanged.
        /// </summary>
        private JoinKind ResolveConditionJoinKind(SchemaNode condition, QueryContext context, global::TableRef left, global::TableRef right, JoinKind joinKind)
        {
            JoinKind result;
            if (condition is ComparisonExpression)
            {
                ComparisonExpression comparison = (ComparisonExpression)condition;
                if (comparison.D() is NamedExpression && comparison.L() is NamedExpression)
                {
                    if (comparison.W() == ComparisonOp.Equal)
                    {
                        NamedExpression leftColumn = (NamedExpression)comparison.D();
                        NamedExpression rightColumn = (NamedExpression)comparison.L();
                        // When the first column's owner has the same v() as the right table, the
                        // two columns are swapped. That way the column written against each table
                        // is the one checked against that table's descriptor.
                        if (leftColumn.GetOwner() != null && StringHelper.nk(leftColumn.GetOwner().v(), right.v()))
                        {
                            result = ResolveJoinKind(left, rightColumn, right, leftColumn, context, joinKind);
                        }
                        else
                        {
                            result = ResolveJoinKind(left, leftColumn, right, rightColumn, context, joinKind);
                        }
                    }
                    else
                    {
                        result = joinKind;
                    }
                }
                else
                {
                    result = joinKind;
                }
            }
            else if (condition is LogicalExpression)
            {
                LogicalExpression logical = (LogicalExpression)condition;
                SchemaNode leftCondition = logical.o();
                SchemaNode rightCondition = logical.s();
                // The left side is resolved first, and the right side is evaluated only when the
                // left side did not yield Inner.
                JoinKind leftKind = ResolveConditionJoinKind(leftCondition, context, left, right, joinKind);
                if (leftKind == JoinKind.Inner)
                {
                    result = JoinKind.Inner;
                }
                else
                {
                    JoinKind rightKind = ResolveConditionJoinKind(rightCondition, context, left, right, joinKind);
                    if (rightKind == JoinKind.Inner)
                    {
                        result = JoinKind.Inner;
                    }
                    else
                    {
                        result = joinKind;
                    }
                }
            }
            else
            {
                result = joinKind;
            }
            return result;
        }

        /// <summary>
        /// Keeps only the descriptors that IsSigned accepts, so the result can be an empty list.
        /// Any exception is caught and turned into null. A null array from context.Kl also ends in
        /// null, because the foreach then throws inside the try.
        /// </summary>
        private ItemList<ColumnDescriptor> GetSignedColumns(QueryContext context, string catalog, string schema, string table)
        {
            ItemList<ColumnDescriptor> result = null;
            try
            {
                ColumnDescriptor[] descriptors = context.Kl(catalog, schema, table);
                result = new ItemList<ColumnDescriptor>();
                foreach (ColumnDescriptor descriptor in descriptors)
                {
                    if (descriptor.IsSigned())
                    {
                        result.Add(descriptor);
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Recursive core of ExpressionNormalizer, dispatching on the shape of conditions[0]. It
        /// writes a new table into tables[0], the leftover condition into conditions[0] (null once
        /// the condition is fully absorbed into a join) and the subquery clauses into clauses. If
        /// no branch applies, every slot keeps its input value.
        /// </summary>
        private void Normalize(NodeList<NamedReference> columns, global::TableRef[] tables, Condition[] conditions, JoinKind joinKind, SchemaNode[] clauses, QueryContext context, RewriteContext rewriteContext)
        {
            Condition condition = conditions[0];
            if (condition is AtomicNode || condition is ComparisonExpression)
            {
                global::TableRef table = tables[0];
                ComparisonExpression comparison = (ComparisonExpression)condition;
                // Only a comparison whose L() operand is a ColumnReference, under a kind that
                // allows it, is rewritten. Every other comparison leaves all slots as they were.
                if (comparison.L() is ColumnReference && (kind == RewriteKind.NormalizeInSubqueries || kind == RewriteKind.NormalizeAllSubqueries))
                {
                    ColumnReference reference = (ColumnReference)comparison.L();
                    CompositeNode subquery = reference.i();
                    // Every check must pass. Two of them require a NamedExpression on the outer
                    // side D() and as the subquery's first column. A subquery q() clause is only
                    // allowed when joinKind is Inner. So under NormalizeInSubqueries (LeftSemi)
                    // such a subquery is rejected, while under NormalizeAllSubqueries (Inner) it
                    // is accepted.
                    bool supported = !GroupByChecker.M(subquery.GetDefinitionColumns())
                        && subquery.wV().j() == 0
                        && subquery.GetIdentifier().wL()
                        && !ExpressionRewriter.B(subquery, RewriteContext.B(rewriteContext, (DbObject)subquery))
                        && table.wL()
                        && comparison.D() is NamedExpression
                        && subquery.GetDefinitionColumns().N(0) is NamedExpression
                        && (subquery.q() == null || (subquery.q() != null && joinKind == JoinKind.Inner));
                    // The exception leaves Normalize and Process; neither of them catches it.
                    if (!supported)
                    {
                        throw ErrorFactory.r(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetCode(0)
                            .SetSource(global::ErrorCode.SQL_ERROR)
                            .SetMessageFormat("Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString() })
                            .SetProperty("exception.code", "Normalization No Support Exception").BuildWithSource());
                    }
                    string tableAlias = table.v();
                    string subqueryAlias = subquery.GetIdentifier().v();
                    // When the two names from v() are equal, both are suffixed to tell the join
                    // sides apart. For example, "t" and "t" become "t1" and "t2".
                    if (tableAlias.Equals(subqueryAlias))
                    {
                        tableAlias += "1";
                        subqueryAlias += "2";
                    }
                    // joined is the subquery's table under the subquery alias. outerRef and
                    // innerRef are the references that owner-less columns are bound to on each
                    // side.
                    global::TableRef joined = global::TableRef.j(subquery.GetIdentifier().j(), subquery.GetIdentifier().L(), subquery.GetIdentifier().M()).B(subqueryAlias).v();
                    global::TableRef outerRef = global::TableRef.j(table.j(), table.L(), tableAlias).v();
                    global::TableRef innerRef = global::TableRef.j(joined.j(), table.L(), subqueryAlias).v();

                    // Builds an equality between the outer operand, rebound to outerRef, and the
                    // subquery's first column, rebound to innerRef. comparison.N() is carried over
                    // unchanged. Columns that already have an owner are not changed by
                    // aliasRewriter.
                    ComparisonExpression joinCondition = new ComparisonExpression(
                            ExpressionRewriter.E(comparison.D(), (SchemaNode)comparison, aliasRewriter.Bind(outerRef)),
                            ComparisonOp.Equal,
                            comparison.N(),
                            ExpressionRewriter.E((SchemaNode)subquery.GetDefinitionColumns().N(0), (SchemaNode)null, aliasRewriter.Bind(innerRef)));

                    // The join kind may rise from LeftSemi to Inner, depending on the two columns
                    // that the join compares.
                    joinKind = ResolveJoinKind(table, (NamedExpression)comparison.D(), subquery.GetIdentifier(), (NamedExpression)subquery.GetDefinitionColumns().N(0), context, joinKind);

                    Binding binding = new Binding(joinKind, joined, (Condition)joinCondition);
                    // The outer table is rebuilt under tableAlias with the new binding attached.
                    // Its remaining parts are carried across by the chained copies from the old
                    // table.
                    table = global::TableRef.j(table.j(), table.L(), table.M()).B(tableAlias).P(binding)
                        .j(table.o()).u(table.k()).F(table.i()).o(table.s()).L(table.r()).v();
                    tables[0] = table;
                    // The subquery's own relation, rebound to innerRef, becomes the leftover
                    // condition in place of the comparison. Its q() and j() clauses go into the
                    // clauses slots for Process to apply.
                    conditions[0] = (Condition)ExpressionRewriter.E((SchemaNode)subquery.GetRelation(), (SchemaNode)null, aliasRewriter.Bind(innerRef));
                    clauses[0] = subquery.q();
                    clauses[1] = subquery.j();
                    // Each outer select column goes through aliasRewriter bound to outerRef. Only
                    // the entries whose reference changed are written back.
                    for (int i = 0; i < columns.j(); i++)
                    {
                        NamedReference column = columns.N(i);
                        NamedReference rewritten = (NamedReference)ExpressionRewriter.E((SchemaNode)column, (SchemaNode)null, aliasRewriter.Bind(outerRef));
                        if (rewritten != column)
                        {
                            columns.N(i, rewritten);
                        }
                    }
                }
            }
            else if (condition is ColumnOperand && (kind == RewriteKind.NormalizeExistsSubqueries || kind == RewriteKind.NormalizeAllSubqueries))
            {
                // Handles a subquery used as an operand, which is taken from operand.x(). Unlike
                // the comparison branch, it can only fold the whole operand into a join, and it
                // leaves no leftover condition.
                ColumnOperand operand = (ColumnOperand)condition;
                CompositeNode subquery = operand.x();
                NodeList<global::TableRef> scopeTables = new NodeList<global::TableRef>();
                global::TableRef table = tables[0];
                // The scope list holds two single-name references built from M() and carrying v():
                // one for the outer table and one for the subquery table.
                scopeTables.Add(global::TableRef.P(table.M()).B(table.v()).v());
                scopeTables.Add(global::TableRef.P(subquery.GetIdentifier().M()).B(subquery.GetIdentifier().v()).v());
                bool correlated = ExpressionRewriter.v(subquery.GetRelation(), scopeTables);
                // Evaluates to false as soon as one of the four checks trips. Otherwise it takes
                // the value of correlated, so a subquery that passes every check is still refused
                // when ExpressionRewriter.v returned false.
                bool supported = GroupByChecker.M(subquery.GetDefinitionColumns())
                    || subquery.wV().j() != 0
                    || !subquery.GetIdentifier().wL()
                    || ExpressionRewriter.B(subquery, RewriteContext.B(rewriteContext, (DbObject)subquery))
                    ? false : correlated;
                if (!supported)
                {
                    throw ErrorFactory.r(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetCode(0)
                        .SetSource(global::ErrorCode.SQL_ERROR)
                        .SetMessageFormat("Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString() })
                        .SetProperty("exception.code", "Normalization No Support Exception").BuildWithSource());
                }
                // The join kind comes from the subquery's relation. ExpressionRewriter.j then
                // joins the subquery table to the outer table on that relation.
                joinKind = ResolveConditionJoinKind(subquery.GetRelation(), context, table, subquery.GetIdentifier(), joinKind);
                table = ExpressionRewriter.j(table, subquery.GetIdentifier(), joinKind, false, false, subquery.GetRelation());
                tables[0] = table;
                // The operand is fully consumed by the join, so the caller drops it from the
                // leftover condition.
                conditions[0] = null;
            }
            else if (condition is LogicalExpression)
            {
                // Both sides share the same tables and clauses slots. The right side therefore
                // sees tables[0] already rewritten by the left side, and clauses set by the right
                // side overwrite those from the left.
                LogicalExpression logical = (LogicalExpression)condition;
                Condition left = (Condition)logical.o();
                Condition[] leftConditions = new Condition[] { left };
                Condition right = (Condition)logical.s();
                Condition[] rightConditions = new Condition[] { right };

                Normalize(columns, tables, leftConditions, joinKind, clauses, context, rewriteContext);
                Normalize(columns, tables, rightConditions, joinKind, clauses, context, rewriteContext);

                // Recombines the two sides. A side reduced to null is dropped, and if both are
                // null the result is null. A new LogicalExpression keeping logical.F() is built
                // only when a side really changed.
                if (leftConditions[0] != null && rightConditions[0] == null)
                {
                    conditions[0] = leftConditions[0];
                }
                else if (rightConditions[0] != null && leftConditions[0] == null)
                {
                    conditions[0] = rightConditions[0];
                }
                else if (leftConditions[0] == null)
                {
                    conditions[0] = null;
                }
                else if ((object)leftConditions[0] != (object)left || (object)rightConditions[0] != (object)right)
                {
                    conditions[0] = new LogicalExpression(leftConditions[0], logical.F(), rightConditions[0]);
                }
            }
            else if (condition is NotNode && joinKind == JoinKind.LeftSemi)
            {
                SchemaNode operand = ((NotNode)condition).A();
                if (operand is Condition)
                {
                    Condition[] operandConditions = new Condition[] { (Condition)operand };
                    Normalize(columns, tables, operandConditions, JoinKind.LeftAnti, clauses, context, rewriteContext);
                    if ((object)operandConditions[0] != (object)operand)
                    {
                        conditions[0] = operandConditions[0];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Visitor that gives each NamedExpression with no owner the table last passed to Bind. Columns
    /// that already have an owner, and every other node type, are left as they are.
    /// </summary>
    internal sealed class ColumnAliasRewriter : ExpressionVisitor
    {
        private global::TableRef table;

        public ExpressionVisitor Bind(global::TableRef table)
        {
            this.table = table;
            return this;
        }

        public bool Matches(SchemaNode node, SchemaNode parent)
        {
            bool result = node is NamedExpression && ((NamedExpression)node).GetOwner() == null;
            return result;
        }

        public SchemaNode Rewrite(SchemaNode node, SchemaNode parent)
        {
            NamedExpression expression = (NamedExpression)node;
            SchemaNode result;
            // For a delimited expression, its GetAlias value is passed on as the name. Otherwise
            // no name is given to the builder.
            if (expression.IsDelimited())
            {
                result = new ColumnBuilder().WithColumn(expression).WithTable(table).WithName(expression.GetAlias()).Build();
            }
            else
            {
                result = new ColumnBuilder().WithColumn(expression).WithTable(table).Build();
            }
            return result;
        }
    }

    /// <summary>
    /// For plain selects, runs ReferenceRewriter over the statement. An exception is added to
    /// Errors, and the node stays in whatever state the visitor left it.
    /// </summary>
    internal sealed class StatementValidator : RewriteRule
    {
        public StatementValidator(QueryContext context, ItemList<Exception> errors)
            : base(RewriteKind.ValidateReferences, context, errors)
        {
        }

        public override void Apply(DbObject node, RewriteContext rewriteContext)
        {
            try
            {
                ReferenceRewriter rewriter = new ReferenceRewriter();
                rewriter.Visit(new SqlStatement(node));
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex);
            }
        }

        protected internal override bool Matches(DbObject node)
        {
            bool result = RewriteRule.IsPlainSelect(node);
            return result;
        }
    }

    /// <summary>
    /// Per-reference policy for SqlHelpers.CollectQueriesWith. ApplyOperator rebuilds a reference
    /// according to its OperatorKind, and CanSimplify and CanSkip decide how to treat it. When
    /// skipUnregisteredNames is true, a subquery whose v() FunctionRegistry3.W rejects is skipped
    /// and never simplified.
    /// </summary>
    internal sealed class ComparisonRewritePolicy : IQueryRewriter
    {
        private bool skipUnregisteredNames = false;

        public ComparisonRewritePolicy(bool skipUnregisteredNames)
        {
            this.skipUnregisteredNames = skipUnregisteredNames;
        }

        /// <summary>
        /// Table and View build the same reference, and Procedure also carries i(). Any kind not
        /// listed falls to the last branch, which keeps only M() and v().
        /// </summary>
        public global::TableRef ApplyOperator(global::TableRef table, OperatorKind kind)
        {
            global::TableRef result;
            if (kind == OperatorKind.Table)
            {
                result = global::TableRef.j(table.j(), table.L(), table.M()).B(table.v()).v();
            }
            else if (kind == OperatorKind.Subquery)
            {
                result = global::TableRef.s(table.o()).j(table.v()).N();
            }
            else if (kind == OperatorKind.Function)
            {
                result = global::TableRef.G(table.k()).t(table.v()).N();
            }
            else if (kind == OperatorKind.View)
            {
                result = global::TableRef.j(table.j(), table.L(), table.M()).B(table.v()).v();
            }
            else if (kind == OperatorKind.Procedure)
            {
                result = global::TableRef.j(table.j(), table.L(), table.M()).F(table.i()).B(table.v()).v();
            }
            else
            {
                result = global::TableRef.P(table.M()).B(table.v()).v();
            }
            return result;
        }

        /// <summary>
        /// Returns false for Values, for a subquery that CanSkip would skip, and when wj() is false
        /// or wd() is true. Otherwise it returns true.
        /// </summary>
        public bool CanSimplify(global::TableRef table, OperatorKind kind)
        {
            bool result;
            if (kind == OperatorKind.Subquery && skipUnregisteredNames && IsUnregistered(table.v()))
            {
                result = false;
            }
            else if (kind == OperatorKind.Values)
            {
                result = false;
            }
            else if (!table.wj() || table.wd())
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns true only for a Subquery whose name FunctionRegistry3.W rejects, and only while
        /// skipUnregisteredNames is set.
        /// </summary>
        public bool CanSkip(global::TableRef table, OperatorKind kind)
        {
            bool result;
            if (kind == OperatorKind.Subquery && skipUnregisteredNames && IsUnregistered(table.v()))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        private static bool IsUnregistered(string name)
        {
            bool result = !FunctionRegistry3.W(name);
            return result;
        }
    }

    /// <summary>
    /// For plain selects, runs CaseRewriter over the statement under RewriteCase. An exception is
    /// added to Errors.
    /// </summary>
    internal sealed class TypeStatementChecker : RewriteRule
    {
        public TypeStatementChecker(QueryContext context, ItemList<Exception> errors)
            : base(RewriteKind.RewriteCase, context, errors)
        {
        }

        public override void Apply(DbObject node, RewriteContext rewriteContext)
        {
            try
            {
                CaseRewriter rewriter = new CaseRewriter();
                rewriter.Visit(new SqlStatement(node));
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex);
            }
        }

        protected internal override bool Matches(DbObject node)
        {
            bool result = RewriteRule.IsPlainSelect(node);
            return result;
        }
    }

    /// <summary>
    /// Builds a chain of three RewriteSteps and runs it on the select. Unlike the other rules here,
    /// it does not catch exceptions from Run.
    /// </summary>
    internal sealed class VisitorPipeline : RewriteRule
    {
        public VisitorPipeline(RewriteKind kind, QueryContext context, ItemList<Exception> errors)
            : base(kind, context, errors)
        {
        }

        public override void Apply(DbObject node, RewriteContext rewriteContext)
        {
            // Built from the end: QTi has no next step, QTX wraps QTi, and SubqueryFlattener wraps
            // QTX. Run is called on the SubqueryFlattener.
            RewriteStep step = new QTi(null, this.Errors);
            step = new QTX(step, this.Errors);
            step = new SubqueryFlattener(step, this.Errors);
            step.Run((CompositeNode)node, this.Context, rewriteContext);
        }

        protected internal override bool Matches(DbObject node)
        {
            bool result = RewriteRule.IsPlainSelect(node);
            return result;
        }
    }

    internal sealed class SubqueryFlattener : RewriteStep
    {
        /// <summary>
        /// One static policy with skipUnregisteredNames true, shared by every SubqueryFlattener.
        /// </summary>
        private static IQueryRewriter rewritePolicy = new ComparisonRewritePolicy(true);

        public SubqueryFlattener(RewriteStep next, ItemList<Exception> errors)
            : base(next, errors)
        {
        }

        /// <summary>
        /// For each select that has an identifier table, collects its tables under rewritePolicy.
        /// It then builds one ExpressionReplacer over those tables and the select's columns, and
        /// flattens the select with it.
        /// </summary>
        public override void Process(DbObject node, QueryContext context, RewriteContext rewriteContext)
        {
            if (!(node is CompositeNode))
            {
                return;
            }
            if (node is BinaryOperatorNode)
            {
                Process(((BinaryOperatorNode)node).A(), context, rewriteContext);
                Process(((BinaryOperatorNode)node).G(), context, rewriteContext);
            }
            else
            {
                SelectNode select = (SelectNode)node;
                RewriteScope scope = new RewriteScope(this, this.Errors, context, rewriteContext);
                scope.Y(select);

                if (select.GetIdentifier() != null)
                {
                    NodeList<global::TableRef> tables = SqlHelpers.CollectQueriesWith((DbObject)select, rewritePolicy);
                    ExpressionReplacer replacer = new ExpressionReplacer(tables, select.GetDefinitionColumns(), this, context);
                    Flatten(select, replacer, context);
                }
            }
        }

        /// <summary>
        /// Rewrites, in order, the select's columns, each join binding's table and condition, the
        /// relation, q(), the group items and the order items. The same replacer is used
        /// throughout, with its context switched before the last three.
        /// </summary>
        private void Flatten(SelectNode select, ExpressionReplacer replacer, QueryContext context)
        {
            NodeList<NamedReference> columns = select.GetDefinitionColumns();
            NodeList<NamedReference> rewrittenColumns = new NodeList<NamedReference>();
            for (int i = 0; i < columns.j(); i++)
            {
                NamedReference column = columns.N(i);
                // Neither a subquery column nor the subquery behind it is rewritten through
                // replacer. The subquery, reached through the parent ColumnReference, is flattened
                // recursively when it has an identifier, and the column is kept as it is.
                if (column is ExistsPredicate)
                {
                    ColumnReference reference = (ColumnReference)column.GetParentNode();
                    CompositeNode subquery = reference.i();
                    if (subquery.GetIdentifier() != null)
                    {
                        Flatten((SelectNode)subquery, replacer, context);
                    }
                    rewrittenColumns.Add(column);
                }
                else
                {
                    NamedReference rewritten = (NamedReference)ExpressionRewriter.E((SchemaNode)column, (SchemaNode)null, (ExpressionVisitor)replacer);
                    rewrittenColumns.Add(rewritten);
                }
            }
            select.ApplyColumns(rewrittenColumns);

            global::TableRef source = select.GetIdentifier();
            Binding binding = source.q();
            // Follows the binding chain from source.q() and then from each joined table's q().
            // Every binding is checked for a derived table and for a join condition to rewrite.
            while (binding != null)
            {
                Condition joinCondition = binding.Y();
                global::TableRef joined = binding.E();
                if (joined.ww())
                {
                    // When joined.ww() is true, joined.o() is wrapped in a fresh SelectNode with
                    // no columns and processed with its own RewriteContext. A failure there is
                    // recorded in Errors, and the loop goes on.
                    SelectNode derived = new SelectNode((ConnectionString)null);
                    derived.ApplyColumns(new NodeList<NamedReference>());
                    derived.SetIdentifier(joined.o());
                    try
                    {
                        Process(derived, context, RewriteContext.B((DbObject)derived));
                    }
                    catch (Exception ex)
                    {
                        Errors.Add(ex);
                    }
                    // If processing replaced the wrapped identifier, joined is rebuilt around the
                    // new one. The first two arguments are null, several parts are cleared, and
                    // its q() is kept so the chain continues.
                    if ((object)joined.o() != (object)derived.GetIdentifier())
                    {
                        joined = global::TableRef.j((string)null, (string)null, joined.M()).B(joined.v()).P(
                            joined.q()).j(derived.GetIdentifier()).u(null).F(null).o(null).L(null).v();
                    }
                }
                // A changed joined table replaces its binding in source. binding is then pointed
                // at the replacement, so the condition rewrite below targets the live binding and
                // not the stale one.
                if ((object)joined != (object)binding.E())
                {
                    Binding replacement = new Binding(binding.r(), joined, binding.Y(), binding.P(), binding.D());
                    source = ExpressionRewriter.W(source, binding, replacement);
                    binding = replacement;
                }
                // The condition is rewritten from the original joinCondition and stored only when
                // its reference changed.
                Condition rewrittenCondition = (Condition)ExpressionRewriter.E((SchemaNode)joinCondition, (SchemaNode)null, (ExpressionVisitor)replacer);
                if ((object)joinCondition != (object)rewrittenCondition)
                {
                    source = ExpressionRewriter.W(source, binding, new Binding(binding.r(), binding.E(), rewrittenCondition, binding.P(), binding.D()));
                }
                // Read from joined, which after a rebuild is the new table, so the chain is
                // followed through any replacement.
                binding = joined.q();
            }
            select.SetIdentifier(source);

            if (select.GetRelation() != null)
            {
                select.AddRelation((Condition)ExpressionRewriter.E((SchemaNode)select.GetRelation(), (SchemaNode)null, (ExpressionVisitor)replacer));
            }
            // q() is rewritten under the Having context and stored through by().
            if (select.q() != null)
            {
                select.by((Condition)ExpressionRewriter.E((SchemaNode)select.q(), (SchemaNode)null, (ExpressionVisitor)replacer.WithContext(BindingContext.Having)));
            }

            // Group items are rewritten under the GroupBy context and replaced in place where
            // changed. The list is then stored together with select.wK().
            NodeList<SchemaNode> groupBy = select.wV();
            for (int i = 0; i < groupBy.j(); i++)
            {
                SchemaNode item = groupBy.N(i);
                SchemaNode rewritten = ExpressionRewriter.E(item, (SchemaNode)null, (ExpressionVisitor)replacer.WithContext(BindingContext.GroupBy));
                if (rewritten != item)
                {
                    groupBy.N(i, rewritten);
                }
            }
            select.E(groupBy, select.wK());

            // Order items are rewritten under the OrderBy context. A changed item is rebuilt with
            // its other three parts copied.
            NodeList<OrderItem> orderBy = select.RH();
            for (int i = 0; i < orderBy.j(); i++)
            {
                OrderItem item = orderBy.N(i);
                SchemaNode rewritten = ExpressionRewriter.E(item.C(), (SchemaNode)null, (ExpressionVisitor)replacer.WithContext(BindingContext.OrderBy));
                if (rewritten != item.C())
                {
                    orderBy.N(i, new OrderItem(rewritten, item.u(), item.G(), item.D()));
                }
            }
            select.bU(orderBy);
        }

        /// <summary>
        /// Visitor that moves owned column references onto the matching table from the tables
        /// collected for the select. It also flattens each subquery operand it meets, in place.
        /// </summary>
        internal sealed class ExpressionReplacer : ExpressionVisitor
        {
            private readonly NodeList<global::TableRef> tables;

            private readonly NodeList<NamedReference> columns;

            private SubqueryFlattener flattener;

            private QueryContext context;

            /// <summary>
            /// Starts at None. WithContext changes it on this shared instance and returns the same
            /// object, and nothing resets it, so the context in force is whichever was set last.
            /// </summary>
            private BindingContext bindingContext = BindingContext.None;

            public ExpressionReplacer(NodeList<global::TableRef> tables, NodeList<NamedReference> columns, SubqueryFlattener flattener, QueryContext context)
            {
                this.tables = tables;
                this.columns = columns;
                this.flattener = flattener;
                this.context = context;
            }

            public ExpressionReplacer WithContext(BindingContext bindingContext)
            {
                this.bindingContext = bindingContext;
                ExpressionReplacer result = this;
                return result;
            }

            /// <summary>
            /// Accepts every ColumnOperand. A NamedExpression is considered only when it has an
            /// owner and that owner has neither L() nor j() set.
            /// </summary>
            public bool Matches(SchemaNode node, SchemaNode parent)
            {
                if (node is ColumnOperand)
                {
                    return true;
                }
                if (!(node is NamedExpression) || ((NamedExpression)node).GetOwner() == null)
                {
                    return false;
                }
                global::TableRef ownerTable = ((NamedExpression)node).GetOwner();
                if (ownerTable.L() != null || ownerTable.j() != null)
                {
                    return false;
                }
                // Outside the OrderBy, GroupBy and Having contexts, a qualifying NamedExpression
                // is accepted at once.
                if (this.bindingContext != BindingContext.OrderBy && this.bindingContext != BindingContext.GroupBy && this.bindingContext != BindingContext.Having)
                {
                    return true;
                }
                bool found = false;
                NamedExpression expression = (NamedExpression)node;
                NodeEnumerator<NamedReference> enumerator = this.columns.N();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        NamedReference column = enumerator.Current;
                        if (column.IsDelimited() && StringHelper.nk(column.GetAlias(), expression.GetName()) && expression.GetOwner() == null)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                if (found)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// For a ColumnOperand, flattens the subquery from x() with this same replacer, using
            /// the outer select's tables, and returns the node itself. For a NamedExpression, binds
            /// it to the first collected table whose v() matches its owner's v().
            /// </summary>
            public SchemaNode Rewrite(SchemaNode node, SchemaNode parent)
            {
                SchemaNode result;
                if (node is ColumnOperand)
                {
                    // Flatten switches this replacer's context, and that context stays in force
                    // after the call returns.
                    this.flattener.Flatten((SelectNode)((ColumnOperand)node).x(), this, context);
                    result = node;
                }
                else
                {
                    NamedExpression expression = (NamedExpression)node;
                    global::TableRef match = null;
                    NodeEnumerator<global::TableRef> enumerator = this.tables.N();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            global::TableRef table = enumerator.Current;
                            // Example: an owner whose v() is "o", checked against tables whose v()
                            // values are "c" and "o", matches the second table. Without a match,
                            // the expression is returned unchanged.
                            if (StringHelper.nk(expression.GetOwner().v(), table.v()))
                            {
                                match = table;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                    if (match == null)
                    {
                        result = expression;
                    }
                    else
                    {
                        if (expression.IsDelimited())
                        {
                            result = new ColumnBuilder().WithColumn(expression).WithTable(match).WithName(expression.GetAlias()).Build();
                        }
                        else
                        {
                            result = new ColumnBuilder().WithColumn(expression).WithTable(match).Build();
                        }
                    }
                }
                return result;
            }
        }
    }

    internal sealed class AggregateMinMaxRewriter : RewriteRule
    {
        /// <summary>
        /// Null when connection.UU() throws. Matches then returns false for every node.
        /// </summary>
        private IDispatcher dispatcher = null;

        public AggregateMinMaxRewriter(RewriteKind kind, ConnectionContext connection, QueryContext context, ItemList<Exception> errors)
            : base(kind, context, errors)
        {
            try
            {
                dispatcher = connection.UU();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works on a clone so a rejected rewrite leaves the node alone. Columns, order items and
        /// the q() clause are copied back only when the dispatcher's result np() equals Success.
        /// Any exception is added to Errors.
        /// </summary>
        public override void Apply(DbObject node, RewriteContext rewriteContext)
        {
            try
            {
                if (!(node is SelectNode))
                {
                    return;
                }
                if (HasUnsupportedClauses((SelectNode)node))
                {
                    return;
                }
                SelectNode copy = (SelectNode)node.Clone();
                ItemList<RoutineReference> aggregates = CollectAggregates(copy.GetIdentifier(), copy.GetDefinitionColumns());
                if (aggregates != null && !aggregates.D())
                {
                    ApplyOrdering(copy, aggregates);
                    EngineResult result = dispatcher.Qe(new StatementInfo(new SqlStatement((DbObject)copy), 1));
                    if (result.np() == ResultCode.Success)
                    {
                        node.ApplyColumns(copy.GetDefinitionColumns());
                        ((SelectNode)node).bU(copy.RH());
                        ((SelectNode)node).C(((CompositeNode)copy).q());
                    }
                }
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex);
            }
        }

        protected internal override bool Matches(DbObject node)
        {
            bool result;
            // Only the MaxAggregate and MinAggregate kinds apply, and only while a dispatcher
            // exists.
            if ((this.Kind != RewriteKind.MaxAggregate && this.Kind != RewriteKind.MinAggregate) || dispatcher == null)
            {
                return false;
            }
            result = RewriteRule.IsPlainSelect(node);
            return result;
        }

        /// <summary>
        /// Orders by each aggregate's first argument, descending for MaxAggregate and ascending
        /// otherwise. The aggregate column is replaced by that bare argument, and C is given the
        /// integer literal 1. Example: MAX(x) with the delimited alias m becomes column x carrying
        /// alias m, ordered by x descending.
        /// </summary>
        private void ApplyOrdering(SelectNode select, ItemList<RoutineReference> aggregates)
        {
            NodeList<OrderItem> orderBy = new NodeList<OrderItem>();
            ItemEnumerator<RoutineReference> enumerator = aggregates.M();
            try
            {
                while (enumerator.MoveNext())
                {
                    RoutineReference aggregate = enumerator.Current;
                    NamedExpression argument = (NamedExpression)aggregate.GetArguments().N(0);
                    SortDirection direction = this.Kind == RewriteKind.MaxAggregate ? SortDirection.Descending : SortDirection.Ascending;
                    orderBy.Add(new OrderItem(argument, direction, false, false));
                    // When the aggregate is not found among the columns, only the ordering is
                    // added for it.
                    int index = select.GetDefinitionColumns().IndexOf(aggregate);
                    if (index != -1)
                    {
                        if (aggregate.IsDelimited())
                        {
                            argument = new NamedExpression(argument.GetOwner(), argument.GetName(), aggregate.GetAlias(), argument.GetReferencedNode(), true, argument.GetAlias2());
                        }
                        select.GetDefinitionColumns().N(index, (NamedReference)argument);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            select.bU(orderBy);
            select.C(new LiteralExpression(new LiteralValue(LiteralKind.Integer, "1")));
        }

        /// <summary>
        /// Returns false only when every listed condition holds. Among them are at most one entry
        /// from CollectNames and SqlHelpers.IsPlainSelect being true for the identifier table. Any
        /// other shape makes Apply leave the node untouched.
        /// </summary>
        private static bool HasUnsupportedClauses(SelectNode select)
        {
            NodeList<SchemaNode> groupBy = select.wV();
            bool result;
            if ((groupBy == null || groupBy.G())
                && (((DbObject)select).GetDependencies() == null || ((DbObject)select).GetDependencies().G())
                && select.q() == null
                && (select.RH() == null || select.RH().G())
                && ((CompositeNode)select).q() == null
                && select.j() == null
                && !select.M()
                && SqlHelpers.IsPlainSelect(select.GetIdentifier())
                && (select.CollectNames() == null || select.CollectNames().j() <= 1)
                && (select.wT() == null || !(select.wT().j() > 0)))
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Accepts only ConstNode columns and RoutineReference columns whose name matches the
        /// kind's function, whose first argument is a NamedExpression and whose column is not
        /// hidden. Any other column, or any failed check, makes the whole result null.
        /// </summary>
        private ItemList<RoutineReference> CollectAggregates(global::TableRef source, NodeList<NamedReference> columns)
        {
            ItemList<RoutineReference> aggregates = new ItemList<RoutineReference>();
            NodeEnumerator<NamedReference> enumerator = columns.N();
            try
            {
                while (enumerator.MoveNext())
                {
                    NamedReference column = enumerator.Current;
                    if (column is RoutineReference)
                    {
                        RoutineReference aggregate = (RoutineReference)column;
                        NodeList<SchemaNode> arguments = aggregate.GetArguments();
                        // The expected function name follows the kind: MAX for MaxAggregate, and
                        // MIN otherwise.
                        string functionName = this.Kind == RewriteKind.MaxAggregate ? "MAX" : "MIN";

                        if (!global::StringUtil.F(functionName, ((NamedReference)aggregate).GetName()) || arguments.G() || !(arguments.N(0) is NamedExpression)
                            || aggregate.GetName() != null)
                        {
                            return null;
                        }
                        NamedExpression argument = (NamedExpression)arguments.N(0);
                        global::TableRef table = argument.GetOwner();
                        // An argument with no owner is looked up against the select's identifier
                        // table.
                        if (table == null)
                        {
                            table = source;
                        }
                        if (!IsHiddenColumn(table, argument.GetName()))
                        {
                            // A second aggregate could come from another row, so only one is rewritten.
                            if (!aggregates.D())
                            {
                                return null;
                            }
                            aggregates.Add(aggregate);
                            continue;
                        }
                        return null;
                    }
                    else if (!(column is ConstNode))
                    {
                        return null;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return aggregates;
        }

        /// <summary>
        /// Looks up the table's descriptors, and the first descriptor whose native type name
        /// matches the given name decides the result through IsHidden. No match, an empty or null
        /// array, or an exception returns true, which makes CollectAggregates reject the column.
        /// </summary>
        private bool IsHiddenColumn(global::TableRef table, string name)
        {
            try
            {
                ColumnDescriptor[] descriptors = this.Context.Kl(table.j(), table.L(), table.M());
                if (descriptors != null && descriptors.Length > 0)
                {
                    for (int i = 0; i < descriptors.Length; i++)
                    {
                        ColumnDescriptor descriptor = descriptors[i];
                        if (StringHelper.nk(name, descriptor.GetNativeTypeName()))
                        {
                            bool result = descriptor.IsHidden();
                            return result;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;
        }
    }

    /// <summary>
    /// For plain selects, runs MetaColumnVisitor with this rule's context over the statement. An
    /// exception is added to Errors.
    /// </summary>
    internal sealed class ResultSetValidator : RewriteRule
    {
        public ResultSetValidator(QueryContext context, ItemList<Exception> errors)
            : base(RewriteKind.ValidateResultSet, context, errors)
        {
        }

        public override void Apply(DbObject node, RewriteContext rewriteContext)
        {
            try
            {
                MetaColumnVisitor visitor = new MetaColumnVisitor(this.Context);
                visitor.Visit(new SqlStatement(node));
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex);
            }
        }

        protected internal override bool Matches(DbObject node)
        {
            bool result = RewriteRule.IsPlainSelect(node);
            return result;
        }
    }

    /// <summary>
    /// Gives a generated name to each select column that has no alias and is a ConstNode,
    /// ExprWrapper, BinaryPredicate or ExistsPredicate. The columns are replaced as one rebuilt
    /// list that keeps their order.
    /// </summary>
    internal class UnnamedColumnNamer : RewriteStep
    {
        /// <summary>
        /// Starts at 0 and is never reset. Names therefore keep counting across both sides of a
        /// binary node and across later calls on the same instance.
        /// </summary>
        private int counter = 0;

        public UnnamedColumnNamer(RewriteStep next, ItemList<Exception> errors)
            : base(next, errors)
        {
        }

        public override void Process(DbObject node, QueryContext context, RewriteContext rewriteContext)
        {
            if (node is CompositeNode)
            {
                if (node is BinaryOperatorNode)
                {
                    Process(((BinaryOperatorNode)node).A(), context, rewriteContext);
                    Process(((BinaryOperatorNode)node).G(), context, rewriteContext);
                }
                else
                {
                    SelectNode select = (SelectNode)node;
                    RewriteScope scope = new RewriteScope(this, this.Errors, context, rewriteContext);
                    scope.Y(node);
                    NodeList<NamedReference> columns = select.GetDefinitionColumns();
                    if (columns.j() > 0)
                    {
                        NodeList<NamedReference> namedColumns = new NodeList<NamedReference>();
                        for (int i = 0; i < columns.j(); i++)
                        {
                            NamedReference column = columns.N(i);
                            if (column is ConstNode)
                            {
                                string name = null;
                                if (null == column.GetAlias())
                                {
                                    ColumnNameResolver resolver = new ColumnNameResolver();
                                    // When ColumnNameResolver.bg accepts the column, the name
                                    // comes from StringUtil.h applied to the literal's q() text.
                                    // That path uses no counter value.
                                    if (resolver.bg(column))
                                    {
                                        LiteralExpression literal = (LiteralExpression)column.GetParentNode();
                                        string text = literal.q();
                                        name = global::StringUtil.h(text, 2);
                                    }
                                    else
                                    {
                                        name = this.NextColumnName();
                                    }
                                    ConstNode constant = (ConstNode)column;
                                    column = new ConstNode(name, (LiteralExpression)constant.GetParentNode());
                                }
                            }
                            else if (column is ExprWrapper)
                            {
                                if (null == column.GetAlias())
                                {
                                    string name = this.NextColumnName();
                                    ExprWrapper wrapper = (ExprWrapper)column;
                                    column = new ExprWrapper(name, (ColumnPair)wrapper.GetParentNode());
                                }
                            }
                            else if (column is BinaryPredicate)
                            {
                                if (null == column.GetAlias())
                                {
                                    string name = this.NextColumnName();
                                    BinaryPredicate predicate = (BinaryPredicate)column;
                                    // The generated name goes in as the second constructor
                                    // argument, and the predicate's other parts are carried
                                    // across.
                                    column = new BinaryPredicate(predicate.GetName(), name, predicate.GetLeft(), predicate.GetAlias(),
                                        predicate.GetQualifiedName());
                                }
                            }
                            else if (column is ExistsPredicate && null == column.GetAlias())
                            {
                                string name = this.NextColumnName();
                                ExistsPredicate exists = (ExistsPredicate)column;
                                column = new ExistsPredicate(name, (ColumnReference)exists.GetParentNode());
                            }
                            // Columns that were changed and columns that were not both go into the
                            // new list at their original position.
                            namedColumns.Add(column);
                        }
                        select.ApplyColumns(namedColumns);
                    }
                }
            }
        }

        /// <summary>
        /// Returns "Column" followed by the current counter and then increments it, giving Column0,
        /// Column1 and so on.
        /// </summary>
        private string NextColumnName()
        {
            string prefix = "Column";
            int index = counter;
            counter = index + 1;
            return prefix + index;
        }
    }

    /// <summary>
    /// For plain selects, runs PatternBinder over the statement under BindPatterns. An exception is
    /// added to Errors.
    /// </summary>
    internal sealed class QueryEngineRunner : RewriteRule
    {
        private readonly ConnectionContext connection;

        public QueryEngineRunner(QueryContext context, ConnectionContext connection, ItemList<Exception> errors)
            : base(RewriteKind.BindPatterns, context, errors)
        {
            this.connection = connection;
        }

        protected internal override bool Matches(DbObject node)
        {
            bool result = RewriteRule.IsPlainSelect(node);
            return result;
        }

        public override void Apply(DbObject node, RewriteContext rewriteContext)
        {
            try
            {
                // Case-sensitive only when a connection exists and StringHelper.nk matches
                // "CaseSensitive" against its ym("QueryEngineMode") value. Otherwise it is false.
                bool caseSensitive = this.connection != null && StringHelper.nk("CaseSensitive", this.connection.ym("QueryEngineMode"));
                PatternBinder binder = new PatternBinder(this.Context, caseSensitive, rewriteContext);
                binder.Visit(new SqlStatement(node));
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex);
            }
        }
    }

    /// <summary>
    /// For plain selects, runs ColumnRewriter over the statement under RewriteColumns. An exception
    /// is added to Errors.
    /// </summary>
    internal sealed class PlanValidator : RewriteRule
    {
        public PlanValidator(QueryContext context, ItemList<Exception> errors)
            : base(RewriteKind.RewriteColumns, context, errors)
        {
        }

        public override void Apply(DbObject node, RewriteContext rewriteContext)
        {
            try
            {
                ColumnRewriter rewriter = new ColumnRewriter();
                rewriter.Visit(new SqlStatement(node));
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex);
            }
        }

        protected internal override bool Matches(DbObject node)
        {
            bool result = RewriteRule.IsPlainSelect(node);
            return result;
        }
    }
}
