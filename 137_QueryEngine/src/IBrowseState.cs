/*
 * Holds properties and names, returns tokens and values with a refresh flag, and can Reset.
 */
namespace QueryEngine {
	internal interface IBrowseState {
		SyncHashtable<string, string> GetProperties();
		ItemList<string> GetNames();
		string GetToken(bool refresh);
		string GetValue(string key, bool refresh);
		void Reset();
	}

}
