/*
 * Walks a query tree and remaps table references, and column references bound to tables, through a
 * chain of table mappings. In detect-only mode it leaves the tree as it is and only records that a
 * mapping would apply. The public Rewrite stores the mappings, resets the per-call change flag and
 * visits the statement. The tree walker then calls the two Rewrite overrides, which share those
 * mappings and flags.
 */
namespace QueryEngine
{
    internal sealed class QueryRewriter2 : QueryTreeRewriter
    {
        // Fields
        private ItemList<ITableMapping> mappings;
        private bool changed = false;
        private bool detectOnly = false;
        /// <summary>
        /// Unlike changed, this flag is never reset, so it accumulates over every Rewrite call.
        /// Only detect-only runs set it.
        /// </summary>
        private bool wasChanged = false;
        private bool mappingOption = false;

        // Methods
        public QueryRewriter2(bool detectOnly, bool mappingOption)
        {
            this.detectOnly = detectOnly;
            this.mappingOption = mappingOption;
        }

        public bool Rewrite(ItemList<ITableMapping> mappings, CommandParameter statement)
        {
            this.mappings = mappings;
            this.changed = false;
            this.VisitNode(statement);
            return this.changed;
        }

        public bool WasChanged()
        {
            return this.wasChanged;
        }

        protected override TableInfo Rewrite(TableInfo table)
        {
            // Derived or already resolved tables go to the base walker without being mapped.
            if (table.IsDerived() || table.IsResolved())
            {
                return base.Rewrite(table);
            }
            TableInfo mapped = table;
            using (ColumnEnumerator<ITableMapping> enumerator = this.mappings.CreateEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // Each mapping receives the previous mapping's result, so with mappings A then
                    // B a table is mapped by A and then by B. A change is detected by reference,
                    // so a mapping signals "no change" by returning the same instance.
                    mapped = enumerator.Current.MapTable(mapped, this.mappingOption);
                }
            }
            if (!object.ReferenceEquals(mapped, table))
            {
                this.changed = true;
            }
            if (this.detectOnly)
            {
                this.wasChanged = this.wasChanged || this.changed;
                return table;
            }
            return mapped;
        }

        protected override Expression Rewrite(Expression expression)
        {
            if (expression is ColumnExpression)
            {
                TableInfo table;
                if (expression.GetTable() != null)
                {
                    table = expression.GetTable();
                }
                else
                {
                    table = this.currentNode.GetCurrentTable();
                }
                if (table != null)
                {
                    TableInfo original = table;
                    using (ColumnEnumerator<ITableMapping> enumerator = this.mappings.CreateEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            table = enumerator.Current.MapTable(table, this.mappingOption);
                        }
                    }
                    // Columns are rebuilt only when the mapping chain yields a different table
                    // that is also resolved. In non-detect mode this branch does not set changed,
                    // so Rewrite's return value then reflects table rewrites only.
                    if (!object.ReferenceEquals(original, table) && table.IsResolved())
                    {
                        if (this.detectOnly)
                        {
                            this.changed = true;
                            this.wasChanged = true;
                            return base.Rewrite(expression);
                        }
                        if (expression is ProjectionClause)
                        {
                            // The new table is a fresh TableInfo carrying just the mapped name.
                            // The column branch below also copies the column name, alias, path and
                            // options.
                            return new ProjectionClause(new TableInfo(table.GetName()));
                        }
                        return new ColumnExpression(new TableInfo(table.GetName()), expression.GetColumnName(), expression.GetAlias(), expression.GetPath(), expression.GetOptions());
                    }
                }
            }
            return base.Rewrite(expression);
        }
    }
}
