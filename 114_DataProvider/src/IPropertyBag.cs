/*
 * Multi-valued property bag addressed by name or by int index, with a read-only switch and direct
 * access to its backing Hashtable and ArrayList.
 */
namespace DataProvider
{
	internal interface IPropertyBag
	{
		string GetRawValue(string name);
		void SetValue(string name, string value);
		/// <summary>
		/// Most accessors come in name and index forms, such as GetValue(string) and GetValue(int),
		/// and the compiler picks one by the argument's static type.
		/// </summary>
		string GetValue(string name);
		string GetItem(string name, int index);
		int GetCount(string name);
		string[] GetNames();
		string[] GetValues(string name);
		void AddValue(string name, string value);
		void InsertValue(string name, string value, int index);
		void AddValue(int index, string value);
		void InsertValue(int index, string value, int position);
		void Remove(string name);
		void CopyFrom(IPropertyBag source);
		void SetReadOnly(bool readOnly);
		bool IsReadOnly();
		/// <summary>
		/// Hashtable and ArrayList are non-generic, so their entries come back as object and need
		/// casts.
		/// </summary>
		System.Collections.Hashtable GetTable();
		void SetTable(System.Collections.Hashtable table);
		System.Collections.ArrayList GetList();
		void SetList(System.Collections.ArrayList list);
		int IndexOf(string name);
		void SetAttribute(string name, string value);
		void SetValues(string name, System.Collections.ArrayList values);
		string GetValue(int index);
		string GetItem(int index, int position);
		int GetCount(int index);
	}
}
