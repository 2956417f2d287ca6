/*
 * Reads and writes ODBC data source entries in the Windows registry for one or more scopes, given
 * as DataSourceScope flags. The static methods test each flag and build a single-scope instance
 * for each match, whose instance methods open the right hive and path through private helpers.
 * User and Session map to HKEY_CURRENT_USER, System maps to HKEY_LOCAL_MACHINE (under Wow6432Node
 * when that branch holds driver entries), and Custom maps to the plain HKEY_LOCAL_MACHINE path. A
 * data source lives in two places: a name-to-driver entry in the ODBC Data Sources list and its
 * own subkey of keyword values. The Wow6432Node test is cached in a static field.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ConnectionProperties {
	internal class OdbcDsnRegistry {
		/// <summary>
		/// Binds the instance to one scope. The private open helpers switch on exact values, so a
		/// combined value such as User | System matches no case and their opens throw.
		/// </summary>
		public OdbcDsnRegistry(DataSourceScope scope) {
			this.scope = scope;
		}
		/// <summary>
		/// Returns the raw mode filled in by SQLGetConfigMode, or 0 if the call leaves it
		/// untouched; the call's own bool result is ignored.
		/// </summary>
		public static short GetConfigMode() {
			short mode = 0;
			NativeMethods.SQLGetConfigMode(ref mode);
			return mode;
		}
		/// <summary>
		/// Gives a different pair of flags depending on process bitness. In a 64-bit process
		/// (IntPtr.Size 8), mode 1 gives Session, 2 gives Custom and 0 gives both. In a 32-bit
		/// process the same modes give User, System and both. Any other mode returns the enum's
		/// zero value.
		/// </summary>
		public static DataSourceScope GetScopeFromConfigMode() {
			short pfMode = 0;
			NativeMethods.SQLGetConfigMode(ref pfMode);
			DataSourceScope result = default(DataSourceScope);
			if (IntPtr.Size == 8) {
				switch (pfMode) {
				case 1:
					result = DataSourceScope.Session;
					break;
				case 2:
					result = DataSourceScope.Custom;
					break;
				case 0:
					result = DataSourceScope.Session | DataSourceScope.Custom;
					break;
				}
			} else {
				switch (pfMode) {
				case 1:
					result = DataSourceScope.User;
					break;
				case 2:
					result = DataSourceScope.System;
					break;
				case 0:
					result = DataSourceScope.User | DataSourceScope.System;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Accepts any non-null name up to MaxDsnLength characters. An empty string passes, while a
		/// 33-character name and null both fail.
		/// </summary>
		public static bool IsValidDsnName(string name) {
			bool valid = ((name == null) ? false : ((name.Length <= MaxDsnLength) ? true : false));
			return valid;
		}
		/// <summary>
		/// Validation comes first, so nothing is written for an over-long name. Each set flag gets
		/// its own write, so User | Session writes the same current-user entries twice, and only
		/// the driver lookup differs between the two.
		/// </summary>
		public static void WriteDataSource(DataSourceScope scope, string dataSourceName, string driverName) {
			if (!IsValidDsnName(dataSourceName)) {
				throw Resources2.X("Registry", "The Data Source Name '{0}' is longer than {1} characters.", dataSourceName, MaxDsnLength);
			}
			if ((scope & DataSourceScope.User) != 0) {
				new OdbcDsnRegistry(DataSourceScope.User).SaveDataSourceDriver(dataSourceName, driverName);
			}
			if ((scope & DataSourceScope.Session) != 0) {
				new OdbcDsnRegistry(DataSourceScope.Session).SaveDataSourceDriver(dataSourceName, driverName);
			}
			if ((scope & DataSourceScope.System) != 0) {
				new OdbcDsnRegistry(DataSourceScope.System).SaveDataSourceDriver(dataSourceName, driverName);
			}
			if ((scope & DataSourceScope.Custom) != 0) {
				new OdbcDsnRegistry(DataSourceScope.Custom).SaveDataSourceDriver(dataSourceName, driverName);
			}
		}
		/// <summary>
		/// User and Session share one current-user location, so either flag causes a single delete
		/// there; every other flag deletes in its own location.
		/// </summary>
		public static void RemoveDataSource(DataSourceScope scope, string dataSourceName) {
			if ((scope & DataSourceScope.User) != 0 || (scope & DataSourceScope.Session) != 0) {
				new OdbcDsnRegistry(DataSourceScope.User).DeleteDataSource(dataSourceName);
			}
			if ((scope & DataSourceScope.System) != 0) {
				new OdbcDsnRegistry(DataSourceScope.System).DeleteDataSource(dataSourceName);
			}
			if ((scope & DataSourceScope.Custom) != 0) {
				new OdbcDsnRegistry(DataSourceScope.Custom).DeleteDataSource(dataSourceName);
			}
		}
		/// <summary>
		/// Removes the keywords of the data source in each selected location, except the ones
		/// ClearValues keeps; the subkey itself stays.
		/// </summary>
		public static void ClearDataSource(DataSourceScope scope, string dataSourceName) {
			if ((scope & DataSourceScope.User) != 0 || (scope & DataSourceScope.Session) != 0) {
				new OdbcDsnRegistry(DataSourceScope.User).ClearValues(dataSourceName);
			}
			if ((scope & DataSourceScope.System) != 0) {
				new OdbcDsnRegistry(DataSourceScope.System).ClearValues(dataSourceName);
			}
			if ((scope & DataSourceScope.Custom) != 0) {
				new OdbcDsnRegistry(DataSourceScope.Custom).ClearValues(dataSourceName);
			}
		}
		/// <summary>
		/// Writes with creation enabled, so a missing data source subkey is made first.
		/// </summary>
		public static void SetValueInScope(DataSourceScope scope, string dataSourceName, string keyword, string value) {
			OdbcDsnRegistry.WriteValue(scope, dataSourceName, keyword, value, true);
		}
		/// <summary>
		/// A null value deletes the keyword instead of writing it. With createIfNotExist false, a
		/// location without the data source subkey is skipped without error.
		/// </summary>
		public static void WriteValue(DataSourceScope scope, string dataSourceName, string keyword, string value, bool createIfNotExist) {
			if ((scope & DataSourceScope.User) != 0 || (scope & DataSourceScope.Session) != 0) {
				new OdbcDsnRegistry(DataSourceScope.User).WriteAttribute(dataSourceName, keyword, value, createIfNotExist);
			}
			if ((scope & DataSourceScope.System) != 0) {
				new OdbcDsnRegistry(DataSourceScope.System).WriteAttribute(dataSourceName, keyword, value, createIfNotExist);
			}
			if ((scope & DataSourceScope.Custom) != 0) {
				new OdbcDsnRegistry(DataSourceScope.Custom).WriteAttribute(dataSourceName, keyword, value, createIfNotExist);
			}
		}
		/// <summary>
		/// Reads in a fixed order and stops at the first non-null result: current-user, then
		/// system, then custom. Example: with User | System set and the keyword present only under
		/// system, the current-user read returns null and the system value is returned.
		/// </summary>
		public static string ReadValue(DataSourceScope scope, string dataSourceName, string keyword) {
			string value = null;
			if ((scope & DataSourceScope.User) != 0 || (scope & DataSourceScope.Session) != 0) {
				value = new OdbcDsnRegistry(DataSourceScope.User).ReadStringValue(dataSourceName, keyword);
			}
			if (value == null && (scope & DataSourceScope.System) != 0) {
				value = new OdbcDsnRegistry(DataSourceScope.System).ReadStringValue(dataSourceName, keyword);
			}
			if (value == null && (scope & DataSourceScope.Custom) != 0) {
				value = new OdbcDsnRegistry(DataSourceScope.Custom).ReadStringValue(dataSourceName, keyword);
			}
			return value;
		}
		/// <summary>
		/// Returns the name and email from a fixed machine key only when both are non-empty
		/// strings. A missing key, a missing value or a non-string value gives null. The key is
		/// opened read-only and never created.
		/// </summary>
		public static string[] ReadUserInfo() {
			string[] result = null;
			using (var key = OpenOrCreateSubKey(Registry.LocalMachine, RegInfoPath, false, false)) {
				if (key == null) return null;
				var name = key.GetValue("name", null) as string ?? "";
				var email = key.GetValue("email", null) as string ?? "";
				if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(email)) result = new string[]{ name, email };
			}
			return result;
		}
		/// <summary>
		/// Records the name-to-driver entry in the data source list, then copies the driver's own
		/// Driver value into the data source subkey. An existing non-empty Driver value is left as
		/// is.
		/// </summary>
		public void SaveDataSourceDriver(string dataSourceName, string driverName) {
			using (var key2 = OpenDataSourcesKey(this.scope, true)) key2.SetValue(dataSourceName, driverName);
			string text;
			using (var key = OpenOdbcIniKey(this.scope, true)) {
				// If this lookup fails or finds nothing, no data source subkey is created. The
				// driver key is opened with creation on, so an unregistered driver name can leave
				// an empty driver key behind.
				text = this.ReadDriverPath(driverName, "Driver");
				if (text != null) {
					using (var key3 = key.CreateSubKey(dataSourceName, RegistryKeyPermissionCheck.ReadWriteSubTree)) {
						if (string.IsNullOrEmpty(key3.GetValue("Driver") as string)) {
							key3.SetValue("Driver", text);
						}
					}
				}
			}
		}
		public void DeleteValue(string dataSourceName) {
			using (var key = OpenDataSourcesKey(this.scope, true)) key.DeleteValue(dataSourceName, false);
		}
		/// <summary>
		/// Removes the list entry before the subkey. Both steps ignore a missing target, so
		/// deleting a data source that does not exist does nothing.
		/// </summary>
		public void DeleteDataSource(string dataSourceName) {
			this.DeleteValue(dataSourceName);
			using (var key = OpenOdbcIniKey(this.scope, true)) key.DeleteSubKey(dataSourceName, false);
		}
		/// <summary>
		/// Opens with creation enabled, so asking about a data source that does not exist creates
		/// its empty subkey and returns no names.
		/// </summary>
		public string[] GetValueNames(string dataSourceName) {
			using (var key = OpenDataSourceKey(this.scope, dataSourceName, false)) return key.GetValueNames();
		}
		/// <summary>
		/// Never creates keys. A missing subkey, or a value that is not a string, yields null.
		/// </summary>
		public string ReadStringValue(string dataSourceName, string keyword) {
			using (var key = OpenDataSourceKey(this.scope, dataSourceName, false, false)) return (key != null) ? key.GetValue(keyword, null) as string : null;
		}
		/// <summary>
		/// Any failure, such as lacking rights to create the machine-wide driver key, is caught and
		/// returned as null.
		/// </summary>
		public string ReadDriverPath(string driverName, string keyword) {
			try {
				using (var key = OpenDriverKey(this.scope, driverName, false)) return key.GetValue(keyword, null) as string;
			} catch {
				return null;
			}
		}
		/// <summary>
		/// Collects the names through a read-only handle before opening a writable one. DRIVER and
		/// _persist_ are kept whatever their letter case, so the data source keeps its driver
		/// value.
		/// </summary>
		public void ClearValues(string dataSourceName) {
			string[] array = this.GetValueNames(dataSourceName);
			using (var key = OpenDataSourceKey(this.scope, dataSourceName, true)) {
				string[] array2 = array;
				foreach (var text in array2) {
					if (text.Equals("DRIVER", StringComparison.InvariantCultureIgnoreCase)) {
						continue;
					}
					if (text.Equals("_persist_", StringComparison.InvariantCultureIgnoreCase)) {
						continue;
					}
					key.DeleteValue(text, false);
				}
			}
		}
		public void WriteAttribute(string dataSourceName, string keyword, string value, bool createIfNotExist) {
			using (var key = OpenDataSourceKey(this.scope, dataSourceName, true, createIfNotExist)) {
				if (key != null) {
					if (value == null) {
						key.DeleteValue(keyword, false);
					} else {
						key.SetValue(keyword, value, RegistryValueKind.String);
					}
				}
			}
		}
		/// <summary>
		/// Returns null only when the key is missing and creation is off. After creating the key,
		/// it opens it again so the handle has the requested writability.
		/// </summary>
		private static RegistryKey OpenOrCreateSubKey(RegistryKey parent, string subKeyName, bool writable, bool createIfNotExist) {
			RegistryKey registryKey = parent.OpenSubKey(subKeyName, writable);
			if (registryKey == null && createIfNotExist) {
				parent.CreateSubKey(subKeyName);
				registryKey = parent.OpenSubKey(subKeyName, writable);
			}
			return registryKey;
		}
		/// <summary>
		/// Resolves the ODBC Data Sources list for one scope. Only single-flag values match a case;
		/// anything else, or a key that cannot be opened, ends in the exception below.
		/// </summary>
		private static RegistryKey OpenDataSourcesKey(DataSourceScope scope, bool writable) {
			RegistryKey registryKey = null;
			switch (scope) {
			case DataSourceScope.User:
			case DataSourceScope.Session:
				registryKey = OpenOrCreateSubKey(Registry.CurrentUser, "SOFTWARE\\ODBC\\ODBC.INI\\" + "ODBC Data Sources", writable, true);
				break;
			case DataSourceScope.System:
				registryKey = ((!HasWow64OdbcDrivers()) ? OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI\\" + "ODBC Data Sources", writable, true) : OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI\\" + "ODBC Data Sources", writable, true));
				break;
			case DataSourceScope.Custom:
				registryKey = OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI\\" + "ODBC Data Sources", writable, true);
				break;
			}
			if (registryKey == null) {
				throw Resources2.X("Registry", "Error reading registry: {0}", "ODBC.INI\\" + "ODBC Data Sources");
			}
			return registryKey;
		}
		/// <summary>
		/// Uses the same hive and path choice as the list lookup, but for the ODBC.INI root that
		/// holds each data source's subkey.
		/// </summary>
		private static RegistryKey OpenOdbcIniKey(DataSourceScope scope, bool writable) {
			RegistryKey registryKey = null;
			switch (scope) {
			case DataSourceScope.User:
			case DataSourceScope.Session:
				registryKey = OpenOrCreateSubKey(Registry.CurrentUser, "SOFTWARE\\ODBC\\ODBC.INI", writable, true);
				break;
			case DataSourceScope.System:
				registryKey = ((!HasWow64OdbcDrivers()) ? OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI", writable, true) : OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI", writable, true));
				break;
			case DataSourceScope.Custom:
				registryKey = OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI", writable, true);
				break;
			}
			if (registryKey == null) {
				throw Resources2.X("Registry", "Error reading registry: {0}", "ODBC.INI");
			}
			return registryKey;
		}
		private static RegistryKey OpenDataSourceKey(DataSourceScope scope, string value, bool writable) {
			return OpenDataSourceKey(scope, value, writable, true);
		}
		/// <summary>
		/// Unlike the other open helpers, this one returns null instead of throwing when
		/// createIfNotExist is false and the subkey is missing; ReadStringValue and WriteAttribute
		/// check for that null.
		/// </summary>
		private static RegistryKey OpenDataSourceKey(DataSourceScope scope, string value, bool writable, bool createIfNotExist) {
			RegistryKey registryKey = null;
			switch (scope) {
			case DataSourceScope.User:
			case DataSourceScope.Session:
				registryKey = OpenOrCreateSubKey(Registry.CurrentUser, "SOFTWARE\\ODBC\\ODBC.INI" + "\\" + value, writable, createIfNotExist);
				break;
			case DataSourceScope.System:
				registryKey = ((!HasWow64OdbcDrivers()) ? OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI" + "\\" + value, writable, createIfNotExist) : OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI" + "\\" + value, writable, createIfNotExist));
				break;
			case DataSourceScope.Custom:
				registryKey = OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBC.INI" + "\\" + value, writable, createIfNotExist);
				break;
			}
			if (createIfNotExist && registryKey == null) {
				throw Resources2.X("Registry", "Error reading registry: {0}", value + "(" + scope + ")");
			}
			return registryKey;
		}
		/// <summary>
		/// Driver keys always come from the machine hive. User and System follow the Wow6432Node
		/// test, while Session and Custom always use the plain path, so for Session this differs
		/// from where its data source entries are written.
		/// </summary>
		private static RegistryKey OpenDriverKey(DataSourceScope scope, string driverName, bool writable) {
			RegistryKey registryKey = null;
			switch (scope) {
			case DataSourceScope.User:
			case DataSourceScope.System:
				if (HasWow64OdbcDrivers()) {
					registryKey = OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI" + "\\" + driverName, writable, true);
				} else {
					registryKey = OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBCINST.INI" + "\\" + driverName, writable, true);
				}
				break;
			case DataSourceScope.Session:
			case DataSourceScope.Custom:
				registryKey = OpenOrCreateSubKey(Registry.LocalMachine, "SOFTWARE\\ODBC\\ODBCINST.INI" + "\\" + driverName, writable, true);
				break;
			}
			if (registryKey == null) {
				throw Resources2.X("Registry", "Error reading registry: {0}", driverName + "(" + scope + ")");
			}
			return registryKey;
		}
		/// <summary>
		/// The first call decides and caches the answer, so registry changes made later in the
		/// process are not seen.
		/// </summary>
		public static bool HasWow64OdbcDrivers() {
			if (!OdbcDsnRegistry.wow64Drivers.HasValue) {
				OdbcDsnRegistry.wow64Drivers = new bool?(Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI") != null);
			}
			return OdbcDsnRegistry.wow64Drivers.Value;
		}
		private static readonly string OdbcIniPath = "SOFTWARE\\ODBC\\ODBC.INI";
		private static readonly string OdbcIniWow64Path = "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI";
		private static readonly string OdbcInstIniPath = "SOFTWARE\\ODBC\\ODBCINST.INI";
		private static readonly string OdbcInstIniWow64Path = "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI";
		private static readonly string RegInfoPath = "SOFTWARE\\WOW6432Node\\EvdeFen\\RegInfo";
		/// <summary>
		/// Upper bound checked by IsValidDsnName and quoted in the WriteDataSource error message.
		/// </summary>
		private static readonly int MaxDsnLength = 32;
		/// <summary>
		/// Stays null until HasWow64OdbcDrivers first runs.
		/// </summary>
		private static bool? wow64Drivers;
		/// <summary>
		/// Set only in the constructor; every instance method resolves its keys through this scope.
		/// </summary>
		private DataSourceScope scope;

		/// <summary>
		/// Import of the ODBC installer call that reports the current configuration mode through
		/// pfMode.
		/// </summary>
		private sealed class NativeMethods {
			[DllImport("ODBCCP32.DLL")]
			public static extern bool SQLGetConfigMode(ref short pfMode);
		}
	}
}
