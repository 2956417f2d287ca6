/*
 * Exposes the current, original and default value of one item.
 */
namespace AccessDataProvider {
    internal interface IValueHolder {
        object GetValue();
        object GetOriginalValue();
        object GetDefaultValue();
    }
}
