/*
 * Removes constant items from a select list and keeps the list from ending up empty. In the
 * SelectList step, at the level admitted by the state stack check, ConstNode items are dropped
 * unless keepConstants or nested is set. If nothing is left, a single placeholder column is taken
 * from the query's identifier table or, failing that, an integer constant 1 aliased COLUMN0.
 */
using System;

#pragma warning disable CS1591

namespace QueryRewriting {
    internal sealed class EmptySelectListRewriter : BaseRewriter {
        private ConfigReader reader;

        private bool keepConstants;

        private QueryDefinition query;

        private bool nested;

        protected override ColumnCollection<T> RewriteList<T>(ColumnCollection<T> list) {
            if (currentStep != BindingContext.SelectList) {
                return list;
            }
            // Lists that the state stack check does not admit are returned unchanged.
            if (!(stateStack.u() || stateStack.F().c == BindingContext.None)) {
                return list;
            }
            ColumnCollection<T> kept = new ColumnCollection<T>();
            bool droppedConstant = false;
            ListEnumerator<T> items = list.N();
            try {
                while (items.MoveNext()) {
                    T item = items.Current;
                    if (item is ConstNode && !keepConstants && !nested) {
                        droppedConstant = true;
                    } else {
                        kept.Add(item);
                    }
                }
            } finally {
                if (items != null) {
                    ((IDisposable)items).Dispose();
                }
            }
            // A non-empty list with no dropped constants comes back as the same object. With both
            // flags off, SELECT a, 1 keeps only a, while SELECT 1, 2 keeps nothing and falls
            // through to the placeholder.
            if (!droppedConstant && list.j() != 0) {
                return list;
            }
            if (kept.j() > 0) {
                return kept;
            }
            MappingSpec table = query.j().GetIdentifier();
            // Without a reader or an identifier table, the constant placeholder is used.
            if (reader == null) {
                kept.Add((T)(object)new ConstNode("COLUMN0", new RowMatch(LiteralKind.Integer, "1")));
                return kept;
            }
            if (table == null) {
                kept.Add((T)(object)new ConstNode("COLUMN0", new RowMatch(LiteralKind.Integer, "1")));
                return kept;
            }
            if (table.wL()) {
                ColumnDescriptor[] columns = reader.Kd(table.j(), table.L(), table.M());
                NamedReference column = null;
                // The first descriptor for which IsSigned holds is preferred, then the first
                // descriptor of any kind, then the constant; each column is built with
                // GetNativeTypeName for both name arguments.
                foreach (ColumnDescriptor descriptor in columns) {
                    if (descriptor.IsSigned()) {
                        column = new NamedExpression(table, descriptor.GetNativeTypeName(), descriptor.GetNativeTypeName());
                        break;
                    }
                }
                if (column == null) {
                    if (columns.Length > 0) {
                        column = new NamedExpression(table, columns[0].GetNativeTypeName(), columns[0].GetNativeTypeName());
                    } else {
                        column = new ConstNode("COLUMN0", new RowMatch(LiteralKind.Integer, "1"));
                    }
                }
                kept.Add((T)(object)column);
            } else {
                // Otherwise the first definition column of the table's source is referenced by its
                // alias; if the source has no definition columns, the empty list is returned.
                SourceItem source = table.k();
                ColumnCollection<NamedReference> definitions = source.GetDefinitionColumns();
                if (definitions != null && definitions.j() > 0) {
                    NamedReference first = definitions.N(0);
                    NamedExpression column = new NamedExpression(table, first.GetAlias());
                    kept.Add((T)(object)column);
                }
            }
            return kept;
        }
    }
}
