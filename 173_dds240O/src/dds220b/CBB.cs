/*
 * Caches metadata in three levels. This class maps a CBO.P catalog key to a CBJ, each CBJ maps
 * schema keys to CBU entries, and each CBU keeps per-table-type CBL lists and a procedure map. E
 * stores items and creates any missing level on the way down. a invalidates by removing entries or
 * resetting state flags. j walks the same levels and returns null when a level's CBC state is not
 * CBC.S and its selection is unnamed or empty. loadedAt and h give a time-based expiry.
 */
using System;
using iv;
using System.Collections;

namespace dds220b
{
    internal sealed class CBB
    {
        /// <summary>
        /// Time of the first E call since construction or P(), read from OTU.S(). -1 means nothing
        /// has been stored yet, which h treats as not expired.
        /// </summary>
        private long loadedAt;
        private CBH states;
        private fU provider;
        /// <summary>
        /// Maps a catalog key to a CBJ. a removes entries by swapping in an edited copy, while E
        /// edits the current object in place.
        /// </summary>
        private SynchronizedOrderedDictionary catalogs;
        /// <summary>
        /// State flag for the catalog list as a whole. Unnamed or empty catalog-list lookups in j
        /// are answered only when it is CBC.S.
        /// </summary>
        public CBC bru;

        public CBB(fU provider, CBH states)
        {
            bru = CBC.P;
            this.states = states;
            this.provider = provider;
            loadedAt = -1L;
            catalogs = new SynchronizedOrderedDictionary();
        }

