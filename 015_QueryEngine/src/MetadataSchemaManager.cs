/*
 * Reads schema rows once in the constructor to build a ColumnSet for one table, then serves as a
 * visitor that resolves each referenced expression node against that set. For every node,
 * VisitCommand attaches a ColumnDesc, either built from the matching column or a placeholder, and
 * then rejects any node whose p() is still null. The other visitor methods do nothing, and
 * GetSchema exposes the set that was built.
 */
using ur050l;
using ur168l;
using ur185l;
using ur418l;
using ur776l;
using ur784l;
using ur800l;
using ur804l;
using ur824l;
using ur857l;
using ur923l;
using ur1422l;

namespace QueryEngine {
    // Summary:
    //     Resolves the metadata of the columns that a query references.
    internal sealed class MetadataSchemaManager : IVisitorOverloads {
        private Off<IEntry> parameters;
        private string tableName;
        protected internal ColumnSet Schema;
        public MetadataSchemaManager(ConnectionBase connection, string defaultTable, Off<IEntry> parameters, Off<IEntry> schemaRows) {
            this.parameters = parameters;
            string table = null;
            if (schemaRows != null) {
                // The loop stops at the first row whose TableName is non-null, so later rows never
                // change the chosen table.
                for (int i = 0; i < schemaRows.S(); i++) {
                    if (table != null) {
                        break;
                    }
                    table = schemaRows.PQ(i).hA("TableName");
                }
                // Falls back to defaultTable when the rows give no usable name. If schemaRows is
                // null, the whole block is skipped, leaving Schema and tableName null.
                if (StringHelper.Ev(table)) {
                    table = defaultTable;
                }
                SysMetadataConnection metadata = new SysMetadataConnection(connection, null);
                ColumnDefinition[] columns = metadata.BuildColumns(table, schemaRows, false);
                ColumnDefinition[] resolved = new ColumnDefinition[columns.Length];
                for (int index = 0; index < columns.Length; index++) {
                    ColumnDefinition column = columns[index];
                    // The schema rows are indexed in the same order as the built columns, so each
                    // BaseColumnName row matches the column at the same index; when it or its row
                    // is missing, the column's own name is used.
                    string baseName = index < schemaRows.S() ? schemaRows.PQ(index).hA("BaseColumnName") : null;
                    if (baseName == null) {
                        baseName = column.H();
                    }
                    resolved[index] = ColumnInfo2.l(index, column.d(), column.d(), baseName, column.H(), column);
                }
                this.Schema = new ColumnSet(resolved);
            }
            tableName = table;
        }
        // Summary:
        //     Get the query metadata.
        public ColumnSet GetSchema() {
            return this.Schema;
        }
        public void VisitExpression(IQueryClause a) {
        }
        public void VisitSource(ColumnSpec a) {
        }
        // Summary:
        //     Resolves the metadata of the value expression.
        public void VisitCommand(INode a) {
            ResolveColumn(a, this.Schema);
            // The table slot of the error message is always filled with an empty string, not the
            // table name.
            if (a.p() == null) {
                throw ErrorFactory.q("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", new object[] { a.C(), "" });
            }
        }
        public void VisitResult(OrderSpec a) {
        }
        private void ResolveColumn(INode node, ColumnSet columns) {
            string name = node.C();
            string alias = node.S();
            string table = node.j();
            ColumnDefinition column = null;
            if (columns != null) {
                // A table-qualified match is tried first. A result of -1 falls back to a lookup by
                // name and alias alone, so an unqualified or wrongly qualified reference can still
                // resolve.
                int index = columns.S(table, name, alias);
                if (index == -1) {
                    index = columns.JR(name, alias);
                }
                if (index > -1) {
                    column = columns.S(index);
                }
            }
            if (column != null) {
                node.M(CreateColumnDesc(name, alias, column));
            } else {
                // Used when nothing matched or Schema is null. The placeholder has index -1 and
                // carries the node's own name and alias.
                node.M(new ColumnDesc(new ColumnInfo2(-1, "", "", "", "", name, node.S(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null)));
            }
        }
        private ColumnDesc CreateColumnDesc(string name, string alias, ColumnDefinition column) {
            ColumnDesc desc = new ColumnDesc(ColumnInfo2.l(column.e(), column.d(), column.Pb(), name, alias, column));
            desc.T = column.Pc();
            return desc;
        }
    }
}
