using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace djo160V
{
	internal static class OdbcRegistry
	{
		private sealed class NativeMethods
		{
			[DllImport("ODBCCP32.DLL", EntryPoint = "SQLWritePrivateProfileStringW")]
			public static extern bool SQLWritePrivateProfileString(IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3);

			[DllImport("ODBCCP32.DLL", EntryPoint = "SQLSetConfigMode")]
			public static extern bool SQLSetConfigMode(short p0);

			[DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
			public static extern bool SQLGetConfigMode(ref short p0);
		}

		public static readonly string DataSourcesSection = "ODBC Data Sources";

		public static readonly string OdbcIniFile = "ODBC.INI";

		public static readonly string DriversSection = "ODBC Drivers";

		public static readonly string OdbcInstIniFile = "ODBCINST.INI";

		/// <summary>
		/// When entry is null, result lists every value name in the key, each followed by '\0',
		/// plus one more '\0': names "A" and "B" give "A\0B\0\0". Otherwise result is the value's
		/// text, or defaultValue when the name is absent. If neither key exists, result is "" and
		/// the return is 0. The return is the UTF-16 byte count of result, so "A\0B\0\0" (5 chars)
		/// returns 10.
		/// </summary>
		public static int GetProfileString(string section, string entry, string defaultValue, out string result, string fileName)
		{
			StringBuilder stringBuilder = new StringBuilder();
			RegistryKey registryKey = null;
			try
			{
				registryKey = Registry.LocalMachine.OpenSubKey($"SOFTWARE\\ODBC\\{fileName}\\{section}");
				if (registryKey == null)
				{
					registryKey = Registry.LocalMachine.OpenSubKey($"SOFTWARE\\Wow6432Node\\ODBC\\{fileName}\\{section}");
				}
				if (registryKey != null)
				{
					if (entry == null)
					{
						string[] valueNames = registryKey.GetValueNames();
						for (int i = 0; i < valueNames.Length; i++)
						{
							string value = valueNames[i];
							stringBuilder.Append(value).Append('\0');
						}
						stringBuilder.Append('\0');
					}
					else
					{
						// GetValue returns defaultValue for a missing name; if that is null too,
						// nothing is appended and result stays empty.
						object value2 = registryKey.GetValue(entry, defaultValue);
						if (value2 != null)
						{
							stringBuilder.Append(value2.ToString());
						}
					}
					registryKey.Close();
				}
			}
			finally
			{
				if (registryKey != null)
				{
					registryKey.Close();
				}
				// Assigned in finally so the out parameter is set on every path that leaves the
				// try.
				result = stringBuilder.ToString();
			}
			return Encoding.Unicode.GetByteCount(result);
		}

		public static bool WritePrivateProfileString(string section, string entry, string value, string fileName)
		{
			// Each non-null argument is copied into its own unmanaged UTF-16 buffer, and null is
			// passed as IntPtr.Zero; the finally block frees only the buffers that were allocated,
			// even if the native call throws.
			IntPtr intPtr = (section != null) ? Marshal.StringToHGlobalUni(section) : IntPtr.Zero;
			IntPtr intPtr2 = (entry != null) ? Marshal.StringToHGlobalUni(entry) : IntPtr.Zero;
			IntPtr intPtr3 = (value != null) ? Marshal.StringToHGlobalUni(value) : IntPtr.Zero;
			IntPtr intPtr4 = (fileName != null) ? Marshal.StringToHGlobalUni(fileName) : IntPtr.Zero;
			bool result;
			try
			{
				result = NativeMethods.SQLWritePrivateProfileString(intPtr, intPtr2, intPtr3, intPtr4);
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(intPtr);
				}
				if (intPtr2 != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(intPtr2);
				}
				if (intPtr3 != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(intPtr3);
				}
				if (intPtr4 != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(intPtr4);
				}
			}
			return result;
		}

		public static short GetConfigMode()
		{
			// When the native call reports failure, the -1 placeholder is discarded and 1 is
			// returned.
			short mode = -1;
			return (NativeMethods.SQLGetConfigMode(ref mode) ? mode : ((short)1));
		}

		public static bool SetConfigMode(short mode)
		{
			return NativeMethods.SQLSetConfigMode(mode);
		}
	}
}
