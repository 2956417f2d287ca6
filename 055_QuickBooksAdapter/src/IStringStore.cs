/*
 * Multi-valued string record addressed either by name or by integer position. Values can be read,
 * set, added, inserted at an index, replaced, removed and merged. It also has a modified flag and
 * a Hashtable and an ArrayList that can be read and replaced.
 */
namespace QuickBooksAdapter {
    interface IStringStore {
        string GetValue(string name);
        void SetValue(string name, string value);
        string GetText(string name);
        /// <summary>
        /// The int argument selects one of several values stored under the name. GetCount gives how
        /// many values the name holds.
        /// </summary>
        string GetText(string name, int index);
        int GetCount(string name);
        string[] GetNames();
        string[] GetValues(string name);
        void Add(string name, string value);
        void Insert(string name, string value, int index);
        /// <summary>
        /// These position-based overloads mirror the name-based Add, Insert, GetText and GetCount,
        /// taking an int position in place of a name.
        /// </summary>
        void Add(int position, string value);
        void Insert(int position, string value, int index);
        void Remove(string name);
        void Merge(IStringStore other);
        void SetModified(bool modified);
        bool IsModified();
        System.Collections.Hashtable GetTable();
        void SetTable(System.Collections.Hashtable table);
        System.Collections.ArrayList GetList();
        void SetList(System.Collections.ArrayList list);
        int IndexOf(string name);
        void Replace(string name, string value);
        void SetValues(string name, System.Collections.ArrayList values);
        string GetText(int position);
        string GetText(int position, int index);
        int GetCount(int position);
    }
}
