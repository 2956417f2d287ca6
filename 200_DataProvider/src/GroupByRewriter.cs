/*
 * Rewrites SELECT DISTINCT into GROUP BY. When the select list holds a function call, the query is
 * pushed into a nested derived table, and the outer query groups by every output name;
 * GroupKeyReplacer first makes the annotations refer to those output names instead of the function
 * expressions. Otherwise a distinct query with no grouping and no aggregate just gets a GROUP BY
 * over its own columns. Compound sources are rewritten side by side, and each table's subtree is
 * walked before its own rewrite.
 */
namespace DataProvider {

    internal sealed class GroupByRewriter : RewriteStage {
        public GroupByRewriter(RewriteStage parent, RecordList2<System.Exception> errors) : base(parent, errors) {
        }
        public override void Visit(ColumnSchemaRow node, ILookupProvider lookup) {
            if (node is CompoundSource) {
                this.Visit(((CompoundSource)(node)).GetLeft(), lookup);
                this.Visit(((CompoundSource)(node)).GetRight(), lookup);
            } else {
                SubtreeWalker walker = new SubtreeWalker(this, this.Errors, lookup);
                node.Accept(walker);
                DerivedTable table = ((DerivedTable)(node));
                if ((table.GetSourceTable() == null)) {
                    return;
                }
                if ((table.IsDistinct() && QueryShapeChecks.ListHasFunctionCall(table.GetColumns()))) {
                    ItemList2<AliasedExpression> annotations = table.GetAnnotations();
                    if (((annotations != null) 
                                && (annotations.GetCount() > 0))) {
                        // The annotations are rewritten on a copy, so the early return below
                        // leaves the table exactly as it was.
                        ItemList2<AliasedExpression> rewritten = ((ItemList2<AliasedExpression>)(annotations.Clone2()));
                        GroupByRewriter.GroupKeyReplacer replacer = new GroupByRewriter.GroupKeyReplacer();
                        replacer.LoadKeys(table.GetColumns());
                        int index = 0;
                        while ((index < rewritten.GetCount())) {
                            AliasedExpression item = rewritten.GetAt(index);
                            Expression expression = item.GetExpression();
                            // Every annotation must match a select column by output name or by
                            // formatted text; if one does not, the method returns and the query
                            // keeps its DISTINCT form.
                            if (!replacer.ShouldReplace(expression, null)) {
                                return;
                            }
                            Expression replacement = replacer.ReplaceNode(expression, null);
                            if ((replacement != expression)) {
                                rewritten.SetAt(index, new AliasedExpression(replacement, item.GetAlias(), item.HasAlias(), item.IsHidden()));
                            }
                            index = (index + 1);
                        }
                        table.SetAnnotations(rewritten);
                    }
                    // The outer select lists each column by its output name while the inner select
                    // keeps the original expressions, so the outer GROUP BY can name exactly the
                    // outer columns. For example, DISTINCT UPPER(n) AS u, id becomes an outer
                    // select of u and id grouped by u and id.
                    ItemList2<SqlNode> outerColumns = new ItemList2<SqlNode>();
                    ItemList2<SqlNode> innerColumns = new ItemList2<SqlNode>();
                    foreach (SqlNode column in table.GetColumns()) {
                        innerColumns.Add(column);
                        outerColumns.Add(new ColumnExpression(column.GetOutputName()));
                    }
                    ItemList2<Expression> groupBy = new ItemList2<Expression>();
                    foreach (SqlNode column in outerColumns) {
                        groupBy.Add(column);
                    }
                    // The inner query carries the columns, WHERE, HAVING, GROUP BY, source,
                    // parameters, hint and dialect, with an empty annotation list.
                    DerivedTable inner = new DerivedTable(innerColumns, table.GetHaving(), table.GetWhere(), new ItemList2<AliasedExpression>(), table.GetGroupBy(), table.GetGroupByFlag(), table.GetSourceTable(), ((ColumnSchemaRow)(table)).GetParameters(), table.GetQueryHint(), ((Expression)(null)), ((Expression)(null)), false, ((ColumnSchemaRow)(table)).GetDialect());
                    // The nested query takes the original source table's alias.
                    QualifiedName source = QualifiedName.BeginNestedQuery(inner).WithAlias(table.GetSourceTable().GetAlias()).Build();
                    table.SetColumns(outerColumns);
                    table.SetGroupBy(groupBy, table.GetGroupByFlag());
                    table.SetSourceTable(source);
                    // Grouping on every output column takes the place of DISTINCT; WHERE and
                    // HAVING are cleared because the inner query already applies them.
                    table.SetDistinct(false);
                    table.SetWhere(null);
                    table.SetHaving(null);
                }
                else {
                    // GetGroupBy must not be null here. For example, DISTINCT a AS x, b with no
                    // aggregate gets GROUP BY x, b: aliased columns are grouped by output name,
                    // others by the expression itself.
                    if ((table.IsDistinct() && ((table.GetGroupBy().GetCount() == 0) && !QueryShapeChecks.ListHasAggregate(table.GetColumns())))) {
                        ItemList2<Expression> groupBy = table.GetGroupBy();
                        foreach (SqlNode column in table.GetColumns()) {
                            if (column.HasAlias()) {
                                groupBy.Add(new ColumnExpression(column.GetOutputName()));
                            }
                            else {
                                groupBy.Add(column);
                            }
                        }
                        table.SetDistinct(false);
                        table.SetGroupBy(groupBy, table.GetGroupByFlag());
                    }
                }
            }
        }
        /// <summary>
        /// Maps annotation expressions onto select columns, matching column references by output
        /// name and other expressions by the text IdentifierFormatter gives them.
        /// </summary>
        internal sealed class GroupKeyReplacer : IOrderer {
            private ItemList2<SqlNode> columns;
            /// <summary>
            /// Parallel to columns: entry i holds the formatted text of column i when it is a
            /// FunctionCall, or null otherwise, which keeps the indices aligned for ReplaceNode.
            /// </summary>
            private RecordList2<string> formattedColumns;
            private IdentifierFormatter formatter;

