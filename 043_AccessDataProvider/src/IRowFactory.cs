/*
 * Creates a column reader for stepping through a row.
 */
namespace AccessDataProvider {
    internal interface IRowFactory {
        IColumnReader CreateReader();
    }
}
