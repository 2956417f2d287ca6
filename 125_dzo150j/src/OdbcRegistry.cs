/*
 * Helpers for ODBC configuration stored in the registry. They read values the way the
 * profile-string API returns them, from HKLM\SOFTWARE\ODBC and, failing that, the Wow6432Node copy
 * of it. They write values through the wide-character SQLWritePrivateProfileString in
 * odbccp32.dll. They also read and set the ODBC configuration mode through that same library.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Runtime.InteropServices;
using System.Data.Odbc;
using System.Text;
using Microsoft.Win32;

namespace dzo150j
{
	internal static class OdbcRegistry
	{
		/// <summary>
		/// Registry key and section names used in the ODBC tree.
		/// </summary>
		public static readonly string REG_KEY_ODBC_DSN = "ODBC Data Sources";
		public static readonly string REG_KEY_ODBC_INI = "ODBC.INI";
		public static readonly string REG_KEY_INSTALLED_DRIVERS = "ODBC Drivers";
		public static readonly string REG_KEY_ODBC_INST_INI = "ODBCINST.INI";

		#region SQLWritePrivateProfileString

		/// <summary>
		/// Bound to the wide-character entry point, so WriteIni passes hand-marshalled UTF-16
		/// pointers.
		/// </summary>
		[DllImport("odbccp32.dll", EntryPoint = "SQLWritePrivateProfileStringW")]
		private static extern bool SQLWritePrivateProfileString(
				IntPtr lpszSection, IntPtr lpszEntry,
				IntPtr lpszString, IntPtr lpszFilename);

		/// <summary>
		/// dsnCap is the key under SOFTWARE\ODBC and iniSection the subkey below it. With a null
		/// iniKey, the value names are joined with '\0' and end with an extra '\0': names A and B
		/// give "A\0B\0\0", 5 characters, and the method returns 10 bytes. A missing value yields
		/// iniDefault, and a missing key yields "" and 0.
		/// </summary>
		public static int GetIniStringFromRegistry(string iniSection, string iniKey, string iniDefault, out string iniValue, string dsnCap)
		{
			StringBuilder aggregation = new StringBuilder();
			RegistryKey theKey = null;
			try
			{
				theKey = Registry.LocalMachine.OpenSubKey(String.Format("SOFTWARE\\ODBC\\{0}\\{1}", dsnCap, iniSection));
				if (null == theKey)
				{
					theKey = Registry.LocalMachine.OpenSubKey(String.Format("SOFTWARE\\Wow6432Node\\ODBC\\{0}\\{1}", dsnCap, iniSection));
				}

				if (null != theKey)
				{
					if (null == iniKey)
					{
						string[] keys = theKey.GetValueNames();
						foreach (string key in keys)
						{
							aggregation.Append(key).Append('\0');
						}

						aggregation.Append('\0');
					}
					else
					{
						object iniVal = theKey.GetValue(iniKey, iniDefault);
						if (iniVal != null)
						{
							aggregation.Append(iniVal.ToString());
						}
					}

					theKey.Close();
				}
			}
			finally
			{
				if (null != theKey)
				{
					theKey.Close();
				}

				iniValue = aggregation.ToString();
			}
			return Encoding.Unicode.GetByteCount(iniValue);
		}

		public static bool WriteIni(string section, string key, string value, string file)
		{
			// Each non-null string is copied to unmanaged UTF-16 memory; a null argument is passed
			// as a null pointer.
			IntPtr psection = section != null ? Marshal.StringToHGlobalUni(section) : IntPtr.Zero;
			IntPtr pentry = key != null ? Marshal.StringToHGlobalUni(key) : IntPtr.Zero;
			IntPtr pstring = value != null ? Marshal.StringToHGlobalUni(value) : IntPtr.Zero;
			IntPtr pfile = file != null ? Marshal.StringToHGlobalUni(file) : IntPtr.Zero;

			try
			{
				return SQLWritePrivateProfileString(psection, pentry, pstring, pfile);
			}
			finally
			{
				// Each buffer is freed in finally, so unmanaged memory is released even if the
				// native call throws.
				if (psection != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(psection);
				}
				if (pentry != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(pentry);
				}
				if (pstring != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(pstring);
				}
				if (pfile != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(pfile);
				}
			}
		}
		#endregion

		#region SQLSetConfigMode / SQLGetConfigMode
		[DllImport("odbccp32.dll")]
		private static extern bool SQLSetConfigMode(short ConfigMode);

		[DllImport("odbccp32.dll")]
		private static extern bool SQLGetConfigMode(ref short ConfigMode);

		/// <summary>
		/// The value starts at -1 and is returned as written on success; if the call fails, 1 is
		/// returned instead.
		/// </summary>
		public static short GetConfigMode()
		{
			short theValue = -1;
			short theResult;

			if (!SQLGetConfigMode(ref theValue))
			{
				theResult = 1;
			}
			else
			{
				theResult = theValue;
			}
			return theResult;
		}

		/// <summary>
		/// Passes the mode straight to the native call and returns its success flag.
		/// </summary>
		public static bool SetConfigMode(short configMode)
		{
			return SQLSetConfigMode(configMode);
		}
		#endregion
	}
}
