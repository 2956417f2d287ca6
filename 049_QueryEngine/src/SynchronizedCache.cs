/*
 * Keeps CacheEntry2 objects by string key behind one private lock, so puts, fetches, removals and
 * CloseAll never interleave. CloseAll calls oc on every entry, logs each failure at level 4 when a
 * log sink exists, continues with the remaining entries, and finally empties the table.
 */
using System;

namespace QueryEngine {
    internal class SynchronizedCache : StateStore {
        private readonly Object syncRoot = new Object();
        private SynchronizedTable<String, CacheEntry2> entries;
        private ILogSink logSink;

        public SynchronizedCache(ILogSink sink) {
            this.entries = new SynchronizedTable<String, CacheEntry2>();
            this.logSink = sink;
        }

        public void Put(String key, CacheEntry2 value) {
            lock(this.syncRoot) {
                this.entries.Swap(key, value);
            }
        }

        public CacheEntry2 Fetch(String key) {
            lock(this.syncRoot) {
                // The key check and the read happen under the same lock, so an entry cannot be
                // removed between them; a missing key yields null.
                return this.entries.ContainsKey(key) ? this.entries.GetItem(key) : null;
            }
        }

        public void Remove(String key) {
            lock(this.syncRoot) {
                this.entries.RemoveItem(key);
            }
        }

        public void CloseAll() {
            lock(this.syncRoot) {
                AttributeEnumerator key = this.entries.GetKeyList();
                while(key.UK()) {
                    CacheEntry2 connection = this.entries.GetItem((String)key.UH());
                    try {
                        connection.oc();
                    }
                    catch(Exception e) {
                        // A failing entry does not stop the loop; without a log sink its error is
                        // dropped.
                        if(this.logSink != null) {
                            this.logSink.LogText(4, "", ExceptionFormatter.R(e));
                        }
                    }
                }
                this.entries.Clear();
            }
        }
    }
}
