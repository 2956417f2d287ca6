/*
 * Describes a cached job result by its key terms, its requested columns, its row limit, and the id
 * and expiry of the SearchJob that produced it. It also decides whether a cached entry can serve a
 * new request. CreateFromSpecWithSource takes keys from a pipe-separated spec and lower-cased
 * column names from the handle. FindMatch returns the first entry in list order that the target
 * Matches. A match needs the same key set, no columns beyond the cached ones, a limit within the
 * cached one, and an expiry later than now plus margin. RemoveExpired drops entries whose expiry
 * is already past.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    class CacheEntry
    {
        /// <summary>
        /// Only presence matters in both maps; every value stored is "".
        /// </summary>
        private KeyedMap<string, string> keys;

        private KeyedMap<string, string> columns;

        /// <summary>
        /// jobId and expiry stay null and 0 when no job is given, as with CreateFromSpec.
        /// </summary>
        private string jobId;

        /// <summary>
        /// -1 means no limit; see ExceedsLimit.
        /// </summary>
        private int limit;

        private long expiry;

        private CacheEntry(KeyedMap<string, string> keys, KeyedMap<string, string> columns, int limit, SearchJob job)
        {
            this.keys = keys;
            this.columns = columns;
            this.limit = limit;
            if (job != null)
            {
                jobId = job.GetJobId();
                expiry = job.GetExpiryTicks();
            }
        }

        public static CacheEntry CreateFromSpec(JobHandle handle, string spec)
        {
            CacheEntry entry = CreateFromSpecWithSource(handle, spec, null);
            return entry;
        }

        public static CacheEntry CreateFromSpecWithSource(JobHandle handle, string spec, SearchJob job)
        {
            // Spec parts that start with "field" or "head" are left out of the key set; all other
            // parts become keys as written, without lower-casing.
            string[] parts = Compare.A(spec, true, "|", true);
            KeyedMap<string, string> keyMap = new KeyedMap<string, string>();
            int n = 0;
            while (n < parts.Length)
            {
                string part = parts[n];
                if (!(part.StartsWith("field") || part.StartsWith("head")))
                    keyMap.c(part, "");
                n++;
            }
            KeyedMap<string, string> columnMap = new KeyedMap<string, string>();
            using (ItemEnumerator<ColumnReference2> columnCursor = handle.lN().H())
            {
                while (columnCursor.MoveNext())
                {
                    ColumnReference2 column = columnCursor.Current;
                    // Column names are lower-cased, while "*" is unaffected and keeps its meaning
                    // in NeedsMoreColumns.
                    columnMap.c(column.GetName().ToLower(), "");
                }
            }
            CacheEntry entry = new CacheEntry(keyMap, columnMap, handle.t(), job);
            return entry;
        }

        /// <summary>
        /// Expired entries are collected first and removed in a second pass, so the list is not
        /// changed while its cursor is open. The comparison is strict, so an entry whose expiry
        /// equals now is kept.
        /// </summary>
        public static void RemoveExpired(CacheList<CacheEntry> entries)
        {
            long now = Clock.H().Sq();
            CacheList<CacheEntry> expired = new CacheList<CacheEntry>(entries.Yq());
            using (Cursor<CacheEntry> cursor = entries.H())
            {
                while (cursor.MoveNext())
                {
                    CacheEntry entry = cursor.Current;
                    if (entry.GetExpiry() < now)
                    {
                        expired.Add(entry);
                    }
                }
            }
            using (Cursor<CacheEntry> cursor = expired.H())
            {
                while (cursor.MoveNext())
                {
                    CacheEntry entry = cursor.Current;
                    entries.Remove(entry);
                }
            }
        }

        /// <summary>
        /// Returns the first match in enumeration order, or null when there is none or the list is
        /// empty.
        /// </summary>
        public static CacheEntry FindMatch(CacheEntry target, CacheList<CacheEntry> entries, long margin)
        {
            using (Cursor<CacheEntry> cursor = entries.H())
            {
                while (cursor.MoveNext())
                {
                    CacheEntry entry = cursor.Current;
                    if (target.Matches(entry, margin))
                    {
                        return entry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Here this is the new request and other is the cached candidate. The candidate must
        /// outlive now by more than margin: with now=1000 and margin=50, expiry 1051 matches but
        /// 1050 does not.
        /// </summary>
        public bool Matches(CacheEntry other, long margin)
        {
            if (!(this.HasSameKeys(other)) || NeedsMoreColumns(other) || this.ExceedsLimit(other))
                return false;
            long now = Clock.H().Sq();
            return (now + margin < other.GetExpiry());
        }

        /// <summary>
        /// Equal counts plus every key of this being present in other make the two key sets
        /// identical.
        /// </summary>
        private bool HasSameKeys(CacheEntry other)
        {
            if (this.keys.s() != other.keys.s())
                return false;
            DictionaryCursor cursor = Compare.rG<string, string>(this.keys);
            while (cursor.KD())
            {
                String key = (String)cursor.gZ();
                if(!other.keys.ContainsKey(key)) return false;
                
            }
            return true;
        }

        /// <summary>
        /// A cached "*" covers any request. A requested "*" against a cached list without "*" needs
        /// more. Otherwise a larger requested count, or any requested column missing from the
        /// cache, needs more.
        /// </summary>
        private bool NeedsMoreColumns(CacheEntry other)
        {
            if (other.columns.ContainsKey("*"))
                return false;
            if (columns.ContainsKey("*"))
                return true;
            if (columns.s() > other.columns.s())
                return true;
            DictionaryCursor cursor = Compare.rG<string, string>(columns);
            while (cursor.KD())
            {
                String column = (String)cursor.gZ();
                if (!other.columns.ContainsKey(column)) return true;

            }
            return false;
        }

        /// <summary>
        /// An unlimited request fits only an unlimited cache. A limited request fits an unlimited
        /// cache or any cached limit that is not smaller: 50 fits 100, but 200 does not.
        /// </summary>
        private bool ExceedsLimit(CacheEntry other)
        {
            if (limit == -1)
                return other.limit != -1;
            return (other.limit != -1 && limit > other.limit);
        }

        public long GetExpiry()
        {
            long value = expiry;
            return value;
        }

        /// <summary>
        /// Returns the id of the producing job, or null when there was none.
        /// </summary>
        public string GetKey()
        {
            string value = jobId;
            return value;
        }
    }
}
