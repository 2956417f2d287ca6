/*
 * Contract for a keyed set of string properties. Values are read raw, as strings with an integer
 * default, or as integers, either by key or by position. They are written, defaulted, listed or
 * removed, and each key can carry a comment. The set can be locked and copied from another set,
 * and it exposes its backing Hashtable and an ArrayList of contexts for replacement.
 */
using System.Collections;

namespace eo160w
{
	internal interface IPropertySet
	{
		string GetRaw(string key);

		void Set(string key, string value);

		string Get(string key);

		string Get(string key, int defaultValue);

		int GetInt(string key);

		string[] GetKeys();

		string[] GetValues(string key);

		void SetDefault(string key, string value);

		void Set(string key, string value, int defaultValue);

		void Remove(string key);

		void CopyFrom(IPropertySet properties);

		void SetLocked(bool isLocked);

		bool IsLocked();

		Hashtable GetPropertyMap();

		void SetPropertyMap(Hashtable propertyMap);

		ArrayList GetContexts();

		void SetContexts(ArrayList contexts);

		int GetSectionIndex(string sectionName);

		void SetComment(string key, string comment);

		void SetList(string key, ArrayList values);

		string Get(int index);

		string Get(int index, int defaultValue);

		int GetInt(int index);
	}
}
