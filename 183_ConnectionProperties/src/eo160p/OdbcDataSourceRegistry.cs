/*
 * Creates, removes and edits ODBC data source entries directly in the Windows registry, under HKCU
 * or HKLM, in either the native tree or the Wow6432Node tree. The static methods take a
 * combination of view flags. For each flag that is set, they build an instance bound to one view
 * and call its instance method. Both user flags map to the same User32BitView instance, so a user
 * data source is written only once. Instance methods open keys through the private Open helpers,
 * which throw when a key is missing or when the mode is not exactly one flag. GetConfigMode turns
 * the ODBC installer's current config mode into these flags.
 */
using global::System;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Runtime.InteropServices;
using global::Microsoft.Win32;

namespace eo160p
{
	internal class OdbcDataSourceRegistry
	{
		/// <summary>
		/// The four views are single-bit flags so callers can combine them, but each instance
		/// method needs exactly one of them.
		/// </summary>
		private const BOJ User32BitView = (BOJ)1;

		private const BOJ UserNativeView = (BOJ)2;

		private const BOJ System32BitView = (BOJ)4;

		private const BOJ SystemNativeView = (BOJ)8;

		internal OdbcDataSourceRegistry(BOJ mode)
		{
			this.mode = mode;
		}

		/// <summary>
		/// Maps the config mode: 0 gives both native views, 1 gives UserNativeView alone and 2
		/// gives SystemNativeView alone. Any other value leaves the result at zero, and with zero
		/// the static Add, Remove, Clear and Set methods touch nothing.
		/// </summary>
		internal static BOJ GetConfigMode()
		{
			short configMode = 0;
			OdbcDataSourceRegistry.NativeMethods.SQLGetConfigMode(ref configMode);
			BOJ result = default(BOJ);
			// In a 64-bit process and in a 32-bit process the native flags are chosen.
			if (IntPtr.Size == 8)
			{
				switch (configMode)
				{
				case 0:
					result = UserNativeView | SystemNativeView;
					break;
				case 1:
					result = UserNativeView;
					break;
				case 2:
					result = SystemNativeView;
					break;
				}
			}
			else
			{
				switch (configMode)
				{
				case 0:
					result = UserNativeView | SystemNativeView;
					break;
				case 1:
					result = UserNativeView;
					break;
				case 2:
					result = SystemNativeView;
					break;
				}
			}
			return result;
		}

		internal static bool IsValidDataSourceName(string name)
		{
			// A null name fails, and so does a name longer than 32 characters. The limit is
			// inclusive, so 32 characters pass and 33 fail; an empty name passes.
			return name != null && name.Length <= OdbcDataSourceRegistry.MaxDataSourceNameLength;
		}

		/// <summary>
		/// The name is checked before any write, so a name that is too long changes nothing. After
		/// that each selected view is written in turn, and an exception in a later view leaves the
		/// earlier views already changed.
		/// </summary>
		internal static void AddDataSource(BOJ modes, string name, string driver)
		{
			bool flag = !OdbcDataSourceRegistry.IsValidDataSourceName(name);
			if (flag)
			{
				throw zk.d("Registry", "The Data Source Name '{0}' is longer than {1} characters.", new object[]
				{
					name,
					OdbcDataSourceRegistry.MaxDataSourceNameLength
				});
			}
			// Either user flag selects the User32BitView instance. That instance opens HKCU
			// ODBC.INI but looks its driver up in the Wow6432Node ODBCINST.INI tree.
			flag = ((modes & User32BitView) != 0 || (modes & UserNativeView) != 0);
			if (flag)
			{
				new OdbcDataSourceRegistry(User32BitView).Add(name, driver);
			}
			flag = ((modes & System32BitView) != 0);
			if (flag)
			{
				new OdbcDataSourceRegistry(System32BitView).Add(name, driver);
			}
			flag = ((modes & SystemNativeView) != 0);
			if (flag)
			{
				new OdbcDataSourceRegistry(SystemNativeView).Add(name, driver);
			}
		}

