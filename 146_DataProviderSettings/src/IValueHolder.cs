/*
 * Holds a value alongside its default and original.
 */
namespace DataProviderSettings {
    internal interface IValueHolder {
        object GetValue();
        object GetDefault();
        object GetOriginal();
    }
}
