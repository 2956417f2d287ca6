/*
 * Holds cache rows in one static table shared by every instance in the process, and locks on that
 * table for each access. Open and Close do nothing. Get returns a clone so callers cannot change
 * the stored row, while Put stores the given row as is or removes the key when the row is null.
 */
using System.Threading;



namespace NetSuiteConnector

{
    sealed class MemoryCacheStore : ICacheStore

    {

        private static LookupTable<string, SearchRow> Entries = new LookupTable<string, SearchRow>();



        public void Open()

        {

        }



        public void Close()

        {

        }



        /// <summary>
        /// Returns null for an unknown key; otherwise TableDataFactory.Clone copies the row.
        /// </summary>
        public SearchRow Get(string key)

        {

            object syncRoot;

            Monitor.Enter(syncRoot = MemoryCacheStore.Entries);

            SearchRow result;

            try

            {

                if (MemoryCacheStore.Entries.ContainsKey(key))

                {

                    result = TableDataFactory.Clone(MemoryCacheStore.Entries.w(key));

                }

                else

                {

                    result = null;

                }

            }

            finally

            {

                Monitor.Exit(syncRoot);

            }

            return result;

        }



        /// <summary>
        /// A null row removes the key if present; any other row is stored without copying, so later
        /// changes by the caller show up in the cache.
        /// </summary>
        public void Put(string key, SearchRow row)

        {

            object syncRoot;

            Monitor.Enter(syncRoot = MemoryCacheStore.Entries);

            try

            {

                if (row == null)

                {

                    if (MemoryCacheStore.Entries.ContainsKey(key))

                    {

                        MemoryCacheStore.Entries.O(key);

                    }

                }

                else

                {

                    MemoryCacheStore.Entries.J(key, row);

                }

            }

            finally

            {

                Monitor.Exit(syncRoot);

            }

        }

    }

}
