/*
 * Walks a statement's source and reports every table reference it visits to a listener. Collect
 * switches the base visitor to table traversal, visits each table of a FromTableQuery or the
 * single source of any other statement, and VisitSource notifies the listener before continuing
 * the base traversal.
 */
namespace App.Counters {
    internal sealed class TableReferenceCollector : SqlVisitor {
        private ITableListener listener;

        public TableReferenceCollector(ITableListener sqlVisitor) {
            listener = sqlVisitor;
        }

        /// <summary>
        /// A statement that is neither a FromTableQuery nor has a cR() source is left without any
        /// notification.
        /// </summary>
        public void Collect(SchemaSource sqlTableExprEx) {
            azi = TraversalMode.Tables;
            if (sqlTableExprEx is FromTableQuery) {
                FromTableQuery query = (FromTableQuery) sqlTableExprEx;
                this.Jx<TableReference>(query.y());
            }
            else if (sqlTableExprEx.cR() != null) {
                VisitSource(sqlTableExprEx.cR());
            }
        }

        /// <summary>
        /// The listener is told about the reference before the base visitor descends into it, so
        /// outer references are reported before nested ones.
        /// </summary>
        protected override TableReference VisitSource(TableReference sqlTableName) {
            listener.Jf(null, sqlTableName);
            TableReference table = base.VisitSource(sqlTableName);
            return table;
        }
    }
}
