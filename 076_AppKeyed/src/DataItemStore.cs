/*
 * Stores string values in named lists and lowercases keys on both write and read, so lookups
 * ignore case. InsertValue is the single write path and GetValueAt the single read path. CopyFrom
 * rebuilds this store's lists from another store of the same type. The index-based, table and
 * list-swapping members of FilterItem all throw ConnectorException "Not supported.".
 */
using System;
using System.Collections;

namespace App.Keyed
{
    internal sealed class DataItemStore : FilterItem
    {
        /// <summary>
        /// Maps a lowercased name to its values in insertion order; a list is created on the first
        /// insert for that name.
        /// </summary>
        private KeyedStore<string, ItemList<string>> values = new KeyedStore<string, ItemList<string>>();

        public string GetEmptyValue(string name)
        {
            string result = null;
            return result;
        }

        public void SetUnsupported(string name, string value)
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        public string GetValue(string name)
        {
            string result = this.GetValueAt(name, 0);
            return result;
        }

        /// <summary>
        /// Lowercasing first means "Host" and "host" read the same list, and a null name throws
        /// NullReferenceException. Returns "" when the name is absent or its list is empty; an
        /// index past the end of a non-empty list goes straight to the list.
        /// </summary>
        public string GetValueAt(string name, int index)
        {
            name = name.ToLower();
            if (this.values.ContainsKey(name))
            {
                ItemList<string> list = this.values.Get(name);
                if (list != null && (list.Size() > 0))
                {
                    return list.GetItem(index);
                }
            }
            return "";
        }

        public int GetCount(string name)
        {
            int count = this.values.Size();
            return count;
        }

        public string[] GetAllKeys()
        {
            string[] keys = this.GetKeys("");
            return keys;
        }

        public string[] GetKeys(string prefix)
        {
            ItemList<string> keys = new ItemList<string>();
            KeyCursor cursor = this.values.GetKeyCursor();
            while (cursor.MoveNext())
            {
                keys.Add((object) (string) cursor.GetCurrent());
            }
            string[] result;
            result = (string[]) keys.ToArray(typeof(string));
            return result;
        }

        /// <summary>
        /// Index 0 overwrites the first value when the name already has one; only a name with no
        /// values gets this value appended. Example: AddValue("a","x") then AddValue("a","y")
        /// leaves ["y"].
        /// </summary>
        public void AddValue(string name, string value)
        {
            InsertValue(name, value, 0);
        }

        public void ReplaceUnsupported(string name, string value)
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        /// <summary>
        /// An index inside the current list replaces that element; any other index, including -1 or
        /// one past the end, appends. Example: with ["a","b"], index 1 gives ["a",value] and index
        /// 5 gives ["a","b",value].
        /// </summary>
        public void InsertValue(string name, string value, int index)
        {
            name = name.ToLower();
            ItemList<string> list = null;
            if (this.values.ContainsKey(name))
            {
                list = this.values.Get(name);
            }
            if (list == null)
            {
                list = new ItemList<string>();
                this.values.Put(name, list);
            }
            if (index > -1 && index < list.Size())
            {
                list[index] = (object) value;
            }
            else
            {
                list.Add((object) value);
            }
        }

        public void ClearAll(string name)
        {
            this.values.Clear();
        }

        /// <summary>
        /// Clears this store first, then puts under each source key a new ItemList constructed from
        /// the source's list. A null item leaves this store empty, and a FilterItem of another type
        /// throws InvalidCastException.
        /// </summary>
        public void CopyFrom(FilterItem item)
        {
            this.ClearAll("");
            DataItemStore source = (DataItemStore) item;
            if (source != null)
            {
                KeyCursor cursor = source.values.GetKeyCursor();
                while (cursor.MoveNext())
                {
                    string key = (string) cursor.GetCurrent();
                    ItemList<string> list = source.values.Get(key);
                    this.values.Put(key, new ItemList<string>((System.Collections.ICollection) list));
                }
            }
        }

        public void SetPersistent(bool persistent)
        {
        }

        public bool HasChanges()
        {
            bool changed = false;
            return changed;
        }

        public Hashtable GetTable()
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        public void SetTable(Hashtable table)
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        public int GetIndexOf(string name)
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        public ArrayList GetList()
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        public void SetList(ArrayList list)
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        public void SetListFor(string name, ArrayList list)
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        public string GetValueByIndex(int index)
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        public string GetValueAtIndex(int index, int position)
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }

        public int GetCountAt(int index)
        {
            throw new ConnectorException("MySqlDataItem", "Not supported.");
        }
    }
}
