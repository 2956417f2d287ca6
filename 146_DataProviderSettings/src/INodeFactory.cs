/*
 * Creates child factories by name and finds name matches from a start position.
 */
namespace DataProviderSettings {
    internal interface INodeFactory {
        INodeFactory CreateChild(string name);
        NodeMatch Find(string name, int start);
    }
}
