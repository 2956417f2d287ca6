/*
 * A node factory that can also enumerate its values.
 */
namespace DataProviderSettings {
    internal interface IEnumerable2 : INodeFactory {
        ValueEnumerator GetValues();
    }
}
