/*
 * Keeps reference-counted cache entries in two string-keyed tables and hands out lock objects that
 * callers use to serialize work on cached schema rows. Root keys get a RestrictedSchemaCacheEntry
 * holding a default catalog, default schema and option flags. Plain keys get an
 * EmptySchemaCacheEntry whose single lock serves every request. Each Acquire call creates the
 * entry if absent and adds a reference under that table's monitor. The matching Release call drops
 * the reference and removes the entry when the count reaches zero, so every acquire needs one
 * release with the same key on the same table.
 */
using System;
using System.Data.Common;

namespace QueryRewriting {
    /// <summary>
    /// The two tables have separate monitors and separate key spaces, so a root entry and a plain
    /// entry may share a key without affecting each other.
    /// </summary>
    sealed class SchemaCacheRegistry
    {
        /// <summary>
        /// Entries for AcquireRootEntry and ReleaseRootEntry; this table object is also the monitor
        /// guarding them.
        /// </summary>
        private readonly LookupTable<string, SchemaCacheEntry> rootEntries = new LookupTable<string, SchemaCacheEntry>();

        /// <summary>
        /// Entries for AcquireEntry and ReleaseEntry; like rootEntries, this table object is also
        /// its own monitor.
        /// </summary>
        private readonly LookupTable<string, SchemaCacheEntry> entries = new LookupTable<string, SchemaCacheEntry>();

        /// <summary>
        /// The options, catalog and schema are used only when no entry exists for the key yet; a
        /// later call with different values gets the existing entry unchanged.
        /// </summary>
        public SchemaCacheEntry AcquireRootEntry(string key, OptionFlags options, string catalog, string schema) {
            bool lockTaken = false;
            SchemaCacheEntry result;
            try
            {
                // The ref overload sets lockTaken only once the monitor is held, so the finally
                // block exits only a monitor that was entered.
                System.Threading.Monitor.Enter(rootEntries, ref lockTaken);

                SchemaCacheEntry entry = rootEntries.t(key);
                if (entry == null)
                {
                    entry = new RestrictedSchemaCacheEntry(options, catalog, schema);
                    rootEntries.j(key, entry);
                }
                // The reference is added while the monitor is still held; ReleaseFrom takes the
                // same monitor, so it cannot drop the count to zero and remove the entry between
                // the lookup and this increment.
                entry.AddRef();
                result = entry;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(rootEntries);
                }
            }
            return result;
        }

