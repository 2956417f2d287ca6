/*
 * A SortedMap subclass that adds only a public parameterless constructor.
 */
namespace SqlCommandTranslation {
    internal class SortedCache<TKey, TValue> : SortedMap<TKey, TValue> {
        public SortedCache() {
        }
    }
}
