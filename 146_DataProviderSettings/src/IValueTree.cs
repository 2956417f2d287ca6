/*
 * Named string record in which a name can hold several values, read as a raw value, text at an
 * index, or an integer. Values change by set, add, insert, append, remove or merge, and can also
 * be reached by position. A Hashtable and an ArrayList can be got and replaced, and a modified
 * flag is set and read explicitly.
 */
using System.Collections;

namespace DataProviderSettings {
    internal interface IValueTree {
        string GetValue(string name);
        void SetValue(string name, string value);
        string GetText(string name);
        string GetText(string name, int index);
        int GetInt(string name);
        string[] GetNames();
        string[] GetValues(string name);
        void AddValue(string name, string value);
        void InsertValue(string name, string value, int position);
        void AddValue(int index, string value);
        void InsertValue(int index, string value, int position);
        void Remove(string name);
        void Merge(IValueTree other);
        void SetModified(bool modified);
        bool IsModified();
        Hashtable GetTable();
        void SetTable(Hashtable table);
        ArrayList GetList();
        void SetList(ArrayList list);
        int IndexOf(string name);
        void AppendValue(string name, string value);
        void SetValues(string name, ArrayList values);
        string GetText(int index);
        string GetText(int index, int subIndex);
        int GetInt(int index);
    }
}