		/// <summary>
		/// Uses the same per-view dispatch as AddDataSource, but with no name check.
		/// </summary>
		internal static void RemoveDataSource(BOJ modes, string name)
		{
			bool flag = (modes & User32BitView) == 0 && (modes & UserNativeView) == 0;
			if (!flag)
			{
				new OdbcDataSourceRegistry(User32BitView).Remove(name);
			}
			flag = ((modes & System32BitView) != 0);
			if (flag)
			{
				new OdbcDataSourceRegistry(System32BitView).Remove(name);
			}
			flag = ((modes & SystemNativeView) != 0);
			if (flag)
			{
				new OdbcDataSourceRegistry(SystemNativeView).Remove(name);
			}
		}

		/// <summary>
		/// Throws from OpenDataSourceKey if a selected view has no subkey for the data source.
		/// </summary>
		internal static void ClearDataSourceValues(BOJ modes, string name)
		{
			bool flag = (modes & User32BitView) == 0 && (modes & UserNativeView) == 0;
			if (!flag)
			{
				new OdbcDataSourceRegistry(User32BitView).ClearValues(name);
			}
			flag = ((modes & System32BitView) != 0);
			if (flag)
			{
				new OdbcDataSourceRegistry(System32BitView).ClearValues(name);
			}
			flag = ((modes & SystemNativeView) != 0);
			if (flag)
			{
				new OdbcDataSourceRegistry(SystemNativeView).ClearValues(name);
			}
		}

		/// <summary>
		/// A null value deletes valueName in every selected view instead of writing it.
		/// </summary>
		internal static void SetDataSourceValue(BOJ modes, string name, string valueName, string value)
		{
			bool flag = (modes & User32BitView) == 0 && (modes & UserNativeView) == 0;
			if (!flag)
			{
				new OdbcDataSourceRegistry(User32BitView).SetValue(name, valueName, value);
			}
			flag = ((modes & System32BitView) != 0);
			if (flag)
			{
				new OdbcDataSourceRegistry(System32BitView).SetValue(name, valueName, value);
			}
			flag = ((modes & SystemNativeView) != 0);
			if (flag)
			{
				new OdbcDataSourceRegistry(SystemNativeView).SetValue(name, valueName, value);
			}
		}

		/// <summary>
		/// Writes name = driver into the ODBC Data Sources list first. Then it creates the data
		/// source's own subkey, holding only the Driver value copied from the driver's
		/// registration. An existing subkey is left untouched, so re-adding a data source keeps its
		/// settings. If the driver key or its Driver value is missing, the list entry is still
		/// written but no subkey is created.
		/// </summary>
		internal void Add(string name, string driver)
		{
			using (RegistryKey dataSources = OdbcDataSourceRegistry.OpenDataSourcesKey(this.mode, true))
			{
				dataSources.SetValue(name, driver);
			}
			using (RegistryKey odbcIni = OdbcDataSourceRegistry.OpenOdbcIniKey(this.mode, true))
			{
				string[] subKeyNames = odbcIni.GetSubKeyNames();
				// Array.IndexOf compares strings ordinally, so this existence check is
				// case-sensitive.
				bool flag = Array.IndexOf<string>(subKeyNames, name) == -1;
				if (flag)
				{
					string text = this.GetDriverValue(driver, "Driver");
					bool flag2 = text != null;
					if (flag2)
					{
						using (RegistryKey dataSource = odbcIni.CreateSubKey(name, RegistryKeyPermissionCheck.ReadWriteSubTree))
						{
							dataSource.SetValue("Driver", text);
						}
					}
				}
			}
		}

		/// <summary>
		/// Passing false makes a missing value a no-op instead of an exception; the data source's
		/// subkey is left in place.
		/// </summary>
		internal void RemoveDataSourceEntry(string name)
		{
			using (RegistryKey dataSources = OdbcDataSourceRegistry.OpenDataSourcesKey(this.mode, true))
			{
				dataSources.DeleteValue(name, false);
			}
		}

