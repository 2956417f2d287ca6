/*
 * Adds key, name and value triples and finds a node match for a key from a start position.
 */
namespace DataProviderSettings {
    internal interface ILookupTable {
        void Add(string key, string name, string value);
        NodeMatch Find(string key, int start);
    }
}
