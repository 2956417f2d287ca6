/*
 * Snapshots the connection string stored under one option of a connection into a key map and
 * answers option lookups from it. Names starting with an underscore, and all writes, go straight
 * to the live connection instead.
 */
using System;

namespace DataProvider {
	internal class ConnectionOptions : IPropertyStore {
		private IDatabase connection;
		private ConnectionProperties<string, string> options;
		public ConnectionOptions(IDatabase database, string optionName) {
			connection = database;
			options = new ConnectionProperties<string, string>();
			CookieJar values = ConnectionHelper.ParseConnectionString(database.GetConnectionOption(optionName));
			ConnectionStringEnumerator keys = values.W();
			for ( ; keys.ie(); ) {
				string key = (string) keys.ib();
				options.I(StringUtil.vS(key), (string) values.Y(key));
			}
		}
		public string GetOption(string name) {
			string result;
			// An underscore name skips the snapshot; any other name is keyed through vS and yields
			// null when absent.
			if (name.StartsWith("_")) {
				result = connection.GetConnectionOption(name);
			} else {
				string key = StringUtil.vS(name);
				if (options.ContainsKey(key)) {
					result = options.j(key);
				} else {
					result = null;
				}
			}
			return result;
		}
		public bool GetBoolOption(string name, bool defaultValue) {
			bool result = StringUtil.tF(GetOption(name), defaultValue);
			return result;
		}
		public int GetIntOption(string name, int defaultValue) {
			try {
				return StringUtil.tk(GetOption(name), defaultValue);
			} catch (Exception) {
				return defaultValue;
			}
		}
		/// <summary>
		/// Writes bypass the snapshot, so GetOption on a non-underscore name keeps the
		/// constructor-time value; exceptions from the connection are dropped.
		/// </summary>
		public void SetOption(string name, string value) {
			try {
				connection.SetConnectionOption(name, value);
			} catch (Exception) {
			}
		}
		public IDatabase GetConnection() {
			IDatabase result = connection;
			return result;
		}
	}
}
