/*
 * Rewrites select lists so that star items become explicit column references. StarExpander first
 * runs a TreeWalker over the statement. The walker hands the subqueries it finds in tables, nested
 * tables, select items, conditions and index nodes back to the same visitor, so inner queries are
 * expanded before the outer one. Any exception from that work goes into the shared error list and
 * walking goes on. StarExpander then replaces each star from a derived table's columns or, when
 * schema expansion is on, from the catalog columns the VisitContext returns. NameRules is the
 * expression visitor handed to TableHelper.GetTables when the tables of a statement are collected.
 */
using System;

namespace QueryRewriting
{
    internal sealed class StarExpander : RewriterBase
    {
        /// <summary>
        /// When true and a VisitContext is supplied, stars over base tables are expanded from
        /// schema metadata; otherwise they are kept as written.
        /// </summary>
        private readonly bool expandFromSchema;
        /// <summary>
        /// Index nodes of the most recent visited statement that had any; IsIndexName checks star
        /// qualifiers against it. A statement without indexes leaves the previous list in place.
        /// </summary>
        private ItemList<ForeignKeyNode> indexes;

        /// <summary>
        /// Stars over base tables stay unexpanded with this constructor.
        /// </summary>
        public StarExpander(RewriterBase parent, CacheList<Exception> errors)
            : this(parent, errors, false)
        {
        }

        public StarExpander(RewriterBase parent, CacheList<Exception> errors, bool expandFromSchema)
            : base(parent, errors)
        {
            this.expandFromSchema = expandFromSchema;
        }

