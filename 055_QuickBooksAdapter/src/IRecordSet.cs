/*
 * Row set built on IStorageProvider. It takes bounds as first, last, offset and limit, and is
 * initialized from an ITableModel with a mode and columns. It also offers distinct and order
 * settings, row, page and column access, per-row transformation, a result listener and a check
 * against FBv conditions.
 */
namespace QuickBooksAdapter {
    interface IRecordSet : IStorageProvider {
        void SetBounds(int first, int last, int offset, int limit);
        IRowSource GetRowSource();
        int GetRowCount();
        void Initialize(ITableModel model, int mode, ColumnInfo[] columns);
        void SetDistinct(bool distinct);
        void CopyFrom(IRecordSet other);
        /// <summary>
        /// Two ApplyFilter overloads. One takes a force flag and returns a bool. The other filters
        /// a given list of rows and returns a list.
        /// </summary>
        bool ApplyFilter(bool force);
        JsonFragmentList<IEntityCollection> ApplyFilter(JsonFragmentList<IEntityCollection> rows);
        JsonFragmentList<IEntityCollection> GetRows();
        int GetPageSize();
        ColumnInfo[] GetColumns();
        bool UpdateOrder(bool ascending);
        bool IsEmpty();
        bool IsComplete();
        void SetListener(IResultListener listener);
        IEntityCollection Transform(IEntityCollection row);
        bool Accepts(JsonFragmentList<FBv> conditions);
        string GetDescription();
    }
}