		/// <summary>
		/// Removes the list entry before the subkey. Both deletes tolerate a missing entry, but
		/// opening either parent key still throws if that key is missing.
		/// </summary>
		internal void Remove(string name)
		{
			this.RemoveDataSourceEntry(name);
			using (RegistryKey odbcIni = OdbcDataSourceRegistry.OpenOdbcIniKey(this.mode, true))
			{
				odbcIni.DeleteSubKey(name, false);
			}
		}

		/// <summary>
		/// Opens the key read-only and throws if name has no subkey in this view.
		/// </summary>
		internal string[] GetValueNames(string name)
		{
			using (RegistryKey dataSource = OdbcDataSourceRegistry.OpenDataSourceKey(this.mode, name, false))
			{
				return dataSource.GetValueNames();
			}
		}

		/// <summary>
		/// Any failure, including a missing driver key, yields null. A value that exists but is not
		/// a string also yields null through the as cast.
		/// </summary>
		internal string GetDriverValue(string driver, string valueName)
		{
			string result;
			try
			{
				using (RegistryKey driverKey = OdbcDataSourceRegistry.OpenDriverKey(this.mode, driver, false))
				{
					result = (driverKey.GetValue(valueName, null) as string);
				}
			}
			catch
			{
				result = null;
			}
			return result;
		}

		internal void ClearValues(string name)
		{
			// The names are read through a separate read-only key before the writable key is
			// opened. The loop keeps the Driver value, matched case-insensitively, so the entry
			// keeps the driver value that Add wrote.
			string[] array = this.GetValueNames(name);
			using (RegistryKey dataSource = OdbcDataSourceRegistry.OpenDataSourceKey(this.mode, name, true))
			{
				string[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					string text = array2[i];
					bool flag = text.Equals("DRIVER", StringComparison.InvariantCultureIgnoreCase);
					if (!flag)
					{
						dataSource.DeleteValue(text, false);
					}
				}
			}
		}

		/// <summary>
		/// Writes the value as a registry string (REG_SZ). A null value means delete, and deleting
		/// a value that is not there is not an error.
		/// </summary>
		internal void SetValue(string name, string valueName, string value)
		{
			using (RegistryKey dataSource = OdbcDataSourceRegistry.OpenDataSourceKey(this.mode, name, true))
			{
				bool flag = value == null;
				if (flag)
				{
					dataSource.DeleteValue(valueName, false);
				}
				else
				{
					dataSource.SetValue(valueName, value, RegistryValueKind.String);
				}
			}
		}

		/// <summary>
		/// Mode must be one single flag. A combined value matches no case and leaves key null,
		/// which ends in the exception below, as does a missing key.
		/// </summary>
		private static RegistryKey OpenDataSourcesKey(BOJ mode, bool writable)
		{
			RegistryKey key = null;
			switch (mode)
			{
			case User32BitView:
			case UserNativeView:
				key = Registry.CurrentUser.OpenSubKey(OdbcDataSourceRegistry.OdbcIniPath + "\\ODBC Data Sources", writable);
				break;
			case System32BitView:
				key = Registry.LocalMachine.OpenSubKey(OdbcDataSourceRegistry.Wow64OdbcIniPath + "\\ODBC Data Sources", writable);
				break;
			case SystemNativeView:
				key = Registry.LocalMachine.OpenSubKey(OdbcDataSourceRegistry.OdbcIniPath + "\\ODBC Data Sources", writable);
				break;
			}
			bool flag = key == null;
			if (flag)
			{
				// The message names ODBC.INI\ODBC Data Sources whichever hive or tree was tried.
				throw zk.d("Registry", "Error reading registry: {0}", new object[]
				{
					"ODBC.INI\\ODBC Data Sources"
				});
			}
			return key;
		}