        /// <summary>
        /// Appends to output the columns one star stands for, in source order. A derived table
        /// whose own select list has no star yields one reference per subquery alias. A base table
        /// is expanded from the VisitContext only in schema mode, and any other star is copied
        /// unchanged. A star with no table adds nothing. When the tables list is given, it supplies
        /// the FROM entry whose alias matches the star, so that entry's catalog, schema and name
        /// are used for the lookup.
        /// </summary>
        private void ExpandStar(AllColumnsRef star, ItemList<ColumnReference2> output, VisitContext context, ItemList<SqlTable> tables)
        {
            SqlTable starTable = star.GetTable();
            if (starTable == null)
            {
                return;
            }

            // An inner star means the subquery's column list is not final yet, so the outer star
            // falls through to the last branch and is kept.
            if (starTable.IsSubquery() && !starTable.GetSubquery().HasStar())
            {
                ItemList<ColumnReference2> columns = starTable.GetSubquery().GetColumns();
                // Duplicate aliases would make an expanded reference ambiguous. Example: inner
                // columns a, b, a; the second a is reported and the error names alias a.
                ItemList<ColumnReference2> duplicates = new ItemList<ColumnReference2>();
                TableHelper.CollectDuplicates<ColumnReference2>(columns, duplicates, new DuplicateColumnChecker<ColumnReference2>());
                if (duplicates.GetCount() > 0)
                {
                    throw ErrorFactory.Create("Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[] { duplicates.GetItem(0).GetAlias() });
                }

                for (int i = 0; i < columns.GetCount(); i++)
                {
                    ColumnReference2 column = columns.GetItem(i);
                    output.Add(new ColumnReference(starTable, column.GetAlias()));
                }
            }
            else if (starTable.IsBaseTable() && context != null && expandFromSchema)
            {
                // Matched case-insensitively by alias; when nothing matches, the star's own table
                // is used for the lookup.
                SqlTable source = starTable;
                for (int i = 0; tables != null && i < tables.GetCount(); i++)
                {
                    SqlTable candidate = tables.GetItem(i);
                    if (Compare.EqualsIgnoreCase(source.GetAlias(), candidate.GetAlias()))
                    {
                        source = candidate;
                        break;
                    }
                }

                Column[] schemaColumns = context.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
                for (int i = 0; i < schemaColumns.Length; i++)
                {
                    // Columns flagged IsPseudoColumn are left out; a missing flag counts as false.
                    if (Compare.ToBoolean(schemaColumns[i].GetValue("IsPseudoColumn"), false))
                    {
                        continue;
                    }
                    output.Add(new ColumnReference(starTable, schemaColumns[i].GetName()));
                }
            }
            else
            {
                output.Add(star);
            }
        }

        /// <summary>
        /// Set operations visit both sides separately. Otherwise the walker handles nested queries
        /// first. Then, unless the statement's table has a source or the list has no star, the
        /// select list is rebuilt. Plain items are copied, and an unqualified star becomes a star
        /// for each FROM table in order. A star qualified by an index name is kept, and any other
        /// qualified star is expanded. Example: SELECT *, x FROM t, (SELECT a, b FROM u) s gives
        /// t.* (or t's columns in schema mode), s.a, s.b, x.
        /// </summary>
        public override void Visit(TableStatement statement, VisitContext context)
        {
            if (statement is ColumnPair)
            {
                Visit(((ColumnPair)statement).GetLeft(), context);
                Visit(((ColumnPair)statement).GetRight(), context);
                return;
            }

            if (statement.GetIndexes() != null && statement.GetIndexes().GetCount() > 0)
            {
                indexes = statement.GetIndexes();
            }

            TreeWalker walker = new TreeWalker(this, Errors, context);
            statement.Accept(walker);
            Builder builder = (Builder)statement;

            if (statement.GetTable() != null && statement.GetTable().GetSource() != null)
            {
                return;
            }

            if (!builder.HasStar())
            {
                return;
            }

            ItemList<SqlTable> tables = null;
            // In schema mode every qualified star needs the table list, so it is built up front;
            // otherwise it is built only when an unqualified star appears.
            if (expandFromSchema)
            {
                tables = TableHelper.GetTables(statement, nameRules);
            }

            ItemList<ColumnReference2> columns = statement.GetColumns();
            int count = columns.GetCount();
            ItemList<ColumnReference2> expanded = new ItemList<ColumnReference2>();
            for (int i = 0; i < count; i++)
            {
                ColumnReference2 column = columns.GetItem(i);
                if (!(column is AllColumnsRef))
                {
                    expanded.Add(column);
                }
                else if (column.GetTable() == null)
                {
                    if (tables == null)
                    {
                        tables = TableHelper.GetTables(statement, nameRules);
                    }
                    // With no tables found there is nothing to expand into, so the bare star is
                    // kept.
                    if (tables.GetCount() == 0)
                    {
                        expanded.Add(column);
                    }
                    for (int j = 0; j < tables.GetCount(); j++)
                    {
                        // Passing null tables makes the schema lookup use the collected table
                        // itself.
                        ExpandStar(new AllColumnsRef(tables.GetItem(j)), expanded, context, null);
                    }
                }
                else if (IsIndexName(column.GetTableName()))
                {
                    expanded.Add(column);
                }
                else
                {
                    ExpandStar((AllColumnsRef)column, expanded, context, tables);
                }
            }

            // The rebuilt list replaces the original only after every item was handled, so an
            // ambiguity error thrown during expansion leaves the statement's columns unchanged.
            builder.SetColumns(expanded);
        }

        /// <summary>
        /// Case-insensitive match of a star qualifier against the stored index names; null or empty
        /// names and an empty or absent index list give false.
        /// </summary>
        private bool IsIndexName(string name)
        {
            if (indexes == null || indexes.GetCount() == 0 || Compare.IsNullOrEmpty(name))
            {
                return false;
            }

            for (int i = 0; i < indexes.GetCount(); i++)
            {
                if (Compare.EqualsIgnoreCase(name, indexes.GetItem(i).GetName()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shared by all instances and built with name checking off, so its nested-name rules never
        /// apply.
        /// </summary>
        private static IExpressionVisitor nameRules = new NameRules(false);

        /// <summary>
        /// Tracks the aliases seen so far while TableHelper.CollectDuplicates scans a column list.
        /// </summary>
        internal sealed class DuplicateColumnChecker<T> : IEqualityComparer<T> where T : ColumnReference2
        {
            /// <summary>
            /// Returns 0 when the alias was seen before and -1 otherwise, recording each new alias.
            /// Null columns and null aliases return -1 and are not recorded, so they never count as
            /// duplicates. Example: aliases a, b, a give -1, -1, 0.
            /// </summary>
            public int AddIfAbsent(T column)
            {
                if (column == null)
                {
                    return -1;
                }
                if (column.GetAlias() == null)
                {
                    return -1;
                }
                if (seenNames.ContainsKey(column.GetAlias()))
                {
                    return 0;
                }
                seenNames.Add(column.GetAlias(), column.GetAlias());
                return -1;
            }

            private KeyedMap<string, string> seenNames = new KeyedMap<string, string>();

            public DuplicateColumnChecker()
            {
            }
        }
    }

    /// <summary>
    /// Passes each subquery found inside a statement to the owning visitor with the same context.
    /// Every hand-off is wrapped so that an exception is added to the shared error list and walking
    /// continues with the next part.
    /// </summary>
    internal sealed class TreeWalker : SqlVisitor
    {
        private readonly IStatementVisitor visitor;
        private readonly CacheList<Exception> errors;
        private readonly VisitContext context;

        public TreeWalker(IStatementVisitor visitor, CacheList<Exception> errors, VisitContext context)
        {
            this.visitor = visitor;
            this.errors = errors;
            this.context = context;
        }

        /// <summary>
        /// Visits a table's subquery, then its nested table, then the table on its join, in that
        /// order.
        /// </summary>
        public void Walk(SqlTable table)
        {
            if (table.IsSubquery())
            {
                try
                {
                    visitor.Visit(table.GetSubquery(), context);
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }

            if (table.IsNested())
            {
                try
                {
                    Walk(table.GetNested());
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }

            // Follows the join chain recursively, walking each joined table in turn.
            if (table.HasJoin())
            {
                SqlJoin join = table.GetJoin();
                Walk(join.GetTable());
                table = join.GetTable();
            }
        }

        public void Walk(TableStatement statement)
        {
        }

        /// <summary>
        /// Only placeholder items are descended into; their child is cast to GroupExpression and
        /// its query is visited.
        /// </summary>
        public void Walk(ColumnReference2 column)
        {
            if (column is PlaceholderItem)
            {
                try
                {
                    visitor.Visit(((GroupExpression)column.GetChild()).GetQuery(), context);
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }
        }

        /// <summary>
        /// Parameter and wrapper conditions are visited through their query, and binary comparisons
        /// through any operand that is directly a GroupExpression. Other conditions are not
        /// descended into here.
        /// </summary>
        public void Walk(Condition condition)
        {
            if (condition is Parameter)
            {
                try
                {
                    visitor.Visit(((Parameter)condition).GetQuery(), context);
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }
            else if (condition is Wrapper)
            {
                try
                {
                    visitor.Visit(((Wrapper)condition).GetQuery(), context);
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }
            else if (condition is Binary)
            {
                Binary binary = (Binary)condition;
                // Exceptions from subqueries on either side of a comparison are collected too.
                if (binary.GetLeft() is GroupExpression)
                {
                    try
                    {
                        visitor.Visit(((GroupExpression)binary.GetLeft()).GetQuery(), context);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(ex);
                    }
                }
                if (binary.GetRight() is GroupExpression)
                {
                    try
                    {
                        visitor.Visit(((GroupExpression)binary.GetRight()).GetQuery(), context);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the index node's query as a subquery table aliased by the node name, so it goes
        /// through the subquery branch of the table walk.
        /// </summary>
        public void Walk(ForeignKeyNode node)
        {
            Walk(SqlTable.FromSubquery(node.GetQuery()).WithAlias(node.GetName()).Build());
        }
    }

    /// <summary>
    /// Rules used when tables are collected from a statement. RewriteTable rebuilds a reference
    /// keeping its alias: tables and views keep catalog, schema and name, nested tables and
    /// subqueries keep their content, and other kinds keep the name only.
    /// </summary>
    internal sealed class NameRules : IExpressionVisitor
    {
        private bool checkNames = false;

        public NameRules(bool checkNames)
        {
            this.checkNames = checkNames;
        }

        public SqlTable RewriteTable(SqlTable table, ExpressionKind kind)
        {
            if (kind == ExpressionKind.Table)
            {
                return SqlTable.FromQualifiedName(table.GetCatalog(), table.GetSchema(), table.GetName()).WithAlias(table.GetAlias()).Build();
            }
            if (kind == ExpressionKind.Nested)
            {
                return SqlTable.FromNested(table.GetNested()).WithAlias(table.GetAlias()).Build();
            }
            if (kind == ExpressionKind.Subquery)
            {
                return SqlTable.FromSubquery(table.GetSubquery()).WithAlias(table.GetAlias()).Build();
            }
            if (kind == ExpressionKind.View)
            {
                return SqlTable.FromQualifiedName(table.GetCatalog(), table.GetSchema(), table.GetName()).WithAlias(table.GetAlias()).Build();
            }
            return SqlTable.FromName(table.GetName()).WithAlias(table.GetAlias()).Build();
        }

        /// <summary>
        /// Returns false for table functions, for derived tables not yet expanded, and for nested
        /// tables with an alias unknown to Types while name checking is on; every other case gives
        /// true.
        /// </summary>
        public bool ShouldSkipColumn(SqlTable table, ExpressionKind kind)
        {
            if (kind == ExpressionKind.Nested && checkNames && IsUnknownName(table.GetAlias()))
            {
                return false;
            }
            if (kind == ExpressionKind.TableFunction)
            {
                return false;
            }
            if (table.IsDerived() && !table.IsExpanded())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only for a nested table whose alias is unknown to Types while name checking is on.
        /// </summary>
        public bool IsPlainColumn(SqlTable table, ExpressionKind kind)
        {
            return kind == ExpressionKind.Nested && checkNames && IsUnknownName(table.GetAlias());
        }

        private static bool IsUnknownName(string name)
        {
            return !Types.IsKnownName(name);
        }
    }
}
