/*
 * Caches connector catalogs and lets callers find connector bindings by name and kind.
 * GetOrCreateConnector and GetOrCreateForAssembly each look up a catalog in a table keyed by a
 * lowercased name. On a miss they create and store a catalog, then fill it and the per-kind
 * ConnectorIndex lookups; on a hit they return the stored catalog and leave the indexes alone.
 * FindByAssemblyName reads the same table, and FindByKind picks one of four indexes by kind 1 to 4
 * and returns the first binding stored under a key. The catalog table is guarded by syncRoot, and
 * each index by its own lock.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;

namespace App.Session
{
    internal sealed class ConnectorCache
    {
        /// <summary>
        /// Maps a lowercased source name or assembly full name to its ConnectorCatalog. The
        /// Hashtable indexer returns null for a missing key, and the lookups use that null as the
        /// miss test.
        /// </summary>
        private Hashtable connectors = new Hashtable();
        /// <summary>
        /// Guards only reads and writes of connectors; the contents of each index are guarded by
        /// that index's own lock object.
        /// </summary>
        private object syncRoot = new object();
        /// <summary>
        /// One index per kind 1 to 4. These are the kinds FindByKind accepts and the kind each
        /// index passes to ConnectorKeys.k when it builds keys. Source definitions go only into
        /// primaryIndex.
        /// </summary>
        private ConnectorCache.ConnectorIndex primaryIndex = new ConnectorCache.ConnectorIndex(1);
        private ConnectorCache.ConnectorIndex secondaryIndex = new ConnectorCache.ConnectorIndex(2);
        private ConnectorCache.ConnectorIndex tertiaryIndex = new ConnectorCache.ConnectorIndex(3);
        private ConnectorCache.ConnectorIndex quaternaryIndex = new ConnectorCache.ConnectorIndex(4);
        private ConnectorTypeFinder typeFinder = null;
        public ConnectorCache(ConnectorTypeFinder typeFinder)
        {
            this.typeFinder = typeFinder;
        }

        public ConnectorCatalog GetOrCreateConnector(ConnectorSource source)
        {
            ConnectorCatalog catalog = null;
            // Only the lookup and the insertion happen inside the lock; the loop below fills the
            // catalog and primaryIndex after the lock is released.
            lock (syncRoot)
            {
                // Lowercasing makes the catalog lookup case-insensitive: "Mail" and "MAIL" share
                // one catalog. The index keys built later keep their original case.
                catalog = (ConnectorCatalog) connectors[source.r.a.ToLower()];
                bool missing = catalog == null;
                // On a hit the existing catalog is returned and nothing is indexed again, so
                // repeated calls for one source add no duplicate bindings.
                if (!missing)
                {
                    return catalog;
                }

                catalog = new ConnectorCatalog(source);
                connectors[source.r.a.ToLower()] = catalog;
            }

            int index;
            ConnectorDefinition definition;
            ConnectorBinding binding;
            // Each definition from source.V becomes a binding in primaryIndex and a record in the
            // catalog, both under kind 1.
            for (index = 0; index < source.V.i(); index++)
            {
                definition = (ConnectorDefinition) source.V.o(index);
                binding = new ConnectorBinding();
                binding.N = source.r.a;
                binding.F = definition.I;
                AddToIndex(binding, this.primaryIndex);
                catalog.AddEntry(source.r.a, definition.I, definition.L().t());
            }

            return catalog;
        }

        public ConnectorCatalog GetOrCreateForAssembly(Assembly assembly)
        {
            ConnectorCatalog catalog;
            Type primaryType, secondaryType, tertiaryType, quaternaryType;
            Type[] types;
            bool check;
            lock (syncRoot)
            {
                // The key is the assembly's full name lowercased, the same form FindByAssemblyName
                // builds from a parsed name.
                catalog = (ConnectorCatalog) connectors[assembly.FullName.ToLower()];
                check = catalog == null;
                if (!check)
                {
                    return catalog;
                }

                catalog = new ConnectorCatalog(assembly);
                connectors[assembly.FullName.ToLower()] = catalog;
            }

            primaryType = typeof (IPrimaryConnector);
            secondaryType = typeof (ISecondaryConnector);
            tertiaryType = typeof (ITertiaryConnector);
            quaternaryType = typeof (IQuaternaryConnector);
            types = new Type[0];
            // When some types fail to load, ReflectionTypeLoadException.Types still lists the
            // loaded types and holds null for each failure, so the scan goes on with a partial
            // list.
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }

            System.Type[] candidates = types;
            for (int index = 0; index < candidates.Length; index++)
            {
                Type type = candidates[index];
                // Skips the null slots left by a partial type load.
                check = !(type == null);
                if (!check)
                {
                    continue;
                }

                // Only public, concrete, non-interface types qualify. IsPublic is false for nested
                // types, so nested connector classes are not indexed.
                check = !type.IsPublic || type.IsAbstract || type.IsInterface;
                if (!check)
                {
                    // One binding object is shared by every index the type matches. A type
                    // implementing both IPrimaryConnector and ITertiaryConnector lands in
                    // primaryIndex and tertiaryIndex and gets two catalog records, with kinds 1
                    // and 3.
                    ConnectorBinding binding;
                    binding = new ConnectorBinding();
                    binding.L = type;
                    check = !primaryType.IsAssignableFrom(binding.L);
                    if (!check)
                    {
                        AddToIndex(binding, this.primaryIndex);
                        catalog.AddType(binding.L, 1);
                    }

                    check = !secondaryType.IsAssignableFrom(binding.L);
                    if (!check)
                    {
                        AddToIndex(binding, secondaryIndex);
                        catalog.AddType(binding.L, 2);
                    }

                    check = !tertiaryType.IsAssignableFrom(binding.L);
                    if (!check)
                    {
                        AddToIndex(binding, tertiaryIndex);
                        catalog.AddType(binding.L, 3);
                    }

                    check = !quaternaryType.IsAssignableFrom(binding.L);
                    if (!check)
                    {
                        AddToIndex(binding, quaternaryIndex);
                        catalog.AddType(binding.L, 4);
                    }
                }
            }

            return catalog;
        }

        public ConnectorCatalog FindByAssemblyName(string name)
        {
            // Parsing with AssemblyName normalizes the display name, so the key matches the stored
            // lowercased Assembly.FullName. A malformed name makes the constructor throw before
            // the lock is taken.
            AssemblyName assemblyName = new AssemblyName(name);
            ConnectorCatalog catalog;
            lock (syncRoot)
            {
                catalog = (ConnectorCatalog) connectors[assemblyName.FullName.ToLower()];
            }

            return catalog;
        }

        /// <summary>
        /// Kinds outside 1 to 4 return null without consulting any index.
        /// </summary>
        public ConnectorBinding FindByKind(string name, int kind)
        {
            ConnectorBinding result;
            int selector = kind;
            switch (selector)
            {
                case 1:
                {
                    result = FindInIndex(name, this.primaryIndex);
                    break;
                }

                case 2:
                {
                    result = FindInIndex(name, secondaryIndex);
                    break;
                }

                case 3:
                {
                    result = FindInIndex(name, tertiaryIndex);
                    break;
                }

                case 4:
                {
                    result = FindInIndex(name, quaternaryIndex);
                    break;
                }

                default:
                {
                    result = null;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the earliest binding indexed under the exact key, or null when the key is absent
        /// or its list is empty. Keys are compared case-sensitively.
        /// </summary>
        private ConnectorBinding FindInIndex(string name, ConnectorCache.ConnectorIndex index)
        {
            IList<ConnectorBinding> bindings;
            ConnectorBinding result;
            lock (index.SyncRoot())
            {
                bindings = index.Lookup(name);
                bool found = bindings != null && bindings.Count != 0;
                if (!found)
                {
                    return null;
                }

                result = bindings[0];
            }

            return result;
        }

        /// <summary>
        /// Any exception from Index is swallowed, and keys added before the failure stay in place.
        /// The caller still goes on to record the type or entry in the catalog.
        /// </summary>
        private void AddToIndex(ConnectorBinding binding, ConnectorCache.ConnectorIndex index)
        {
            lock (index.SyncRoot())
            {
                try
                {
                    index.Index(binding);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Holds, for one kind, a Hashtable from key string to the list of bindings indexed under
        /// that key. Duplicates accumulate in insertion order. Callers take SyncRoot() around Index
        /// and Lookup, because the class itself does no locking.
        /// </summary>
        private sealed class ConnectorIndex
        {
            private int kind;
            public object SyncRoot()
            {
                object result = lockObject;
                return result;
            }

            private Hashtable bindings = new Hashtable();
            private object lockObject = new object();
            public ConnectorIndex(int kind)
            {
                this.kind = kind;
            }

            /// <summary>
            /// A binding is indexed under up to four keys. When binding.L is set, as
            /// GetOrCreateForAssembly does with the scanned Type, it goes under the type's FullName
            /// and under ConnectorKeys.k of Namespace + "." + Name with this kind; a type with no
            /// namespace gives a key starting with ".". When both N and F are set, as
            /// GetOrCreateConnector does, it goes under ConnectorKeys.j(N, F) and under
            /// ConnectorKeys.k of that result with this kind.
            /// </summary>
            public void Index(ConnectorBinding binding)
            {
                string fullName, typeNamespace, key, name;
                bool check = binding.L == null;
                if (!check)
                {
                    fullName = binding.L.FullName;
                    typeNamespace = binding.L.Namespace;
                    Add(fullName, binding);
                    key = ConnectorKeys.k(typeNamespace + "." + binding.L.Name, this.kind);
                    Add(key, binding);
                }

                check = binding.F == null || binding.N == null;
                if (!check)
                {
                    name = ConnectorKeys.j(binding.N, binding.F);
                    Add(name, binding);
                    key = ConnectorKeys.k(name, this.kind);
                    Add(key, binding);
                }
            }

            public IList<ConnectorBinding> Lookup(string key)
            {
                IList<ConnectorBinding> result = this.Get(key);
                return result;
            }

            /// <summary>
            /// Creates the list the first time a key is used, then appends. Adding the same binding
            /// twice under one key stores it twice.
            /// </summary>
            private void Add(string key, ConnectorBinding binding)
            {
                IList<ConnectorBinding> list = this.Get(key);
                bool exists = !(list == null);
                if (!exists)
                {
                    list = new List<ConnectorBinding>();
                    bindings[key] = list;
                }

                list.Add(binding);
            }

            private IList<ConnectorBinding> Get(string key)
            {
                IList<ConnectorBinding> result = (IList<ConnectorBinding>) bindings[key];
                return result;
            }
        }
    }
}
