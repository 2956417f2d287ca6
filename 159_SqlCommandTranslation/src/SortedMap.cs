/*
 * A SortedDictionary subclass that adds only a public parameterless constructor.
 */
using System.Collections.Generic;
namespace SqlCommandTranslation {
    internal class SortedMap<TKey, TValue> : SortedDictionary<TKey, TValue> {
        public SortedMap() {
        }
    }
}
