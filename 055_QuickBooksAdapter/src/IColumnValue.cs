/*
 * Pairs a column description with its FieldValue.
 */
namespace QuickBooksAdapter {
    interface IColumnValue {
        ColumnInfo GetColumn();
        FieldValue GetValue();
    }
}
