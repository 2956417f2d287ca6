/*
 * Named multi-value record in which each name maps to one or more string values, addressed by name
 * or by ordinal. Attributes are indexed within a name, and the record keeps a modified flag.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace QueryRewriting {
	internal interface IStringList
	{
		string GetValue(string name);

		void SetValue(string name, string value);

		string GetAttribute(string name);

		string GetAttributeAt(string name, int index);

		int GetAttributeCount(string name);

		string[] GetNames();

		string[] GetValues(string name);

		void AddValue(string name, string value);

		void InsertValue(string name, string value, int index);

		void AddValue(int ordinal, string value);

		void InsertValue(int ordinal, string value, int index);

		void Remove(string name);

		void CopyFrom(IStringList other);

		void SetModified(bool modified);

		bool IsModified();

		/// <summary>
		/// GetTable and SetTable, like GetOrder and SetOrder, pass non-generic Hashtable and
		/// ArrayList objects in and out.
		/// </summary>
		Hashtable GetTable();

		void SetTable(Hashtable table);

		ArrayList GetOrder();

		void SetOrder(ArrayList order);

		int IndexOf(string name);

		void ReplaceValue(string name, string value);

		void SetValues(string name, ArrayList values);

		string GetAttribute(int ordinal);

		string GetAttributeAt(int ordinal, int index);

		int GetAttributeCount(int ordinal);
	}
}
