/*
 * Registers, removes and edits ODBC data sources by writing directly to the registry, with the
 * hive and path chosen by an AeZ flag value. Each static entry point tests the flags in the given
 * mode and builds one instance per matching flag. That instance's configMode then steers every
 * private key opener: D and PC go to HKEY_CURRENT_USER, a goes to HKEY_LOCAL_MACHINE under
 * Wow6432Node when that node exists, and AA goes to HKEY_LOCAL_MACHINE directly. Driver details
 * are read from ODBCINST.INI and data source entries are written under ODBC.INI, with each opened
 * key disposed in a finally block.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace rxo220u
{
	class OdbcDsnRegistry
	{
		private static readonly string OdbcIniPath = "SOFTWARE\\ODBC\\ODBC.INI";
		private static readonly string OdbcIniWowPath = "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI";
		private static readonly string OdbcInstIniPath = "SOFTWARE\\ODBC\\ODBCINST.INI";
		private static readonly string OdbcInstIniWowPath = "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI";
		/// <summary>
		/// Set once by the constructor and read by every instance method. It must hold exactly one
		/// flag, because the key openers switch on its exact value; a combined or zero value
		/// reaches the default branch and leads to a throw.
		/// </summary>
		private AeZ configMode;

		/// <summary>
		/// Shared by all instances; null means the Wow6432Node probe has not run yet.
		/// </summary>
		private static bool? hasWowNode;

		private static readonly int MaxDsnNameLength = 32;

		public OdbcDsnRegistry(AeZ mode)
		{
			configMode = mode;
		}

		[DllImport("ODBCCP32.DLL")]
		static extern bool SQLGetConfigMode(ref UInt16 pubConfigMode);

		/// <summary>
		/// Translates the raw ODBC config mode into AeZ flags, with the flag pair picked by pointer
		/// size. A 64-bit process gets PC/AA and a 32-bit process gets D/a; for example, raw 0 in a
		/// 64-bit process gives PC | AA. A raw value outside 0 to 2 leaves the result at zero.
		/// </summary>
		public static AeZ GetConfigMode()
		{
			UInt16 pubConfigMode = 0;
			// The returned bool is ignored, so the switch sees whatever pubConfigMode holds
			// afterwards, starting from 0.
			SQLGetConfigMode(ref pubConfigMode);
			AeZ result = 0;

			if (IntPtr.Size == 8)
			{
				switch (pubConfigMode)
				{
					case 1:
						result = AeZ.PC;
						break;
					case 2:
						result = AeZ.AA;
						break;
					case 0:
						result = AeZ.PC | AeZ.AA;
						break;
				}
			}
			else
			{
				switch (pubConfigMode)
				{
					case 1:
						result = AeZ.D;
						break;
					case 2:
						result = AeZ.a;
						break;
					case 0:
						result = AeZ.D | AeZ.a;
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Accepts any non-null name of up to 32 characters; a 33-character name is rejected.
		/// </summary>
		public static bool IsValidDsnName(string name)
		{
			return name != null && name.Length <= 32;
		}

		/// <summary>
		/// Validates the name once, then adds the data source for each flag set in mode, in the
		/// order D, PC, a, AA, and does nothing if no flag matches. An exception from one target
		/// stops the later ones and leaves the earlier ones already written.
		/// </summary>
		public static void AddDsn(AeZ mode, string name, string driver)
		{
			if (!IsValidDsnName(name))
			{
				throw GJ.b("Registry", 
					"The Data Source Name '{0}' is longer than {1} characters.",
					new object[] { name, MaxDsnNameLength });
			}

			if ((mode & AeZ.D) > 0)
			{
				new OdbcDsnRegistry(AeZ.D).AddDataSource(name, driver);
			}

			if ((mode & AeZ.PC) > 0)
			{
				new OdbcDsnRegistry(AeZ.PC).AddDataSource(name, driver);
			}

			if ((mode & AeZ.a) > 0)
			{
				new OdbcDsnRegistry(AeZ.a).AddDataSource(name, driver);
			}

			if ((mode & AeZ.AA) > 0)
			{
				new OdbcDsnRegistry(AeZ.AA).AddDataSource(name, driver);
			}
		}

		/// <summary>
		/// D and PC share one call on a D instance. This works because the ODBC.INI openers treat D
		/// and PC alike, and it means the removal runs only once when both flags are set; the next
		/// two methods follow the same pattern.
		/// </summary>
		public static void RemoveDsn(AeZ mode, string name)
		{
			if ((mode & AeZ.D) > 0 || (mode & AeZ.PC) > 0)
			{
				new OdbcDsnRegistry(AeZ.D).RemoveDataSource(name);
			}

			if ((mode & AeZ.a) > 0)
			{
				new OdbcDsnRegistry(AeZ.a).RemoveDataSource(name);
			}

			if ((mode & AeZ.AA) > 0)
			{
				new OdbcDsnRegistry(AeZ.AA).RemoveDataSource(name);
			}
		}

		public static void ClearDsnValues(AeZ mode, string key)
		{
			if ((mode & AeZ.D) > 0 || (mode & AeZ.PC) > 0)
			{
				new OdbcDsnRegistry(AeZ.D).ClearValues(key);
			}

			if ((mode & AeZ.a) > 0)
			{
				new OdbcDsnRegistry(AeZ.a).ClearValues(key);
			}

			if ((mode & AeZ.AA) > 0)
			{
				new OdbcDsnRegistry(AeZ.AA).ClearValues(key);
			}
		}

		/// <summary>
		/// A null data deletes the named value instead of writing it.
		/// </summary>
		public static void SetDsnValue(AeZ mode, string key, string value, string data)
		{
			if ((mode & AeZ.D) > 0 || (mode & AeZ.PC) > 0)
			{
				new OdbcDsnRegistry(AeZ.D).SetValue(key, value, data);
			}

			if ((mode & AeZ.a) > 0)
			{
				new OdbcDsnRegistry(AeZ.a).SetValue(key, value, data);
			}

			if ((mode & AeZ.AA) > 0)
			{
				new OdbcDsnRegistry(AeZ.AA).SetValue(key, value, data);
			}
		}

		/// <summary>
		/// Writes the name-to-driver entry in the ODBC Data Sources list first. It then creates the
		/// DSN's own subkey with a Driver value, but only if no subkey of that name exists, so an
		/// existing DSN keeps its settings. If the driver path cannot be read from ODBCINST.INI,
		/// the list entry is still written but no subkey is created.
		/// </summary>
		public void AddDataSource(string name, string driver)
		{
			RegistryKey key = OpenDataSourcesKey(configMode, true);
			try
			{
				key.SetValue(name, driver);
			}
			finally
			{
				if (key != null) key.Dispose();
			}

			key = OpenOdbcIniKey(configMode, true);
			try
			{
				string[] subKeyNames = key.GetSubKeyNames();
				if ((System.Array.IndexOf(subKeyNames, name)) == -1)
				{
					string driverPath = GetDriverValue(driver, "Driver");
					if (driverPath != null)
					{
						RegistryKey dsnKey = key.CreateSubKey(name,
							RegistryKeyPermissionCheck.ReadWriteSubTree);
						try
						{
							dsnKey.SetValue("Driver", driverPath);
						}
						finally
						{
							if (dsnKey != null) dsnKey.Dispose();
						}
					}
				}
			}
			finally
			{
				if (key != null) key.Dispose();
			}
		}

		public void RemoveDataSourceName(string name)
		{
			RegistryKey key = OpenDataSourcesKey(configMode, true);
			try
			{
				// Passing false makes a missing entry a no-op instead of an exception.
				key.DeleteValue(name, false);
			}
			finally
			{
				if (key != null) key.Dispose();
			}
		}

		/// <summary>
		/// Removes the list entry before the DSN subkey. With false, DeleteSubKey ignores a missing
		/// subkey but still throws if that subkey has child keys.
		/// </summary>
		public void RemoveDataSource(string name)
		{
			RemoveDataSourceName(name);
			RegistryKey key = OpenOdbcIniKey(configMode, true);
			try
			{
				key.DeleteSubKey(name, false);
			}
			finally
			{
				if (key != null) key.Dispose();
			}
		}

		/// <summary>
		/// The driver parameter names a DSN subkey under ODBC.INI. That key is created if it is
		/// missing, so an unknown name yields an empty array.
		/// </summary>
		public string[] GetValueNames(string driver)
		{
			RegistryKey key = OpenDataSourceKey(configMode, driver, false);
			try
			{
				return key.GetValueNames();
			}
			finally
			{
				if (key != null) key.Dispose();
			}
		}

		/// <summary>
		/// Any exception, including the throw raised when the driver key cannot be opened, becomes
		/// null, and so does a value that is not a string. AddDataSource treats that null as no
		/// driver path.
		/// </summary>
		public string GetDriverValue(string driver, string name)
		{
			try
			{
				RegistryKey key = OpenDriverKey(configMode, driver, false);
				try
				{
					return key.GetValue(name, null) as string;
				}
				finally
				{
					if (key != null) key.Dispose();
				}
			}
			catch
			{
				return null;
			}
		}

		public void ClearValues(string driver)
		{
			// Value names are read through a separate read-only handle before the writable one is
			// opened.
			string[] valueNames = GetValueNames(driver);
			RegistryKey key = OpenDataSourceKey(configMode, driver, true);
			try
			{
				foreach (string valueName in valueNames)
				{
					// Driver is kept, matched without regard to case, so the DSN stays bound to
					// its driver while all its other settings are wiped.
					if (valueName.Equals("DRIVER", StringComparison.InvariantCultureIgnoreCase))
						continue;
					key.DeleteValue(valueName, false);
				}
			}
			finally
			{
				if (key != null) key.Dispose();
			}
		}

		public void SetValue(string driver, string name, string data)
		{
			RegistryKey key = OpenDataSourceKey(configMode, driver, true);
			try
			{
				if (data == null)
				{
					key.DeleteValue(name, false);
				}
				else
				{
					key.SetValue(name, data, RegistryValueKind.String);
				}
			}
			finally
			{
				if (key != null) key.Dispose();
			}
		}

		/// <summary>
		/// A missing key is created and then reopened through OpenSubKey so the result carries the
		/// requested writable access. Null comes back only when the key is absent and create is
		/// false, which no caller here passes.
		/// </summary>
		private static RegistryKey OpenOrCreateSubKey(RegistryKey parent, string name, bool writable, bool create)
		{
			RegistryKey key = parent.OpenSubKey(name, writable);
			if ((key == null) && (create))
			{
				parent.CreateSubKey(name);
				key = parent.OpenSubKey(name, writable);
			}
			return key;
		}

		/// <summary>
		/// Opens the list that maps DSN names to driver names. For a, the path moves under
		/// Wow6432Node whenever HasWowNode is true, while AA always uses the plain path.
		/// </summary>
		private static RegistryKey OpenDataSourcesKey(AeZ mode, bool writable)
		{
			RegistryKey key = null;
			switch (mode)
			{
				case AeZ.D:
				case AeZ.PC:
					key = OpenOrCreateSubKey(Registry.CurrentUser, OdbcIniPath + "\\ODBC Data Sources", writable, true);
					break;
				case AeZ.a:
				{
					if (HasWowNode())
						key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcIniWowPath + "\\ODBC Data Sources", writable, true);
					else
						key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcIniPath + "\\ODBC Data Sources", writable, true);
					break;
				}
				case AeZ.AA:
					key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcIniPath + "\\ODBC Data Sources", writable, true);
					break;
				default:
					break;
			}

			if (key == null)
				throw GJ.b("Registry",
					"Error reading registry: {0}", new object[] { "ODBC.INI\\ODBC Data Sources" });

			return key;
		}

		private static RegistryKey OpenOdbcIniKey(AeZ mode, bool writable)
		{
			RegistryKey key = null;
			switch (mode)
			{
				case AeZ.D:
				case AeZ.PC:
					key = OpenOrCreateSubKey(Registry.CurrentUser, OdbcIniPath, writable, true);
					break;
				case AeZ.a:
				{
					if (HasWowNode())
						key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcIniWowPath, writable, true);
					else
						key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcIniPath, writable, true);
					break;
				}
				case AeZ.AA:
					key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcIniPath, writable, true);
					break;
				default:
					break;
			}

			if (key == null)
				throw GJ.b("Registry",
					"Error reading registry: {0}", new object[] { "ODBC.INI" });
			return key;
		}

		private static RegistryKey OpenDataSourceKey(AeZ mode, string driver, bool writable)
		{
			RegistryKey key = null;
			switch (mode)
			{
				case AeZ.D:
				case AeZ.PC:
					key = OpenOrCreateSubKey(Registry.CurrentUser, OdbcIniPath + "\\" + driver, writable, true);
					break;
				case AeZ.a:
				{
					if (HasWowNode())
						key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcIniWowPath + "\\" + driver, writable, true);
					else
						key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcIniPath + "\\" + driver, writable, true);
					break;
				}
				case AeZ.AA:
					key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcIniPath + "\\" + driver, writable, true);
					break;
				default:
					break;
			}

			if (key == null)
				throw GJ.b("Registry",
					"Error reading registry: {0}", new object[] { driver + "(" + mode.ToString() + ")" });
			return key;
		}

		/// <summary>
		/// Groups the flags differently from the ODBC.INI openers: D and a share the Wow6432Node
		/// check in HKEY_LOCAL_MACHINE, while PC and AA use the plain ODBCINST.INI path. As a
		/// result, D reads its driver from HKEY_LOCAL_MACHINE even though its data sources live in
		/// HKEY_CURRENT_USER.
		/// </summary>
		private static RegistryKey OpenDriverKey(AeZ mode, string driver, bool writable)
		{
			RegistryKey key = null;
			switch (mode)
			{
				case AeZ.D:
				case AeZ.a:
				{
					if (HasWowNode())
						key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcInstIniWowPath + "\\" + driver, writable, true);
					else
						key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcInstIniPath + "\\" + driver, writable, true);
					break;
				}
				case AeZ.PC:
				case AeZ.AA:
					key = OpenOrCreateSubKey(Registry.LocalMachine, OdbcInstIniPath + "\\" + driver, writable, true);
					break;
				default:
					break;
			}

			if (key == null)
				throw GJ.b("Registry",
					"Error reading registry: {0}", new object[] { driver + "(" + mode.ToString() + ")" });
			return key;
		}

		/// <summary>
		/// Probes once for ODBCINST.INI under Wow6432Node and keeps the answer for the rest of the
		/// process.
		/// </summary>
		public static bool HasWowNode()
		{
			if(!hasWowNode.HasValue)
				hasWowNode = (Registry.LocalMachine.OpenSubKey(OdbcInstIniWowPath) != null);
			return hasWowNode.Value;
		}
	}
}
