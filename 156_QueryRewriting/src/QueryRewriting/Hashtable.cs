/*
 * Caches lists of Certificate under string keys, each tagged with a version read from a FileHandle
 * built on the same key. Store adds or overwrites an entry, Fetch returns its payload only while
 * that version still matches, and Evict drops every entry whose key is absent from a given array.
 * All three hold a lock on the entry list, and Find is called only under it.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class CacheEntry
    {
        public List<Certificate> Payload = null;
        public long Version = 0;
        public string Key = "";
    }

    internal sealed class ResponseCache
    {
        internal static byte[] CachedBytes;

        private readonly List<CacheEntry> entries = new List<CacheEntry>();

        public void Store(string d, List<Certificate> e)
        {
            lock (entries)
            {
                // Version stays 0 when c() is false, and Fetch treats a version of 0 as always
                // valid.
                long f = new FileHandle(d).c() ? new FileHandle(d).b() : 0L;
                CacheEntry g = this.Find(d);
                if (g == null)
                {
                    g = new CacheEntry();
                    entries.Add(g);
                }
                g.Key = d; g.Version = f; g.Payload = e;
            }
        }

        public List<Certificate> Fetch(string d)
        {
            lock (entries)
            {
                CacheEntry e = this.Find(d);
                if (e != null)
                {
                    // With a stored version of 5 and b() now giving 6, Fetch returns null, so the
                    // caller must call Store again.
                    if (e.Version == 0 || e.Version == new FileHandle(d).b())
                    {
                        return e.Payload;
                    }
                }
                return null;
            }
        }

        public void Evict(string[] d)
        {
            lock (entries)
            {
                // Walking backward keeps RemoveAt from shifting entries that are still to be
                // checked.
                for (int e = entries.Count - 1; e >= 0; e--)
                {
                    bool f = true;
                    for (int g = 0; g < d.Length; g++)
                    {
                        // Evict matches keys with exact Equals, while Find uses GM.
                        if (d[g].Equals(entries[e].Key))
                        {
                            f = false;
                            break;
                        }
                    }
                    if (f)
                    {
                        entries.RemoveAt(e);
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the first match or null.
        /// </summary>
        private CacheEntry Find(string d)
        {
            for (int e = 0; e < entries.Count; e++)
            {
                if (StringHelper2.GM(entries[e].Key, d))
                {
                    return entries[e];
                }
            }
            return null;
        }
    }
}
