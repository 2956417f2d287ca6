/*
 * Holds one lookup table from string keys to lists of search rows, created empty.
 */
using System;

namespace NetSuiteConnector
{
    internal sealed class RecordIndex
    {
        public LookupTable<string, ItemList2<SearchRow>> Index = new LookupTable<string, ItemList2<SearchRow>>();

        public RecordIndex()
        {
        }
    }
}