        /// <summary>
        /// For kind CBi.P, a null catalog drops everything, including the shared CBH, and a cached
        /// named catalog is removed with bru dropping to CBC.W. Any other kind is passed to the CBJ
        /// of the named catalog, or to every cached CBJ when catalog is null.
        /// </summary>
        public void a(CBi kind, string catalog, string schema, string name)
        {
            if (kind == CBi.P)
            {
                if (catalog == null)
                {
                    // The CBH is replaced together with the catalog map, so no CBJ left in the map
                    // points at the old flags.
                    states = new CBH();
                    catalogs = new SynchronizedOrderedDictionary();
                    bru = CBC.P;
                }
                else
                {
                    string key = CBO.P(catalog);
                    if (catalogs.y(key))
                    {
                        // Copy-on-write: the edited copy replaces the field, and code enumerating
                        // the old map under its lock keeps an unchanged set.
                        SynchronizedOrderedDictionary copy = catalogs.D();
                        copy.i(key);
                        catalogs = copy;
                        bru = CBC.W;
                    }
                }
            }
            else
            {
                if (catalog == null)
                {
                    // Iterates the snapshot from l(), so the catalog lock is not held while each
                    // CBJ invalidates its schemas.
                    OTn<CBJ> enumerator = l().W();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            CBJ current = enumerator.Current;
                            current.i(kind, schema, name);
                        }
                    }
                    finally
                    {
                        if (enumerator != null) ((IDisposable)enumerator).Dispose();
                    }
                }
                else
                {
                    // F returns null for an unknown catalog, so there is nothing to invalidate
                    // unless the catalog was cached first.
                    CBJ entry = F(catalog);
                    if (entry != null) entry.i(kind, schema, name);
                }
            }
        }

        /// <summary>
        /// Resets only the load time, so h reports not expired until the next E. Cached entries
        /// stay.
        /// </summary>
        public void P()
        {
            loadedAt = -1L;
        }

        /// <summary>
        /// Returns the cached CBJ for the catalog's CBO.P key, or null if there is none.
        /// </summary>
        public CBJ F(string catalog)
        {
            CBJ entry = null;
            string key = CBO.P(catalog);
            if (catalogs.y(key))
            {
                entry = (CBJ)catalogs.D(key);
            }
            return entry;
        }

        /// <summary>
        /// Copies the current catalog entries into a new list while holding the dictionary's own
        /// lock, the same lock its y and i members take.
        /// </summary>
        public CER<CBJ> l()
        {
            SynchronizedOrderedDictionary locked = default(SynchronizedOrderedDictionary);
            CER<CBJ> result = new CER<CBJ>();
            bool taken = false;
            try
            {
                // The locked object is captured so that Exit releases the same instance even if a
                // swaps the field meanwhile.
                System.Threading.Monitor.Enter(locked = catalogs, ref taken);
                IDictionaryEnumerator enumerator = catalogs.y();
                while (enumerator.MoveNext())
                {
                    result.Add((CBJ)enumerator.Value);
                }
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(locked);
                }
            }
            return result;
        }

        /// <summary>
        /// Kinds other than CBi.P go through M to the catalog's CBJ, which is created with the
        /// shared provider and CBH when missing. CBi.P replaces the catalog entry with an empty
        /// CBJ, ignores item and discards the cached schemas.
        /// </summary>
        public void E(CBi kind, string catalog, string schema, string name, object item)
        {
            CBJ entry;
            string key = CBO.P(catalog);
            // Only the first store after construction or P() sets the load time, so expiry counts
            // from the oldest store.
            if (loadedAt < 0L)
            {
                loadedAt = OTU.S();
            }
            if (kind != CBi.P)
            {
                if (catalogs.y(key))
                {
                    entry = (CBJ)catalogs.D(key);
                }
                else
                {
                    entry = new CBJ(new CYR(catalog, null), provider, states);
                    catalogs.y(key, entry);
                }
                entry.M(kind, schema, name, item);
            }
            else
            {
                if (!catalogs.y(key))
                {
                    catalogs.y(key, new CBJ(new CYR(catalog, null), provider, states));
                }
                else
                {
                    // Removed first because the insert uses OrderedDictionary.Add, which throws on
                    // an existing key.
                    catalogs.i(key);
                    catalogs.y(key, new CBJ(new CYR(catalog, null), provider, states));
                }
            }
        }

        /// <summary>
        /// Selects all cached catalogs when catalog is null, else just the named one if it is
        /// cached. CBi.P returns their CYR values, and other kinds concatenate each CBJ's j result.
        /// </summary>
        public CER<object> j(CBi kind, string catalog, string schema, string name, string[] tableTypes)
        {
            CER<CBJ> selected = new CER<CBJ>();
            if (catalog == null)
            {
                selected.D(l());
            }
            else
            {
                CBJ found = F(catalog);
                if (found != null)
                {
                    selected.Add(found);
                }
            }
            if (CBi.P == kind)
            {
                // When bru is CBC.S, a miss yields an empty list instead of null.
                if (catalog == null && bru != CBC.S)
                {
                    return null;
                }
                if (selected.kH() == 0 && bru != CBC.S)
                {
                    return null;
                }
                CER<object> catalogList = new CER<object>();
                OTn<CBJ> enumerator = selected.W();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CBJ current = enumerator.Current;
                        catalogList.Add(current.c());
                    }
                }
                finally
                {
                    if (enumerator != null) ((IDisposable)enumerator).Dispose();
                }
                return catalogList;
            }
            // These checks are skipped only for CBi.S lookups while states.S is CBC.S. Example:
            // kind CBi.S with catalog "X" not cached returns an empty list when states.S is CBC.S,
            // and null otherwise.
            if (states.S != CBC.S || kind != CBi.S)
            {
                if (catalog == null && bru != CBC.S)
                {
                    return null;
                }
                // Unlike the catalog-list branch, an empty selection gives null here whatever bru
                // is.
                if (selected.kH() == 0)
                {
                    return null;
                }
            }
            CER<object> items = new CER<object>();
            OTn<CBJ> iterator = selected.W();
            try
            {
                while (iterator.MoveNext())
                {
                    CBJ entry = iterator.Current;
                    CER<object> part = entry.j(kind, schema, name, tableTypes);
                    // If any one CBJ has no answer, the whole result becomes null rather than a
                    // partial list.
                    if (part == null)
                    {
                        return null;
                    }
                    items.D(part);
                }
            }
            finally
            {
                if (iterator != null) ((IDisposable)iterator).Dispose();
            }
            return items;
        }

        /// <summary>
        /// True when the difference between the current OTU.S() reading and loadedAt exceeds
        /// seconds * 1000; for seconds = 30 the threshold is 30000. It is never true while loadedAt
        /// is -1.
        /// </summary>
        public bool h(int seconds)
        {
            bool expired;
            if (loadedAt < 0L)
            {
                expired = false;
            }
            else
            {
                long elapsed = OTU.S() - loadedAt;
                expired = elapsed > seconds * 1000;
            }
            return expired;
        }
    }
}
