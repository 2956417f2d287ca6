/*
 * Minimal generic dictionary: add a pair, get by key, list keys and values, and clear.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataProviderSettings {
    internal interface IDictionaryBase<TKey, TValue> {
        void Add(TKey key, TValue value);
        TValue Get(TKey k);
        ICollection<TValue> GetValues();
        ICollection<TKey> GetKeys();
        void Clear();
    }
}
