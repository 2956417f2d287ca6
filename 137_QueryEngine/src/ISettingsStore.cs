namespace QueryEngine {
	/// <summary>
	/// String key-value store with key listing, reads and writes.
	/// </summary>
	internal interface ISettingsStore {
		string[] GetKeys();
		string GetValue(string key);
		void SetValue(string key, string value);
	}
}
