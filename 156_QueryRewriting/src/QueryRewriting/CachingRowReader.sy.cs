namespace QueryRewriting
{
    using System;

    /// <summary>
    /// Lock context which hands out one lock object per object type, catalog, schema and object.
    /// Missing catalog and schema values are filled in with the defaults, depending on the settings
    /// of the parent.
    /// </summary>
    internal sealed class CachingRowReader : RefCountedReader
    {
        /// <summary>
        /// The lock context dictionary.
        /// </summary>
        private readonly PropertyDictionary<string, object> locks;

        /// <summary>
        /// The lock object which is returned when a lock is freed.
        /// </summary>
        private readonly object releaseLock;

        /// <summary>
        /// The lock object used for the ROOT object type.
        /// </summary>
        private readonly object rootLock;

        /// <summary>
        /// The default USE schema. If the data should be used and nothing have been used.
        /// </summary>
        private readonly string defaultSchema;

        /// <summary>
        /// The default USE schema table. If the data should be used and nothing have been used.
        /// </summary>
        private readonly string defaultTable;

        /// <summary>
        /// defining an internal logical parent for accessing the toggle settings.
        /// </summary>
        private readonly ToggleSettings parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="CachingRowReader"/> class.
        /// </summary>
        /// <param name="parent">The parent value to have access to information from outside.</param>
        /// <param name="defschema">The default used schema for the context.</param>
        /// <param name="deftable">The default used table for the context.</param>
        public CachingRowReader(ToggleSettings parent, string defschema, string deftable)
        {
            // The parent is read on every request to decide whether a type is locked as a whole or
            // per catalog and schema, so it must be set before InvokeFirst is used.
            this.parent = parent;
            // ROOT requests use this fixed object and never go through the dictionary, so they
            // never add a dictionary entry.
            this.rootLock = new object();
            this.releaseLock = new object();
            this.defaultSchema = defschema;
            this.defaultTable = deftable;
            // The dictionary only ever grows: an entry is added for each new key and nothing in
            // this class removes one.
            this.locks = new PropertyDictionary<string, object>();
        }

        /// <summary>
        /// The place where all threads wait before entering the protected area of the code.
        /// </summary>
        /// <param name="type">The object type which forms the context object.</param>
        /// <param name="catalog">The catalog which forms the context object.</param>
        /// <param name="schema">The schema which forms the context object.</param>
        /// <param name="table">The table or object which forms the context object.</param>
        /// <returns>The context object to use for the code section.</returns>
        public override object InvokeFirst(string type, string catalog, string schema, string table)
        {
            object result;

            // implement the database dependend lock context
            bool flag = !"ROOT".Equals(type);
            if (!flag)
            {
                // ROOT skips key building entirely and returns early with its own dedicated lock
                // object.
                result = this.rootLock;
            }
            else
            {
                flag = !"CATALOG".Equals(type);
                if (!flag)
                {
                    // CATALOG requests are always widened to a single lock per type, whatever
                    // catalog, schema or object was passed.
                    table = null;
                    schema = null;
                    catalog = null;
                }
                else
                {
                    flag = !"SCHEMA".Equals(type);
                    if (!flag)
                    {
                        // When the parent option is on, all SCHEMA requests share one lock; when
                        // it is off, they are split per catalog, with the default schema value
                        // filling in a missing catalog.
                        flag = !this.parent.OptionTwo;
                        if (!flag)
                        {
                            table = null;
                            schema = null;
                            catalog = null;
                        }
                        else
                        {
                            // The catalog slot is filled from the default schema field here and
                            // the schema slot from the default table field below, so the key gets
                            // a concrete value instead of an empty part.
                            catalog = catalog != null ? catalog : this.defaultSchema;
                            table = null;
                            schema = null;
                        }
                    }
                    else
                    {
                        flag = !"TABLE".Equals(type);
                        if (!flag)
                        {
                            flag = !this.parent.OptionThree;
                            if (!flag)
                            {
                                table = null;
                                schema = null;
                                catalog = null;
                            }
                            else
                            {
                                // Tables are locked per catalog and schema, not per table, because
                                // the table part is cleared; two tables in the same schema share
                                // one lock.
                                catalog = catalog != null ? catalog : this.defaultSchema;
                                schema = schema != null ? schema : this.defaultTable;
                                table = null;
                            }
                        }
                        else
                        {
                            flag = !"PROCEDURE".Equals(type);
                            if (!flag)
                            {
                                flag = !this.parent.OptionFive;
                                if (!flag)
                                {
                                    table = null;
                                    schema = null;
                                    catalog = null;
                                }
                                else
                                {
                                    catalog = catalog != null ? catalog : this.defaultSchema;
                                    schema = schema != null ? schema : this.defaultTable;
                                    table = null;
                                }
                            }
                            else
                            {
                                flag = !"FUNCTION".Equals(type);
                                if (!flag)
                                {
                                    flag = !this.parent.OptionSix;
                                    if (!flag)
                                    {
                                        table = null;
                                        schema = null;
                                        catalog = null;
                                    }
                                    else
                                    {
                                        catalog = catalog != null ? catalog : this.defaultSchema;
                                        schema = schema != null ? schema : this.defaultTable;
                                        table = null;
                                    }
                                }
                                else
                                {
                                    // From COLUMNS on, the table part is kept, so columns,
                                    // parameters and indexes get a lock per individual object, not
                                    // only per schema.
                                    flag = !"COLUMNS".Equals(type);
                                    if (!flag)
                                    {
                                        flag = !this.parent.OptionSeven;
                                        if (!flag)
                                        {
                                            table = null;
                                            schema = null;
                                            catalog = null;
                                        }
                                        else
                                        {
                                            catalog = catalog != null ? catalog : this.defaultSchema;
                                            schema = schema != null ? schema : this.defaultTable;
                                        }
                                    }
                                    else
                                    {
                                        flag = !"PARAMETERS".Equals(type);
                                        if (!flag)
                                        {
                                            flag = !this.parent.OptionNine;
                                            if (!flag)
                                            {
                                                table = null;
                                                schema = null;
                                                catalog = null;
                                            }
                                            else
                                            {
                                                catalog = catalog != null ? catalog : this.defaultSchema;
                                                schema = schema != null ? schema : this.defaultTable;
                                            }
                                        }
                                        else
                                        {
                                            flag = !"FUNC_PARAMETERS".Equals(type);
                                            if (!flag)
                                            {
                                                flag = !this.parent.OptionTen;
                                                if (!flag)
                                                {
                                                    table = null;
                                                    schema = null;
                                                    catalog = null;
                                                }
                                                else
                                                {
                                                    catalog = catalog != null ? catalog : this.defaultSchema;
                                                    schema = schema != null ? schema : this.defaultTable;
                                                }
                                            }
                                            else
                                            {
                                                flag = !"INDEXES".Equals(type);
                                                if (!flag)
                                                {
                                                    flag = !this.parent.OptionEight;
                                                    if (!flag)
                                                    {
                                                        table = null;
                                                        schema = null;
                                                        catalog = null;
                                                    }
                                                    else
                                                    {
                                                        catalog = catalog != null ? catalog : this.defaultSchema;
                                                        schema = schema != null ? schema : this.defaultTable;
                                                    }
                                                }
                                                else
                                                {
                                                    // Any type outside the listed ones, including null,
                                                    // fails here, before any dictionary entry is made
                                                    // for it.
                                                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.NotSupported, "The Object type '{0}' is not supported!", new object[] { type });
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // as the actual lock context will be used, we need to get the elememts.
                result = this.GetLockObject(this.BuildContextKey(type, catalog, schema, table));
            }

            return result;
        }

        /// <summary>
        /// Free a lock which was previously obtained.
        /// </summary>
        /// <param name="type">The object type which forms the context object.</param>
        /// <param name="catalog">The catalog which forms the context object.</param>
        /// <param name="schema">The schema which forms the context object.</param>
        /// <param name="table">The table or object which forms the context object.</param>
        /// <returns>The context object to use for the code section.</returns>
        public override object InvokeSecond(string type, string catalog, string schema, string table)
        {
            // Freeing never looks up the per-object entry; it always returns the one release
            // object, whatever was obtained before.
            object result = this.releaseLock;
            return result;
        }

        /// <summary>
        /// This methos helps to get the right context lock entity out from the lock context dictionary.
        /// If the requested context lock does not exists, it will be created.
        /// </summary>
        /// <param name="ctx">The context lock value to obtain.</param>
        /// <returns>The lock context to use.</returns>
        private object GetLockObject(string ctx)
        {
            bool lockTaken;
            object result;

            // This first check runs without the lock so an existing key avoids locking; it may be
            // stale, so the check is repeated inside the lock.
            bool found = this.locks.ContainsKey(ctx);
            PropertyDictionary<string, object> lockTarget = default(PropertyDictionary<string, object>);
            if (!found)
            {
                lockTaken = false;
                try
                {
                    // The dictionary itself is the monitor, and lockTaken tells the finally block
                    // whether Enter really succeeded, so Exit is never called on a monitor that
                    // was not taken.
                    System.Threading.Monitor.Enter(lockTarget = this.locks, ref lockTaken);
                    // A second check is needed because another thread may have added the same key
                    // between the unlocked check and taking the monitor; without it two different
                    // lock objects could be created for one key.
                    found = this.locks.ContainsKey(ctx);
                    if (!found)
                    {
                        this.locks.W(ctx, new object());
                    }
                }
                finally
                {
                    found = !lockTaken;
                    if (!found)
                    {
                        System.Threading.Monitor.Exit(lockTarget);
                    }
                }
            }

            // The read is done outside the monitor, after the entry is known to exist.
            result = this.locks.Y(ctx);
            return result;
        }

        /// <summary>
        /// Will create a context lock entity to use for accessing the required schema.
        /// </summary>
        /// <param name="type">The type of object to create the context for.</param>
        /// <param name="catalog">The catalog to use when creating the context.</param>
        /// <param name="schema">The schema member portion to use when creating the context.</param>
        /// <param name="table">The table, procedure or object to use when creating the context.</param>
        /// <returns>The complete lock context entity to use from the lock context dictionary.</returns>
        private string BuildContextKey(string type, string catalog, string schema, string table)
        {
            TextBuilder sb = new TextBuilder();
            string key;

            // Create the cantext definition entry.
            bool empty = StringUtil2.CZ(type);
            if (!empty)
            {
                // An empty or null part adds nothing, so null and empty give the same key.
                sb.Md(type);
            }

            // A NUL character ends each part, so that parts keep their position; for example type
            // "TABLE", catalog "A" and schema "BC" give "TABLE\0A\0BC\0\0", which differs from
            // catalog "AB" and schema "C".
            sb.Md("\0");

            empty = StringUtil2.CZ(catalog);
            if (!empty)
            {
                sb.Md(catalog);
            }

            sb.Md("\0");

            empty = StringUtil2.CZ(schema);
            if (!empty)
            {
                sb.Md(schema);
            }

            sb.Md("\0");

            empty = StringUtil2.CZ(table);
            if (!empty)
            {
                sb.Md(table);
            }

            // Four terminators are always written, so even an all-empty request yields a key of
            // exactly four NUL characters.
            sb.Md("\0");

            // Get the string in upper case.
            key = sb.ToString().ToUpper();

            return key;
        }
    }
}
