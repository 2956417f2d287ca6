using System.Collections.Generic;

namespace QuickBooksAdapter {
    /// <summary>
    /// Generic map with put, get, clear, and collections of its keys and values. IMapCollection
    /// specializes it for range lists.
    /// </summary>
    interface IKeyValueMap<TKey,TValue> {
        void Put(TKey key, TValue value);
        TValue Get(TKey key);
        ICollection<TValue> Values();
        ICollection<TKey> Keys();
        void Clear();
    }
}
