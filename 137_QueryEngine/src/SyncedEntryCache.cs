/*
 * Keeps Disposable entries by string key behind a single lock object, so Store, Fetch, Evict and
 * Purge never run their map access concurrently.
 */
namespace QueryEngine
{
    internal class SyncedEntryCache : IFileCache
    {
        private SyncHashtable<string, Disposable> entries = new SyncHashtable<string, Disposable>();
        private ILogSink2 logSink;
        private readonly object syncLock = new object();
        public SyncedEntryCache(ILogSink2 logSink)
        {
            this.logSink=logSink;
        }

        public void Store(string key, Disposable entry)
        {
            lock (syncLock)
            {
                this.entries.Put(key, entry);
            }
        }

        /// <summary>
        /// Returns null for a missing key.
        /// </summary>
        public Disposable Fetch(string key)
        {
            lock (syncLock)
            {
                if (this.entries.ContainsKey(key))
                {
                    return this.entries.Get(key);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Removes the entry without calling Clear on it.
        /// </summary>
        public void Evict(string key)
        {
            lock (syncLock)
            {
                this.entries.Remove(key);
            }
        }

        /// <summary>
        /// Calls Clear on every entry and then empties the map. An entry that throws is logged and
        /// skipped, so one failure does not stop the rest.
        /// </summary>
        public void Purge()
        {
            lock (syncLock) { 
                KeyEnumerator keys = this.entries.GetKeySnapshot();

                while (keys.NN())
                {
                    Disposable entry=this.entries.Get((string)keys.NP());

                    try
                    {
                        entry.Clear();
                    }
                    catch (System.Exception ex)
                    {
                        if (this.logSink != null)
                        {
                            // Failures are written at level 4 when a log sink is set; otherwise
                            // they are dropped.
                            this.logSink.WriteLine(4, "", ExceptionFormatter.k(ex));
                        }
                    }
                }


                this.entries.Clear();
            }
        }
    }
}
