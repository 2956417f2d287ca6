/*
 * Named store with a path and read-only flag, key lookups and writes, access to its string table,
 * stream writer and settings, and row payload creation for a destination.
 */
namespace QueryEngine {
	internal interface IConfigurationStore {
		string GetName();
		QueryEngine.IStringTable GetStringTable();
		QueryEngine.IStreamWriter GetStreamWriter();
		QueryEngine.ISettingsStore GetSettings();
		string GetPath();
		bool IsReadOnly();
		bool Contains(string key);
		string GetString(string key);
		object GetValue(string name);
		void SetValue(string key, object value);
		QueryEngine.RowPayload CreatePayload(string key, Destination destination);
	}

}
