/*
 * Gives a nested query a context of its own, layered over a parent command handle. It keeps its
 * own request, row session, current node and root settings, and hands timeout, enabled state, tag,
 * text, values and result to the parent. Root settings are either passed in or built from the
 * statement's ORDER BY columns, which are resolved against the outermost context's settings.
 * Per-node limit bindings start as the nearest ancestor's map, so entries added here go into that
 * shared map. Name lookup checks names registered here first and then walks up the parent chain.
 */
using System;





namespace ConnectionProperties {
    internal sealed class CachedQuery : IPathContext, CommandHandle, IStatusProvider {

        private CommandHandle parent;
        private CommandRequest request;
        private FilterBuilder currentNodeId;

        private ParameterCollection rootSettings;
        private ConnectionProperties2<string, IValueHandler> names;
        /// <summary>
        /// Outer key is a node; the inner map holds the node's limit under "LIMIT". The map may be
        /// the one returned by an ancestor's GetBindings, so BindNode writes into it without
        /// copying.
        /// </summary>
        private ConnectionProperties2<object, ConnectionProperties2<string, object>> bindings; // limits

        private RowCollection session = null;


        public CachedQuery(CommandHandle parentHandle, CommandRequest commandRequest, ParameterCollection settings, RowCollection rows)
        {
            parent = parentHandle;
            request = commandRequest;
            session = rows;
            // A null settings argument means the settings are built from the request's ORDER BY.
            // Any non-null collection is used as given.
            rootSettings = settings == null ? CollectOrderColumns(parentHandle, commandRequest) : settings;
            bindings = FindBindings(parentHandle);
        }


