/*
 * Adds extra table filters to SELECT queries before the base rewrite runs, except when the
 * connection passes queries through unchanged. It collects every statement in the parsed query.
 * For each table and join, it records the equality and IN literals already in the WHERE clause,
 * picks filter entries for that table, and runs a visitor that ANDs each chosen filter into the
 * WHERE of the statements that select from that table and alias. FindEntries returns null here, so
 * filters are injected only when a subclass supplies entries.
 */
using System;

namespace DataProviderSettings
{
    internal partial class TableQueryRewriter : MetadataContextBase
    {

        public override IRowSet Rewrite(IDocumentContext context, ColumnBinder binder, int flags)
        {
            CommandRequest request = context.GetQuery();
            IRowSet result;
            if (this.connection.IsQueryPassthrough())
            {
                result = base.Rewrite(context, binder, flags);
            }
            else
            {
                // Alias loading has to run before base.Rewrite, because it changes the parsed
                // statement that the base rewrite then processes.
                this.LoadTableAliases(request);
                result = base.Rewrite(context, binder, flags);
            }
            return result;
        }

        /// <summary>
        /// Only SELECT statements are processed. The filterValues map is rebuilt for each collected
        /// statement, so WHERE literals from one statement never affect how filter entries are
        /// chosen for another.
        /// </summary>
        public virtual void LoadTableAliases(CommandRequest request)
        {
            if (request.GetParsedStatement().GetKind() == ParameterKind.Select)
            {
                TableQueryRewriter.ModelCollector collector = new TableQueryRewriter.ModelCollector(request.GetParsedStatement());
                RowList<RestrictionBag> statements = collector.Collect();
                foreach (RestrictionBag current in statements)
                {
                    this.filterValues = new ColumnMap<string, FilterValue>();
                    if (current.GetMainTable() != null)
                    {
                        this.RegisterTable(current, current.GetMainTable().GetName(), current.GetMainTable().GetAlias());
                        foreach (ColumnSpec2 current2 in current.GetJoins())
                        {
                            this.RegisterTable(current, current2.GetTable().GetName(), current2.GetTable().GetAlias());
                        }
                    }
                }
                // Both maps are cleared after the loop. entryLimits therefore starts empty for the
                // next call, and tables with no entry there get the default limit of 1.
                this.filterValues = new ColumnMap<string, FilterValue>();
                this.entryLimits = new ColumnMap<string, int>();
            }
        }

        /// <summary>
        /// The WHERE literals for this statement are recorded first, so that LimitEntries can skip
        /// filter entries whose column is already constrained.
        /// </summary>
        public virtual void RegisterTable(RestrictionBag statement, string tableName, string alias)
        {
            if (statement.GetWhere() != null)
            {
                this.CollectAliases(statement.GetWhere(), alias);
            }
            // With the base FindEntries this is null, and the method stops here.
            RowList<TableQueryRewriter.FilterEntry> entries = this.FindEntries(tableName);
            if (entries != null && entries.GetCount() > 0)
            {
                entries = this.LimitEntries(tableName, alias, entries);
                int num = 0;
                RowList<TableQueryRewriter.FilterEntry> selected = new RowList<TableQueryRewriter.FilterEntry>();
                foreach (TableQueryRewriter.FilterEntry current in entries)
                {
                    TableQueryRewriter.FilterKind kind = TableQueryRewriter.Classify(current, this.connection);
                    current.Kind = kind;
                    // Of the value-list and subquery entries, only the first is kept. All filter
                    // and setting-value entries are kept, and entries classified as None are
                    // dropped.
                    if (kind == TableQueryRewriter.FilterKind.ValueList || kind == TableQueryRewriter.FilterKind.Subquery)
                    {
                        if (num == 0)
                        {
                            selected.Add(current);
                        }
                        num++;
                    }
                    else
                    {
                        if (kind != TableQueryRewriter.FilterKind.None)
                        {
                            selected.Add(current);
                        }
                    }
                }
                foreach (TableQueryRewriter.FilterEntry current2 in selected)
                {
                    // Each kept entry gets its own visitor pass over the statement, so two kept
                    // entries add two separate AND terms.
                    new TableQueryRewriter.QueryBuilderVisitor(this.connection, tableName, alias, current2).Run(statement);
                }
            }
        }

