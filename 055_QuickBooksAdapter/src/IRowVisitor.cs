/*
 * Visitor over tables, query nodes, columns and FAF indexes. IVisitable.Accept takes it.
 */
namespace QuickBooksAdapter {
    interface IRowVisitor {
        void VisitRecord(TableMeta table);
        void VisitTable(QueryNode node);
        void VisitField(ColumnDef column);
        void VisitIndex(FAF index);
    }
}
