/*
 * Returns the value at a row and column index pair.
 */
namespace AccessDataProvider {
    internal interface IValueGetter {
        object GetValue(int row, int column);
    }
}
