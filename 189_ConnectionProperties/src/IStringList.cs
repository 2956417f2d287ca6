using System;
using System.Collections;

namespace ConnectionProperties
{
	interface IStringList
	{
		string GetItem(string key);

		void SetItem(string key, string value);

		string GetValue(string key);

		string GetValueAt(string key, int index);

		int IndexOf(string key);

		string[] ToArray();

		string[] GetMatches(string pattern);

		/// <summary>
		/// Add and Insert are overloaded on string and int keys. An int argument binds to the int
		/// forms, so Add(1, "x") uses the index overload, not a string key.
		/// </summary>
		void Add(String key, String value);

		void Insert(string key, string value, int index);

		void Add(Int32 index, String value);

		void Insert(int key, string value, int index);

		void Remove(string key);

		void AddAll(IStringList other);

		void SetSorted(bool sorted);

		bool IsSorted();

		/// <summary>
		/// Exposes the backing Hashtable and ArrayList as non-generic collections, so elements come
		/// back as object.
		/// </summary>
		Hashtable GetTable();

		void SetTable(Hashtable table);
		ArrayList GetList();

		void SetList(ArrayList list);

		int CountOf(string key);

		void SetPair(string key, string value);
		void SetPairs(string key, ArrayList values);
		/// <summary>
		/// GetValue, GetValueAt and IndexOf also have int-keyed overloads. The argument's type
		/// selects which one is called.
		/// </summary>
		string GetValue(int index);

		string GetValueAt(int key, int index);

		int IndexOf(int key);
	}
}