        private static ConnectionProperties2<object, ConnectionProperties2<string, object>> FindBindings(CommandHandle handle)
        {
            // Checks the starting handle first, then its parents, and returns the first non-null
            // map. The walk ends at the first handle that is not an IPathContext, including a null
            // parent, and then yields null.
            for (; handle is IPathContext; handle = ((IPathContext)handle).GetParentContext())
            {
                ConnectionProperties2<object, ConnectionProperties2<string, object>> found = ((IPathContext)handle).GetBindings();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static ParameterCollection CollectOrderColumns(CommandHandle handle, CommandRequest commandRequest)
        {
            // Climbs to the highest handle whose own parent is not an IPathContext. If the
            // starting handle is not an IPathContext, it is used as is. That handle supplies the
            // select columns used below.
            for (; handle is IPathContext && ((IPathContext)handle).GetParentContext() is IPathContext; handle = ((IPathContext)handle).GetParentContext()) { }

            ParameterCollection selected = handle.GetRootSettings();
            // With no ORDER BY, or an empty one, the outer settings are returned unchanged rather
            // than a new collection.
            if(commandRequest.GetStatement().GetContext().GetOrderBy() == null || commandRequest.GetStatement().GetContext().GetOrderBy().Size() == 0) // no order by
            {
                return selected;
            }
            else
            {
                ParameterCollection result = new ParameterCollection();
                foreach (ColumnSpec orderColumn in commandRequest.GetStatement().GetContext().GetOrderBy().Items()) // all order by
                {
                    string table = orderColumn.GetTable();
                    int kind = orderColumn.GetKind();
                    // An unqualified order column takes its table and kind from the first select
                    // column with the same name, ignoring a leading "@" on either side. For
                    // example, "@total" matches select column "total". With no match, the table
                    // stays null and the order column's own kind is kept.
                    if (table == null)
                    {
                        foreach (SelectColumn column in selected.Items())
                        {
                            string columnName = column.GetName(), orderName = orderColumn.GetName();
                            if (columnName.StartsWith("@")){ columnName = columnName.Substring(1); }
                            if (orderName.StartsWith("@")) { orderName = orderName.Substring(1); }
                            if (NameComparer.NamesEqual(columnName, orderName)) {
                                table = column.GetTable();
                                kind = column.GetKind();
                                break;
                            }
                        }
                    }
                    // The entry keeps the order column's name as written, including any "@".
                    SelectColumn entry = new SelectColumn(orderColumn.GetName(), kind, table);
                    result.Add(entry);
                }
                return result;
            }
        }


        public ConnectionProperties2<object, ConnectionProperties2<string, object>> GetBindings()
        {
            return bindings;
        }

        public void BindNode(FilterBuilder node, IParameterValue limit)
        {
            // A null node or a null limit is ignored without error. The map is created on the
            // first bind.
            if (node != null && limit != null)
            {
                if (bindings == null) { bindings = new ConnectionProperties2<object, ConnectionProperties2<string, object>>(); }

                ConnectionProperties2<string, object> entry;
                if (bindings.ContainsKey(node)) { entry = bindings.Get(node); }
                else { entry = new ConnectionProperties2<string, object>(); bindings.Put(node, entry); }

                // Put replaces any earlier limit stored for the same node.
                entry.Put("LIMIT", limit);
            }
        }

        public IParameterValue LookupNode(FilterBuilder node)
        {
            // Returns null when there is no map, the node is unknown, or no limit was bound for
            // it.
            if (bindings == null || !bindings.ContainsKey(node)) { return null; }

            ConnectionProperties2<string, object> entry = bindings.Get(node);
            return entry.ContainsKey("LIMIT") ? (IParameterValue) entry.Get("LIMIT") : null;
        }

        public CommandHandle GetParentContext()
        {
            return parent;
        }

        public ConnectionHandle GetTag()
        {
            return parent.GetTag();
        }

        public string GetText()
        {
            return parent.GetText();
        }

        public CommandRequest GetConnection()
        {
            return request;
        }

        public void SetConnection(CommandRequest value)
        {
            request = value;
        }


        public ParameterCollection GetRootSettings()
        {
            return rootSettings;
        }

        public void SetRootSettings(ParameterCollection value)
        {
            // ignore for now
        }

        public void ClearRootSettings()
        {
            // ignore for now
        }

        public int GetTimeout()
        {
            return parent.GetTimeout();
        }

        public void SetTimeout(int value)
        {
            parent.SetTimeout(value);
        }

        public bool IsEnabled()
        {
            return parent.IsEnabled();
        }

        public void SetEnabled(bool value)
        {
            parent.SetEnabled(value);
        }


        public CommandHandle GetSource2()
        {
            return parent;
        }

        public void SetSession(RowCollection value)
        {
            session = value;
        }

        public RowCollection GetSession()
        {
            return session;
        }

        /// <summary>
        /// True once a row session is present, either from the constructor or from SetSession,
        /// until it is set back to null.
        /// </summary>
        public bool IsActive()
        {
            return session != null;
        }

        public void SetNodeId(FilterBuilder value)
        {
            currentNodeId = value;
        }

        public FilterBuilder GetCurrentNodeId()
        {
            return currentNodeId;
        }


        public void RegisterName(string key, IValueHandler handler)
        {
            if (names == null) { names = new ConnectionProperties2<string, IValueHandler>(); }
            // Keys are stored lowercased, so names are case-insensitive. Registering the same name
            // again replaces its handler. A null key throws.
            names.Put(key.ToLower(), handler);
        }

        private IValueHandler ResolveFromParent(string key)
        {
            return parent is IPathContext ? ((IPathContext)parent).ResolveName(key) : null;
        }

        public IValueHandler ResolveName(string key)
        {
            // With no local names, lookup goes straight to the parent. Otherwise the lowercased
            // key is tried locally first, then the parent's ResolveName. The chain ends with null
            // at a parent that is not an IPathContext.
            if (names == null) { return ResolveFromParent(key); }
            key = key.ToLower();
            return names.ContainsKey(key) ? names.Get(key) : ResolveFromParent(key);
        }

        public string[] GetNames()
        {
            return parent.GetNames();
        }

        public string GetValue(string key)
        {
            return parent.GetValue(key);
        }

        public void SetValue(string key, string value)
        {
            parent.SetValue(key, value);
        }

        public IResult GetResult()
        {
            return parent.GetResult();
        }
    }

}
