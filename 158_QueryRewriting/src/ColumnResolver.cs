/*
 * Finds the column mapping entries that a column expression refers to, using mappings keyed by
 * lowercase table name. ResolveColumns resets the resolved field, walks the column with the
 * overridden Rewrite, and returns whatever that walk passed to resolved; exceptions during the
 * walk are swallowed, so a failure returns the entries gathered up to that point.
 */
using System;

#pragma warning disable CS1591

namespace QueryRewriting {
    internal class ColumnResolver : BaseRewriter {
        private readonly LookupTable<string, ColumnMapping> tableColumns;

        /// <summary>
        /// Holds the entries gathered by the current ResolveColumns call; it is replaced at the
        /// start of each call.
        /// </summary>
        private ColumnMapping resolved = new ColumnMapping();

        public ColumnResolver(LookupTable<string, ColumnMapping> tableColumns) {
            this.tableColumns = tableColumns;
        }

        protected override NamedReference Rewrite(NamedReference column) {
            if (column is NamedExpression) {
                NamedExpression expression = (NamedExpression)column;
                MappingSpec owner = expression.GetOwner();
                if (owner != null && owner.F() != null) {
                    string key = owner.F().ToLower();
                    // The owner's lowercase name is tried first, and a hit there returns at once
                    // without scanning the other tables.
                    if (tableColumns.ContainsKey(key)) {
                        ColumnMapping mapping = tableColumns.t(key);
                        int index = mapping.M(expression.GetName(), expression.GetAlias());
                        if (index > -1) {
                            resolved.F(mapping.o(index));
                            return column;
                        }
                    }
                }
                // Fallback when the owner is absent, unknown or has no matching column: every
                // candidate mapping reached through the keys is checked and each hit is passed on,
                // so one column can yield entries from several tables.
                IStreamSource keys = tableColumns.Jn();
                while (keys.cb()) {
                    string tableKey = keys.cI().ToString();
                    ColumnMapping candidate = tableColumns.t(tableKey);
                    int index = candidate.M(expression.GetName(), expression.GetAlias());
                    if (index > -1) {
                        resolved.F(candidate.o(index));
                    }
                }
                return column;
            }
            if (column is ExistsPredicate) {
                // For ExistsPredicate the walk continues into its parent node.
                Rewrite(column.GetParentNode());
                return column;
            }
            return base.Rewrite(column);
        }

        public ColumnMapping ResolveColumns(NamedReference column) {
            try {
                resolved = new ColumnMapping();
                Rewrite(column);
            } catch (Exception) {
            }
            return resolved;
        }
    }
}
