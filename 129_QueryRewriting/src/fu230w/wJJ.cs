/*
 * Describes a finished search so a later query can reuse its job. Yi turns the search text into a
 * set of terms, skipping pieces that start with field or head. It also lowercases the query's
 * column names into a second set and records the row limit and the job's id and expiry. wJX keeps
 * these keys in a per-connection cache: w(cache) drops entries whose expiry has passed, and YW
 * returns the first entry that E accepts. E needs equal terms, cached columns that cover the
 * requested ones, enough cached rows, and more than minRemaining time left before expiry, in the
 * same units as A().
 */
using System;
using System.Collections.Generic;
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJJ
    {
        private RKZ<string, string> searchTerms;
        private RKZ<string, string> columns;
        private string jobId;
        private int maxRows;
        /// <summary>
        /// Stays 0 when no job is given, which is how w(query, search) builds a job-less key used
        /// only as the search side of YW in wJX.
        /// </summary>
        private long expiresAt;

        private wJJ(RKZ<string, string> terms, RKZ<string, string> columnNames, int rowLimit, wJl job)
        {
            searchTerms = terms;
            columns = columnNames;
            maxRows = rowLimit;
            if (job != null)
            {
                jobId = job.N();
                expiresAt = job.P();
            }
        }

        public static wJJ w(hnf query, string search)
        {
            wJJ result = Yi(query, search, null);
            return result;
        }

        public static wJJ Yi(hnf query, string search, wJl job)
        {
            // Each piece that DK.L returns and that starts with field or head is left out of the
            // term set, so it plays no part in HasSameTerms.
            string[] parts = DK.L(search, true, "|", true);
            RKZ<string, string> terms = new RKZ<string, string>();
            foreach (string part in parts)
            {
                if (part.StartsWith("field") || part.StartsWith("head"))
                {
                    continue;
                }

                // Only keys matter here; HasSameTerms compares the sets through ContainsKey and
                // ignores the empty values.
                terms.fn(part, "");
            }

            RKZ<string, string> columnNames = new RKZ<string, string>();
            foreach (hiD column in query.qK().T())
            {
                // Column names are lowercased so matching in LacksColumns ignores case; a * entry
                // marks a select-all query there.
                columnNames.fn(column.I().ToLower(), "");
            }

            wJJ result = new wJJ(terms, columnNames, query.u(), job);
            return result;
        }

        /// <summary>
        /// Expired entries are gathered into a separate list first and removed afterwards, so the
        /// cache is not changed while it is being iterated.
        /// </summary>
        public static void w(hmY<wJJ> cache)
        {
            long now = cK.N().vF();
            hmY<wJJ> expired = new hmY<wJJ>(cache.qR());
            foreach (wJJ entry in cache.y())
            {
                if (entry.A() < now)
                {
                    expired.Add(entry);
                }
            }

            foreach (wJJ entry in expired.y())
            {
                cache.Remove(entry);
            }
        }

        /// <summary>
        /// Returns the first entry in the cache's iteration order that E accepts, or null when none
        /// does; any later matches are ignored.
        /// </summary>
        public static wJJ YW(wJJ search, hmY<wJJ> cache, long minRemaining)
        {
            foreach (wJJ candidate in cache.y())
            {
                if (search.E(candidate, minRemaining))
                {
                    return candidate;
                }
            }

            return null;
        }

        public bool E(wJJ other, long minRemaining)
        {
            // Lifetime is checked only after terms, columns and rows all fit. For example, with
            // minRemaining 60000, a candidate expiring 30000 after now is rejected.
            if (!(HasSameTerms(other) && !LacksColumns(other) && !NeedsMoreRows(other)))
            {
                return false;
            }
            else
            {
                return cK.N().vF() + minRemaining < other.A();
            }
        }

        private bool HasSameTerms(wJJ other)
        {
            // Equal counts, plus every term of this key being found in the other, mean the two
            // term sets are equal.
            if (searchTerms.H() != other.searchTerms.H())
            {
                return false;
            }

            www iterator = DK.Hc(searchTerms);
            while (iterator.ma())
            {
                if (!other.searchTerms.ContainsKey((string)iterator.mv()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when other cannot supply all of this key's columns. If other selects *, it
        /// covers everything. If this key selects * and other does not, other cannot cover it. If
        /// this key asks for more columns than other has, other cannot cover it either. Otherwise
        /// every column here must appear in other.
        /// </summary>
        private bool LacksColumns(wJJ other)
        {
            if (other.columns.ContainsKey("*"))
            {
                return false;
            }
            else if (columns.ContainsKey("*"))
            {
                return true;
            }
            else if (columns.H() > other.columns.H())
            {
                return true;
            }
            else
            {
                www iterator = DK.Hc(columns);
                while (iterator.ma())
                {
                    if (!other.columns.ContainsKey((string)iterator.mv()))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// -1 is treated as larger than any limit. A -1 request needs a -1 cached job, while a
        /// limited request is met by a -1 job or one with at least as many rows. For example,
        /// asking for 500 against a cached 200 needs more rows; against 1000 it does not.
        /// </summary>
        private bool NeedsMoreRows(wJJ other)
        {
            if (maxRows == -1)
            {
                return other.maxRows != -1;
            }
            else
            {
                return other.maxRows != -1 && maxRows > other.maxRows;
            }
        }

        public long A()
        {
            long result = expiresAt;
            return result;
        }

        public string u()
        {
            string result = jobId;
            return result;
        }
    }
}
