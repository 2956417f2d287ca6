/*
 * Converts a value under the given alter options.
 */
namespace DataProviderSettings {
    internal interface IConverter {
        object Convert(object value, AlterOptions options);
    }
}