		private static RegistryKey OpenOdbcIniKey(BOJ mode, bool writable)
		{
			RegistryKey key = null;
			switch (mode)
			{
			case User32BitView:
			case UserNativeView:
				key = Registry.CurrentUser.OpenSubKey(OdbcDataSourceRegistry.OdbcIniPath, writable);
				break;
			case System32BitView:
				key = Registry.LocalMachine.OpenSubKey(OdbcDataSourceRegistry.Wow64OdbcIniPath, writable);
				break;
			case SystemNativeView:
				key = Registry.LocalMachine.OpenSubKey(OdbcDataSourceRegistry.OdbcIniPath, writable);
				break;
			}
			bool flag = key == null;
			if (flag)
			{
				throw zk.d("Registry", "Error reading registry: {0}", new object[]
				{
					"ODBC.INI"
				});
			}
			return key;
		}

		/// <summary>
		/// name is appended as a path segment, so a name containing a backslash reaches a nested
		/// key.
		/// </summary>
		private static RegistryKey OpenDataSourceKey(BOJ mode, string name, bool writable)
		{
			RegistryKey key = null;
			switch (mode)
			{
			case User32BitView:
			case UserNativeView:
				key = Registry.CurrentUser.OpenSubKey(OdbcDataSourceRegistry.OdbcIniPath + "\\" + name, writable);
				break;
			case System32BitView:
				key = Registry.LocalMachine.OpenSubKey(OdbcDataSourceRegistry.Wow64OdbcIniPath + "\\" + name, writable);
				break;
			case SystemNativeView:
				key = Registry.LocalMachine.OpenSubKey(OdbcDataSourceRegistry.OdbcIniPath + "\\" + name, writable);
				break;
			}
			bool flag = key == null;
			if (flag)
			{
				throw zk.d("Registry", "Error reading registry: {0}", new object[]
				{
					name + "(" + mode.ToString() + ")"
				});
			}
			return key;
		}

		/// <summary>
		/// Drivers are always read from HKLM, whatever the view. The 32-bit flags use the
		/// Wow6432Node ODBCINST.INI tree and the native flags use the plain one.
		/// </summary>
		private static RegistryKey OpenDriverKey(BOJ mode, string driver, bool writable)
		{
			RegistryKey key = null;
			switch (mode)
			{
			case User32BitView:
			case System32BitView:
				key = Registry.LocalMachine.OpenSubKey(OdbcDataSourceRegistry.Wow64OdbcInstPath + "\\" + driver, writable);
				break;
			case UserNativeView:
			case SystemNativeView:
				key = Registry.LocalMachine.OpenSubKey(OdbcDataSourceRegistry.OdbcInstPath + "\\" + driver, writable);
				break;
			}
			bool flag = key == null;
			if (flag)
			{
				throw zk.d("Registry", "Error reading registry: {0}", new object[]
				{
					driver + "(" + mode.ToString() + ")"
				});
			}
			return key;
		}

		private static readonly string OdbcIniPath = "SOFTWARE\\ODBC\\ODBC.INI";

		private static readonly string Wow64OdbcIniPath = "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI";

		private static readonly string OdbcInstPath = "SOFTWARE\\ODBC\\ODBCINST.INI";

		private static readonly string Wow64OdbcInstPath = "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI";

		/// <summary>
		/// The upper bound used by IsValidDataSourceName and reported in AddDataSource's error
		/// message.
		/// </summary>
		private static readonly int MaxDataSourceNameLength = 32;

		private sealed class NativeMethods
		{
			/// <summary>
			/// Returns the installer's current config mode through the ref parameter.
			/// </summary>
			[DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
			public static extern bool SQLGetConfigMode(ref short configMode);
		}

		/// <summary>
		/// The one view flag this instance works on, set once in the constructor.
		/// </summary>
		private BOJ mode;
	}
}
