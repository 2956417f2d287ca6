/*
 * Coordinates replication of a table across every MonitorReplicator instance in the process.
 * Instances whose key (built from catalog, schema or the cacheschema setting, and table) is equal
 * share one static LockEntry. Replicate claims that entry, waiting with Monitor.Wait while it is
 * taken, and Release frees it and pulses one waiter. Each Replicate needs a matching Release, or
 * later callers wait until their timeout runs out.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace TwitterConnector
{
    /// <summary>
    /// Manager the replicate from cache to origial only once.
    /// </summary>
    sealed class MonitorReplicator : ReplicatorBase
    {
        internal sealed class LockEntry
        {            
            public object Gate = new Object();
            public bool Available = true;
        }

        /// <summary>
        /// Guards entries across all instances. Each Available flag is guarded by its own entry.
        /// </summary>
        private static readonly object syncRoot = new Object();
        /// <summary>
        /// Keyed by the string from BuildKey; entries are added on first use and never removed.
        /// </summary>
        private static readonly Dictionary<string, LockEntry> entries = new Dictionary<string, LockEntry>();

        private string cacheKey;
        private string tableName;

        private int waitTime;

        public MonitorReplicator(ConnectionSettings settings, string catalog, string schema, string table)
        {
            tableName = table;

            cacheKey = BuildKey(settings, catalog, schema, table);            

            // waitTime is the timeout in milliseconds for each Monitor.Wait call; 1200000 ms is 20
            // minutes.
            waitTime = StringUtil.O(settings.eC("ReplicateWaitTime"), 1200000);
        }

        public override void Replicate()
        {
            LockEntry key;
            // Locks are taken in the order syncRoot, then the entry, both here and in Release.
            lock (syncRoot)
            {
                if (entries.ContainsKey(cacheKey))
                {
                    key = entries[cacheKey];
                }
                else
                {
                    key = new LockEntry();
                    entries.Add(cacheKey, key);
                }

                lock (key)
                {
                    // The first caller that finds the entry free takes it and returns at once.
                    if (key.Available)
                    {
                        key.Available = false;
                        return;
                    }
                }
            }

            Object _lock = key;

            // Monitor.Wait gives up the entry's lock while it waits, which lets Release take that
            // lock and pulse.
            lock (_lock)
            {
                try
                {
                    while (!key.Available)
                    {
                        // Monitor.Wait returns false on timeout, which ends the loop; either way
                        // the entry is then marked as taken and the caller proceeds.
                        if (!wait(key, waitTime)) break;
                    }
                    key.Available = false;
                }
                catch (Exception)
                {
                    // Any exception in this block, such as an interrupted wait, surfaces as
                    // ReplicateBusyException.
                    throw new ReplicateBusyException("Replicate is busy.");
                }
            }
        }

        /// <summary>
        /// Marks the entry free and wakes one waiter; if there is no entry for the key, nothing
        /// happens.
        /// </summary>
        public override void Release()
        {
            lock (syncRoot)
            {
                string fullQCName = cacheKey;
                if (entries.ContainsKey(fullQCName))
                {
                    LockEntry key = entries[cacheKey];
                    lock (key)
                    {
                        key.Available = true;
                        pulse(key);
                    }
                }
            }
        }

        private static bool wait(object key, int millis)
        {
            return Monitor.Wait(key, millis);
        }

        private static void pulse(object key)
        {
            Monitor.Pulse(key);
        }

        /// <summary>
        /// Example: catalog "c", schema "s" and table "t" give "c.s.t". When StringUtil.Pl returns
        /// false for the cacheschema setting, that setting takes the place of "s". A null catalog
        /// or schema is left out together with its dot.
        /// </summary>
        private static string BuildKey(ConnectionSettings settings, string catalog, string schema, string table)
        {
            string fullQCName = "";
            if (catalog != null)
            {
                fullQCName += catalog + ".";
            }
            string cs;

            cs = settings.eC("cacheschema");

            schema = !StringUtil.Pl(cs) ? cs : schema;

            if (schema != null)
            {
                fullQCName += schema + ".";
            }
            fullQCName += table;
            return fullQCName;
        }
    }
}
