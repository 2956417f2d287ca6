/*
 * Converts a value in the context of a data column.
 */
namespace AccessDataProvider {
    internal interface IValueConverter {
        object Convert(IDataColumn column, object value);
    }
}
