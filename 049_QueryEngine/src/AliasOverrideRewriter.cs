/*
 * Rewrites query fields during the base rewriter's Rewrite phase so their schema and table parts
 * follow a bit mask, filling missing parts from configured overrides. It also runs the same
 * processing on subqueries used as FROM items. The setters configure the mask and overrides, and
 * the base class drives traversal through the two Rewrite overrides.
 */
namespace QueryEngine {
    internal sealed class AliasOverrideRewriter : SqlTreeRewriter {
        private int maxNameLength;
        private int replaceFlags;
        private string schemaOverride;
        private string aliasOverride;
        public AliasOverrideRewriter() {
            this.maxNameLength = -1;
            // Bit 4 governs the schema part and bit 2 the table part. A cleared bit makes Rewrite
            // set that part to null. The default 7 sets both bits.
            this.replaceFlags = 7;
            this.schemaOverride = null;
            this.aliasOverride = null;
        }
        public void SetReplaceFlags(int flags) {
            this.replaceFlags = flags;
        }
        public void SetSchemaOverride(string schema) {
            schemaOverride = schema;
        }
        public void SetAliasOverride(string alias) {
            this.aliasOverride = alias;
        }
        protected override QueryField Rewrite(QueryField field) {
            if (currentPhase == ResolveMode.Rewrite) {
                string schema = null;
                string originalSchema = field.GetSchemaName();
                // The schema is kept when present, and taken from schemaOverride only when the
                // field has none. Example: flags 2 on field dbo.t.c gives schema null and table t,
                // so the field is rebuilt.
                if ((this.replaceFlags & 4) > 0) {
                    schema = originalSchema;
                    if (schema == null) {
                        schema = this.schemaOverride;
                    }
                }
                string table = null;
                string originalTable = field.GetTableName();
                if ((this.replaceFlags & 2) > 0) {
                    table = originalTable;
                    if (table == null) {
                        table = this.aliasOverride;
                    }
                }
                string originalColumn = field.GetColumnName();
                string column = originalColumn;
                if (this.maxNameLength > 0) {
                    if (column != null && column.Length > this.maxNameLength) {
                        column = StringUtil2.Substring(column, 0, this.maxNameLength);
                    }
                }
                bool changed = false;
                if (!(StringUtil.AreEqual(originalSchema, schema) && StringUtil.AreEqual(originalTable, table) && StringUtil.AreEqual(originalColumn, column))) {
                    changed = true;
                }
                if (changed) {
                    // A new field is built only when some part differs. Its alias stays the
                    // field's own when that differs from the column, otherwise it is the original
                    // column name; all other links are carried over.
                    field = new QueryField(schema, table, column, field.HasDifferentAlias() ? field.GetAlias() : originalColumn, field.GetTableRef(), field.GetParentField(), field.GetNestedQuery(), field.GetGroupSpec(), field.GetAggregateSpec(), field.GetSortSpec());
                }
            }
            return base.Rewrite(field);
        }
        protected override ColumnBase Rewrite(ColumnBase column) {
            if (column is FromItem) {
                // The cast assumes every FromItem targets a SubqueryClause. Its inner query is
                // cloned and processed, and the item is replaced with one wrapping the clone only
                // when ProcessQuery returns true.
                ColumnSource source = (ColumnSource)((SubqueryClause)column.GetTarget()).GetInnerExpression().Clone();
                if (ProcessQuery(new SqlText((IQueryNode)source))) {
                    column = new FromItem(column.GetAlias(), new SubqueryClause(source));
                }
            }
            return base.Rewrite(column);
        }
    }
}
