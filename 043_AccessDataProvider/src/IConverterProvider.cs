/*
 * Chooses a value converter for a given data column.
 */
namespace AccessDataProvider {
    internal interface IConverterProvider {
        IValueConverter GetConverter(IDataColumn column);
    }
}
