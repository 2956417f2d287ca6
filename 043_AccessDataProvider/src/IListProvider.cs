/*
 * Hands out a mutable List of entries, which Clear empties.
 */
using System.Collections.Generic;

namespace AccessDataProvider {
    internal interface IListProvider {
        List<ListEntry> GetEntries();
        void Clear();
    }
}
