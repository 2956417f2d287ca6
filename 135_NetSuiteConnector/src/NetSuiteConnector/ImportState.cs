/*
 * Holds the results of importing WSDL and schema documents for one name: a loaded flag, a string
 * table, QueryNode types keyed as prefix:name, a set of seen entries, and message and port-type
 * lists. WsdlDownloader.LoadWsdl stores the parser's lists through SetLists. After every document
 * is read, LoadAll marks the state loaded and resolves type references against GetTypes. The add
 * and lookup methods lock the table they touch, but the loaded flag and the lists are set without
 * a lock.
 */
using System;
using System.Collections.Generic;

namespace NetSuiteConnector
{
    internal class ImportState
    {
        private bool loaded;
        private LookupTable<string, string> strings = new LookupTable<string, string>();
        private LookupTable<string, QueryNode> types = new LookupTable<string, QueryNode>();
        private HashSet<string> entries = new HashSet<string>();
        private ItemList2<Scope> messages;
        private ItemList2<Scope> portTypes;

        public bool IsLoaded()
        {
            return loaded;
        }

        public void MarkLoaded()
        {
            loaded = true;
        }

        public void SetLists(ItemList2<Scope> messageList, ItemList2<Scope> portTypeList)
        {
            messages = messageList;
            portTypes = portTypeList;
        }

        public void AddString(string key, string value)
        {
            lock (strings)
            {
                // First value wins: adding an existing key leaves the stored value as it is.
                if (! strings.ContainsKey(key))
                {
                    strings.J(key, value);
                }
            }
        }

        /// <summary>
        /// Scans every key under the lock and returns the first, in cursor order, whose value
        /// equals the argument, or null when none does; cost grows with the table.
        /// </summary>
        public string FindKeyByValue(string value)
        {
            lock (strings)
            {
                ConnectionStringCursor keys = StringUtil.CC(strings);

                while(keys.Ea())
                {
                    string key = (string) keys.EL();
                    if(strings.w(key).Equals(value))
                    {
                        return key;
                    }
                }
            }

            return null;
        }

        private string MakeKey(string prefix, string name)
        {
            // Example: prefix "tns" and name "Order" give "tns:Order". WsdlDownloader.ResolveTypes
            // builds its lookup keys in the same form.
            return prefix + ":" + name;
        }

        public bool ContainsType(string prefix, string name)
        {
            string key = this.MakeKey(prefix, name);
            bool found;

            lock (types)
            {
                found = types.ContainsKey(key);
            }

            return found;
        }

        public QueryNode GetType(string prefix, string name)
        {
            string key = this.MakeKey(prefix, name);

            lock (types)
            {
                if (! types.ContainsKey(key))
                {
                    return null;
                }

                return types.w(key);
            }
        }

        public void AddType(string prefix, string name, QueryNode node)
        {
            string key = this.MakeKey(prefix, name);

            lock (types)
            {
                // As with strings, a node already registered under the key is kept and the new one
                // is dropped.
                if (types.ContainsKey(key))
                {
                    return;
                }

                types.J(key, node);
            }
        }

        public bool ContainsEntry(string entry)
        {
            bool found;

            lock (entries)
            {
                found = entries.Contains(entry);
            }

            return found;
        }

        public void AddEntry(string entry)
        {
            lock (entries)
            {
                entries.Add(entry);
            }
        }

        public LookupTable<string, QueryNode> GetTypes()
        {
            LookupTable<string, QueryNode> result;

            // Returns null rather than an empty table. Otherwise it returns the live table itself,
            // read without the lock.
            if(types.u() == 0)
            {
                result = null;
            }
            else
            {
                result = types;
            }

            return result;
        }
    }
}
