/*
 * Keeps cached statements by string key behind one lock, so puts, lookups, removals and the bulk
 * clear never interleave. ClearAll calls kp() on every entry before emptying the store. It catches
 * the exception from any failing entry and logs it when a logger exists, so one failure does not
 * stop the rest.
 */
using System;
using Archiving;

namespace Archiving
{
    internal class ThreadSafeCache : CacheBase
    {
        private KeyedStore<string, CachedStatement> entries;

        private ConnectionLogger logger;

        private readonly object syncRoot = new object();

        public ThreadSafeCache(ConnectionLogger a)
        {
            this.entries = new KeyedStore<string, CachedStatement>();
            this.logger = a;
        }

        public void Put(string a, CachedStatement c)
        {
            lock (this.syncRoot)
            {
                this.entries.e(a, c);
            }
        }

        /// <summary>
        /// The ContainsKey check and the read happen under the same lock, so no other thread can
        /// remove the entry in between. A missing key returns null.
        /// </summary>
        public CachedStatement Get(string a)
        {
            lock (this.syncRoot)
            {
                if (this.entries.ContainsKey(a))
                {
                    return this.entries.e(a);
                }
                else
                {
                    return null;
                }
            }
        }

        public void Remove(string a)
        {
            lock (this.syncRoot)
            {
                this.entries.b(a);
            }
        }

        public void ClearAll()
        {
            lock (this.syncRoot)
            {
                ParamEnumerator a;
                CachedStatement c;
                // Each entry is read by the key from the store's enumerator while the lock is
                // still held.
                for (a = this.entries.G(); a.aT();)
                {
                    c = this.entries.e((string) a.aR());
                    try
                    {
                        c.kp();
                    }
                    catch (Exception d)
                    {
                        // Failures are logged only when a logger was supplied; otherwise they are
                        // dropped and the loop continues.
                        if (this.logger != null)
                        {
                            this.logger.dd(4, LogEntry.CoreGeneral, ExceptionFormatter.A(d), new object[0]);
                        }
                    }
                }

                this.entries.Clear();
            }
        }
    }
}