        /// <summary>
        /// Walks the condition tree and records each column compared with a literal by = or IN.
        /// Names are stored lowercased, so a later comparison on the same column replaces an
        /// earlier one. When conjunctionsOnly is set, only AND branches are searched. The method
        /// returns false on every path.
        /// </summary>
        public virtual bool CollectAliases(EntityLink condition, string alias)
        {
            LogicalExpression logical = condition as LogicalExpression;
            if (logical != null)
            {
                if (!this.conjunctionsOnly || logical.GetOperator() == LogicalOperator.And)
                {
                    this.CollectAliases(logical.GetLeft(), alias);
                    this.CollectAliases(logical.GetRight(), alias);
                }
            }
            else
            {
                IAliasNode aliasNode = condition as IAliasNode;
                if (aliasNode != null)
                {
                    bool result = this.CollectAliases(aliasNode.GetInner(), alias);
                    return result;
                }
                BinaryExpression binary = condition as BinaryExpression;
                if (binary != null)
                {
                    ComparisonOperator op = binary.GetOperator();
                    if (this.IsJoinKind(op))
                    {
                        ColumnNode column = binary.GetLeft() as ColumnNode;
                        EntityLink other = null;
                        if (column != null)
                        {
                            other = binary.GetRight();
                        }
                        else
                        {
                            column = binary.GetRight() as ColumnNode;
                            if (column != null)
                            {
                                other = binary.GetLeft();
                            }
                        }
                        // The column may be on either side of the operator, but the other side
                        // must be a literal. A comparison between two columns records nothing.
                        if (column != null && other != null && other.IsLiteral())
                        {
                            FilterValue value = new FilterValue();
                            value.SetName(column.GetColumnName());
                            value.SetValue(other.GetLiteral().FormatValue((string)null));
                            value.SetExtra(column.GetTable());
                            value.SetOperator(op);
                            this.filterValues.Set(value.GetName().ToLower(), value);
                        }
                    }
                }
            }
            return false;
        }

        public virtual bool IsJoinKind(ComparisonOperator op)
        {
            bool flag = op == ComparisonOperator.Equal || op == ComparisonOperator.In;
            return flag;
        }

        /// <summary>
        /// A column matches if it has a recorded WHERE literal that either has no table or belongs
        /// to a table whose alias equals this alias, ignoring case.
        /// </summary>
        private bool MatchesFilter(string alias, string columnName)
        {
            FilterValue value = this.filterValues.Get(KeywordHelper.Coalesce(columnName, "").ToLower());
            bool result;
            if (value == null)
            {
                result = false;
            }
            else
            {
                result = (value.GetExtra() == null || KeywordHelper.EqualsIgnoreCase(value.GetExtra().GetAlias(), alias));
            }
            return result;
        }

        /// <summary>
        /// Returns null in this class, which leaves RegisterTable with nothing to inject.
        /// </summary>
        public virtual RowList<TableQueryRewriter.FilterEntry> FindEntries(string tableName)
        {
            RowList<TableQueryRewriter.FilterEntry> result = null;
            return result;
        }

