/*
 * Returns the untyped value found at a row and column position.
 */
namespace QuickBooksAdapter {
    interface ICellSource {
        object GetValue(int row, int column);
    }
}
