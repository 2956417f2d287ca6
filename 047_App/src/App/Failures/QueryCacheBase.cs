/*
 * Caches one row reader per source and name pair and keeps a map of named references. Subclasses
 * decide how a reader is created and how a name is looked up. GetOrCreateQuery returns an existing
 * reader when the combined key matches, ignoring case. Otherwise it packs the arguments into
 * QueryOptions and calls the subclass's CreateQuery, and CloseAll resets every cached reader and
 * empties the cache. QueryFactory picks a range reader when the resolved name parses as a sheet
 * reference and a buffered reader otherwise.
 */
using System;
using System.Collections.Generic;

namespace App.Failures
{
    internal abstract class QueryCacheBase
    {
        private readonly CellList<CacheEntry> entries = new CellList<CacheEntry>();
        private KeyValueMap<string, string> namedReferences =
                new KeyValueMap<string, string>();

        public RowReaderBase GetOrCreateQuery(string source, string name, int maxRows, int skipRows, string commandText,
                            ReadFlags flags)
        {
            CacheEntry entry = null;
            CacheKey key = new CacheKey(source, name);
            // The loop does not break, so the last matching entry would be used. In practice
            // duplicates are never added, because a match returns before anything is added.
            for (int index = 0;
                     index < entries.GetCount(); index++)
            {
                if (StringUtil2.EqualsIgnoreCase(key.Name, entries.GetAt(index).Key.Name))
                {
                    entry = entries.GetAt(index);
                }
            }
            if (entry != null)
            {
                // A cached reader is returned as is. The row limits, command text and flags passed
                // to this call are not applied to it.
                return entry.Query;
            }
            else
            {
                QueryOptions options = new QueryOptions();
                options.SkipRows = skipRows;
                options.MaxRows = maxRows;
                options.CommandText = commandText;
                options.Flags = flags;

                entry = new CacheEntry();
                entry.Key = key;
                entry.Query = CreateQuery(name, options);
                entries.Add(entry);
                return entry.Query;
            }
        }

        public void CloseAll()
        {
            for (int index = 0; index < entries.GetCount(); index++)
            {
                CacheEntry entry = entries.GetAt(index);
                // Each reader is reset before the cache is emptied. Streaming readers also drop
                // their buffered rows, which Reset alone keeps.
                entry.Query.Reset();
                if (entry.Query is StreamingRowReader)
                {
                    StreamingRowReader reader = (StreamingRowReader)entry.Query;
                    reader.ClearBuffer();
                }
            }
            entries.Clear();
        }

        public void SetNamedReference(string name, string reference)
        {
            // Removing first makes Put always replace any existing reference for the name.
            if (namedReferences.ContainsKey(name))
            {
                namedReferences.Remove(name);
            }
            namedReferences.Put(name, reference);
        }

        public string GetNamedReference(string name)
        {
            if (namedReferences.ContainsKey(name))
            {
                return namedReferences.Get(name);
            }
            return null;
        }

        protected QueryCacheBase() { }

        public abstract RowReaderBase CreateQuery(string name, QueryOptions options);

        public abstract string LookupName(string name);

        public static class QueryFactory
        {
            public static RowReaderBase Create(SheetReader2 reader, string name, QueryOptions options)
            {
                // Text containing '#' or '!' that parses as a sheet reference gets a
                // RangeRowReader. Anything else, including text whose parse fails, is read as a
                // named sheet through BufferedRowReader.
                SheetReference reference = SheetReference.Parse(reader.ResolveText(name));
                if (reference != null)
                {
                    return new RangeRowReader(reference, options, reader);
                }
                return new BufferedRowReader(name, options, reader);
            }
        }

        private sealed class CacheKey
        {
            public readonly string Name;

            public CacheKey(string source, string name)
            {
                // Example: source "data" and name "Sheet1" give the key "data_Sheet1", which is
                // compared without regard to case.
                this.Name = source + "_" + name;
            }
        }

        private sealed class CacheEntry
        {
            public CacheKey Key;
            public RowReaderBase Query;
        }
    }
}
