/*
 * Node contract with values addressed by key or by position, several values per entry, text by
 * path, a modified flag, and a replaceable attribute table and child list.
 */
namespace QueryEngine {
	using System.Collections;


	internal interface IDocumentNode {
		string GetText(string path);
		void SetText(string path, string text);
		string GetValue(string key);
		string GetValue(string key, int index);
		int GetCount(string key);
		string[] GetNames();
		string[] GetValues(string key);
		void SetValue(string key, string value);
		void SetValue(string key, string value, int type);
		void SetValue(int index, string value);
		void SetValue(int index, string value, int type);
		void Remove(string key);
		void CopyFrom(QueryEngine.IDocumentNode source);
		void SetModified(bool modified);
		bool IsModified();
		/// <summary>
		/// Attributes and children use the non-generic Hashtable and ArrayList, so their elements
		/// come back as object and need casts.
		/// </summary>
		System.Collections.Hashtable GetAttributes();
		void SetAttributes(System.Collections.Hashtable attributes);
		System.Collections.ArrayList GetChildren();
		void SetChildren(System.Collections.ArrayList children);
		int IndexOf(string key);
		void AddValue(string key, string value);
		void AddValues(string key, System.Collections.ArrayList values);
		string GetValue(int index);
		string GetValue(int index, int position);
		int GetCount(int index);
	}

}
