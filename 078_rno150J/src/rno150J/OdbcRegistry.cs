using System;
using Microsoft.Win32;

using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;

using System.Text;

using System.Windows.Forms;


namespace rno150J
{
    static class OdbcRegistry
    {
        #region P/Invokes

        [SuppressUnmanagedCodeSecurity]
		private sealed class SafeNativeMethods
        {
            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLWritePrivateProfileStringW", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.Bool)]

            public static extern bool SQLWritePrivateProfileString(
                IntPtr hwndParent,          // parent window
                IntPtr lpszSection,         // section name
                IntPtr lpszEntry,           // entry name
                IntPtr lpszString           // string to add
                );
            
			[DllImport("ODBCCP32.DLL", EntryPoint = "SQLSetConfigMode", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool SQLSetConfigMode(short nConfigMode);

            [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool SQLGetConfigMode(
                ref Int16 pnConfigMode);
        }

        #endregion
		public static readonly string d = "ODBC Data Sources";
		public static readonly string B = "ODBC.INI";
		public static readonly string I = "ODBC Drivers";
		public static readonly string P = "ODBCINST.INI";

        public static int v(string section, string key, string defValue, out string output, string driverType)
        {
            StringBuilder b = new StringBuilder();

            RegistryKey regkey = null;

            try
            {
                // A missing key under the native path falls back to the 32-bit registry view.
                regkey = Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\ODBC\{0}\{1}", driverType, section));
                //Look for the value in Wow6432 if not found it in the regular place.
                if (regkey == null)
                    regkey = Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\Wow6432Node\ODBC\{0}\{1}", driverType, section));

                if (regkey != null)
                {
                    if (null == key)
                    {
                        // With a null key, all value names are returned as a list where each name
                        // ends with '\0' and the list ends with an extra '\0'.
                        string[] valueNames = regkey.GetValueNames();
                        foreach (String valueName in valueNames)
                            b.Append(valueName).Append('\0');

                        b.Append('\0');
                    }
                    else
                    {
                        // if value not found just return default
                        object value = regkey.GetValue(key, defValue);
                        if (value != null)
                        {
                            b.Append(value.ToString());
                        }
                    }

                    // The key is closed again in finally; a second Close on the same key does
                    // nothing.
                    regkey.Close();
                }
            }
            finally
            {
                if (regkey != null)
                    regkey.Close();

                // output is set in finally so it is assigned even when reading throws.
                output = b.ToString();
            }

            // Returns the UTF-16 byte count of the result, for example 6 for "abc".
            return System.Text.Encoding.Unicode.GetByteCount(output);
        }

        /// <summary>
        /// This function is a managed wrapper around the unmanaged SQLWritePrivateProfileString 
        /// ODBC function which writes the name and value of an entry to the specified section of the odbc.ini
        /// file or modifies an existing entry.
        /// </summary>
        /// <param name="section">Points to a null-terminated list of section names.</param>
        /// <param name="key">Points to a null-terminated item name for which the value is written.</param>
        /// <param name="value">Points to a null-terminated string to write to the file.</param>
        /// <param name="file">Points to a null-terminated string that names an .ini file.</param>
        public static bool r(string section, string key, string value, string file)
        {
            // Null arguments pass as null pointers; each allocated string is freed in finally
            // whether the call succeeds or throws.
            IntPtr a = section == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(section);
            IntPtr b = key == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(key);
            IntPtr d = value == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(value);
            IntPtr e = file == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(file);

            try
            {
                return SafeNativeMethods.SQLWritePrivateProfileString(a, b, d, e);
            }
            finally
            {
                if (a != IntPtr.Zero)
                    Marshal.FreeHGlobal(a);

                if (b != IntPtr.Zero)
                    Marshal.FreeHGlobal(b);

                if (d != IntPtr.Zero)
                    Marshal.FreeHGlobal(d);

                if (e != IntPtr.Zero)
                    Marshal.FreeHGlobal(e);
            }
        }

        public static short Q()
        {
            Int16 nConfigMode = -1;

            // When the mode cannot be read, 1 is returned in place of the value.
            if (SafeNativeMethods.SQLGetConfigMode(ref nConfigMode))
                return nConfigMode;
            else
                return 1;
        }

        public static bool j(short nConfigMode)
        {
            return SafeNativeMethods.SQLSetConfigMode(nConfigMode);
        }
    }
}