        /// <summary>
        /// Rules are checked in order. An empty source table makes a plain Filter. Otherwise, a
        /// named setting with a non-empty value wins, then a non-empty value list, then a source
        /// column for a subquery, and anything else is None.
        /// </summary>
        private static TableQueryRewriter.FilterKind Classify(TableQueryRewriter.FilterEntry entry, SageConnection connection)
        {
            TableQueryRewriter.FilterKind result;
            if (KeywordHelper.IsNullOrEmpty(entry.SourceTable))
            {
                result = TableQueryRewriter.FilterKind.Filter;
            }
            else
            {
                if (entry.SettingName != null && !KeywordHelper.IsNullOrEmpty(connection.GetStringSetting(entry.SettingName)))
                {
                    result = TableQueryRewriter.FilterKind.SettingValue;
                }
                else
                {
                    if (entry.Values != null && entry.Values.Length > 0)
                    {
                        result = TableQueryRewriter.FilterKind.ValueList;
                    }
                    else
                    {
                        if (!KeywordHelper.IsNullOrEmpty(entry.SourceColumn))
                        {
                            result = TableQueryRewriter.FilterKind.Subquery;
                        }
                        else
                        {
                            result = TableQueryRewriter.FilterKind.None;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Entries whose columns are already constrained in the WHERE count toward the table's
        /// limit, which defaults to 1. Unconstrained entries are then added until the limit is
        /// reached. For example, with limit 1 and one constrained column, num starts at 1 and
        /// nothing is added. With no constrained column, only the first unconstrained entry is
        /// kept.
        /// </summary>
        private RowList<TableQueryRewriter.FilterEntry> LimitEntries(string tableName, string alias, RowList<TableQueryRewriter.FilterEntry> entries)
        {
            RowList<TableQueryRewriter.FilterEntry> result = new RowList<TableQueryRewriter.FilterEntry>();
            int num = 0;
            int limit = this.entryLimits.ContainsKey(tableName.ToLower()) ? this.entryLimits.Get(tableName.ToLower()) : 1;
            foreach (TableQueryRewriter.FilterEntry current in entries)
            {
                if (this.MatchesFilter(alias, current.ColumnName))
                {
                    num++;
                }
            }
            foreach (TableQueryRewriter.FilterEntry current2 in entries)
            {
                if (!this.MatchesFilter(alias, current2.ColumnName) && num < limit)
                {
                    result.Add(current2);
                    num++;
                }
            }
            return result;
        }

        private sealed partial class QueryBuilderVisitor : FilterRewriterBase
        {
            public QueryBuilderVisitor(SageConnection connection, string tableName, string alias, TableQueryRewriter.FilterEntry entry)
            {
                this.selections = new RowList<ClientInfo>();
                this.injectedFilters = new RowList<CommandBase>();
                this.connection = connection;
                this.tableName = tableName;
                this.alias = alias;
                this.entry = entry;
            }

            public void Run(CommandBase node)
            {
                try
                {
                    this.ShouldVisit(node);
                }
                catch (Exception ex)
                {
                    throw new ProviderException("", KeywordHelper.GetErrorMessage(ex));
                }
            }

            /// <summary>
            /// The per-node state is reset each time, so that injection is decided separately for
            /// each visited node. A node that this visitor injected itself is not visited, which
            /// keeps its own filter from being rewritten again.
            /// </summary>
            protected override bool ShouldVisit(CommandBase node)
            {
                this.filterInjected = false;
                this.selections = new RowList<ClientInfo>();
                bool result;
                if (this.injectedFilters.Contains(node))
                {
                    result = false;
                }
                else
                {
                    result = base.ShouldVisit(node);
                }
                return result;
            }

            protected override ClientInfo CollectSelection(ClientInfo selection)
            {
                this.selections.Add(selection);
                ClientInfo result = base.CollectSelection(selection);
                return result;
            }

            /// <summary>
            /// At most one filter is added per node, and only in the WHERE stage, and only if the
            /// node selects from this table under this alias. The filter is ANDed with any existing
            /// condition, or used alone when there is none.
            /// </summary>
            protected override Expression InjectTableFilter(Expression expression)
            {
                if (this.stage == ExecutionStage.Where && !this.filterInjected)
                {
                    if (this.ReferencesTable())
                    {
                        this.filterInjected = true;
                        Expression filter = this.BuildFilter();
                        ExpressionAlias aliasNode = filter as ExpressionAlias;
                        if (aliasNode != null)
                        {
                            this.injectedFilters.Add(aliasNode.GetInner());
                        }
                        expression = ((expression == null) ? filter : new LogicalExpression(expression, LogicalOperator.And, filter));
                    }
                }
                Expression result = base.InjectTableFilter(expression);
                return result;
            }

            private bool ReferencesTable()
            {
                bool found = false;
                foreach (ClientInfo current in this.selections)
                {
                    found |= KeywordHelper.EqualsIgnoreCase(current.GetName(), this.tableName) && KeywordHelper.EqualsIgnoreCase(current.GetAlias(), this.alias);
                }
                return found;
            }

            /// <summary>
            /// Builds a SELECT text that contains the filter, then parses it and returns only its
            /// WHERE expression. Placeholders {0} through {4} are filled in order with the alias,
            /// the entry column, the source table, the source column, and the entry filter (empty
            /// if null). For example, table Orders with alias o, column Status and values A and B
            /// give "Select * From Orders AS o WHERE o.Status IN ('A','B')".
            /// </summary>
            private Expression BuildFilter()
            {
                StringBuffer buffer = new StringBuffer();
                string source = !KeywordHelper.IsNullOrEmpty(this.alias) ? string.Concat(this.tableName, " AS ", this.alias) : this.tableName;
                if (this.entry.Kind == TableQueryRewriter.FilterKind.Filter)
                {
                    buffer.Append("Select * From ").Append(source).Append(" {4}");
                }
                else
                {
                    if (this.entry.Kind == TableQueryRewriter.FilterKind.SettingValue)
                    {
                        buffer.Append("Select * From ").Append(source).Append(" WHERE {0}.{1} = '").Append(QueryBuilderVisitor.EscapeLiteral(this.connection.GetStringSetting(this.entry.SettingName))).Append("'");
                    }
                    else
                    {
                        if (this.entry.Kind == TableQueryRewriter.FilterKind.ValueList)
                        {
                            buffer.Append("Select * From ").Append(source).Append(" WHERE {0}.{1} IN (");
                            for (int i = 0; i < this.entry.Values.Length; i++)
                            {
                                buffer.Append((i == 0) ? "" : ",").Append("'").Append(QueryBuilderVisitor.EscapeLiteral(this.entry.Values[i])).Append("'");
                            }
                            buffer.Append(")");
                        }
                        else
                        {
                            if (this.entry.Kind == TableQueryRewriter.FilterKind.Subquery)
                            {
                                buffer.Append("Select * From ").Append(source).Append(" WHERE {0}.{1} IN (SELECT {2}.{3} FROM {2} {4})");
                            }
                        }
                    }
                }
                string text = buffer.ToString();
                string[] args = new string[]
                {
                    this.alias,
                    this.entry.ColumnName,
                    this.entry.SourceTable,
                    this.entry.SourceColumn,
                    KeywordHelper.Coalesce(this.entry.Filter, "")
                };
                string query = KeywordHelper.Format(text, args);
                ParsedStatement statement = ParsedStatement.Parse(query);
                // Resolving table aliases against the connection lets the extracted WHERE refer to
                // the table in a form the outer query understands.
                statement.ApplyNormalizer(RewriteVisitor.ForRules(new string[]
                {
                    "ResolveTableAlias"
                }), new ConnectionParameterSource(this.connection));
                Expression result = statement.AsSelectModel().GetWhere();
                return result;
            }

            /// <summary>
            /// Doubles single quotes, so that a value such as O'Neil stays inside its quoted
            /// literal as O''Neil. Null passes through as null.
            /// </summary>
            private static string EscapeLiteral(string value)
            {
                return (value == null) ? null : value.Replace("'", "''");
            }
        }

        private sealed partial class ModelCollector : FilterRewriterBase
        {
            public ModelCollector(ParsedStatement statement)
            {
                this.statements = new RowList<RestrictionBag>();
                this.statement = statement;
            }

            /// <summary>
            /// Every RestrictionBag reached while traversing is recorded, including nested ones, in
            /// the order they are visited.
            /// </summary>
            protected override bool ShouldVisit(CommandBase node)
            {
                RestrictionBag bag = node as RestrictionBag;
                if (bag != null)
                {
                    this.statements.Add(bag);
                }
                bool result = base.ShouldVisit(node);
                return result;
            }

            /// <summary>
            /// Traversal errors are rethrown as a ProviderException that carries the original error
            /// message.
            /// </summary>
            public RowList<RestrictionBag> Collect()
            {
                try
                {
                    this.Traverse(this.statement);
                }
                catch (Exception ex)
                {
                    throw new ProviderException("", KeywordHelper.GetErrorMessage(ex));
                }
                RowList<RestrictionBag> result = this.statements;
                return result;
            }
        }
    }
}
