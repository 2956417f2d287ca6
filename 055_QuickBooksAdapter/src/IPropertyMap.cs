/*
 * Reads string properties by name and lists the property names. It declares no setter.
 */
namespace QuickBooksAdapter {
    interface IPropertyMap {
        string Get(string name);
        string[] GetNames();
    }
}