        /// <summary>
        /// Same create-or-reuse and reference steps as AcquireRootEntry, but on the plain table
        /// with an EmptySchemaCacheEntry.
        /// </summary>
        public SchemaCacheEntry AcquireEntry(string key) {
            bool lockTaken = false;
            SchemaCacheEntry result;
            try
            {
                System.Threading.Monitor.Enter(this.entries, ref lockTaken);

                SchemaCacheEntry entry = this.entries.t(key);
                if (entry == null)
                {
                    entry = new EmptySchemaCacheEntry();
                    this.entries.j(key, entry);
                }
                entry.AddRef();
                result = entry;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.entries);
                }
            }
            return result;
        }

        /// <summary>
        /// Pair each AcquireRootEntry with this call using the same key; releasing through
        /// ReleaseEntry instead affects the other table.
        /// </summary>
        public void ReleaseRootEntry(string key) {
            ReleaseFrom(key, rootEntries);
        }

        public void ReleaseEntry(string key) {
            ReleaseFrom(key, this.entries);
        }

        /// <summary>
        /// A key with no entry is ignored. The decrement and the removal at zero happen under the
        /// table's monitor, so an acquire on the same table cannot slip in between.
        /// </summary>
        static void ReleaseFrom(string key, LookupTable<string, SchemaCacheEntry> table) {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(table, ref lockTaken);

                SchemaCacheEntry entry = table.t(key);
                if (entry != null)
                {
                    // Example: two acquires raise the count to 2; the first release returns 1 and
                    // keeps the entry, and the second returns 0 and removes it.
                    if (entry.Release() == 0)
                    {
                        table.v(key);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(table);
                }
            }
        }

        public SchemaCacheRegistry() {
        }
    }
    /// <summary>
    /// Holds the reference count that the registry uses to decide when to remove an entry.
    /// Subclasses return a lock object for a restricted or an unrestricted row request.
    /// </summary>
    abstract class SchemaCacheEntry : CacheItemBase
    {
        /// <summary>
        /// Changed only through Interlocked, so AddRef and Release stay atomic even when called
        /// outside the registry's monitors.
        /// </summary>
        private int refCount = 0;

        public abstract object GetRestrictedRows(string objectType, string catalog, string schema, string table);

        public abstract object GetAllRows(string objectType, string catalog, string schema, string table);

        public void AddRef() {
            System.Threading.Interlocked.Increment(ref this.refCount);
        }

        /// <summary>
        /// Returns the count after the decrement, which ReleaseFrom compares with zero.
        /// </summary>
        public int Release() {
            int count;
            count = System.Threading.Interlocked.Decrement(ref this.refCount);
            return count;
        }

        protected SchemaCacheEntry() {
        }
    }
    /// <summary>
    /// Both methods ignore their arguments and return the same object, so every request on one
    /// entry shares one lock.
    /// </summary>
    sealed class EmptySchemaCacheEntry : SchemaCacheEntry
    {
        private readonly object syncRoot = new object();

        public override object GetRestrictedRows(string objectType, string catalog, string schema, string table) {
            object result;
            result = this.syncRoot;
            return result;
        }

        public override object GetAllRows(string objectType, string catalog, string schema, string table) {
            object result;
            result = this.syncRoot;
            return result;
        }

        public EmptySchemaCacheEntry() {
        }
    }
    /// <summary>
    /// Maps each request to a lock object whose scope depends on the object type and the option
    /// flags. Equal keys built from the request get the same lock.
    /// </summary>
    sealed class RestrictedSchemaCacheEntry : SchemaCacheEntry
    {
        /// <summary>
        /// Lock objects stored by the keys from BuildKey; this table is also the monitor used when
        /// adding to it.
        /// </summary>
        private readonly LookupTable<string, object> locks;

        private readonly object allRowsLock;

        private readonly object rootLock;

        private readonly string defaultCatalog;

        private readonly string defaultSchema;

        private readonly OptionFlags options;

        public RestrictedSchemaCacheEntry(OptionFlags flags, string catalog, string schema) {
            options = flags;
            this.rootLock = new object();
            allRowsLock = new object();
            defaultCatalog = catalog;
            defaultSchema = schema;
            locks = new LookupTable<string, object>();
        }

        /// <summary>
        /// Object types are compared with string.Equals, which is case-sensitive, so "table" in
        /// lower case reaches the throw. Each branch clears the names that should not narrow the
        /// lock and fills missing ones from the defaults.
        /// </summary>
        public override object GetRestrictedRows(string objectType, string catalog, string schema, string table) {
            object result;
            // ROOT returns its own object and builds no key.
            if ("ROOT".Equals(objectType))
            {
                result = this.rootLock;
            }
            else
            {
                // All three names are cleared, so every CATALOG request shares one lock.
                if ("CATALOG".Equals(objectType))
                {
                    table = null;

                    schema = null;

                    catalog = null;
                }
                else if ("SCHEMA".Equals(objectType))
                {
                    // With SkipValidation set, one lock serves all SCHEMA requests; otherwise
                    // there is one lock per catalog, with null replaced by defaultCatalog.
                    if (options.SkipValidation)
                    {
                        table = null;
                        schema = null;

                        catalog = null;
                    }
                    else
                    {
                        catalog = (catalog != null) ? catalog : defaultCatalog;

                        table = null;

                        schema = null;
                    }
                }
                else if ("TABLE".Equals(objectType))
                {
                    // TABLE, PROCEDURE and FUNCTION below follow one pattern: when their flag is
                    // set they share one lock, otherwise there is one lock per catalog and schema
                    // pair, and the table name is always dropped.
                    if (options.UseNativeDriver)
                    {
                        table = null;
                        schema = null;

                        catalog = null;
                    }
                    else
                    {
                        catalog = (catalog != null) ? catalog : defaultCatalog;

                        schema = (schema != null) ? schema : defaultSchema;

                        table = null;
                    }
                }
                else if ("PROCEDURE".Equals(objectType))
                {
                    if (options.TrackChanges)
                    {
                        table = null;
                        schema = null;

                        catalog = null;
                    }
                    else
                    {
                        catalog = (catalog != null) ? catalog : defaultCatalog;

                        schema = (schema != null) ? schema : defaultSchema;

                        table = null;
                    }
                }
                else if ("FUNCTION".Equals(objectType))
                {
                    if (options.HasHeader)
                    {
                        table = null;
                        schema = null;

                        catalog = null;
                    }
                    else
                    {
                        catalog = (catalog != null) ? catalog : defaultCatalog;

                        schema = (schema != null) ? schema : defaultSchema;

                        table = null;
                    }
                }
                else if ("COLUMNS".Equals(objectType))
                {
                    // COLUMNS, PARAMETERS, FUNC_PARAMETERS and INDEXES keep the table name, so
                    // when their flag is clear there is one lock per table.
                    if (options.IsReadOnly)
                    {
                        table = null;
                        schema = null;

                        catalog = null;
                    }
                    else
                    {
                        catalog = (catalog != null) ? catalog : defaultCatalog;

                        schema = (schema != null) ? schema : defaultSchema;
                    }
                }
                else if ("PARAMETERS".Equals(objectType))
                {
                    if (options.FlushOnClose)
                    {
                        table = null;
                        schema = null;

                        catalog = null;
                    }
                    else
                    {
                        catalog = (catalog != null) ? catalog : defaultCatalog;

                        schema = (schema != null) ? schema : defaultSchema;
                    }
                }
                else if ("FUNC_PARAMETERS".Equals(objectType))
                {
                    if (options.StrictMode)
                    {
                        table = null;
                        schema = null;

                        catalog = null;
                    }
                    else
                    {
                        catalog = (catalog != null) ? catalog : defaultCatalog;

                        schema = (schema != null) ? schema : defaultSchema;
                    }
                }
                else if ("INDEXES".Equals(objectType))
                {
                    if (options.LogQueries)
                    {
                        table = null;
                        schema = null;

                        catalog = null;
                    }
                    else
                    {
                        catalog = (catalog != null) ? catalog : defaultCatalog;

                        schema = (schema != null) ? schema : defaultSchema;
                    }
                }
                else
                {
                    // Any other object type throws the result of CacheErrorFactory.W instead of
                    // returning a lock.
                    throw CacheErrorFactory.W(ErrorCode.NotSupported, "The Object type '{0}' is not supported!", new object[] { objectType });
                }
                // Example: TABLE with catalog null, schema "sales", table "orders" and
                // defaultCatalog "main" becomes catalog "main", schema "sales", table null, and
                // gets the lock for that key.
                result = GetLock(this.BuildKey(objectType, catalog, schema, table));
            }
            return result;
        }

        /// <summary>
        /// The arguments are ignored; one lock serves every unrestricted request on this entry.
        /// </summary>
        public override object GetAllRows(string objectType, string catalog, string schema, string table) {
            object result;
            result = allRowsLock;
            return result;
        }

        /// <summary>
        /// The first ContainsKey check lets lookups of existing keys skip the monitor.
        /// </summary>
        object GetLock(string key) {
            bool lockTaken;
            object result;
            if (!locks.ContainsKey(key))
            {
                lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(locks, ref lockTaken);
                    // Checked again while holding the monitor, so two threads that both missed
                    // cannot store two different objects for one key.
                    if (!locks.ContainsKey(key))
                    {
                        locks.j(key, new object());
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(locks);
                    }
                }
            }
            result = locks.t(key);
            return result;
        }

        /// <summary>
        /// Every part is followed by a "\0" separator even when it is skipped, so the four parts
        /// keep fixed positions in the key.
        /// </summary>
        string BuildKey(string objectType, string catalog, string schema, string table) {
            TextBuilder builder = new TextBuilder();
            string key;

            if (!StringUtil.uu(objectType))
            {
                builder.ZT(objectType);
            }

            builder.ZT("\0");

            if (!StringUtil.uu(catalog))
            {
                builder.ZT(catalog);
            }

            builder.ZT("\0");

            if (!StringUtil.uu(schema))
            {
                builder.ZT(schema);
            }

            builder.ZT("\0");

            if (!StringUtil.uu(table))
            {
                builder.ZT(table);
            }

            builder.ZT("\0");
            // Upper-casing the key makes names that differ only in letter case share one lock.
            key = builder.ToString().ToUpper();
            return key;
        }
    }
}
