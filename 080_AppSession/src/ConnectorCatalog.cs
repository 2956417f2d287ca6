/*
 * Holds the connector records gathered for one connector source or one assembly, and answers
 * questions about that origin. ConnectorCache builds it with one of the two constructors and then
 * calls AddType or AddEntry to append records to a list. GetConnectorInfo and FindConnectorType
 * branch on which origin was supplied, checking the assembly first. ReadAssemblyInfo turns
 * assembly attributes into a ConnectorInfo, and MatchingEntryEnumerator walks the record list
 * lazily, yielding only records of one kind.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace App.Session
{
    internal sealed class ConnectorCatalog : ConnectorBase, IConnectorLocator
    {
        private Assembly assembly;
        private ConnectorSource source;
        /// <summary>
        /// Returns the live list, not a copy. Records appended later are visible through it, and
        /// MatchingEntryEnumerator enumerates this same list.
        /// </summary>
        public IList<ConnectorRecord> Entries()
        {
            IList<ConnectorRecord> result = entries;
            return result;
        }

        private IList<ConnectorRecord> entries = new List<ConnectorRecord>();
        /// <summary>
        /// Each constructor sets only one of assembly and source; the methods below test assembly
        /// first.
        /// </summary>
        public ConnectorCatalog(Assembly assembly)
        {
            this.assembly = assembly;
        }

        public ConnectorCatalog(ConnectorSource source)
        {
            this.source = source;
        }

        /// <summary>
        /// An assembly catalog reads fresh metadata on every call, while a source catalog returns
        /// source.r as stored. With neither set, which happens when a constructor received null, a
        /// ConnectorException is thrown.
        /// </summary>
        public ConnectorInfo GetConnectorInfo()
        {
            ConnectorInfo info;
            bool missing = assembly == null;
            if (!missing)
            {
                info = ReadAssemblyInfo(assembly);
            }
            else
            {
                missing = source == null;
                if (!missing)
                {
                    info = source.r;
                }
                else
                {
                    throw new ConnectorException("rsb:internal_error", "The MelmeTro type finder failed to locate the connector.");
                }
            }

            return info;
        }

        /// <summary>
        /// Stores a scanned type under the key ConnectorKeys.k(FullName, kind), together with its
        /// full and assembly-qualified names, the kind and the Type. GetOrCreateForAssembly calls
        /// this once per matching kind, so one type can own several records that differ only in
        /// kind.
        /// </summary>
        public void AddType(Type type, int kind)
        {
            ConnectorRecord record;
            record = default(ConnectorRecord);
            record.N = ConnectorKeys.k(type.FullName, kind);
            record.s = type.FullName;
            record.t = type.AssemblyQualifiedName;
            record.B = kind;
            record.T = type;
            entries.Add(record);
        }

        /// <summary>
        /// Builds one record for a source definition. The ConnectorKeys.j result of the connector
        /// and item names serves as both names, the key is ConnectorKeys.k of that result with kind
        /// 1, and the definition text is kept. The kind is fixed at 1, matching the use of
        /// primaryIndex in ConnectorCache.
        /// </summary>
        public void AddEntry(string connectorName, string itemName, string definition)
        {
            string key = ConnectorKeys.j(connectorName, itemName);
            ConnectorRecord record;
            record = default(ConnectorRecord);
            record.N = ConnectorKeys.k(key, 1);
            record.s = key;
            record.t = key;
            record.B = 1;
            record.l = definition;
            entries.Add(record);
        }

        public IConnectorLocator FindByName(string name)
        {
            IConnectorLocator result = null;
            return result;
        }

        /// <summary>
        /// For an assembly catalog, scans the types in GetTypes order and keeps the first one whose
        /// FullName ends with name and that implements the interface for kind. This is a plain
        /// suffix test, so name "Order" also matches "App.PreOrder", and kinds outside 1 to 4 never
        /// match. For a source catalog there is no lookup: any name gets a binding carrying that
        /// name and source.r.a.
        /// </summary>
        public ConnectorBinding FindConnectorType(string name, int kind)
        {
            ConnectorBinding binding = new ConnectorBinding();
            Type type;
            ConnectorBinding result;
            bool check = assembly == null;
            if (!check)
            {
                Type[] types = assembly.GetTypes();
                for (int index = 0; index < types.Length; index++)
                {
                    type = types[index];
                    check = type.FullName.EndsWith(name);
                    if (!check)
                    {
                        continue;
                    }

                    // GetInterface by full name finds an interface the type implements directly or
                    // through inheritance. The kind comparison lets only the matching interface
                    // count: a type implementing only ISecondaryConnector matches when kind is 2
                    // and no other kind.
                    check = type.GetInterface(typeof(IPrimaryConnector).FullName) == null || !(kind == 1);
                    if (!check)
                    {
                        binding.L = type;
                        break;
                    }

                    check = type.GetInterface(typeof(ISecondaryConnector).FullName) == null || !(kind == 2);
                    if (!check)
                    {
                        binding.L = type;
                        break;
                    }

                    check = type.GetInterface(typeof(ITertiaryConnector).FullName) == null || !(kind == 3);
                    if (!check)
                    {
                        binding.L = type;
                        break;
                    }

                    check = type.GetInterface(typeof(IQuaternaryConnector).FullName) == null || !(kind == 4);
                    if (!check)
                    {
                        binding.L = type;
                        break;
                    }
                }
            }
            else
            {
                check = source == null;
                if (!check)
                {
                    binding.F = name;
                    binding.N = source.r.a;
                }
            }

            // A binding is returned only when one of the two branches filled it; otherwise the
            // result is null.
            check = binding.L == null && binding.F == null;
            if (!check)
            {
                result = binding;
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Starts from the version string, then copies recognized attribute values into info.
        /// Attributes are matched by comparing ToString() with a full type name. This works because
        /// Attribute does not override ToString, which therefore yields the type's full name.
        /// Attributes of any other type are ignored.
        /// </summary>
        private ConnectorInfo ReadAssemblyInfo(Assembly source)
        {
            object[] attributes = source.GetCustomAttributes(true);
            ConnectorInfo info = new ConnectorInfo();
            info.L = source.GetName().Version.ToString();
            object attribute;
            PropertyInfo property;
            string keywords, url, platforms;
            ConnectorInfo result;
            object[] list = attributes;
            for (int index = 0; index < list.Length; index++)
            {
                attribute = list[index];
                bool check = !attribute.ToString().Equals("System.Reflection.AssemblyCompanyAttribute");
                if (!check)
                {
                    info.R = ((AssemblyCompanyAttribute) attribute).Company;
                }
                else
                {
                    check = !attribute.ToString().Equals("System.Reflection.AssemblyConfigurationAttribute");
                    if (!check)
                    {
                        info.V = ((AssemblyConfigurationAttribute) attribute).Configuration;
                    }
                    else
                    {
                        check = !attribute.ToString().Equals("System.Reflection.AssemblyTitleAttribute");
                        if (!check)
                        {
                            info.M = ((AssemblyTitleAttribute) attribute).Title;
                        }
                        else
                        {
                            check = !attribute.ToString().Equals("System.Reflection.AssemblyDescriptionAttribute");
                            if (!check)
                            {
                                info.k = ((AssemblyDescriptionAttribute) attribute).Description;
                            }
                            else
                            {
                                check = !attribute.ToString().Equals("System.Reflection.AssemblyProductAttribute");
                                if (!check)
                                {
                                    info.O = ((AssemblyProductAttribute) attribute).Product;
                                }
                                else
                                {
                                    check = !attribute.ToString().Equals("System.Reflection.AssemblyCopyrightAttribute");
                                    if (!check)
                                    {
                                        info.X = ((AssemblyCopyrightAttribute) attribute).Copyright;
                                    }
                                    else
                                    {
                                        // The connector attribute is matched by name and read
                                        // through reflection, so its type need not be referenced
                                        // at compile time. Keywords, URL and Platforms are each
                                        // copied only when the property exists and its value is
                                        // non-null; otherwise the matching info field keeps its
                                        // default.
                                        check = !attribute.ToString().Equals("MelmeTro.ConnectorAttribute");
                                        if (!check)
                                        {
                                            property = attribute.GetType().GetProperty("Keywords");
                                            keywords = "";
                                            check = property == null;
                                            if (!check)
                                            {
                                                keywords = (string) property.GetValue(attribute, null);
                                            }

                                            check = keywords == null;
                                            if (!check)
                                            {
                                                info.Y = keywords;
                                            }

                                            property = attribute.GetType().GetProperty("URL");
                                            url = "";
                                            check = property == null;
                                            if (!check)
                                            {
                                                url = (string) property.GetValue(attribute, null);
                                            }

                                            check = url == null;
                                            if (!check)
                                            {
                                                info.T = url;
                                            }

                                            property = attribute.GetType().GetProperty("Platforms");
                                            platforms = "";
                                            check = property == null;
                                            if (!check)
                                            {
                                                platforms = (string) property.GetValue(attribute, null);
                                            }

                                            check = platforms == null;
                                            if (!check)
                                            {
                                                info.d = platforms;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Assembly.Location throws NotSupportedException for dynamic assemblies, and the catch
            // then stores the simple assembly name in both places. Otherwise the full path and the
            // lowercased file name are stored: "C:\bin\Foo.Connectors.dll" gives
            // "foo.connectors.dll". An assembly loaded from bytes has an empty Location, which
            // gives two empty strings.
            try
            {
                info.a = source.Location;
                info.f = System.IO.Path.GetFileName(source.Location).ToLower();
            }
            catch (Exception)
            {
                info.a = source.GetName().Name;
                info.f = source.GetName().Name;
            }

            result = info;
            return result;
        }

        /// <summary>
        /// Lazily yields the owner's records whose B equals kind. An instance serves as both the
        /// sequence and its cursor. State -2 marks a sequence not yet enumerated, 0 a fresh cursor,
        /// 1 running, 2 paused after yielding a record, and -1 finished or released. requestedKind
        /// is the filter chosen for the sequence and is copied into kind whenever a cursor is
        /// handed out.
        /// </summary>
        private sealed class MatchingEntryEnumerator : IEnumerable<ConnectorRecord>, IEnumerable, IEnumerator<ConnectorRecord>, System.Collections.IEnumerator, IDisposable
        {
            private ConnectorRecord current;
            private int state;
            private int initialThreadId;
            public ConnectorCatalog owner;
            public int kind;
            public int requestedKind;
            public ConnectorRecord item;
            public IEnumerator<ConnectorRecord> enumerator;
            IEnumerator<ConnectorRecord> IEnumerable<ConnectorRecord>.GetEnumerator()
            {
                ConnectorCatalog.MatchingEntryEnumerator instance;
                IEnumerator<ConnectorRecord> result;
                // The instance becomes its own cursor only on the thread that created it, and only
                // while its state is -2. Any other call gets a new cursor at state 0 with the same
                // owner, so two loops over one sequence never share a position.
                bool createNew = System.Threading.Thread.CurrentThread.ManagedThreadId != this.initialThreadId || !(this.state == -2);
                if (!createNew)
                {
                    this.state = 0;
                    instance = this;
                }
                else
                {
                    instance = new ConnectorCatalog.MatchingEntryEnumerator(0);
                    instance.owner = owner;
                }

                instance.kind = requestedKind;
                result = instance;
                return result;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                IEnumerator result = ((IEnumerable<ConnectorRecord>) this).GetEnumerator();
                return result;
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                bool completed = false;
                try
                {
                    switch (this.state)
                    {
                        // State 0 opens the record list's enumerator. State is set to -1 first, so
                        // a throw from Entries() leaves the cursor finished. State 2 resumes after
                        // the last yielded record. Any other state, including -1 after completion,
                        // reports no more records.
                        case 0:
                            this.state = -1;
                            this.enumerator = owner.Entries().GetEnumerator();
                            this.state = 1;
                            break;
                        case 2:
                            this.state = 1;
                            break;
                        default:
                            completed = true;
                            return false;
                    }

                    // Records of other kinds are skipped. On a match the record is published in
                    // current, and state 2 marks where to resume; reaching the end releases the
                    // inner enumerator.
                    while (this.enumerator.MoveNext())
                    {
                        item = this.enumerator.Current;
                        if (item.B == kind)
                        {
                            this.current = item;
                            this.state = 2;
                            completed = true;
                            return true;
                        }
                    }

                    ReleaseEnumerator();
                    completed = true;
                    return false;
                }
                finally
                {
                    // completed stays false only when an exception escapes. In that case Dispose
                    // releases the inner enumerator before the exception propagates.
                    if (!completed)
                    {
                        ((IDisposable) this).Dispose();
                    }
                }
            }

            ConnectorRecord IEnumerator<ConnectorRecord>.Current
            {
                get
                {
                    ConnectorRecord result = this.current;
                    return result;
                }
            }

            /// <summary>
            /// A cursor cannot be rewound; a fresh pass needs a new call to GetEnumerator.
            /// </summary>
            void System.Collections.IEnumerator.Reset()
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Only states 1 and 2 hold an open inner enumerator, so disposing a finished or
            /// unstarted cursor does nothing.
            /// </summary>
            void IDisposable.Dispose()
            {
                switch (this.state)
                {
                    case 2:
                    case 1:
                        ReleaseEnumerator();
                        break;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    object result = this.current;
                    return result;
                }
            }

            public MatchingEntryEnumerator(int state)
            {
                this.state = state;
                this.initialThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            }

            /// <summary>
            /// Marks the cursor finished before disposing, so any later MoveNext returns false.
            /// </summary>
            private void ReleaseEnumerator()
            {
                this.state = -1;
                bool missing = this.enumerator == null;
                if (!missing)
                {
                    this.enumerator.Dispose();
                }
            }
        }
    }
}
