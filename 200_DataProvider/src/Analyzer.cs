/*
 * Rewrites parsed SQL statement trees in separate passes, each a QueryRewriterBase subclass that
 * acts only in certain rewrite phases. The passes do the following: replace select-list function
 * calls that the node factory cannot evaluate with the columns they use; supply a placeholder
 * column when a select list holds only constants or nothing; expand ORDER BY references to
 * select-list aliases; turn unnamed literals into numbered parameters; and fold computable
 * expressions and subquery predicates into literals. Three of the passes also check savedStates,
 * so they touch only the outermost statement's columns or ordering. ParameterAssigner instead
 * works at any depth and registers each new parameter on every enclosing statement.
 * ConstantEvaluator executes a subquery predicate unless EvaluabilityChecker, a QueryTranslator,
 * reports that its plan cannot be completed. That checker records the plain tables it accepts and
 * rejects columns qualified by any table it has not recorded.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Replaces each select-list function call that cannot be evaluated against the source table
    /// with the columns its arguments use, optionally dropping repeated columns. It then reruns
    /// ORDER BY and annotations through a reference rewriter when a removed item had an alias.
    /// </summary>
    internal sealed class SubqueryFlattener : QueryRewriterBase
    {
        private INodeFactory factory;
        private ParsedStatement statement;
        private QualifiedName sourceTable;
        /// <summary>
        /// Shared state between RewriteList and CopyMatching: RewriteList primes it with Remember
        /// before each duplicate check, and the comparison then runs against that remembered node.
        /// </summary>
        private readonly RowKeyComparer<SqlNode> comparer = new RowKeyComparer<SqlNode>();
        /// <summary>
        /// Column and constant items of the statement's own select list, captured once at
        /// construction and handed to ExtractColumns as the targets for reference replacement.
        /// </summary>
        private ItemList2<SqlNode> columns;
        /// <summary>
        /// When false, every kept item and every extracted column is appended even if an equal
        /// column is already in the result.
        /// </summary>
        private readonly bool removeDuplicates;

        public SubqueryFlattener(INodeFactory factory, ParsedStatement statement, bool removeDuplicates)
        {
            this.factory = factory;
            this.statement = statement;
            // The source table is read once here; IsEvaluable asks the factory about each function
            // relative to it, so later changes to the statement's source are not seen.
            this.sourceTable = this.statement.GetNode().GetSourceTable();
            this.removeDuplicates = removeDuplicates;
            // Must follow the assignment of statement, since it reads that statement's columns.
            CollectColumns();
        }

        /// <summary>
        /// Defaults to removing duplicates.
        /// </summary>
        public SubqueryFlattener(INodeFactory factory, ParsedStatement statement)
            : this(factory, statement, true)
        {
        }

        /// <summary>
        /// Items of any other type, such as function calls, are left out, so the list holds only
        /// plain columns and wrapped constants in select-list order.
        /// </summary>
        private void CollectColumns()
        {
            columns = new ItemList2<SqlNode>();
            foreach (SqlNode column in this.statement.GetNode().GetColumns())
            {
                if (column is ColumnExpression)
                {
                    columns.Add(column);
                }
                else if (column is ConstantWrapper)
                {
                    columns.Add(column);
                }
            }
        }

        /// <summary>
        /// Decides recursively whether an expression can be computed as it stands. Columns,
        /// constants and literals always can; composite nodes can when every operand can; a
        /// function call can only when the node factory says so for the source table, and its
        /// arguments are not inspected. Any other type counts as evaluable. For a + f(b) with f
        /// rejected, the wrapper recurses into both sides and the false result for f makes the
        /// whole expression false.
        /// </summary>
        private bool IsEvaluable(Expression expression, INodeFactory nodeFactory)
        {
            if (expression is ColumnExpression)
            {
                return true;
            }
            else if (expression is ConstantWrapper)
            {
                return true;
            }
            else if (expression is ValueExpression)
            {
                return true;
            }
            // an expr `c1 binOpr c2`
            else if (expression is ExpressionWrapper)
            {
                ExpressionWrapper wrapper = (ExpressionWrapper) expression;
                BinaryExpression binary = (BinaryExpression) wrapper.GetExpression();
                return IsEvaluable(binary.GetLeft(), nodeFactory) && IsEvaluable(binary.GetRight(), nodeFactory);
            }
            else if (expression is BinaryPredicate)
            {
                BinaryPredicate predicate = (BinaryPredicate) expression;
                return IsEvaluable(predicate.GetLeft(), nodeFactory) && IsEvaluable(predicate.GetRight(), nodeFactory);
            }
            else if (expression is PredicateWrapper2)
            {
                PredicateWrapper2 wrapper = (PredicateWrapper2) expression;
                return IsEvaluable(wrapper.GetInner(), nodeFactory);
            }
            else if (expression is ComparePredicate)
            {
                return IsEvaluable(((ComparePredicate) expression).GetLeftOperand(), nodeFactory) && IsEvaluable(((ComparePredicate) expression).GetRightOperand(), nodeFactory);
            }
            else if (!(expression is FunctionCall))
            {
                return true;
            }
            else
            {
                FunctionCall function = (FunctionCall) expression;
                if (!nodeFactory.CanEvaluate(sourceTable, function))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Works only on the outermost select list during the Columns phase: either no state is
        /// saved or the binding on top of savedStates is a Statement. Any other list comes back
        /// unchanged. Each item that is kept stays in place; any other function call is swapped for
        /// the columns ExtractColumns finds inside it.
        /// </summary>
        protected override ItemList2<T> RewriteList<T>(ItemList2<T> items)
        {
            if (currentPhase != RewriteMode.Columns)
            {
                return items;
            }
            if (!(savedStates.IsEmpty() || savedStates.Peek().binder == RewriteMode.Statement))
            {
                return items;
            }
            ItemList2<T> result = new ItemList2<T>();
            // Records whether any item was replaced. When none was, the original list object is
            // returned, so duplicate removal takes effect only if at least one item was replaced,
            // even with removeDuplicates set.
            bool changed = false;
            ItemList2<SqlNode> matches = new ItemList2<SqlNode>();
            foreach (T item in items)
            {
                bool keep = false;
                // Non-function items are kept at once. A function call survives only if its name
                // is an aggregate or IsEvaluable accepts it, so for SELECT a, SUM(b), f(c) with f
                // unevaluable, only f(c) is broken up.
                if (!(item is FunctionCall))
                {
                    keep = true;
                }
                // Aggregates are kept by name alone, without asking the factory.
                if (!keep && item is FunctionCall && SqlTypeMapper.IsAggregateName(((SqlNode)(object)item).GetName()))
                {
                    keep = true;
                }
                if (!keep && IsEvaluable((Expression)(object)item, factory))
                {
                    keep = true;
                }
                if (keep)
                {
                    if (this.removeDuplicates)
                    {
                        // CopyMatching collects into matches the result entries the comparer
                        // equates with the remembered candidate, and the item is appended only
                        // when none are found. Matches is cleared first because it is reused for
                        // every item. Only ColumnExpression entries of result can ever match.
                        comparer.Remember((SqlNode)(object)item);
                        matches.Clear();
                        SqlTypeMapper.CopyMatching((ItemList2<SqlNode>)(object)result, matches, comparer);
                        if (0 == matches.GetCount())
                        {
                            result.Add(item);
                        }
                    }
                    else
                    {
                        result.Add(item);
                    }
                }
                else
                {
                    // The unevaluable call is dropped and its columns take its place, deduplicated
                    // the same way as kept items. For example, with removeDuplicates set, f(a, a)
                    // contributes a once when a is not already in the list.
                    ItemList2<SqlNode> extracted = ExtractColumns((Expression)(object)item, columns, factory);
                    foreach (SqlNode column in extracted)
                    {
                        if (this.removeDuplicates)
                        {
                            comparer.Remember(column);
                            matches.Clear();
                            SqlTypeMapper.CopyMatching((ItemList2<SqlNode>)(object)result, matches, comparer);
                            if (0 == matches.GetCount())
                            {
                                result.Add((T)(object)column);
                            }
                        }
                        else
                        {
                            result.Add((T)(object)column);
                        }
                    }
                    // The aliased item is no longer in the list, yet ORDER BY or annotations may
                    // name its alias. Each is run through a Reference-mode NodeRewriter over a
                    // throwaway derived table whose only column is the removed item, and the
                    // rewritten clause is written back onto the current statement.
                    if (item is SqlNode && ((SqlNode)(object)item).HasAlias())
                    {
                        SelectStatement select = (SelectStatement) this.currentNode;
                        if (select.GetOrderBy().GetCount() > 0)
                        {
                            NodeRewriter orderRewriter = new NodeRewriter(null, null, RewriteMode.Reference);
                            DerivedTable derived = new DerivedTable(null);
                            derived.SetSource(QualifiedName.Begin("").GetAlias());
                            ItemList2<SqlNode> derivedColumns = new ItemList2<SqlNode>();
                            derivedColumns.Add((SqlNode)(object)item);
                            derived.SetColumns(derivedColumns);
                            derived.SetOrderBy(select.GetOrderBy(), select.GetOrderOptions());
                            orderRewriter.Apply(derived, null);
                            ((DerivedTable) select).SetOrderBy(derived.GetOrderBy(), select.GetOrderOptions());
                        }
                        // Annotations go through the same throwaway derived-table procedure
                        // independently of ordering, so both can be rewritten for the same item.
                        if (select.GetAnnotations().GetCount() > 0)
                        {
                            NodeRewriter annotationRewriter = new NodeRewriter(null, null, RewriteMode.Reference);
                            DerivedTable derived = new DerivedTable(null);
                            derived.SetSource(QualifiedName.Begin("").GetAlias());
                            ItemList2<SqlNode> derivedColumns = new ItemList2<SqlNode>();
                            derivedColumns.Add((SqlNode)(object)item);
                            derived.SetColumns(derivedColumns);
                            derived.SetAnnotations(select.GetAnnotations());
                            annotationRewriter.Apply(derived, null);
                            select.SetAnnotations(derived.GetAnnotations());
                        }
                    }
                    changed = true;
                }
            }
            if (changed)
            {
                return result;
            }
            else
            {
                return items;
            }
        }

        /// <summary>
        /// Collects the evaluable leaves of an expression that cannot be evaluated whole, in
        /// left-to-right order. An evaluable node is returned alone; a function call contributes
        /// the leaves of each argument; binary expressions and predicates contribute both operands.
        /// Leaves beneath operators pass through QueryNormalizer.ReplaceReferences with the
        /// available columns, while leaves directly under a function call do not. Duplicates are
        /// kept for the caller to remove, and unhandled types yield an empty list.
        /// </summary>
        private ItemList2<SqlNode> ExtractColumns
            (Expression expression,
             ItemList2<SqlNode> available,
             INodeFactory nodeFactory)
        {
            ItemList2<SqlNode> result = new ItemList2<SqlNode>();
            if (expression is SqlNode && IsEvaluable(expression, nodeFactory))
            {
                result.Add((SqlNode) expression);
                return result;
            }
            else if (expression is FunctionCall)
            {
                // For g(x + f(y)) with f and g both unevaluable, the argument recurses into the
                // binary branch, which yields x and, through f, y. Each is then passed through
                // ReplaceReferences, and g contributes those two.
                FunctionCall function = (FunctionCall) expression;
                foreach (Expression argument in function.GetArguments())
                {
                    ItemList2<SqlNode> extracted = ExtractColumns(argument, available, nodeFactory);
                    foreach (SqlNode column in extracted)
                    {
                        result.Add(column);
                    }
                }
                return result;
            }
            else if (expression is ExpressionWrapper)
            {
                // The wrapper is unwrapped rather than returned, and its content is handled by the
                // checks below.
                expression = ((ExpressionWrapper) expression).GetExpression();
            }

            if (expression is BinaryExpression)
            {
                BinaryExpression binary = (BinaryExpression) expression;
                // Columns from both sides pass through ReplaceReferences.
                ItemList2<SqlNode> leftColumns = ExtractColumns(binary.GetLeft(), available, nodeFactory);
                foreach (SqlNode column in leftColumns)
                {
                    result.Add(QueryNormalizer.ReplaceReferences(column, available));
                }
                Expression right = binary.GetRight();
                ItemList2<SqlNode> rightColumns = ExtractColumns(right, available, nodeFactory);
                foreach (SqlNode column in rightColumns)
                {
                    result.Add(QueryNormalizer.ReplaceReferences(column, available));
                }
                return result;
            }
            else if (expression is ColumnExpression)
            {
                result.Add(QueryNormalizer.ReplaceReferences((SqlNode) ((ColumnExpression) expression), available));
                return result;
            }
            else if (expression is ComparePredicate)
            {
                ItemList2<SqlNode> extracted = ExtractColumns(((ComparePredicate) expression).GetLeftOperand(), available, nodeFactory);
                foreach (SqlNode column in extracted)
                {
                    result.Add(QueryNormalizer.ReplaceReferences(column, available));
                }
                extracted = ExtractColumns(((ComparePredicate) expression).GetRightOperand(), available, nodeFactory);
                foreach (SqlNode column in extracted)
                {
                    result.Add(QueryNormalizer.ReplaceReferences(column, available));
                }
                return result;
            }
            else if (expression is BinaryPredicate)
            {
                ItemList2<SqlNode> extracted = ExtractColumns(((BinaryPredicate) expression).GetLeft(), available, nodeFactory);
                foreach (SqlNode column in extracted)
                {
                    result.Add(QueryNormalizer.ReplaceReferences(column, available));
                }
                extracted = ExtractColumns(((BinaryPredicate) expression).GetRight(), available, nodeFactory);
                foreach (SqlNode column in extracted)
                {
                    result.Add(QueryNormalizer.ReplaceReferences(column, available));
                }
                return result;
            }
            else if (expression is PredicateWrapper2)
            {
                ItemList2<SqlNode> extracted = ExtractColumns(((PredicateWrapper2) expression).GetInner(), available, nodeFactory);
                foreach (SqlNode column in extracted)
                {
                    result.Add(QueryNormalizer.ReplaceReferences(column, available));
                }
                return result;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Equates the remembered node with a candidate. Both must be non-null, the candidate must
        /// be a ColumnExpression, and alias and name must match ignoring case. The tables must
        /// either both be absent or match by alias and name ignoring case. The result is 0 on a
        /// match and -1 otherwise, never positive. For example, column A of table t matches column
        /// a of table T when their aliases also match, but not a column a with no table.
        /// </summary>
        private sealed class RowKeyComparer<T> : IValidator<T> where T : SqlNode
        {
            /// <summary>
            /// Set by Remember and never cleared, so each comparison uses the node most recently
            /// remembered.
            /// </summary>
            private SqlNode remembered = null;

            public void Remember(SqlNode node)
            {
                remembered = node;
            }

            public int CompareKeys222222(T node)
            {
                if (node == null || null == remembered)
                {
                    return -1;
                }
                else if (!(node is ColumnExpression))
                {
                    return -1;
                }
                else if (!StringUtil.EqualsIgnoreCase(remembered.GetAlias(), node.GetAlias()))
                {
                    return -1;
                }
                else if (!StringUtil.EqualsIgnoreCase(remembered.GetName(), node.GetName()))
                {
                    return -1;
                }
                else if (remembered.GetTable() == null && node.GetTable() == null)
                {
                    return 0;
                }
                else if (remembered.GetTable() == null || node.GetTable() == null || !StringUtil.EqualsIgnoreCase(remembered.GetTable().GetAlias(), node.GetTable().GetAlias()) || !StringUtil.EqualsIgnoreCase(remembered.GetTable().GetName(), node.GetTable().GetName()))
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the outermost select list from ending up with only constants or with nothing.
    /// Constants are removed, and if nothing else remains, one placeholder is chosen: from the
    /// source table's indexes, from the first column of a derived source, or as the constant
    /// COLUMN0 with value 1.
    /// </summary>
    internal sealed class PlaceholderColumnRewriter : QueryRewriterBase
    {
        private IDatabase database;
        private ParsedStatement statement;
        /// <summary>
        /// Either flag being true keeps ConstantWrapper items in the list.
        /// </summary>
        private bool keepConstants = false;
        private bool allowConstants = false;

        protected override ItemList2<T> RewriteList<T>(ItemList2<T> items)
        {
            if (currentPhase != RewriteMode.Columns)
            {
                return items;
            }
            if (!(savedStates.IsEmpty() || savedStates.Peek().binder == RewriteMode.Statement))
            {
                return items;
            }

            ItemList2<T> result = new ItemList2<T>();
            bool hasConstant = false;
            foreach (T item in items)
            {
                if (item is ConstantWrapper && !this.keepConstants && !allowConstants)
                {
                    hasConstant = true;
                }
                else
                {
                    result.Add(item);
                }
            }

            // A list with no constants and at least one item is returned unchanged. If constants
            // were removed but other items remain, those are returned. Only an empty list or one
            // made entirely of constants reaches the placeholder logic, so SELECT a, 1 becomes
            // SELECT a while SELECT 1, 2 gets a placeholder.
            if (!(hasConstant || items.GetCount() == 0))
            {
                return items;
            }
            else if (result.GetCount() > 0)
            {
                return result;
            }
            else
            {
                QualifiedName table = statement.GetNode().GetSourceTable();

                // GetIndexes below needs the database, so without one the constant placeholder is
                // used.
                if (database == null)
                {
                    result.Add((T)(object)new ConstantWrapper("COLUMN0",
                                            new ValueExpression(LiteralKind.Number,
                                                    "1")));
                    return result;
                }

                // With no source table the constant COLUMN0 column is used.
                if (null == table)
                {
                    result.Add((T)(object)new ConstantWrapper("COLUMN0",
                                            new ValueExpression(LiteralKind.Number,
                                                    "1")));
                    return result;
                }
                if (table.IsPlain())
                {
                    // The indexes are scanned for the first entry whose AllowBatch is true, and
                    // its GetPassword value fills both name arguments of the new ColumnExpression.
                    // If none qualifies, the first index is used; with no indexes at all, the
                    // constant placeholder is used.
                    ConnectionSettings5[] indexes = database.GetIndexes(table.GetCatalog(), table.GetSchema(), table.GetName());
                    SqlNode column = null;
                    foreach (ConnectionSettings5 index in indexes)
                    {
                        if (index.AllowBatch())
                        {
                            column = new ColumnExpression(table,
                                        index.GetPassword(),
                                        index.GetPassword());
                            break;
                        }
                    }
                    if (column == null)
                    {
                        if (indexes.Length > 0)
                        {
                            column = new ColumnExpression(table, indexes[0].GetPassword(), indexes[0].GetPassword());
                        }
                        else
                        {
                            column = new ConstantWrapper("COLUMN0",
                                        new ValueExpression(LiteralKind.Number,
                                                "1"));
                        }
                    }
                    result.Add((T)(object)column);
                }
                else
                {
                    // For a derived source, the placeholder refers to the source's first column by
                    // that column's alias. If the source has no columns, result stays empty and an
                    // empty list is returned.
                    SelectStatement source = table.GetSource();
                    ItemList2<SqlNode> sourceColumns = source.GetColumns();
                    if (sourceColumns != null && sourceColumns.GetCount() > 0)
                    {
                        SqlNode first = sourceColumns.GetAt(0);
                        ColumnExpression reference = new ColumnExpression(table,
                                        first.GetAlias()
                                        );
                        result.Add((T)(object)reference);
                    }
                }

                return result;
            }
        }
    }

    /// <summary>
    /// In the outermost statement's ordering phase, expands unqualified column references that name
    /// a select-list alias into that alias's definition.
    /// </summary>
    internal sealed class ReferenceSubstitutor : QueryRewriterBase
    {
        /// <summary>
        /// Stays null when no item has an alias, which makes RewriteSelectItem return every node
        /// unchanged.
        /// </summary>
        private ItemList2<SqlNode> aliased;
        private readonly ItemList2<SqlNode> items;

        public ReferenceSubstitutor(ItemList2<SqlNode> items)
        {
            this.items = items;
            foreach (SqlNode item in this.items)
            {
                if (item.HasAlias())
                {
                    if (this.aliased == null)
                    {
                        this.aliased = new ItemList2<SqlNode>();
                    }

                    this.aliased.Add(item);
                }
            }
        }

        /// <summary>
        /// Only unqualified ColumnExpression nodes are candidates, and the first aliased item whose
        /// alias equals the column name, ignoring case, supplies the replacement. For SELECT price
        /// * qty AS total ... ORDER BY total, the ordering term becomes an expression built from
        /// that item. Column nodes, replaced or not, bypass the base rewriter; other nodes go to
        /// it.
        /// </summary>
        protected override SqlNode RewriteSelectItem(SqlNode node)
        {
            if (this.aliased == null)
            {
                return node;
            }

            if (!(savedStates.IsEmpty() || savedStates.Peek().binder == RewriteMode.Statement))
            {
                return node;
            }
            if (currentPhase != RewriteMode.Ordering)
            {
                return node;
            }

            if (node is ColumnExpression)
            {
                // Table-qualified references are never treated as alias references.
                if (node.GetTable() != null)
                {
                    return node;
                }

                SqlNode definition = null;
                foreach (SqlNode candidate in this.aliased)
                {
                    if (StringUtil.EqualsIgnoreCase(candidate.GetAlias(), node.GetName()))
                    {
                        definition = candidate;
                        break;
                    }
                }

                if (definition != null)
                {
                    node =
                        (SqlNode) new ExpressionBuilder().WithExpression(definition).Build();
                }

                return node;
            }

            return
                base.RewriteSelectItem(node);
        }
    }

    internal class ParameterAssigner : QueryRewriterBase
    {
        /// <summary>
        /// Holds -1 until the first parameter is made. Afterwards it holds the last number used and
        /// keeps counting for the life of this instance, across every statement it visits.
        /// </summary>
        private int parameterIndex = -1;

        /// <summary>
        /// Named literals, and expression types other than ValueExpression and ExpressionGroup, are
        /// left to the base rewriter.
        /// </summary>
        protected override Expression RewriteValueExpression(Expression expression)
        {
            if (currentPhase != RewriteMode.Condition && currentPhase != RewriteMode.Columns)
            {
                return base.RewriteValueExpression(expression);
            }
            else
            {
                if (expression is ValueExpression)
                {
                    ValueExpression value = (ValueExpression) expression;
                    if (!value.HasName())
                    {
                        int index = 0;
                        if (parameterIndex != -1)
                        {
                            parameterIndex++;
                            index = parameterIndex;
                        }
                        else
                        {
                            // On the first unnamed literal, numbering continues after the
                            // parameters the current node already holds; for example, two existing
                            // parameters make the new one "@3". After that, the field counter
                            // continues from it.
                            index = currentNode.GetParameters().GetCount() + 1;
                            parameterIndex = index;
                        }

                        // The new parameter carries the literal's value under the generated name
                        // and is returned in place of the literal.
                        string name = "@" + index;
                        var parameter = new ValueExpression(name, value.GetValue());
                        currentNode.GetParameters().Add(parameter);

                        // Walks the saved bindings from index depth-1 down to 0 and adds the same
                        // parameter object to each owner that has a parameter list, so outer
                        // statements also hold parameters created inside nested ones.
                        for (int level = savedStates.GetDepth() - 1; level >= 0; level--)
                        {
                            StatementBinding binding = savedStates.GetAt(level);
                            if (binding.owner != null && binding.owner.GetParameters() != null)
                            {
                                binding.owner.GetParameters().Add(parameter);
                            }
                        }

                        return parameter;
                    }
                }
                else if (expression is ExpressionGroup)
                {
                    // Each member is rewritten in turn and stored back into the array, so a group
                    // of three unnamed literals receives three consecutive numbers; the same group
                    // object is returned.
                    Expression[] members = ((ExpressionGroup) expression).GetItems();
                    for (int position = 0; position < members.Length; position++)
                    {
                        Expression member = members[position];
                        members[position] = RewriteValueExpression(member);
                    }

                    return expression;
                }

                return base.RewriteValueExpression(expression);
            }
        }

        /// <summary>
        /// A column carrying an expression is rebuilt only when rewriting returned a different
        /// object. The new ColumnExpression keeps the name, but no table is passed to it.
        /// </summary>
        protected override SqlNode RewriteSelectItem(SqlNode node)
        {
            if (currentPhase == RewriteMode.Columns)
            {
                if (node is ColumnExpression)
                {
                    var column = (ColumnExpression) node;
                    if (column.GetExpression() != null)
                    {
                        Expression rewritten = RewriteValueExpression(column.GetExpression());
                        if (rewritten != column.GetExpression())
                        {
                            return
                                new ColumnExpression(column.GetName(),
                                        rewritten);
                        }
                    }
                }
            }

            return base.RewriteSelectItem(node);
        }

        /// <summary>
        /// LIKE and NOT LIKE comparisons are returned without reaching the base rewriter, so this
        /// class does not visit them further.
        /// </summary>
        protected override Predicate RewriteCondition(Predicate condition)
        {
            if (condition is ComparePredicate)
            {
                ComparePredicate compare = (ComparePredicate) condition;
                if (ComparisonKind.NotLike == compare.GetComparison() || ComparisonKind.Like == compare.GetComparison())
                {
                    return condition;
                }
            }

            return base.RewriteCondition(condition);
        }
    }

    /// <summary>
    /// Folds expressions that can be computed without table data into literals. It also replaces a
    /// select-list subquery predicate with true or false by running the subquery, unless the plan
    /// is judged incomplete.
    /// </summary>
    internal class ConstantEvaluator : QueryRewriterBase
    {
        private readonly ConnectionContext connection;
        /// <summary>
        /// Created on first use by GetEngineContext.
        /// </summary>
        private EngineContextBase engineContext = null;
        /// <summary>
        /// Taken from the connection at construction and used by Evaluate to build formulas.
        /// </summary>
        private TypeMap typeMap = null;

        public ConstantEvaluator(ConnectionContext connection)
        {
            this.connection = connection;
            this.typeMap = connection.GetTypeMap();
        }

        /// <summary>
        /// Function calls, wrappers and binary expressions are replaced by their value when
        /// Evaluate succeeds, and otherwise go to the base rewriter. A ValuePredicate in the
        /// Columns phase has its query formatted with every identifier quoted and prepared as a
        /// statement on the connection.
        /// </summary>
        protected override Expression RewriteValueExpression(Expression expression)
        {
            if (expression is FunctionCall || 
                expression is ExpressionWrapper || 
                expression is BinaryExpression)
            {
                var value = Evaluate(expression);
                if (value != null)
                {
                    return value;
                }
            }
            else if (expression is ValuePredicate &&
                     currentPhase == RewriteMode.Columns)
            {
                ValuePredicate predicate = (ValuePredicate) expression;
                SelectStatement query = predicate.GetValue();
                if (query != null)
                {
                    var formatter = IdentifierFormatter.Create();
                    formatter.GetOptions().SetQuoteAll(true);
                    formatter.Format(query);
                    string sql = formatter.GetText();
                    var statement =
                        new StatementFactory().CreateStatement(connection, 
                                     1, 
                                     sql);
                    // If the checker says the query cannot be fully planned, the predicate goes to
                    // the base rewriter instead of being executed.
                    if (!CanEvaluate(connection, statement))
                    {
                        return base.RewriteValueExpression(expression);
                    }

                    ResultSet results = null;
                    try
                    {
                        // Only whether a first row exists matters: any row yields the literal
                        // true, and no rows yields false. Exceptions from executing or reading
                        // propagate; only those from Close are swallowed.
                        results = statement.Execute(null);
                        if (results.Read())
                        {
                            return
                                new ValueExpression(LiteralKind.Boolean,
                                        "true"); 
                        }
                        else
                        {
                            return
                                new ValueExpression(LiteralKind.Boolean,
                                        "false"); 
                        }
                    }
                    finally
                    {
                        if (results != null)
                        {
                            try
                            {
                                results.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }

            return base.RewriteValueExpression(expression);
        }

        /// <summary>
        /// Treats a statement as evaluable when there is nothing to check or when translation
        /// throws. Otherwise it is evaluable only when the checker's plan state is Complete.
        /// Because a translation exception counts as true, the caller goes on to execute the query
        /// in that case.
        /// </summary>
        private bool CanEvaluate(ConnectionContext context, DataStatement statement)
        {
            if (statement == null || statement.GetQuery() == null)
            {
                return true;
            }

            ParsedStatement query = statement.GetQuery();
            var item =
                new NamedItem(query, 
                        1
                        );
            QueryHandleBase handle =
                new QueryHandleBase(context,
                       item
                       );
            var checker =
                new EvaluabilityChecker(context);

            ICursorState state = null;
            try
            {
                state =
                    checker.Translate(handle);
            }                
            catch (Exception)
            {
                return true;
            }

            if (state.GetState() != PlanKind.Complete)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// In the Columns phase, a column whose expression is a function call is always rebuilt
        /// with the same table and name around the rewritten expression, even when nothing changed.
        /// A bare function call or wrapper that Evaluate can compute becomes a ConstantWrapper
        /// keeping the item's alias.
        /// </summary>
        protected override SqlNode RewriteSelectItem(SqlNode node)
        {
            if (currentPhase == RewriteMode.Columns)
            {
                if (node is ColumnExpression)
                {
                    ColumnExpression column = (ColumnExpression) node;
                    Expression inner = column.GetExpression();
                    if (inner != null && inner is FunctionCall)
                    {
                        SqlNode rewritten =
                            new ColumnExpression(column.GetTable(),
                                    column.GetName(),
                                    RewriteValueExpression(inner)
                                    );
                        return rewritten;
                    }
                }
                else if (node is FunctionCall || node is ExpressionWrapper)
                {
                    var value = Evaluate(node);
                    if (value != null)
                    {
                        SqlNode rewritten =
                            new ConstantWrapper(node.GetAlias(),
                                    value
                                    );
                        return rewritten;
                    }
                }
            }

            return base.RewriteSelectItem(node);
        }

        /// <summary>
        /// Returns a literal for the expression, or null when it cannot be computed here. A
        /// function call qualifies only when the formula resolves to a node that is not an
        /// aggregate and has no filter, and ShouldSkip is true. Wrappers and binary expressions
        /// need only ShouldSkip. A failure while resolving counts as not evaluable.
        /// </summary>
        private ValueExpression Evaluate(Expression expression)
        {
            IResultFactory formula = typeMap.CreateFormula(expression);
            bool evaluable = false;
            if (expression is FunctionCall)
            {
                IDataNode node = null;
                try
                {
                    node = formula.GetTable(GetEngineContext());
                }
                catch (Exception)
                {
                }
                evaluable = node != null && !node.IsAggregate() && !node.HasFilter() && formula.ShouldSkip();
            }
            else if (expression is ExpressionWrapper || expression is BinaryExpression)
            {
                evaluable = formula.ShouldSkip();
            }

            if (evaluable)
            {
                object value = null;

                try
                {
                    // A function called with no arguments is first looked up by name among the
                    // engine context's current values. If it is absent there or yields null, the
                    // formula computes the value.
                    if (expression is FunctionCall)
                    {
                        FunctionCall function = (FunctionCall) expression;
                        if (function.GetArguments().GetCount() == 0)
                        {
                            if (GetEngineContext().GetCurrentValues().ContainsKey(function.GetName()))
                            {
                                value = GetEngineContext().GetCurrentValues().Lookup(function.GetName());
                            }
                        }
                    }

                    if (value == null)
                    {
                        value = 
                            formula.GetValue(GetEngineContext(), null);
                    }

                    // The literal takes the formula's column data type; the descriptor is also
                    // passed as cast information, but only when the formula is a CastFormula.
                    ColumnDescriptor2 column =
                        formula.GetColumn(GetEngineContext());
                    ColumnDescriptor2 castColumn = 
                        (formula is CastFormula ? column : null);
                    var result =
                        new ValueExpression(new SqlValue(column.DataType,
                                value,
                                connection.GetTypeInfo(),
                                castColumn
                               ));
                    return result;
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// The context is created once, bound to whatever currentNode is at the first call, and
        /// reused afterwards even after the rewriter moves on to other nodes.
        /// </summary>
        private EngineContextBase GetEngineContext()
        {
            if (engineContext == null)
            {
                engineContext = new DefaultEngineContext(connection, currentNode, null);
            }
            return engineContext;
        }
    }

    /// <summary>
    /// Translates a query only to learn whether it is supported. Each plain table accepted by
    /// IsColumnSupported is recorded, and a column qualified by an unrecorded table is reported
    /// unsupported.
    /// </summary>
    internal sealed class EvaluabilityChecker : QueryTranslator
    {
        /// <summary>
        /// Grows as tables are accepted and is never cleared, so a qualified column passes only if
        /// its table was accepted earlier on this instance.
        /// </summary>
        private RecordList2<QualifiedName> knownTables = null;

        public EvaluabilityChecker(IDatabase database)
        {
            schemaProvider = database;
            knownTables = new RecordList2<QualifiedName>();
        }

        /// <summary>
        /// Adds no rule beyond the base check.
        /// </summary>
        protected internal override bool IsAggregateSupported(SqlNode node)
        {
            if (!base.IsAggregateSupported(node))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A join is supported when the table it projects is supported, and checking it also
        /// records that table.
        /// </summary>
        protected internal override bool IsJoinKindSupported(Projection projection)
        {
            var table = projection.GetTable();
            return this.IsColumnSupported(table);
        }

        protected internal override bool IsUnionSupported(CompoundSource source)
        {
            // The left side is checked first; when it fails, the right side is not checked and
            // none of its tables are recorded.
            if (!this.AreTablesSupported(source.GetLeft()))
            {
                return false;
            }
            else if (!this.AreTablesSupported(source.GetRight()))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// A name that NameRules treats as a table name is recorded and accepted. Any other name
        /// must have a source: a compound source is checked through IsUnionSupported, and a single
        /// select through AreTablesSupported, recursing through nested derived tables.
        /// </summary>
        protected internal override bool IsColumnSupported(QualifiedName table)
        {
            if (!NameRules.IsTableName(table.GetName()))
            {
                if (!table.HasSource())
                {
                    return false;
                }

                var source = table.GetSource();
                if (source is CompoundSource)
                {
                    return this.IsUnionSupported((CompoundSource) source);
                }
                else
                {
                    return this.AreTablesSupported(source);
                }
            }
            else
            {
                // Checking Contains first means accepting an equal table again adds no second
                // entry.
                if (!knownTables.Contains(table))
                {
                    knownTables.Add(table);
                }
                return true;
            }
        }

        /// <summary>
        /// Runs the base rules first. A join-like node's subquery must have supported tables, and a
        /// failure is recorded against it as a query argument. Both operands of a comparison must
        /// pass IsFunctionSupported.
        /// </summary>
        protected internal override bool IsConditionSupported(Expression expression)
        {
            if (!base.IsConditionSupported(expression))
            {
                return false;
            }

            if (expression is IJoinNode)
            {
                var subquery = ((IJoinNode) expression).GetSubquery();
                if (!this.AreTablesSupported(subquery))
                {
                    RecordFailure(subquery, ArgumentKind.Query);
                    return false;
                }
            }
            else if (expression is ComparePredicate)
            {
                var compare = (ComparePredicate) expression;
                
                if (!IsFunctionSupported(compare.GetLeftOperand()))
                {
                    return false;
                }
                if (!IsFunctionSupported(compare.GetRightOperand()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// After the base check, an unqualified column passes. A qualified one must match a
        /// recorded table by catalog, schema and name, ignoring case; for example, a column of
        /// table t in schema s passes only if that table was accepted earlier. An unmatched column
        /// is added to the unsupported items.
        /// </summary>
        protected internal override bool IsFunctionSupported(Expression expression)
        {
            if (!base.IsFunctionSupported(expression))
            {
                return false;
            }

            if (expression is ColumnExpression)
            {
                var column = (ColumnExpression) expression;
                if (column.GetTable() == null)
                {
                    return true;
                }
                bool found = false;
                using (ItemEnumerator<QualifiedName> tables = knownTables.CreateEnumerator())
                {
                    while (tables.MoveNext())
                    {
                        QualifiedName table = tables.Current;
                        if (StringUtil.EqualsIgnoreCase(table.GetCatalog(), column.GetTable().GetCatalog()) &&
                            StringUtil.EqualsIgnoreCase(table.GetSchema(), column.GetTable().GetSchema()) &&
                            StringUtil.EqualsIgnoreCase(table.GetName(), column.GetTable().GetName()))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    AddUnsupportedItem(expression);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the source table first and then each join. Because &amp;&amp; short-circuits,
        /// once one check fails the remaining joins are skipped and their tables are not added to
        /// knownTables.
        /// </summary>
        private bool AreTablesSupported(SelectStatement select)
        {
            QualifiedName table = select.GetSourceTable();
            bool supported = this.IsColumnSupported(table);
            ItemList2<Projection> joins = select.GetConditions();
            foreach (Projection join in joins)
            {
                supported = supported && IsJoinKindSupported(join);
            }

            bool result =
                supported;
            return result;
        }
    }
}
