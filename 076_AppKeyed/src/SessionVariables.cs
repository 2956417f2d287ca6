using System;

namespace App.Keyed {
	// Represents the variables of a transient session, like general_log, etc..
	internal sealed class SessionVariables {
		// Default values shared by all sessions
		private static ConnectionDictionary _defaults;
		
		// Instance variables ------------------------------
		private ConnectionDictionary _values;
		
		// Receives the changes of the variables
		private ISessionListener _listener;
		
		// Constructor
		public SessionVariables(ISessionListener listener) {
			_listener = listener;	// Execution context
			// Defaults are built once, by the first instance, and shared by every session
			// afterwards.
			if (_defaults == null) {
				// Load default values
				_defaults = new ConnectionDictionary();
				_defaults.h(CharacterSetClient, ServerConstants.DefaultCharset);
				_defaults.h(CharacterSetConnection, ServerConstants.DefaultCharset);
				_defaults.h(CharacterSetResults, ServerConstants.DefaultCharset);
				_defaults.h(AutoIncrementIncrement, "1");
				_defaults.h(AutoIncrementOffset, "1");
				_defaults.h(Autocommit, "1");
				// 8 MiB, stored as "8388608".
				_defaults.h(MaxAllowedPacket, "" + 1024 * 1024 * 8);
				_defaults.h(VersionComment, ServerConstants.ProductName);
				_defaults.h(SqlMode, "NO_AUTO_VALUE_ON_ZERO,NO_KEY_OPTIONS,NO_TABLE_OPTIONS,STRICT_TRANS_TABLES,NO_AUTO_CREATE_USER,NO_ENGINE_SUBSTITUTION");
				_defaults.h(LowerCaseTableNames, "1");
				_defaults.h(SqlSafeUpdates, "0");
				_defaults.h(SqlQuoteShowCreate, "1");
				// 28800 seconds is 8 hours.
				_defaults.h(WaitTimeout, "28800");
				_defaults.h(InteractiveTimeout, "28800");
				// Largest unsigned 64-bit value. It is kept as text because it does not fit an
				// int.
				_defaults.h(SqlSelectLimit, "18446744073709551615");
				_defaults.h(SqlAutoIsNull, "OFF");
				_defaults.h(Version, "5.5.29");
				_defaults.h(GeneralLog, "0");
				_defaults.h(GeneralLogFile, "");
			}
			// Each session works on its own copy, so SET never changes the shared defaults.
			_values = CloneDictionary(_defaults);	// Set the defaults
		}
		
		// SHOW VARIABLES ["name"] should return output variables
		// Gets the value of the variable. Value will be parsed as string and be allowed to be Null
		public string GetVariable(string name) {
			// Lookups are case-insensitive because keys are stored lower-case. A null name throws
			// NullReferenceException.
			name = name.ToLower();
			if (_values.ContainsKey(name)) return (string)(_values.X(name));
			else return null;
		}
		
		public int GetIntVariable(string name, int defaultValue) {
			try {
				return StringSplitter.l(GetVariable(name), defaultValue);
			} catch (ConnectorException) {
				return defaultValue;	
			}
		}
		
		// Returns true, if the variable is defined
		public bool HasVariable(string name) {
			name = name.ToLower();
			return _values.ContainsKey(name);
		}
		
		// Sets a variable and report the change to the containing host
		public void SetVariable(string name, string value) {
			StoreVariable(name, value, false);
		}
		
		// SET [varible]=[value] should modify variables
		// Intern setting does NOT call the parent host
		public void StoreVariable(string name, string value, bool internalOnly) {
			// Handle "DEFAULT" or The magical "NULL" value
			if (TextComparer.T(value, "NULL")) value = "";
			else if (TextComparer.T(value, "DEFAULT")) {
				name = name.ToLower();
				if (_defaults.ContainsKey(name)) value = (string)_defaults.X(name);
				else value = "";
			}
			
			_values.h(name.ToLower(), value);	// Set the Key-Value
			if (!internalOnly) NotifyChange(name.ToLower(), value);	// Write the change back
		}
		
		// Returns a list of variables, the session has knowledge of
		public string[] GetVariableNames() {
			// The array is sized to the current count, so the dictionary must not change while it
			// is filled.
			string[] names = new string[_values.n()];
			KeyCursor cursor = _values.T();
			int index = 0;
			while (cursor.dG()) {
				names[index++] = (string)(cursor.dy());
			}
			return names;
		}
		
		// Clones the current instance as a new instance
		public SessionVariables Copy() {
			// The new instance shares the listener. Its defaults are then replaced by a copy of
			// this session's values.
			SessionVariables copy = new SessionVariables(_listener);
			copy._values = copy.CloneDictionary(_values);
			return copy;
		}
		
		// Clones the parameters of another from another class to this object, used for reset constructions
		public void CopyFrom(SessionVariables other) { _values = CloneDictionary(other._values); }
		
		// Helpers ------------
		
		// Creates a new dictionary instance identical to the given one
		private ConnectionDictionary CloneDictionary(ConnectionDictionary source) {
			ConnectionDictionary result = new ConnectionDictionary();
			KeyCursor cursor = source.T();
			while (cursor.dG()) {
				string key = (string)(cursor.dy());
				result.h(key, source.X(key));
			}
			return result;
		}
		
		// Writes a change back to the host daemon
		private void NotifyChange(string name, string value) {
			if (_listener != null) _listener.ye(name, value);
		}
		// ---------------------
		
		// Individual Session variable names
		public static string VersionComment = "version_comment",
		MaxAllowedPacket = "max_allowed_packet",
		CharacterSetClient = "character_set_client",
		CharacterSetConnection = "character_set_connection",
		CharacterSetResults = "character_set_results",
		SqlMode = "sql_mode",
		AutoIncrementIncrement = "auto_increment_increment",
		AutoIncrementOffset = "auto_increment_offset",
		Autocommit = "autocommit", LowerCaseTableNames = "lower_case_table_names",
		SqlSafeUpdates = "sql_safe_updates",
		SqlQuoteShowCreate = "sql_quote_show_create",
		WaitTimeout = "wait_timeout",
		InteractiveTimeout = "interactive_timeout",
		SqlSelectLimit = "sql_select_limit",
		SqlAutoIsNull = "sql_auto_is_null",
		Version = "version",
		GeneralLog = "general_log",
		GeneralLogFile = "general_log_file";
	}
}
