/*
 * Caches the metadata of one catalog: its definition, a completeness state, and one ResultCache
 * per schema keyed by NormalizeKey. StoreRoot sends writes to SetValue, reads to GatherValues and
 * invalidation to ApplyOperation. The node forwards each call to one schema's cache, or to all of
 * them when the schema is null. Reads of a whole level are answered only when the relevant state
 * is Complete.
 */
using System.Collections;
using MetadataKind = QueryEngine.CachingMetadataQuery.MetadataKind;
using CacheMode = QueryEngine.CachingMetadataQuery.CacheMode;

namespace QueryEngine
{
    internal sealed class StoreNode
    {

        /// <summary>
        /// Set through ScopedStore.SetCatalogMode and lowered by ApplyOperation. A listing of all
        /// schemas is served only while it is Complete.
        /// </summary>
        public CacheMode state;

        private CatalogInfo definition;

        /// <summary>
        /// Reassigned to a new or cloned map in ApplyOperation, while SetValue writes into the
        /// current map.
        /// </summary>
        private AliasMap<string, ResultCache> caches;

        public StoreNode(CatalogInfo definition)
        {
            this.definition = definition;
            state = CacheMode.None;
            caches = new AliasMap<string, ResultCache>();
        }

        public CatalogInfo GetDefinition()
        {
            return definition;
        }

        /// <summary>
        /// For Schemas, a null schema empties the node and sets it to None. A named schema that is
        /// present is handed to k on a clone that replaces the map, and the node drops to Partial,
        /// so listing all schemas stops being served. Other kinds pass ClearValues to one or every
        /// schema cache.
        /// </summary>
        public void ApplyOperation(MetadataKind kind, string schema, string name)
        {
            ResultCache cache;
            if (kind == MetadataKind.Schemas)
            {
                if (schema == null)
                {
                    caches = new AliasMap<string, ResultCache>();
                    state = CacheMode.None;
                }
                else
                {
                    string key = ScopedStore.NormalizeKey(schema);
                    if (caches.ContainsKey(key))
                    {
                        AliasMap<string, ResultCache> copy = (AliasMap<string, ResultCache>)caches.Clone();
                        copy.k(key);
                        caches = copy;
                        state = CacheMode.Partial;
                    }
                }
            }
            else if (schema == null)
            {
                using (ItemEnumerator<ResultCache> enumerator = GetChildren().d())
                {
                    while (enumerator.MoveNext())
                    {
                        cache = enumerator.Current;
                        cache.ClearValues(kind, name);
                    }
                }
            }
            else
            {
                cache = this.FindChild(schema);
                if (cache != null)
                {
                    cache.ClearValues(kind, name);
                }
            }
        }

        /// <summary>
        /// The lookup goes through NormalizeKey, so case does not matter; the result is null when
        /// the schema has no cache.
        /// </summary>
        public ResultCache FindChild(string schema)
        {
            ResultCache cache = null;
            string key = ScopedStore.NormalizeKey(schema);
            if (caches.ContainsKey(key))
            {
                cache = caches.U(key);
            }

            return cache;
        }

        public Off<ResultCache> GetChildren()
        {
            Off<ResultCache> result = new Off<ResultCache>();
            IValueHolder keys = caches.q();
            while (keys.YK())
            {
                string key = (string)keys.Yg();
                result.Add(caches.U(key));
            }

            return result;
        }

        public void MarkAsAttribute(string schema, CacheMode mode)
        {
            ApplyToChildren(MetadataKind.Views, mode, schema);
        }

        public void MarkAsField(string schema, CacheMode mode)
        {
            ApplyToChildren(MetadataKind.Tables, mode, schema);
        }

        public void MarkAsEvent(string schema, CacheMode mode)
        {
            ApplyToChildren(MetadataKind.Procedures, mode, schema);
        }

        /// <summary>
        /// For Schemas, the name is the key, and a new ResultCache for the CatalogItem is put there
        /// in both branches, so an earlier cache for that schema is not kept. Other kinds find the
        /// schema's cache or create it with a CatalogItem built from the definition's k() and the
        /// schema, then add the value to it.
        /// </summary>
        public void SetValue(MetadataKind kind, string schema, string name, object value)
        {
            string key;
            if (kind == MetadataKind.Schemas)
            {
                key = ScopedStore.NormalizeKey(name);
                if (!caches.ContainsKey(key))
                {
                    caches.j(key, new ResultCache((CatalogItem)value));
                }
                else
                {
                    caches.k(key);
                    caches.j(key, new ResultCache((CatalogItem)value));
                }
            }
            else
            {
                ResultCache cache = null;
                key = ScopedStore.NormalizeKey(schema);
                if (caches.ContainsKey(key))
                {
                    cache = caches.U(key);
                }
                else
                {
                    cache = new ResultCache(new CatalogItem((definition == null ? null : definition.k()), schema, (Hashtable)null));
                    caches.j(key, cache);
                }

                cache.AddValue(kind, name, value);
            }
        }

        /// <summary>
        /// Mirrors StoreRoot.CollectValues one level down. For Schemas, a null schema needs
        /// Complete, and an absent named schema gives null unless the node is Complete, in which
        /// case an empty list comes back. For other kinds, a null schema needs Complete, an absent
        /// schema gives null, and one cache returning null makes the whole answer null.
        /// </summary>
        public Off<object> GatherValues(MetadataKind kind, string schema, string name)
        {
            Off<ResultCache> selected = new Off<ResultCache>();
            ResultCache cache;
            if (schema == null)
            {
                selected.t(GetChildren());
            }
            else
            {
                cache = this.FindChild(schema);
                if (cache != null)
                {
                    selected.Add(cache);
                }
            }

            Off<object> result;
            if (kind == MetadataKind.Schemas)
            {
                if (schema == null && state != CacheMode.Complete)
                {
                    return null;
                }

                if (selected.S() == 0 && state != CacheMode.Complete)
                {
                    return null;
                }

                result = new Off<object>();
                using (ItemEnumerator<ResultCache> enumerator = selected.d())
                {
                    while (enumerator.MoveNext())
                    {
                        cache = enumerator.Current;
                        result.Add(cache.GetOwner());
                    }
                }

                return result;
            }

            if (schema == null && state != CacheMode.Complete)
            {
                return null;
            }

            if (selected.S() == 0)
            {
                return null;
            }

            result = new Off<object>();
            using (ItemEnumerator<ResultCache> enumerator = selected.d())
            {
                while (enumerator.MoveNext())
                {
                    cache = enumerator.Current;
                    Off<object> cacheValues = cache.GetValues(kind, name);
                    if (cacheValues == null)
                    {
                        return null;
                    }

                    result.t(cacheValues);
                }
            }

            return result;
        }

        /// <summary>
        /// A null schema sets the state on every schema cache, and a named schema that is not
        /// present is skipped.
        /// </summary>
        private void ApplyToChildren(MetadataKind kind, CacheMode mode, string schema)
        {
            ResultCache cache;
            if (schema == null)
            {
                using (ItemEnumerator<ResultCache> enumerator = GetChildren().d())
                {
                    while (enumerator.MoveNext())
                    {
                        cache = enumerator.Current;
                        cache.SetState(kind, mode);
                    }
                }
            }
            else
            {
                cache = this.FindChild(schema);
                if (cache != null)
                {
                    cache.SetState(kind, mode);
                }
            }
        }

    }

}
