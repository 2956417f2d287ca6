/*
 * Renames repeated column aliases in each plain select, recursing into both sides of compound
 * selects, after a subtree walker has processed the select. Columns are scanned from last to
 * first, and each renamed column is written back before earlier ones are compared. So with three
 * columns aliased id, the result is id, id1, id2.
 */
using System;
using System.Data.Common;

namespace DataProvider {
    internal sealed class DuplicateColumnRenamer2 : RewriteStage {
        public DuplicateColumnRenamer2(RewriteStage parent, RecordList2<System.Exception> errors) : base(parent, errors) {
        }

        public override void Visit(ColumnSchemaRow node, ILookupProvider lookup) {
            if (!(node is SelectStatement)) {
                return;
            }
            // Both branches of a compound are handled separately; the compound's own column list
            // is not touched.
            if (node is CompoundSource) {
                Visit(((CompoundSource)node).GetLeft(), lookup);
                Visit(((CompoundSource)node).GetRight(), lookup);
                return;
            }
            SubtreeWalker walker = new SubtreeWalker(this, this.Errors, lookup);
            node.Accept(walker);
            DerivedTable select = (DerivedTable)node;
            ItemList2<SqlNode> columns = select.GetColumns();
            // Aliases are compared with case-sensitive Equals, and a column with a null alias is
            // never renamed. Wildcards and other column kinds keep their alias but still count as
            // matches for the columns being checked.
            for (int i = columns.GetCount() - 1; i >= 0; i--) {
                SqlNode column = columns.GetAt(i);
                if (column is WildcardSource) {
                    continue;
                }
                if (!(column is ColumnExpression) && !(column is FunctionCall)) {
                    continue;
                }
                string alias = column.GetAlias();
                int duplicates = 0;
                if (alias != null) {
                    for (int k = 0; k < columns.GetCount(); k++) {
                        if (k == i) {
                            continue;
                        }
                        SqlNode other = columns.GetAt(k);
                        if (other.GetAlias() != null && alias.Equals(other.GetAlias())) {
                            duplicates++;
                        }
                    }
                }
                if (duplicates > 0) {
                    // The suffix is the count of other columns sharing the alias, appended as
                    // text: alias total with one other match becomes total1.
                    string newAlias = string.Concat((object)alias, (object)duplicates);
                    if (column is ColumnExpression) {
                        column = new ColumnExpression(column.GetTable(), column.GetName(), newAlias, column.GetDataType());
                    }
                    else if (column is NamedColumn) {
                        column = new NamedColumn(column.GetName(), newAlias, ((NamedColumn)column).GetArguments(), true, ((NamedColumn)column).GetWindow(), ((NamedColumn)column).GetFlags());
                    }
                    else if (column is FunctionCall) {
                        column = new FunctionCall(column.GetName(), newAlias, ((FunctionCall)column).GetArguments(), ((FunctionCall)column).GetWindow());
                    }
                    columns.SetAt(i, column);
                }
            }
            select.SetColumns(columns);
        }
    }
}
