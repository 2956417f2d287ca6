/*
 * Forms the top of the metadata tree: one StoreNode per catalog keyed by NormalizeKey, plus a
 * completeness state and a creation value used for expiry. ScopedStore loads catalogs with
 * LoadNodes, adds values through AddValue, reads through CollectValues and invalidates through
 * ApplyOperation. Each call picks one catalog node, or all of them when the catalog is null, and
 * forwards to StoreNode.
 */
using MetadataKind = QueryEngine.CachingMetadataQuery.MetadataKind;
using CacheMode = QueryEngine.CachingMetadataQuery.CacheMode;

namespace QueryEngine
{
    internal sealed class StoreRoot
    {

        /// <summary>
        /// Taken from Clock.F() at construction and compared in IsExpired; a negative value means
        /// the root never expires.
        /// </summary>
        private long createdAt;

        public CacheMode state;

        private AliasMap<string, StoreNode> nodes;

        public StoreRoot()
        {
            createdAt = Clock.F();
            state = CacheMode.None;
            nodes = new AliasMap<string, StoreNode>();
        }

        /// <summary>
        /// Each catalog gets a new StoreNode whether or not its key was present, so its earlier
        /// schema caches are not kept. The root state is not touched.
        /// </summary>
        public void LoadNodes(CatalogInfo[] catalogs)
        {
            for (int index = 0; index < catalogs.Length; index++)
            {
                string key = ScopedStore.NormalizeKey(catalogs[index].k());
                if (!nodes.ContainsKey(key))
                {
                    nodes.j(key, new StoreNode(catalogs[index]));
                }
                else
                {
                    nodes.k(key);
                    nodes.j(key, new StoreNode(catalogs[index]));
                }
            }
        }

        /// <summary>
        /// Catalogs with a null catalog resets the tree to empty and None. A named catalog that
        /// exists is handed to k on a cloned map, and state drops to Partial, which stops
        /// catalog-wide reads. Other kinds are forwarded to one node or to every node.
        /// </summary>
        public void ApplyOperation(MetadataKind kind, string catalog, string schema, string name)
        {
            StoreNode node;
            if (kind == MetadataKind.Catalogs)
            {
                if (catalog == null)
                {
                    nodes = new AliasMap<string, StoreNode>();
                    state = CacheMode.None;
                }
                else
                {
                    string key = ScopedStore.NormalizeKey(catalog);
                    if (nodes.ContainsKey(key))
                    {
                        AliasMap<string, StoreNode> copy = (AliasMap<string, StoreNode>)nodes.Clone();
                        copy.k(key);
                        nodes = copy;
                        state = CacheMode.Partial;
                    }
                }
            }
            else if (catalog == null)
            {
                using (ItemEnumerator<StoreNode> enumerator = GetAllNodes().d())
                {
                    while (enumerator.MoveNext())
                    {
                        node = enumerator.Current;
                        node.ApplyOperation(kind, schema, name);
                    }
                }
            }
            else
            {
                node = FindNode(catalog);
                if (node != null)
                {
                    node.ApplyOperation(kind, schema, name);
                }
            }
        }

        public StoreNode FindNode(string catalog)
        {
            StoreNode node = null;
            string key = ScopedStore.NormalizeKey(catalog);
            if (nodes.ContainsKey(key))
            {
                node = nodes.U(key);
            }

            return node;
        }

        public Off<StoreNode> GetAllNodes()
        {
            Off<StoreNode> result = new Off<StoreNode>();
            IValueHolder keys = nodes.q();
            while (keys.YK())
            {
                string key = (string)keys.Yg();
                result.Add(nodes.U(key));
            }

            return result;
        }

        /// <summary>
        /// Creates a node for an unknown catalog on demand, with a CatalogInfo carrying only the
        /// name, so values can arrive before LoadNodes.
        /// </summary>
        public void AddValue(MetadataKind kind, string catalog, string schema, string name, object value)
        {
            StoreNode node;
            string key = ScopedStore.NormalizeKey(catalog);
            if (nodes.ContainsKey(key))
            {
                node = nodes.U(key);
            }
            else
            {
                node = new StoreNode(new CatalogInfo(catalog, null));
                nodes.j(key, node);
            }

            node.SetValue(kind, schema, name, value);
        }

        /// <summary>
        /// A null catalog needs state Complete for any kind. For Catalogs, a missing named catalog
        /// gets an empty list when Complete and null otherwise. For other kinds, a missing catalog
        /// yields null, and one node returning null makes the whole answer null. For example, two
        /// catalogs where only the second gives null return null, not the first catalog's values.
        /// </summary>
        public Off<object> CollectValues(MetadataKind kind, string catalog, string schema, string name)
        {
            Off<StoreNode> selected = new Off<StoreNode>();
            StoreNode node;
            if (catalog == null)
            {
                selected.t(GetAllNodes());
            }
            else
            {
                node = FindNode(catalog);
                if (node != null)
                {
                    selected.Add(node);
                }
            }

            Off<object> result;
            if (kind == MetadataKind.Catalogs)
            {
                if (catalog == null && state != CacheMode.Complete)
                {
                    return null;
                }

                if (selected.S() == 0 && state != CacheMode.Complete)
                {
                    return null;
                }

                result = new Off<object>();
                using (ItemEnumerator<StoreNode> enumerator = selected.d())
                {
                    while (enumerator.MoveNext())
                    {
                        node = enumerator.Current;
                        result.Add(node.GetDefinition());
                    }
                }

                return result;
            }

            if (catalog == null && state != CacheMode.Complete)
            {
                return null;
            }

            if (selected.S() == 0)
            {
                return null;
            }

            result = new Off<object>();
            using (ItemEnumerator<StoreNode> enumerator = selected.d())
            {
                while (enumerator.MoveNext())
                {
                    node = enumerator.Current;
                    Off<object> nodeValues = node.GatherValues(kind, schema, name);
                    if (nodeValues == null)
                    {
                        return null;
                    }

                    result.t(nodeValues);
                }
            }

            return result;
        }

        /// <summary>
        /// Expired once Clock.F() minus createdAt exceeds seconds times 1000. With seconds 60 the
        /// threshold is 60000, so a difference of 60000 is not expired and 60001 is.
        /// </summary>
        public bool IsExpired(int seconds)
        {
            if (createdAt < 0L)
            {
                return false;
            }

            long elapsed = Clock.F() - createdAt;
            return elapsed > seconds * 1000;
        }

    }

}
