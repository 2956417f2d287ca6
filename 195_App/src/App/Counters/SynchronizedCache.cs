/*
 * A name-keyed store of cached objects in which every add, get, remove and close-all takes the
 * same private lock, so those operations never run concurrently on one instance. CloseAll calls dG
 * on each stored object, logs failures through the optional logger, and then empties the store.
 */
using System;

namespace App.Counters {
    internal class SynchronizedCache : CacheBase {
        private readonly object syncRoot = new object();
        private KeyValueMap<string, CachedObject> entries;
        private ILogger logger;

        public SynchronizedCache(ILogger databaseContext) {
            entries = new KeyValueMap<string, CachedObject>();
            logger = databaseContext;
        }

        public void AddEntry(string name, CachedObject handle) {
            lock (this.syncRoot) {
                entries.g(name, handle);
            }
        }

        /// <summary>
        /// Checks ContainsKey before reading, so a missing name yields null rather than whatever r
        /// returns for an absent key.
        /// </summary>
        public CachedObject GetEntry(string name) {
            lock (this.syncRoot) {
                if (entries.ContainsKey(name)) return entries.r(name);
                return null;
            }
        }

        public void RemoveEntry(string name) {
            lock (this.syncRoot) {
                entries.y(name);
            }
        }

        /// <summary>
        /// A failure in one object's dG is logged, when a logger exists, and does not stop the
        /// others. The map is cleared afterwards even if some objects failed, and the lock is held
        /// for the whole loop.
        /// </summary>
        public void CloseAll() {
            lock (this.syncRoot) {
                KeyEnumerator enumerator = entries.S();
                while (enumerator.UM()) {
                    CachedObject value = entries.r((string) enumerator.Ub());
                    try {
                        value.dG();
                    }
                    catch (Exception exception) {
                        if (logger != null) {
                            logger.w(4, LogCategory.on, ExceptionFormatter.k(exception));
                        }
                    }
                }
                entries.Clear();
            }
        }
    }
}
