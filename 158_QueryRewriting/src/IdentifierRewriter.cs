/*
 * Rewrites table and column identifiers. Table names can be truncated to maxIdentifierLength and
 * placed under targetSchema, column names can be replaced from the per-table columnRenames map,
 * and in alias mode columns are named by their aliases. Table rewriting records each truncated
 * name in truncatedTables, column rewriting renames the owner table through the same truncation,
 * and the nested flag limits select-list aliasing to top-level columns.
 */
using System;

#pragma warning disable CS1591

namespace QueryRewriting {
    internal class IdentifierRewriter : BaseRewriter {
        private bool useAliases;

        private string targetSchema;

        private int maxIdentifierLength;

        private LookupTable<string, LookupTable<string, string>> columnRenames;

        /// <summary>
        /// Keyed by the lowercase original table name; only the first table seen under a key is
        /// recorded.
        /// </summary>
        private LookupTable<string, MappingSpec> truncatedTables;

        private bool nested;

        private bool truncateIdentifiers;

        protected override MappingSpec Rewrite(MappingSpec table) {
            string name;
            if (truncateIdentifiers) {
                name = TruncateName(table.M());
                if (!StringUtil.nk(name, table.M())) {
                    string key = table.M().ToLower();
                    if (!truncatedTables.ContainsKey(key)) {
                        truncatedTables.j(key, MappingSpec.j((string)null, targetSchema, name).B(null).P(null).j(null).u(null).F(null).v());
                    }
                }
            } else {
                name = table.M();
            }
            // The table is rebuilt under targetSchema only when useAliases is off and not all
            // three checks hold (StringUtil.uu on j() and on L(), and the name unchanged);
            // otherwise base.Rewrite handles it.
            if (!useAliases && !(StringUtil.uu(table.j()) && StringUtil.uu(table.L()) && StringUtil.nk(name, table.M()))) {
                Binding binding = table.q();
                if (binding != null) {
                    // The binding's target and the source table are rewritten recursively so they
                    // get the same renaming.
                    MappingSpec target = Rewrite(binding.E());
                    binding = new Binding(binding.r(), target, binding.Y(), binding.P(), binding.D());
                }
                MappingSpec source = table.o();
                if (source != null) {
                    source = Rewrite(source);
                }
                if (table.wd()) {
                    return MappingSpec.j((string)null, targetSchema, name).B(table.v()).P(binding).j(source).u(table.k()).F(table.i()).v();
                }
                return MappingSpec.j((string)null, targetSchema, name).B(null).P(binding).j(source).u(table.k()).F(table.i()).v();
            }
            return base.Rewrite(table);
        }

        protected override NamedReference Rewrite(NamedReference column) {
            if (!(column is NamedExpression) || column is ComputedColumn) {
                // Non-column nodes and ComputedColumn are walked by the base with nested set, so
                // columns inside them lose their select-list alias; the previous value is restored
                // afterwards.
                bool wasNested = nested;
                nested = true;
                column = base.Rewrite(column);
                nested = wasNested;
                return column;
            }
            string name = column.IsDelimited() && useAliases ? column.GetAlias() : column.GetName();
            string tableKey = StringUtil.Gn(column.GetOwnerName());
            if (StringUtil.uu(tableKey)) {
                // An unqualified column falls back to the current node's keyword, lowercased, as
                // its table key.
                tableKey = currentNode.GetKeyword().ToLower();
            }
            // A columnRenames entry for the table and the column's own name overrides the name
            // chosen above.
            if (columnRenames.ContainsKey(tableKey)) {
                LookupTable<string, string> renames = columnRenames.t(tableKey);
                if (renames.ContainsKey(column.GetName())) {
                    name = renames.t(column.GetName());
                }
            }
            // In alias mode, a column already aliased to the chosen name is returned as is;
            // otherwise the name becomes the alias of a top-level select-list column and is
            // dropped everywhere else.
            if (useAliases) {
                if (StringUtil.nk(column.GetAlias(), name)) {
                    return column;
                }
                if (currentStep == BindingContext.SelectList && !nested) {
                    return new NamedExpression(column.GetOwner(), column.GetName(), name, column.GetReferencedNode());
                }
                return new NamedExpression(column.GetOwner(), column.GetName(), column.GetReferencedNode());
            }
            // Without aliases, the owner table goes through RenameTable, the chosen name replaces
            // the column name, and only top-level select-list columns keep their alias.
            MappingSpec owner = RenameTable(column.GetOwner());
            if (currentStep == BindingContext.SelectList && !nested) {
                return new NamedExpression(owner, name, column.GetAlias(), column.GetReferencedNode());
            }
            return new NamedExpression(owner, name, column.GetReferencedNode());
        }

        private string TruncateName(string name) {
            string result = name;
            // Names shorter than the limit, and every name when the limit is zero or negative, are
            // returned unchanged.
            if (truncateIdentifiers && maxIdentifierLength > 0 && result.Length >= maxIdentifierLength) {
                // With an underscore after the first character, head and tail are taken around the
                // last underscore, and head is passed to StringSlice.s with maxIdentifierLength
                // minus the tail length; a limit of 16 and an 8-character tail give a count of 8.
                if (name.LastIndexOf('_') > 0) {
                    string head = StringSlice.s(name, 0, name.LastIndexOf('_'));
                    string tail = StringSlice.h(name, name.LastIndexOf('_'));
                    result = StringSlice.s(head, 0, maxIdentifierLength - tail.Length) + tail;
                } else {
                    result = StringSlice.s(name, 0, maxIdentifierLength);
                }
            }
            return result;
        }

        private MappingSpec RenameTable(MappingSpec table) {
            MappingSpec result = table;
            // A null owner passes through, and a table whose name comes back from TruncateName
            // unchanged is returned as the same object.
            if (table != null) {
                string name = TruncateName(table.M());
                if (!StringUtil.nk(name, table.M())) {
                    if (table.wd()) {
                        result = MappingSpec.j(table.j(), table.L(), name).B(table.v()).P(table.q()).j(table.o()).u(table.k()).F(table.i()).v();
                    } else {
                        result = MappingSpec.j(table.j(), table.L(), name).B(null).P(table.q()).j(table.o()).u(table.k()).F(table.i()).v();
                    }
                }
            }
            return result;
        }
    }
}