            public GroupKeyReplacer() {
                // If the formatter cannot be created it stays null, and ShouldReplace then returns
                // false for every expression.
                try {
                    this.formatter = IdentifierFormatter.Create();
                }
                catch (System.Exception) {
                }
            }
            /// <summary>
            /// Must run before ShouldReplace or ReplaceNode, which both read these lists; a column
            /// whose formatting throws gets a null entry.
            /// </summary>
            public void LoadKeys(ItemList2<SqlNode> keys) {
                this.columns = keys;
                this.formattedColumns = new RecordList2<string>();
                foreach (SqlNode column in keys) {
                    bool added = false;
                    try {
                        if (this.formatter != null && column is FunctionCall) {
                            this.formattedColumns.Add(this.formatter.Format(column));
                            added = true;
                        }
                    }
                    catch (System.Exception) {
                    }
                    if (!added) {
                        this.formattedColumns.Add(null);
                    }
                }
            }
            /// <summary>
            /// A column reference whose output name equals any select column's output name matches
            /// at once; otherwise the formatted expression must equal a non-empty formatted
            /// function column, and a formatting failure counts as no match.
            /// </summary>
            public bool ShouldReplace(Expression expression, Expression parent) {
                if (this.formatter != null && expression is SqlNode) {
                    if (expression is ColumnExpression) {
                        ColumnExpression columnExpression = ((ColumnExpression)(expression));
                        int i = 0;
                        while ((i < this.columns.GetCount())) {
                            SqlNode column = this.columns.GetAt(i);
                            if (StringUtil.AreEqual(columnExpression.GetOutputName(), column.GetOutputName())) {
                                return true;
                            }
                            i = (i + 1);
                        }
                    }
                    string formatted = "";
                    try {
                        formatted = this.formatter.Format(expression);
                    }
                    catch (System.Exception) {
                        return false;
                    }
                    int j = 0;
                    while ((j < this.columns.GetCount())) {
                        string candidate = this.formattedColumns.GetAt(j);
                        if (!StringUtil.IsNullOrEmpty(candidate) && formatted.Equals(candidate)) {
                            return true;
                        }
                        j = (j + 1);
                    }
                }
                return false;
            }
            /// <summary>
            /// Returns a reference to the output name of the first function column whose formatted
            /// text equals the expression's; anything else, including an expression matched only by
            /// name, comes back unchanged. For example, COUNT(x) against a select column COUNT(x)
            /// with output name c becomes column c.
            /// </summary>
            public Expression ReplaceNode(Expression expression, Expression parent) {
                if (this.formatter != null && expression is SqlNode) {
                    string formatted = "";
                    try {
                        formatted = this.formatter.Format(expression);
                    }
                    catch (System.Exception) {
                        return expression;
                    }
                    int i = 0;
                    while ((i < this.columns.GetCount())) {
                        SqlNode column = this.columns.GetAt(i);
                        string candidate = this.formattedColumns.GetAt(i);
                        if (!StringUtil.IsNullOrEmpty(candidate) && formatted.Equals(candidate)) {
                            return new ColumnExpression(column.GetOutputName());
                        }
                        i = (i + 1);
                    }
                }
                return expression;
            }
        }
    }
}
