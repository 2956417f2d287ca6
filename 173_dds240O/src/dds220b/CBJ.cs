/*
 * Per-catalog level of the metadata cache, mapping the CBO.P key of each schema to a CBU and
 * mirroring CBB's store, invalidate and lookup logic one level down. M stores items and creates a
 * CBU on demand. i removes schemas for CBi.W and forwards other kinds to the CBU entries. j
 * selects schemas and either lists their CaE values or concatenates each CBU's answer. B and the
 * two-argument j push a CBC state down through SetState, and every CBU created here shares the
 * given CBH.
 */
using System;
using System.Collections;
using iv;

namespace dds220b
{
    internal sealed class CBJ
    {
        /// <summary>
        /// State of the schema list. Unnamed or empty schema-list lookups return null unless it is
        /// CBC.S.
        /// </summary>
        public CBC S;
        private CBH states;
        private CYR catalog;
        private fU provider;
        private SynchronizedOrderedDictionary schemas;

        public CBJ(CYR catalog, fU provider, CBH states)
        {
            this.catalog = catalog;
            this.states = states;
            this.provider = provider;
            S = CBC.P;
            schemas = new SynchronizedOrderedDictionary();
        }

        public CYR c()
        {
            return catalog;
        }

        /// <summary>
        /// For CBi.W, a null schema clears all schemas and resets S to CBC.P, while a cached named
        /// schema is removed by copy-on-write and S becomes CBC.W. Other kinds go to CBU.S of the
        /// named schema, or of every schema when schema is null.
        /// </summary>
        public void i(CBi kind, string schema, string name)
        {
            if (kind == CBi.W)
            {
                if (schema == null)
                {
                    schemas = new SynchronizedOrderedDictionary();
                    S = CBC.P;
                }
                else
                {
                    string key = CBO.P(schema);
                    if (schemas.y(key))
                    {
                        SynchronizedOrderedDictionary copy = schemas.D();
                        copy.i(key);
                        schemas = copy;
                        S = CBC.W;
                    }
                }
            }
            else
            {
                if (schema == null)
                {
                    OTn<CBU> enumerator = GetSchemas().W();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            CBU current = enumerator.Current;
                            current.S(kind, name);
                        }
                    }
                    finally
                    {
                        if (enumerator != null) ((IDisposable)enumerator).Dispose();
                    }
                }
                else
                {
                    // W returns null for an uncached schema, so this call is skipped unless the schema
                    // is present.
                    CBU entry = W(schema);
                    if (entry != null)
                    {
                        entry.S(kind, name);
                    }
                }
            }
        }

        public CBU W(string schema)
        {
            CBU entry = null;
            string key = CBO.P(schema);
            if (schemas.y(key))
            {
                entry = (CBU)schemas.D(key);
            }
            return entry;
        }

        /// <summary>
        /// Snapshots the schema entries under the dictionary's lock, so callers iterate without
        /// holding it.
        /// </summary>
        private CER<CBU> GetSchemas()
        {
            SynchronizedOrderedDictionary locked = default(SynchronizedOrderedDictionary);
            CER<CBU> result = new CER<CBU>();
            bool taken = false;
            try
            {
                System.Threading.Monitor.Enter(locked = schemas, ref taken);
                IDictionaryEnumerator enumerator = schemas.y();
                while (enumerator.MoveNext())
                {
                    result.Add((CBU)enumerator.Value);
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
        /// Sets the table-list state for the given types on the named schema, or on every cached
        /// schema. Lists already at CBC.S keep that state.
        /// </summary>
        public void B(string schema, string[] tableTypes, CBC state)
        {
            SetState(CBi.S, state, schema, tableTypes);
        }

        /// <summary>
        /// Does the same for the procedure state of the named schema, or of every cached schema.
        /// </summary>
        public void j(string schema, CBC state)
        {
            SetState(CBi.n, state, schema, null);
        }

        /// <summary>
        /// For CBi.W, item must be a CaE; it becomes a fresh CBU that replaces any existing schema
        /// together with its cached contents. Other kinds go to the schema's CBU, which is created
        /// when missing.
        /// </summary>
        public void M(CBi kind, string schema, string name, object item)
        {
            if (kind == CBi.W)
            {
                // For this kind the key comes from name, not schema.
                string key = CBO.P(name);
                if (schemas.y(key))
                {
                    schemas.i(key);
                    schemas.y(key, new CBU((CaE)item, provider, states));
                }
                else
                {
                    schemas.y(key, new CBU((CaE)item, provider, states));
                }
            }
            else
            {
                string schemaKey = CBO.P(schema);
                CBU entry;
                if (schemas.y(schemaKey))
                {
                    entry = (CBU)schemas.D(schemaKey);
                }
                else
                {
                    // The catalog part comes from catalog.j(), or is null when this CBJ has no
                    // CYR.
                    entry = new CBU(new CaE(catalog != null ? catalog.j() : null, schema, null), provider, states);
                    schemas.y(schemaKey, entry);
                }
                entry.c(kind, name, item);
            }
        }

        /// <summary>
        /// Selects all cached schemas for a null schema, else the named one if it is cached. CBi.W
        /// returns their CaE values; other kinds concatenate each CBU.h result and give null if any
        /// part is null.
        /// </summary>
        public CER<object> j(CBi kind, string schema, string name, string[] tableTypes)
        {
            CER<CBU> selected = new CER<CBU>();
            if (schema == null)
            {
                selected.D(GetSchemas());
            }
            else
            {
                CBU found = W(schema);
                if (found != null)
                {
                    selected.Add(found);
                }
            }
            if (CBi.W == kind)
            {
                if (schema == null && S != CBC.S)
                {
                    return null;
                }
                if (selected.kH() == 0 && S != CBC.S)
                {
                    return null;
                }
                CER<object> schemaList = new CER<object>();
                OTn<CBU> enumerator = selected.W();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CBU current = enumerator.Current;
                        schemaList.Add(current.t());
                    }
                }
                finally
                {
                    if (enumerator != null) ((IDisposable)enumerator).Dispose();
                }
                return schemaList;
            }
            // Skipped only for CBi.S lookups while the shared states.S is CBC.S. Unlike CBB.j, an
            // empty selection here returns null only when S is not CBC.S.
            if (states.S != CBC.S || kind != CBi.S)
            {
                if (schema == null && S != CBC.S)
                {
                    return null;
                }
                if (selected.kH() == 0 && S != CBC.S)
                {
                    return null;
                }
            }
            CER<object> items = new CER<object>();
            OTn<CBU> iterator = selected.W();
            try
            {
                while (iterator.MoveNext())
                {
                    CBU entry = iterator.Current;
                    // CBU.h returns null for kinds other than CBi.n and CBi.S, which makes the
                    // whole result null.
                    CER<object> part = entry.h(kind, name, tableTypes);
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
        /// Applies CBU.Q to the named schema if it is cached, or to every cached schema when schema
        /// is null. An uncached name changes nothing.
        /// </summary>
        private void SetState(CBi kind, CBC state, string schema, string[] tableTypes)
        {
            if (schema == null)
            {
                OTn<CBU> enumerator = GetSchemas().W();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CBU current = enumerator.Current;
                        current.Q(kind, state, tableTypes);
                    }
                }
                finally
                {
                    if (enumerator != null) ((IDisposable)enumerator).Dispose();
                }
            }
            else
            {
                CBU entry = W(schema);
                if (entry != null)
                {
                    entry.Q(kind, state, tableTypes);
                }
            }
        }
    }
}
